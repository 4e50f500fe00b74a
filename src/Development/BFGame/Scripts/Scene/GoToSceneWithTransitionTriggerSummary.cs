/*
 * On player entry, resets the car's controller and sets a flag. On the next Update, the flag
 * deactivates every object in the fader's start-fade and hide-on-fade UI lists, plus the
 * trafficking timer UI.
 */
using UnityEngine;

public class GoToSceneWithTransitionTriggerSummary : MonoBehaviour {
	public string toScene;
	public bool showUIBySceneEnding;
	
	private bool _transitionDone;
	private bool hide;
	
	void OnTriggerEnter(Collider other)
	{
		if(!_transitionDone && other.gameObject.tag == "Player")
		{
			GameManager.Player.car.GetComponent<CBController>().reset();
			// Only startTransition sets _transitionDone, so every player entry repeats the reset
			// and the hide.
			hide = true;
		}
	}
	
	void Update(){
		if (hide){
			// The flag is cleared first, so the hiding runs once per entry.
			hide = false;
			if (SceneFadeInOut.Singleton.UIFadeInOnStart != null)
			{
				foreach(GameObject go in SceneFadeInOut.Singleton.UIFadeInOnStart)
				{
					// Null entries in the UI lists are skipped, not dereferenced.
					if(go == null){ continue; }
					NGUITools.SetActive(go, false);
				}
			}
			if (SceneFadeInOut.Singleton.UIHideOnFade != null)
			{
				foreach(GameObject go in SceneFadeInOut.Singleton.UIHideOnFade)
				{
					if(go == null) { continue; }
					NGUITools.SetActive(go, false);
				}	
			}
			
			TraffickingManager.currentManager.timerUI.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Passes the target scene and UI flag to the fader, starts its ending state, and records the
	/// scene name and car pose. It records no challenger kind.
	/// </summary>
	void startTransition(GameObject go)
	{
		SceneFadeInOut sfio = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
		if(sfio)
		{
			sfio.toScene = toScene;
			sfio.showUIBySceneEnding = showUIBySceneEnding;
			sfio.setState(SceneFadeInOut.State.SceneEnding);
			_transitionDone = true;
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			GameManager.previewSceneData.playerPosition = GameManager.Player.car.transform.position;
			GameManager.previewSceneData.playerRotation = GameManager.Player.car.transform.rotation;
		}
	}
}
