/*
 * Activates the GameObjects of one named SceneOption and deactivates the others. The name comes
 * from LevelManager.CurrentLevelData unless manually is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneOptionManager : MonoBehaviour
{	
	public bool manually;
	public string selectedOption = "default";	
	public SceneOption[] sceneOptions;
	void Awake ()
	{
		init ();
	}
	
	IEnumerator initWithDelay ()
	{
		yield return new WaitForEndOfFrame ();
		init ();
	}
	
	void init ()
	{	
		
		// Deselect
		bool noneFound = true;
		if (!manually)
			selectedOption = LevelManager.CurrentLevelData.sceneOption;
		// Every option with a matching name is activated, so options with duplicate names switch
		// on together.
		foreach (SceneOption sceneOption in sceneOptions) {
			if(sceneOption.name == selectedOption){
				noneFound = false;
				sceneOption.setActive(true);	
				
			}else{
				sceneOption.setActive(false);
				
			}
			
		}
		// Select default
		
		if(noneFound && sceneOptions.Length >0 ){
			
			// With no match, the first option is used; the loop deactivated it, so it is switched
			// back on here.
			sceneOptions[0].setActive(true);
						
		}
	}
}
[System.Serializable]
public class SceneOption
{
	public string name  = "default";
	public GameObject[] container;
	
	public void setActive(bool value){
		foreach (GameObject g in container) {
		
			g.SetActive (value);
		}
	}
}
