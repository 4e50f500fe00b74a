/*
 * Each time the player enters, activates every escaper listed in placeableEscaper.
 */
using UnityEngine;

public class TheRivalPlaceableTrigger : MonoBehaviour {
	public AIEscaperManuallyPlaceable[] placeableEscaper;
	
	void  OnTriggerEnter ( Collider other  ){
		if(other.gameObject.tag != "Player"){ return; }
		foreach(AIEscaperManuallyPlaceable manualSpawnEscaper in placeableEscaper)
		{
			manualSpawnEscaper.activate();
		}
	}
}
