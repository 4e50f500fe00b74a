/*
 * At start, creates `with` inactive chasers from randomly picked manager prefabs. On the first
 * player entry they go into the chase spawn manager's buffer, and then the trigger disables
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class IncreaseChaseSpawnCountTrigger : MonoBehaviour {
	public int with = 2;
	
	private ChaseSpawnManager chaseSpawnManager;
	private List<AIChase> buffer = new List<AIChase>();
	
	void Start () {
		chaseSpawnManager = (ChaseSpawnManager)GameObject.FindObjectOfType(typeof(ChaseSpawnManager));

		for(int i=0; i < with; i++){
			// The integer Random.Range excludes its maximum, so the index covers every prefab. For
			// example, a Count of 3 yields 0, 1 or 2.
			GameObject prefab = chaseSpawnManager.prefabs[Random.Range(0, chaseSpawnManager.prefabs.Count)];
			GameObject go = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			AIChase ai = go.GetComponent<AIChase>();
			buffer.Add(ai);
			go.SetActive(false);
		}
	}
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player"){
			chaseSpawnManager.AddBuffer(buffer);
			gameObject.SetActive(false);
		}
	}
	
	
}
