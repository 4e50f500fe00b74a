/*
 * Entering this action calls MGData.clean.
 */
using UnityEngine;

public class ResetDataAction : Action {

	public override void OnEnter(){
		MGData.clean();
	}

}
