/*
 * Action whose OnEnter deactivates its own GameObject through NGUITools.
 */
using UnityEngine;

public class HideAction : Action {
	
	public override void OnEnter ()
	{
		NGUITools.SetActive (gameObject, false);
	}
}
