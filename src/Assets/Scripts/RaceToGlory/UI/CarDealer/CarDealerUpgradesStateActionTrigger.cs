/*
 * Relays a configured UI or lifecycle trigger to a separate CarDealerUpgradesStateAction, calling
 * its init or refresh. This lets one button or panel build or recolor an upgrade level strip held
 * elsewhere. Hover fires on enter or leave and press fires on press or release, while the enable
 * and disable triggers skip the enabled check.
 */
using UnityEngine;
using System;


public class CarDealerUpgradesStateActionTrigger : MonoBehaviour
{
	public CarDealerUpgradesStateAction carDealerUpgradesStateAction;
	
	public Trigger trigger;
	public Action action = Action.Refresh;
		
	#region Trigger Events
	void OnHover (bool isOver)
	{
		if (enabled) {
			if ((isOver && trigger == Trigger.OnMouseOver)
				|| (!isOver && trigger == Trigger.OnMouseOut)) {
				actions ();					
			}
		}
	}
	
	void OnPress (bool isPressed)
	{	
		if (enabled) {
			if ((isPressed && trigger == Trigger.OnPress)
				|| (!isPressed && trigger == Trigger.OnRelease)) {
				actions ();
			}
		} 
	}
	
	void OnClick ()
	{
		if (enabled) {
			if (trigger == Trigger.OnClick) {
				actions ();
			}
		}
	}
	
	void Start ()
	{
		if(enabled)
		{
			if (trigger == Trigger.OnStart) {
				actions ();
			}
		}
	}
	
	void OnEnable ()
	{
		if(trigger == Trigger.OnEnable){
			actions();
		}
	}
	
	void OnDisable ()
	{
		if(trigger == Trigger.OnDisable){
			actions();
		}
	}
	
	#endregion
	
	void actions ()
	{
		switch (action) {
		case Action.Init:
			// Each init call instantiates another full set of maxLevel markers.
			carDealerUpgradesStateAction.init();
			break;
		case Action.Refresh:
			// Refresh does nothing until the target has found its CarDealerManager in Start or
			// init.
			carDealerUpgradesStateAction.refresh();
			break;
		}
	}
	
	
	public enum Action
	{
		Init,
		Refresh
	}
	
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnStart,
		OnEnable,
		OnDisable
	}
	
}
