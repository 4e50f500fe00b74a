/*
 * Fills the upgrade window for the tab selected in tabAction with the player's car's next
 * component in that group: its category, stage label, description, price and a stage bar.
 */
using UnityEngine;
using System;

public class CarComponentWindowContentAction : Action {
	public TabAction tabAction;

	public UILabel labelCategory;
	public UILabel labelStage;
	public UILabel labelDescription;
	public UILabel labelPrice;
	public UILabel labelRP;
	public UILabel labelMaxLevel;

	public ProgressBar progressBarStage;

	public override void OnEnter(){
		int index = tabAction.activeIndex;
		Car car = GameManager.Player.car;
		CarComponentList componentList = car.componentList;
		CarComponent[] components = componentList.groups[index].components;
		CarData data = car.getData();
		int nextIndexComponent = data.componentUpgrades[index].upgradedIndex + 1;
		// The clamp keeps the index valid once a group is fully upgraded. With 4 components and
		// upgradedIndex 3, next is 4, which is clamped to 3, so the last component is shown again.
		nextIndexComponent = Mathf.Clamp(nextIndexComponent,0,components.Length - 1);
		CarComponent component = components[nextIndexComponent];
		int step = data.componentUpgrades[index].upgradedIndex + 1;

		labelCategory.text = componentList.groups[index].category;
		labelStage.text = "Stage " + step;
		labelDescription.text = component.description;
		labelPrice.text = "$"+component.cash;
		labelRP.text = "RP 10";
		labelMaxLevel.text = "Car stays at level 2";
		// Stages are scaled out of 5, so stage 2 fills the bar to 0.4.
		progressBarStage.setValue((step)/ (float) 5);
	}
}
