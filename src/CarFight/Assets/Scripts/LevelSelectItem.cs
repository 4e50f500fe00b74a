/*
 * Level-select tile. refreshUI copies a LevelData's name, description, unlock rules, picture,
 * stars, times and cash-pool bonus into the NGUI widgets, so levelData must be set before it runs.
 * Clicking a multiplayer level raises TriggerMPButtonEvent. Clicking an unlocked single-player
 * level shows a modal and asks FuelManager to use fuel. Only the tile that asked handles the
 * resulting FuelUsedEvent, and if fuel was spent it starts the scene transition after one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSelectItem : MonoBehaviour {
	
	[System.Serializable]
	public class UI
	{
		public UILabel 	titleLabel;
		public UILabel 	descriptionLabel;
		public UILabel 	lockedTitleLabel;
		public UILabel 	PayoutLabel;
		public UILabel	unlockStars;
		public List<UISprite> fullStars;
		public GameObject lockUI;
		public GameObject unlockUI;
		public GameObject normalUI;
		public GameObject completeUI;
		public GameObject starContainer;
		public UISprite lockedPicture;
		public UISprite unlockedPicture;
		public GameObject prizeContainer;
		public GameObject prizeCashIcon;
		public GameObject prizeGoldIcon;
		public GameObject mpButton;
		public GameObject spLocked;
		public GameObject mpLocked;
		public UILabel userTime;
		public UILabel timeToBeat;
		public GameObject timeContainer;
		public UILabel missionLockedText;
		public GameObject starLocked;
		public GameObject missionLocked;

		public UIPanel goldReward;
		public UILabel cashPoolLavel;
		public UILabel newTag;
	}
	
	[HideInInspector]
	public bool checkCompletingAchievement=false;
	
	public LevelSelectItem.UI ui;

	private LevelData _levelData;
	
	public LevelData levelData {
		get{ return _levelData;}
		set {
			_levelData = value;
		}
	}
	
	public string payoutFormat = "${0}";
	
	public string starsToUnlockFormat = "{0} stars needed to unlock.";
	private string missionToUnlockFormat = "{0}";
	private bool unlocked = false;
	private bool selected = false;
	
	public void refreshUI() {
		ui.titleLabel.text = levelData.name.ToUpper();
		ui.lockedTitleLabel.text = levelData.name.ToUpper();
		ui.descriptionLabel.text = levelData.description;
		ui.unlockStars.text = string.Format(starsToUnlockFormat,levelData.collectStarsToUnlock);

		// The mission lock is turned on only when the star requirement is met and another level is
		// still uncompleted; otherwise missionLocked keeps its current state.
		if(levelData.isStarsUnlocked) {
			NGUITools.SetActive(ui.starLocked,false);
			if(!levelData.isCompleteLevelsUnlocked) {
				NGUITools.SetActive(ui.missionLocked,true);
				ui.missionLockedText.text = string.Format(missionToUnlockFormat,levelData.uncompletedLevelName);
			}
		}
		NGUITools.SetActive(ui.timeContainer, levelData.hasTime);
		NGUITools.SetActive(ui.lockUI,!levelData.isAllUnlocked);
		NGUITools.SetActive(ui.unlockUI,levelData.isAllUnlocked);

		// The level ID doubles as the sprite name. If the locked picture's atlas lacks it, both
		// pictures use the placeholder.
		string imageName = levelData.ID;
		if (ui.lockedPicture.atlas.GetSprite(imageName) == null)
			imageName = "mission_pic_placeholder";
		ui.lockedPicture.spriteName = imageName;
		ui.unlockedPicture.spriteName = imageName;


		if(levelData.hasStars) {
			// Star i is shown when i < stars, so 3 stars shows indexes 0-2, and 5 also shows the
			// complete UI; fullStars needs at least five entries.
			int stars = StarManager.Singleton.getMissionStars(levelData.ID);
			NGUITools.SetActive(ui.normalUI,true);
			NGUITools.SetActive(ui.completeUI,stars==5);
			for(int i=0;i<5;i++) {
				NGUITools.SetActive(ui.fullStars[i].gameObject, i < stars);
			}
		}else {
			NGUITools.SetActive(ui.normalUI,true);
			NGUITools.SetActive(ui.completeUI,LevelManager.isLevelCompleted(levelData.ID));
			NGUITools.SetActive(ui.starContainer,false);
		}

		NGUITools.SetActive(ui.mpLocked, levelData.isMultiplayer);
		NGUITools.SetActive(ui.spLocked, !levelData.isMultiplayer);
		NGUITools.SetActive(ui.mpButton, levelData.isMultiplayer && levelData.isAllUnlocked);

		if (ui.userTime != null) {
			float time = levelData.missionTime;

			ui.userTime.text = Calculator.ToTime (time, "{0:00}:{1:00}:{2:00}");
				
			// Zero missionTime means no recorded time and replaces the formatted text with dashes.
			if (time == 0)
				ui.userTime.text = "- - : - - : - -";
		}

		if (ui.timeToBeat != null)
			ui.timeToBeat.text = levelData.overallTime;
		int p = levelData.currentCashPoolInPercent;
		// The bonus label is hidden by alpha when the percentage is 0 or below, but its text is
		// still set.
		ui.cashPoolLavel.alpha = (p > 0) ? 1 : 0;
		ui.cashPoolLavel.text = string.Format ("+{0}% REWARD", p);

		if (levelData.isPlayed) 
		{
			if (ui.newTag != null) 
			{
				ui.newTag.gameObject.SetActive (false);
			}
		}
	}
	
	public void complited(bool _value) {
		// Levels without stars keep the normal UI whatever _value is; completion also hides the
		// prize container when one is assigned.
		NGUITools.SetActive(ui.normalUI,!_value || !levelData.hasStars);
		NGUITools.SetActive(ui.completeUI,_value && levelData.hasStars);
		if (_value) {
			if(ui.prizeContainer != null)
				NGUITools.SetActive(ui.prizeContainer,!_value);
		}
	}
	
	public void setComplited() {
		NGUITools.SetActive(ui.normalUI,false);
		NGUITools.SetActive(ui.completeUI,true);
	}

	public void setUnlocked(bool value)
	{
		unlocked = value;
	}

	public void setState(bool state)
	{
		// Locked tiles are forced to the unselected state.
		if (!unlocked) state = false;
		if (selected != state) {
			selected = state;
		}
	}

	void OnEnable()
	{
		Events.instance.AddListener<FuelUsedEvent>(OnFuelUsed);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<FuelUsedEvent>(OnFuelUsed);
	}

	void OnClick()
	{
		if(levelData.isMultiplayer) {
			Events.instance.Raise(new TriggerMPButtonEvent());
			return;
		}
		if(enabled && levelData.isAllUnlocked) {
			Events.instance.Raise(new ShowUIModalEvent(0.1f));
			// Set before useFuel so the flag is in place whenever the event arrives; OnFuelUsed
			// ignores events while it is false.
			useFuelTriggerdByMe = true;
			FuelManager.Singleton.useFuel();
		}
	}

	private bool useFuelTriggerdByMe = false;

	void OnFuelUsed(FuelUsedEvent e)
	{
		if (!useFuelTriggerdByMe)
			return;
		
		useFuelTriggerdByMe = false;
		// Zero fuel used closes the modal without loading; any positive amount goes on to the
		// delayed transition.
		if (e.usedAmount > 0) {
			StartCoroutine(waitForFeedback());
		} else {
			Events.instance.Raise(new HideUIModalEvent());
		}
	}

	void startTransition()
	{
		// With a SceneFadeInOut present, loading is handed to its fade, and the current scene name
		// and the player car's pose are saved in previewSceneData; without one the level loads
		// directly.
		SceneFadeInOut fadeObject = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
		if(fadeObject) {
			fadeObject.toScene = levelData.toScene;
			fadeObject.showUIBySceneEnding = false;
			fadeObject.setState(SceneFadeInOut.State.SceneEnding);
			fadeObject.alpha = 1;
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			//Save Player position and rotation for the new scene instantiating
			if(GameManager.Player.car != null && GameManager.Player.car.vehicleController != null) {
				GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
				GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
			}
		}else {
			GameManager.LoadLevel(levelData.toScene);
		}
	}

	IEnumerator waitForFeedback()
	{
		yield return new WaitForSeconds(1.0f);
		// Checks are repeated after the wait, since the tile may have been disabled or its data
		// changed meanwhile.
		if (enabled && levelData.isAllUnlocked) {
			startTransition();
			LevelManager.CurrentLevelData = levelData;
		}
	}
}
