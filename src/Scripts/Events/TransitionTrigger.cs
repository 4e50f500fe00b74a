/*
 * Moves the game to the next scene once an escape challenge fires. While the attached AIEscape
 * reports its challenge, Update does the following once: it pauses, shows the challenge UI, gives
 * that UI a reference to this trigger, and clears the scene fader's state. loadScene and
 * startTransition both record the current scene name, player pose and challenger type in
 * GameManager.previewSceneData. loadScene loads the next scene directly and advances a static
 * index. startTransition instead hands the scene name to SceneFadeInOut.
 */
using UnityEngine;

public class TransitionTrigger : MonoBehaviour {

	public string[] toScenes = new string[] { "Alleys&Roadworks", "Buildings&Tunnel", "Civilian_Traffic", "Police_Roadblocks" };
	public string chopshopScene = "garage";
	private AIEscape _aIEscape;
	public bool _transitionDone = false;

	/// <summary>
	/// NextSceneIndex is static, so the rotation through toScenes is shared by every trigger and
	/// persists across scene loads.
	/// </summary>
	public static int NextSceneIndex = 0;

	void Start() {

		_aIEscape = gameObject.GetComponent<AIEscape>();
	}

	public AIEscape aiEscape { get { return _aIEscape; } }

	void Update() {

		//If ChallengeTriggerd and not playing onEndingScene transition
		if (!_transitionDone
			&& _aIEscape
			&& _aIEscape.onChallengeTriggerd) {

			GameManager.Pause.setState(true, 1);
			EscapeSpawnManager.ChallengeUI.show();
			EscapeSpawnManager.ChallengeUI.RefreshUI(EscapeSpawnManager.CurrentServerData);
			EscapeSpawnManager.ChallengeUI.transitionTrigger = this;

			_transitionDone = true;	
			SceneFadeInOut sceneFadeInOut = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
			sceneFadeInOut.state = SceneFadeInOut.State.None;
		}
	}
	
	public void loadScene() {
		
		GameManager.previewSceneData.SceneName = Application.loadedLevelName;
		GameManager.previewSceneData.playerPosition = GameManager.Player.car.transform.position;
		GameManager.previewSceneData.playerRotation = GameManager.Player.car.transform.rotation;
		
		// The challenger type is chosen by component: a CruiseChaseController wins over an
		// AIEscape, and a trigger with neither records None.
		if (transform.GetComponent<CruiseChaseController>() != null) {

			GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.Chaser;
		}
		else if (transform.GetComponent<AIEscape>() != null) {

			GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.Escaper;
		}
		else {

			GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.None;
		}

		
		// This loads the current index, then advances it and wraps to 0. For example, with four
		// scenes and index 3, "Police_Roadblocks" loads and the index becomes 0.
		GameManager.LoadLevel(toScenes[NextSceneIndex]);
		NextSceneIndex++;
		
		if (NextSceneIndex >= toScenes.Length) NextSceneIndex = 0;
	}

	public void startTransition() {

		SceneFadeInOut sceneFadeInOut = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
		
		// If no SceneFadeInOut exists, nothing happens here, including recording previewSceneData.
		if (sceneFadeInOut) {

			// set next scene
			sceneFadeInOut.toScene = ((NextSceneIndex >= 0) && (NextSceneIndex < toScenes.Length)) ? toScenes[NextSceneIndex] : chopshopScene;
			sceneFadeInOut.showUIBySceneEnding = false;
			sceneFadeInOut.setState(SceneFadeInOut.State.SceneEnding);
			
			_transitionDone = true;
			
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			GameManager.previewSceneData.playerPosition = GameManager.Player.car.transform.position;
			GameManager.previewSceneData.playerRotation = GameManager.Player.car.transform.rotation;

			if (transform.GetComponent<CruiseChaseController>() != null) {

				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.Chaser;
			}
			else if (transform.GetComponent<AIEscape>() != null) {

				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.Escaper;
			}
			else {
				
				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.None;
			}
		}
	}
}
