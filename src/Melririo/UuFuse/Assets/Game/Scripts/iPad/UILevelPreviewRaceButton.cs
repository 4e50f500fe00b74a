/*
 * Starts the previewed level. A click on a multiplayer level raises TriggerMPButtonEvent; on any
 * other fully unlocked level, it shows a modal, asks FuelManager to spend fuel and records
 * analytics. The FuelUsedEvent reply is taken only while useFuelTriggerdByMe is set. It either
 * waits one second and moves to the level's scene, or hides the modal when no fuel was spent.
 * UILevelPreview assigns levelData on each marker selection.
 */
using UnityEngine;
using System.Collections;

public class UILevelPreviewRaceButton : MonoBehaviour {
	public UISprite	sprite;
	public UILabel	lb_text;
	
	public LevelData levelData	= null;
	
	/// <summary>
	/// OnClick sets this just before requesting fuel, so only the next FuelUsedEvent after a click
	/// is handled here.
	/// </summary>
	private bool	useFuelTriggerdByMe;
	
	public void setText (string _text) {
		lb_text.text = _text;
	}
	
	public void setSprite(string _name) {
		sprite.spriteName = _name;
	}
	
	public void setSpriteAtlas(UIAtlas _atlas) {
		if (_atlas != null)
			sprite.atlas = _atlas;
	}
	
	void OnEnable() {
		Events.instance.AddListener<FuelUsedEvent>(OnFuelUsed);
	}
	
	void OnDisable() {
		Events.instance.RemoveListener<FuelUsedEvent>(OnFuelUsed);
	}
	
	void OnFuelUsed(FuelUsedEvent e) {
		// useFuel is called with null rather than this object, so this flag, not the event's
		// sender, decides whether the event belongs to this button.
		if (!useFuelTriggerdByMe)
			return;
		
		useFuelTriggerdByMe = false;
		
		// A used amount of zero or less means no fuel was spent, so the modal is closed and the
		// level is not started.
		if (e.usedAmount > 0) 
		{
			StartCoroutine(waitForFeedback());
		} 
		else 
		{
			Events.instance.Raise(new HideUIModalEvent());				
		}

	}
	
	IEnumerator waitForFeedback () {
		yield return new WaitForSeconds(1f);
	
		// The button and the level are checked again after the wait. A disabled button or a level
		// that is no longer fully unlocked does not start, and CurrentLevelData is left unchanged.
		if (enabled && levelData.isAllUnlocked) {
			startTransition();
			
			LevelManager.CurrentLevelData = levelData;
		}
	}
	
	void	OnClick() {
		if(levelData == null)
			return;
		
		if(levelData.isMultiplayer)
		{
			Events.instance.Raise(new TriggerMPButtonEvent());
		}
		else if (enabled && levelData.isAllUnlocked) {
			// The modal goes up before fuel is requested so it covers the wait for FuelUsedEvent.
			// The flag is set before useFuel so that an event raised during that call is still
			// handled.
			Events.instance.Raise(new ShowUIModalEvent(0.1f));
			useFuelTriggerdByMe = true;			
			FuelManager.Singleton.useFuel(null);
			
			EventTrackingManager.FuseEventTracking.RegisterPlayCampaignMissionEvent(levelData);
			EventTrackingManager.FuseEventTracking.CampaignMissionsPlayedSinceInstall++; 
			
			if(!levelData.isPlayed)
				EventTrackingManager.FuseEventTracking.RegisterFirstTimePlayCampaignMissionEvent(levelData);
			
			// Levels whose names contain "Tutorial" or "Prison Escape" send first-play funnel
			// events. Every other level sends Race_Start with its details.
			if (levelData.name.Contains("Tutorial"))
			{
				RGAnalytics.SendEvent(
					"FTUE",
					"Mission_Campaign0",
					"0",
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty);
			}
			else if (levelData.name.Contains("Prison Escape"))
			{
				RGAnalytics.SendEvent(
					"FTUE",
					"Mission_Campaign1",
					"1",
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty);
			}
			
			else
			{
				float missionTime		= levelData.missionTime;
				
				string missionTimeStr	= Calculator.ToTime(missionTime, "{0:00}:{1:00}:{2:00}");
			
				if (missionTime == 0) {
					missionTimeStr = "- - : - - : - -";
				}
				
				// The minute field is Time.time in whole minutes, so 150 s gives "2". A zero
				// mission time uses the same dashed placeholder as the preview.
				RGAnalytics.SendEvent(
					"Race_Start",
					levelData.name,
					GameManager.Player.car.name,
					levelData.description,
					levelData.overallTime,
					missionTimeStr,
					string.Empty,
					string.Empty,
					Mathf.FloorToInt(Time.time / 60).ToString(),
					GameManager.Player.level.ToString(),
					LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty);
			}			
		}
	}
	
	void startTransition() {
		// When a SceneFadeInOut exists, it gets the target scene and starts its ending state at
		// full alpha. previewSceneData stores the current scene name and, when a car controller
		// exists, the car's position and rotation. Without a fader, the level loads at once and
		// previewSceneData is left untouched.
		SceneFadeInOut fadeInOut = (SceneFadeInOut) FindObjectOfType(typeof(SceneFadeInOut));
		if (fadeInOut)
		{
			fadeInOut.toScene = levelData.toScene;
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
			GameManager.LoadLevel(levelData.toScene);									
		}		
	}
}
