/*
 * On click, moves the shared player menu to this object's position, shows it, and fills it with
 * this row's player and gang ids.
 */
using UnityEngine;

public class MessagePlayerMenuCaller : MonoBehaviour {
	
	public MessagePlayerMenu playerMenuPrefab;
	public int playerId;
	public int playerGangId;
	
	void OnClick ()  {
		NGUITools.SetActive(playerMenuPrefab.gameObject,true);
		playerMenuPrefab.transform.position = transform.position;
		playerMenuPrefab.playerId = this.playerId;
		playerMenuPrefab.gangId = playerGangId;
		// Called after the ids are set, because refreshUI chooses its buttons from gangId.
		playerMenuPrefab.refreshUI();
		
	}
	
}
