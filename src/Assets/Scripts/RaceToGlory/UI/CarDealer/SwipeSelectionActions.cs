/*
 * Lets a configured UI or lifecycle trigger turn a SwipeSelector's fixed rotation on or off. Hover
 * fires on enter or leave and press fires on press or release. AfterEnable defers the switch to a
 * later frame through a coroutine. Enable and disable triggers skip the enabled check the other
 * triggers make.
 */
using UnityEngine;
using System;
using System.Collections;

public class SwipeSelectionActions : MonoBehaviour 
{

	public SwipeSelector swipeSelector;
	public Trigger trigger;
	public Action action;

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
		if (enabled) {
			if (trigger == Trigger.OnStart) {
				actions ();
			}
		}
	}
	
	void OnEnable ()
	{
		if (trigger == Trigger.OnEnable) {
			actions ();
		} else if(trigger == Trigger.AfterEnable){
			StartCoroutine(AfterEnable());
		}
	}

	IEnumerator AfterEnable ()
	{
		yield return new WaitForSeconds (0.01f);
		actions ();
	}
	
	/// <summary>
	/// An OnEnable instance paired with an OnDisable instance can fix rotation while a panel is
	/// open and release it when the panel closes.
	/// </summary>
	void OnDisable ()
	{
		if(trigger == Trigger.OnDisable){
			actions();
		}
	}
	
	
	
	#endregion
	
	/// <summary>
	/// Each action only sets the selector's flag.
	/// </summary>
	void actions ()
	{
		switch (action) {
		case Action.FixedRotation:
			swipeSelector.fixedRotationEnabled = true;
			break;
		case Action.UnfixedRotation:
			swipeSelector.fixedRotationEnabled = false;
			break;
		}
	}

	
	public enum Action
	{
		FixedRotation,
		UnfixedRotation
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
		OnDisable,
		AfterEnable
	}
}
