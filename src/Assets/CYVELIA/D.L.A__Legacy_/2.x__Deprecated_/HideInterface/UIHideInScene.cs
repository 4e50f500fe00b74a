/*
 * Deactivates its GameObject when the loaded scene's name equals scene, or LevelManager's main
 * scene when mainScene is set. The check runs on Start and on every enable, and is skipped while
 * LevelManager.Singleton is null.
 */
using UnityEngine;



public class UIHideInScene : MonoBehaviour {
	
	
	public bool mainScene;
	public string scene = "garage";
	
	
	void Start(){
		OnEnable();
	}
	
	void OnEnable () {
		

		if(LevelManager.Singleton == null) return;
		if(mainScene){
			scene = LevelManager.Singleton.mainScene;
		}
		
		if( Application.loadedLevelName == scene){
			gameObject.SetActive(false);
		}
	}
	
	void OnLevelWasLoaded (int level) {
	}
	
}
