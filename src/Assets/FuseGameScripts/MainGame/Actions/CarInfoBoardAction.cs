/*
 * Holds the labels and bars of a car stats board, plus helpers that build the gain text for the
 * next upgrade. Each of extraPower, extraWeight and extraGrip reads the tab selected in the linked
 * component window. It looks up the component one past the installed one in that group. If that
 * component's stat is nonzero, the helper colours its label green and returns a " +" suffix;
 * otherwise the label turns white and the result is empty.
 */
using UnityEngine;

public class CarInfoBoardAction : Action {
	public CarComponentWindowContentAction carComponentWindowContentAction;
	
	public UILabel labelLevel;
	public UILabel labelPrice;
	public UILabel labelPower;
	public UILabel labelWeight;
	public UILabel labelGrip;
	public UILabel labelGearbox;

	public ProgressBar powerProgressBar;
	public ProgressBar weightProgressBar;
	public ProgressBar gripProgressBar;

	public override void OnEnter(){}

	
	private string extraPower(Car _car){

		// activeSelf checks only the window's own flag, not its parents. The selected tab is taken
		// from that window.
		if(carComponentWindowContentAction.gameObject.activeSelf){
			int index = carComponentWindowContentAction.tabAction.activeIndex;;
			CarData data = _car.getData();
			int step = data.componentUpgrades[index].upgradedIndex + 1;
			CarComponent[] components = _car.componentList.groups[index].components;

			// upgradedIndex + 1 equals components.Length when the group is fully upgraded, and
			// then no gain is shown.
			if(step < components.Length){
				if(components[step].power != 0 &&  components[step].power != 0){
					labelPower.color = Color.green;
					return " +"+components[step].power+" bhp";
				}
			}
		}

		labelPower.color = Color.white;
		return string.Empty;

	}

	private string extraWeight(Car _car){

		if(carComponentWindowContentAction.gameObject.activeSelf){
			int index = carComponentWindowContentAction.tabAction.activeIndex;;
			CarData data = _car.getData();
			int step = data.componentUpgrades[index].upgradedIndex + 1;
			CarComponent[] components = _car.componentList.groups[index].components;

			if(step < components.Length){
				if(components[step].weight != 0 &&  components[step].weight != 0){
					labelWeight.color = Color.green;
					// The value from Calculator.KGtoLBS is cast to int, so any fractional part is
					// dropped before display.
					return " +"+((int) Calculator.KGtoLBS(components[step].weight))+" lbs";
				}
			}
		}	
		labelWeight.color = Color.white;
		return string.Empty;
		
	}

	private string extraGrip(Car _car){

		if(carComponentWindowContentAction.gameObject.activeSelf){
			int index = carComponentWindowContentAction.tabAction.activeIndex;;
			CarData data = _car.getData();
			int step = data.componentUpgrades[index].upgradedIndex + 1;
			CarComponent[] components = _car.componentList.groups[index].components;

			if(step < components.Length){
				if(components[step].grip != 0 &&  components[step].grip != 0){
					labelGrip.color = Color.green;
					return " +"+components[step].grip;
				}
			}
		}	
		labelGrip.color = Color.white;
		return string.Empty;
		
	}

}
