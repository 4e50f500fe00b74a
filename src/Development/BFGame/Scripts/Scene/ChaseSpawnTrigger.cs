/*
 * At start, creates one inactive chaser for each child spawn point and gives it that point's
 * position and rotation. The first time the player enters, the whole batch goes to the scene's
 * chase spawn manager, and then the trigger disables itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChaseSpawnTrigger : MonoBehaviour {
	private ChaseSpawnManager chaseSpawnManager;
	
	private List<AIChase> buffer = new List<AIChase>();
	
	
	// Use this for initialization
	void  Start () {
		chaseSpawnManager = (ChaseSpawnManager)GameObject.FindObjectOfType(typeof(ChaseSpawnManager));
	
		// If there is no manager, no chasers are created, and the entry check below also ignores
		// the player.
		if(chaseSpawnManager){
			ChaserSpawnPoint[] points = transform.GetComponentsInChildren<ChaserSpawnPoint>();
			
			for(int i=0; i<points.Length; i++){
				GameObject go = (GameObject)Object.Instantiate(points[i].chaserPrefab, Vector3.zero, Quaternion.identity);
				AIChase ai = go.GetComponent<AIChase>();
				ai.setActive(false);
				// Each instance is created at the origin and then moved onto its spawn point.
				go.transform.position = points[i].transform.position;
				go.transform.rotation = points[i].transform.rotation;
				
				buffer.Add(ai);
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		if( other.gameObject.tag == "Player" && chaseSpawnManager){
			chaseSpawnManager.addAndSpawn(buffer);
			// Turning the object off makes sure the batch is handed over only once.
			gameObject.SetActive(false);
		}
	}	
}
