/*
 * Returns to the main scene on click, optionally showing an ad first.
 */
using UnityEngine;

public class MainMenuButton : MonoBehaviour
{
	public bool showAds = false;
	void OnClick()
	{
		if(showAds)
		{
			ShowAdOnSceneLoad.ShowAdNow();
		}
		SceneFadeInOut sceneFAI = (SceneFadeInOut) FindObjectOfType(typeof(SceneFadeInOut));
		// With a fader present, the change goes through its SceneEnding state at full alpha, and
		// the current scene name and, when a car controller exists, the player's pose are saved
		// for the return.
		if(sceneFAI)
		{
			sceneFAI.toScene = LevelManager.Singleton.mainScene;
			sceneFAI.showUIBySceneEnding = false;
			sceneFAI.setState(SceneFadeInOut.State.SceneEnding);
			sceneFAI.alpha = 1f;

			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			if(GameManager.Player.car != null && GameManager.Player.car.vehicleController != null)
			{
				GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
				GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
			}
		}
		else
		{
			GameManager.LoadLevel (LevelManager.Singleton.mainScene);
		}
	}
}
