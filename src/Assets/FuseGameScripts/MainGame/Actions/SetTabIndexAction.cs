/*
 * Sets tabAction's activeIndex to tabIndex, then calls its Enter.
 */
using UnityEngine;

public class SetTabIndexAction : Action {
	public int tabIndex;
	public TabAction tabAction;
	
	public override void OnEnter(){
		tabAction.activeIndex = tabIndex;
		tabAction.Enter();
	}
}
