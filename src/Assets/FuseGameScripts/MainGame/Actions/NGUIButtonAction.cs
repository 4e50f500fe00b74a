/*
 * On an NGUI click, calls Enter in order on each non-null release action.
 */
using UnityEngine;

public class NGUIButtonAction : Action {
	public Action[] onReleaseActions;

	private void OnClick(){
		foreach(Action action in onReleaseActions){
			if(action != null){
				action.Enter();
			}
		}
	}
	

}
