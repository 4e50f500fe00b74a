/*
 * On enter, uploads the player's car data through CarDataServerSync.
 */
using UnityEngine;

public class SaveToServerAction : Action {
	public override void OnEnter() {
		GetComponent<CarDataServerSync>().UpdateDataOnServer();
	}
}
