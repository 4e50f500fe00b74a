/*
 * Loads the level whose ID is set in the inspector when clicked. It shows a modal and asks
 * FuelManager to spend fuel. If fuel was spent, it waits a second, then fades or loads into that
 * level and sets LevelManager.CurrentLevelData. useFuel is called with null rather than this
 * object, so the useFuelTriggerdByMe flag is what links the next FuelUsedEvent to this object's
 * request.
 */
using System.Collections;
using UnityEngine;

public class SingleLevelLoader : MonoBehaviour
{
	public string ID;

	private LevelData levelData;

	private bool useFuelTriggerdByMe;

	private void OnEnable()
	{
		Events.instance.AddListener<FuelUsedEvent>(OnFuelUsed);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<FuelUsedEvent>(OnFuelUsed);
	}

	private void OnFuelUsed(FuelUsedEvent e)
	{
		// The flag is cleared by the first event after the request, so one result is handled per
		// click. A non-positive amount hides the modal instead of loading.
		if (useFuelTriggerdByMe)
		{
			useFuelTriggerdByMe = false;
			if (e.usedAmount > 0)
			{
				StartCoroutine(waitForFeedback());
			}
			else
			{
				Events.instance.Raise(new HideUIModalEvent());
			}
		}
	}

	private IEnumerator waitForFeedback()
	{
		yield return new WaitForSeconds(1f);
		startTransition();
		LevelManager.CurrentLevelData = levelData;
	}

	private void startTransition()
	{
		SceneFadeInOut sceneFadeInOut = (SceneFadeInOut)Object.FindObjectOfType(typeof(SceneFadeInOut));
		if (sceneFadeInOut)
		{
			sceneFadeInOut.toScene = levelData.toScene;
			sceneFadeInOut.showUIBySceneEnding = false;
			sceneFadeInOut.setState(SceneFadeInOut.State.SceneEnding);
			sceneFadeInOut.alpha = 1f;
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			if (GameManager.Player.car && GameManager.Player.car.vehicleController)
			{
				GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
				GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
			}
		}
		else
		{
			GameManager.LoadLevel(levelData.toScene);
		}
	}

	private void OnClick()
	{
		// If the ID is not found, the click only logs: no modal, no flag and no fuel spend.
		if (LevelManager.Singleton.getLevelDataByID(ID) != null)
		{
			levelData = LevelManager.Singleton.getLevelDataByID(ID);
			Events.instance.Raise(new ShowUIModalEvent(0.1f));
			useFuelTriggerdByMe = true;
			FuelManager.Singleton.useFuel(null);
		}
		else
		{
			Debug.Log("Mission doesn't exist or is in the slider.");
		}
	}
}
