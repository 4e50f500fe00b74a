/*
 * A collectible cash drop. It hides itself at start if DropsManager has it recorded as collected.
 * When a Player-tagged collider enters it, it pays the reward, records itself as disabled and
 * deactivates.
 */
using UnityEngine;

public class DropsTrigger : MonoBehaviour 
{
	public GameObject visualModel;
	
	public DropsReward reward = new DropsReward();
	
	// Use this for initialization
	void Start () {
		// This depends on DropsManager.Awake having already loaded the saved map.
		if(!DropsManager.isTriggerEnabled(gameObject.name))
		{
			isActive = false;
		}
	}
	
	public bool isActive
	{
		get
		{
		    return gameObject.activeSelf;
		}
		
		set
		{
			gameObject.SetActive(value);	
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player")
		{
			DropsManager.Succeed(reward);	
			// Saving false here keeps the drop hidden on later loads as well.
			DropsManager.setTriggerData(gameObject.name, false);
			
			isActive = false;
		}
	}
}
