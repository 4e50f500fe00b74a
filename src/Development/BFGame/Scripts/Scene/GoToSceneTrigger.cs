/*
 * Holds a scene name, which loadScene passes to the game manager's level loader.
 */
using UnityEngine;

public class GoToSceneTrigger : MonoBehaviour {
	public string name;
	
	public virtual void  loadScene (){	
		GameManager.LoadLevel(name);
	}
}
