/*
 * On enter, starts a server download of car data through CarDataServerSync.
 */
using UnityEngine;

public class LoadFromServerAction : Action {
	public override void OnEnter() {
		GetComponent<CarDataServerSync>().GetDataFromServer();
	}
}
