/*
 * Exposes player and opponent start transforms and a triggerOnStart flag that are set in the
 * editor.
 */
using UnityEngine;

public class RaceTrigger : MonoBehaviour {

	public bool triggerOnStart = false;
	
	public Transform opponentStartPosition;
	public Transform playerStartPosition;
	
	private Race _race;
	
	void Awake () {
	}
	
	void Start() {
		if(triggerOnStart)
		{
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		// A player entry counts only when triggerOnStart is false.
		if(!triggerOnStart && other.gameObject.tag == "Player")
		{
		}
	}
	
	void OnDrawGizmos(){
	}
}
