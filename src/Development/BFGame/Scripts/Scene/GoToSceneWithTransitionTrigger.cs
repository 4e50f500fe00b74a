/*
 * On the first player entry, passes the target scene and UI flag to the scene fader and switches
 * it to its ending state. It also records the current scene name, the car's pose and which
 * challenger component sits on this object, so later code can read them.
 */
using UnityEngine;

public class GoToSceneWithTransitionTrigger : MonoBehaviour {
	public string toScene;
	public bool showUIBySceneEnding;
	
	private bool _transitionDone;
	
	void OnTriggerEnter(Collider other)
	{
		if(!_transitionDone && other.gameObject.tag == "Player")
		{
			startTransition();
		}
	}
	
	void startTransition()
	{
		SceneFadeInOut sfio = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
		// If no fader is found, _transitionDone stays false and a later entry tries again.
		if(sfio)
		{
			sfio.toScene = toScene;
			sfio.showUIBySceneEnding = showUIBySceneEnding;
			sfio.setState(SceneFadeInOut.State.SceneEnding);
			_transitionDone = true;
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			GameManager.previewSceneData.playerPosition = GameManager.Player.car.transform.position;
			GameManager.previewSceneData.playerRotation = GameManager.Player.car.transform.rotation;
			
			// The checks run in order, so a CruiseChaseController wins over an AIEscape when both
			// are present. With neither, the value is None.
			if (transform.GetComponent<CruiseChaseController>() != null) {
				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.Chaser;
			} else if (transform.GetComponent<AIEscape>() != null) {
				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.Escaper;
			} else {
				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.None;
			}
		}
	}
}
