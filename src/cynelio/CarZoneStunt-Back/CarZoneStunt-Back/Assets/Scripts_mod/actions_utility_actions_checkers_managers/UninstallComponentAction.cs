/*
 * Lowers the upgrade index of the component in the active tab by one: 0 becomes -1 and negative
 * values stay as they are. It then reloads and saves the car data and re-enters the component
 * window.
 */
using System;
using UnityEngine;

public class UninstallComponentAction : Action
{
	public CarComponentWindowContentAction carComponentWindowContentAction;

	public override void OnEnter()
	{
		int activeIndex = this.carComponentWindowContentAction.tabAction.activeIndex;
		Car car = GameManager.Player.car;
		CarData data = car.getData();
		if (data.componentUpgrades[activeIndex].upgradedIndex >= 0)
		{
			data.componentUpgrades[activeIndex].upgradedIndex--;
		}
		
		car.loadData(data);
		car.saveData();
		this.carComponentWindowContentAction.Enter();
	}
}
