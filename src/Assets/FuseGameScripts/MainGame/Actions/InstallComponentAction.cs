/*
 * Installs the next component of the selected tab's group on the player's car, saves the car data
 * and re-enters the component window.
 */
using UnityEngine;

public class InstallComponentAction : Action {
	public CarComponentWindowContentAction carComponentWindowContentAction;

	public override void OnEnter(){
		int index = carComponentWindowContentAction.tabAction.activeIndex;
		Car car = GameManager.Player.car;
		CarComponentList componentList = car.componentList;
		CarComponent[] components = componentList.groups[index].components;
		CarData data = car.getData();
		// At the last component the index stays put, but the data is still reloaded and saved.
		if(data.componentUpgrades[index].upgradedIndex < components.Length - 1){
			data.componentUpgrades[index].upgradedIndex++;
		}
		car.loadData(data);
		car.saveData();
		carComponentWindowContentAction.Enter();	

	}

}
