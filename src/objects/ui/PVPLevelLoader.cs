/*
 * Starts a random PVP race when clicked. It checks the network, picks a level and sends analytics,
 * then spends fuel either at once or after the player confirms a "fuel" dialog. A FuelUsedEvent
 * for this object arms a short unscaled delay in Update. After the delay, Update records race
 * counters, hides the dialog and runs the optional ad. Once the ad reports done, or there is no ad
 * component, the scene fade transition starts and LevelManager.CurrentLevelData is set. Update
 * moves through _start, _start_ad and showingAd in that order, and _not_enough_fuel halts it.
 */
using System.Collections;
using ZalreLia.Utilities;
using UnityEngine;

public class PVPLevelLoader : MonoBehaviour
{
	private ShowAdAction adAction;

	public bool showAd;

	public bool fadeAfterTriggeringAd;

	private LevelData levelData;

	private Dialog currentDialog;

	private bool showingAd;

	/// <summary>
	/// Static, so one counter is shared by every loader and kept across scene loads. Awake uses it
	/// to show an ad only on some loads.
	/// </summary>
	public static int currentSkipeAdCount;

	/// <summary>
	/// Set once fuel is spent, so later confirmations of the fuel dialog are ignored.
	/// </summary>
	private bool _used;

	private bool _start;

	private bool _not_enough_fuel;

	/// <summary>
	/// Accumulates unscaled time, so the delay still elapses while the game's time scale is paused.
	/// </summary>
	private float _time_spent;

	public int skipeAdCount = 3;

	public float _delay = 0.5f;

	private bool _start_ad;

	private bool faderTriggered;

	/// <summary>
	/// Raised by OnClick when no network is available.
	/// </summary>
	private UIShowDialogEvent InternetReachabilityDialog = new UIShowDialogEvent("internet_reachability", "OOPS!", "YOU ARE NOT CONNECTED TO THE INTERNET. RECONNECT TO PLAY PVP RACES OR PLAY CAMPAIGN MISSIONS OFFLINE.", string.Empty, string.Empty, true, "OK!", false, string.Empty, string.Empty, 0f, true);

	private void Awake()
	{
		// Example with skipeAdCount 3 and a counter starting at 0: the first three loads raise it
		// to 1, 2 and 3 and skip the ad; the fourth resets it to 0 and keeps the ad. A count of 0
		// disables skipping.
		if (showAd && skipeAdCount != 0)
		{
			if (currentSkipeAdCount >= skipeAdCount)
			{
				currentSkipeAdCount = 0;
			}
			else
			{
				currentSkipeAdCount++;
				showAd = false;
			}
		}
		// When the ad is skipped, showAd is false, so neither the dialog listener nor the fuel
		// dialog is used and OnClick spends fuel directly.
		if (showAd)
		{
			adAction = base.gameObject.GetComponent<ShowAdAction>();
		}
	}

	private void OnEnable()
	{
		Events.instance.AddListener<FuelUsedEvent>(OnFuelUsed);
		if (showAd)
		{
			Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
		}
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<FuelUsedEvent>(OnFuelUsed);
		if (showAd)
		{
			Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
		}
	}

	private void OnUIDialogAction(UIDialogActionEvent e)
	{
		// Reacts only to the dialog with ID "fuel" that OnClick raises. The dialog is stored so
		// Update can wait for it to hide before the ad starts.
		if (e.sender.ID != "fuel" || _used)
		{
			return;
		}
		if (!showAd)
		{
			return;
		}
		switch (e.action)
		{
		case UIDialogActionEvent.Action.Confirm:
			currentDialog = e.sender;
			FuelManager.Singleton.useFuel(base.gameObject);
			break;
		case UIDialogActionEvent.Action.Cancel:
			break;
		}
	}

	private void OnFuelUsed(FuelUsedEvent e)
	{
		// FuelManager raises this event for every caller, so only spends requested with this
		// GameObject are handled.
		if (e.usedByObject != base.gameObject)
		{
			return;
		}
		// A non-positive amount means the fuel could not be spent. The modal raised in OnClick is
		// hidden, and Update stays halted until a later successful spend clears the flag.
		if (e.usedAmount > 0)
		{
			_start = true;
			_used = true;
			_not_enough_fuel = false;
		}
		else
		{
			Events.instance.Raise(new HideUIModalEvent());
			_not_enough_fuel = true;
		}
	}

	private void HideDialog()
	{
		if (currentDialog)
		{
			currentDialog.hide();
		}
	}

