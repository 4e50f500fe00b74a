/*
 * When the player enters, sets the view index and enabled flag on the race camera attached to the
 * player's car. Draws its bounds in red.
 */
using UnityEngine;


public class RaceCameraSwitchViewTrigger : MonoBehaviour{

	public int viewIndex = 0;
	public bool viewEnabled = true;
		
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player")
		{
			RaceCamera cam = GameManager.Player.car.transform.GetComponent<RaceCamera>();
			cam.currentViewIndex = viewIndex;
			cam.viewEnabled = viewEnabled;
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(this.transform.position, this.transform.localScale);
	}
}
