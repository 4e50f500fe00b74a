/*
 * Loads a scene when a chosen NGUI input event reaches this object: click, hover in or out, press,
 * release, or being re-enabled. The target is toScene, or with LoadCurrentLevel the scene already
 * loaded. The load goes through SceneFadeInOut when one exists, saving the current scene and car
 * pose in previewSceneData; otherwise it goes through GameManager.LoadLevel.
 */
using UnityEngine;

/// <summary>
/// Simple script that allows you to load another scene at the press of a button.
/// </summary>

public class UILoadLevel : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease , OnEnable }
	public enum Action { LoadCurrentLevel, LoadLevelByName }
	
	public Trigger trigger		  = Trigger.OnClick;
	public Action  action		  = Action.LoadLevelByName;
	public string  toScene		  = "";
	
	/// <summary>
	/// The first OnEnable only clears this flag. So the OnEnable trigger fires on later re-enables,
	/// not when the object first becomes active.
	/// </summary>
	bool skipFirstAction = true;

	void OnHover (bool isOver)	{
		if (enabled && 
			(
				isOver && trigger == Trigger.OnMouseOver ||
				!isOver	&& trigger == Trigger.OnMouseOut)
			) {
				onAction();
		}
	}
	
	void OnPress (bool isPressed)	{
		if (enabled && 
			(
				isPressed && trigger == Trigger.OnPress ||
				!isPressed && trigger == Trigger.OnRelease)
			) {
			onAction();
		}
	}

	void OnClick ()	{
		if (enabled && trigger == Trigger.OnClick) {
			onAction();
		}
	}
	
	void OnEnable () {
		if (!skipFirstAction) {
			if (trigger == Trigger.OnEnable) {
				onAction();
			}
		}
		skipFirstAction = false;
	}
	
	void onAction() {
		switch(action)
		{
			case Action.LoadCurrentLevel : {
				// This overwrites toScene, so after a reload-current action the field keeps the
				// name of the scene that was loaded.
				toScene				= Application.loadedLevelName;
				break;
			}
		}
		
		SceneFadeInOut fadeInOut = (SceneFadeInOut) FindObjectOfType(typeof(SceneFadeInOut));
		if (fadeInOut)
		{
			fadeInOut.toScene = toScene;
			fadeInOut.showUIBySceneEnding = false;
			fadeInOut.setState(SceneFadeInOut.State.SceneEnding);
			fadeInOut.alpha = 1;
			
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			if (GameManager.Player.car != null && GameManager.Player.car.vehicleController != null)
			{
				GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
				GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
			}
		}
		else
		{
			GameManager.LoadLevel(toScene);						
		}
	}
}
