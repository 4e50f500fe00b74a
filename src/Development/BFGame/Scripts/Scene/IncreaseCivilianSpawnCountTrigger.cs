/*
 * At start, creates `with` hidden civilians from randomly picked manager prefabs. On the first
 * player entry they go into the civilian spawn manager's buffer, and then the trigger disables
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class IncreaseCivilianSpawnCountTrigger : MonoBehaviour {
	public int with = 4;
	
	private CivilianSpawnManager civilianSpawnManager;
	private List<AICivilian> buffer = new List<AICivilian>();
	
	void Start () {
		civilianSpawnManager = (CivilianSpawnManager)GameObject.FindObjectOfType(typeof(CivilianSpawnManager));

		// Without a manager, nothing is created and the entry check below ignores the player.
		if(civilianSpawnManager){
			for(int i=0; i < with; i++){
				GameObject go = (GameObject)Instantiate(civilianSpawnManager.prefabs[Random.Range(0, civilianSpawnManager.prefabs.Count)], 	Vector3.zero, Quaternion.identity);
				// buffer.Count grows by one on each pass, so with 4 the names end in _i_0 through
				// _i_3.
				go.name = "AICivilian _i_" + buffer.Count;
				AICivilian ai = go.GetComponent<AICivilian>();
				// Each civilian gets the manager's despawn range and a reference back to the
				// manager before it is hidden.
				ai.playerOutesideRange = civilianSpawnManager.destroyRangeFromPlayer;
				ai.civilianSpawnManager = civilianSpawnManager;
				ai.hideSelf();
				buffer.Add(ai);
			}	
		}
		
	}
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player" && civilianSpawnManager){
			civilianSpawnManager.AddBuffer(buffer);
			gameObject.SetActive(false);
		}
	}	
}