	private void Update()
	{
		if (_not_enough_fuel)
		{
			return;
		}
		// With the default _delay of 0.5 at 60 frames per second, about 30 frames pass here before
		// the next stage runs.
		if (_start && _time_spent < _delay)
		{
			_time_spent += Time.unscaledDeltaTime;
			return;
		}
		if (_start)
		{
			EventTrackingManager.FuseEventTracking.RegisterPlayMultiplayerModeEvent();
			EventTrackingManager.FuseEventTracking.NumberOfRacesInSession++;
			if (PVPSeasonManager.Singleton && PVPSeasonManager.Singleton.enabled && PVPSeasonManager.Singleton.isSeasonActive)
			{
				EventTrackingManager.FuseEventTracking.SeasonRacesSinceInstall++;
				EventTrackingManager.FuseEventTracking.TotalNumberOfSeasonRaces++;
			}
			HideDialog();
			_start = false;
			_start_ad = true;
			return;
		}
		if (_start_ad)
		{
			// With a confirmed dialog, the ad waits until that dialog reports hidden; with no
			// dialog it starts at once.
			if (currentDialog)
			{
				if (currentDialog.IsHidden())
				{
					Debug.LogError("HIDDEN");
					showingAd = true;
					_start_ad = false;
					if (adAction)
					{
						adAction.Enter();
					}
				}
			}
			else
			{
				showingAd = true;
				_start_ad = false;
				if (adAction)
				{
					adAction.Enter();
				}
			}
		}
		// faderTriggered makes the fade run only once.
		if (showingAd && fadeAfterTriggeringAd && !faderTriggered)
		{
			fadeIn();
		}
		// A missing ShowAdAction counts as done, so without an ad the transition starts in the
		// same frame the ad stage begins.
		bool adDone = adAction == null || adAction.isDone;
		if (showingAd)
		{
			if (adDone)
			{
				showingAd = false;
				startTransition();
				LevelManager.CurrentLevelData = levelData;
			}
		}
	}

	private void fadeIn()
	{
		faderTriggered = true;
		// The fader is searched for in the scene on each call; if none exists, only the flag is
		// set.
		SceneFadeInOut sceneFadeInOut = (SceneFadeInOut)Object.FindObjectOfType(typeof(SceneFadeInOut));
		if (sceneFadeInOut)
		{
			sceneFadeInOut.Fadein();
			sceneFadeInOut.alpha = 1f;
		}
	}

	/// <summary>
	/// Waits one second of scaled time, then does the same transition as Update and also selects a
	/// zone on FuseManager by name.
	/// </summary>
	private IEnumerator waitForFeedback()
	{
		yield return new WaitForSeconds(1f);
		startTransition();
		LevelManager.CurrentLevelData = levelData;
		FuseManager.Singleton.selectZoneByName("MULTIPLAYER_ENTER");
	}

	private void startTransition()
	{
		// With a fader in the scene, it is given the target scene and put into SceneEnding. The
		// scene being left is recorded, along with the car's position and rotation when the player
		// has a car with a vehicle controller. Without a fader, the level is loaded directly.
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
			Debug.LogError("hhh");
			GameManager.LoadLevel(levelData.toScene);
		}
	}

	private void OnClick()
	{
		// Without a network, only the dialog is raised and no fuel is touched.
		if (!Util.IsNetworkAvailable())
		{
			Debug.LogError("No Network Connection!!");
			Events.instance.Raise(InternetReachabilityDialog);
			return;
		}
		levelData = LevelManager.Singleton.getRandomNextPVPLevel();
		// A null level returns before the modal is raised, so the UI stays usable.
		if (levelData == null)
		{
			return;
		}
		// Analytics are sent only for PVP levels after the tutorial is completed. The mode selects
		// the label and where the rank name comes from.
		if (levelData.isPVP && GameManager.Player.CurrentTutorial == Player.Tutorials.Completed)
		{
			if (PVPLocalData.PVPSelectedMode == PVPLocalData.PVPMode.CASUAL)
			{
				RGAnalytics.SendEvent("Multiplayer_Race_Start", levelData.timesPlayed.ToString(), "Casual", CupManager.Singleton.data.GetCupData(CupManager.Singleton.playerData.position).name, string.Empty, CupManager.Singleton.playerData.score.ToString(), string.Empty, PlayerLocalData.Name, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			else if (PVPLocalData.PVPSelectedMode == PVPLocalData.PVPMode.SEASON)
			{
				RGAnalytics.SendEvent("Multiplayer_Race_Start", levelData.timesPlayed.ToString(), "Season", PVPSeasonManager.Singleton.seasonRanks.currentRank.name, EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount.ToString(), CupManager.Singleton.playerData.score.ToString(), string.Empty, PlayerLocalData.Name, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
		}
		// The modal blocks input until the fuel result arrives; OnFuelUsed hides it again on
		// failure.
		Events.instance.Raise(new ShowUIModalEvent(0.1f));
		if (showAd)
		{
			UIShowDialogEvent f = new UIShowDialogEvent("fuel", "Fuel", "Replay costs " + FuelManager.Singleton.costPerLevel + "fuel", "Sprite_Mission_Character01", "[Character Name]", true, "Go!", true, "Cancel", string.Empty, 1f, false);
			Events.instance.Raise(f);
		}
		else
		{
			FuelManager.Singleton.useFuel(base.gameObject);
		}
	}
}
