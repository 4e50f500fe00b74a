/*
 * Loads the inherited target scene when a Player-tagged object enters.
 */
using UnityEngine;

public class GarageTrigger : GoToSceneTrigger {
	
	void  OnTriggerEnter ( Collider other  ){
		if(other.gameObject.tag == "Player"){
			loadScene();
		}
	}
}
