/*
 * Builds and animates the end-of-mission screen. RefreshUI reads the player's health, the
 * destruction points and the elapsed time, turns each into a 0..1 bar value, picks which success
 * or failure layout to show, sets the three shields and raises win or lose events. For a success
 * it then works out and credits the star rewards. Bars queued by setProgress are stored in the
 * shared bars dictionary, and the Animation or AnimationFail coroutine later fills them one after
 * another before it shows the restart and confirm buttons. ContinueClick and RestartClick then
 * pass the next scene to SceneFadeInOut.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Meant to be used as one instance per scene: Singleton keeps the first instance that runs Awake
/// or Start. The panel fades in through Update, and RefreshUI is what fills in its content.
/// </summary>
public class MissionResultUI : MonoBehaviour {
	/// <summary>
	/// Inspector-wired references for the whole screen; fields left unset are skipped by the
	/// null-checking helpers at the end of the class.
	/// </summary>
	[System.Serializable]
	public class UI {
		public SuccessResultUI successDamage;
		public SuccessResultUI successTime;
		public SuccessResultUI successSmash;
		public ResultUI failTime;
		public ResultUI failDamage;
		public GameObject containerCash;
		public GameObject containerGold;
		public GameObject containerResearch;
		public UILabel payoutCash;
		public UILabel payoutGold;
		public UILabel payoutResearch;

		public UIPanel wheelOfFortunePanel;

		public GameObject confirmButton;
		public GameObject restartButton;

		/// <summary>
		/// stars and bonusStars are indexed together in the success path, with one slot per star.
		/// </summary>
		public UISprite[] stars;
		public UISprite[] bonusStars;

		/// <summary>
		/// Found at runtime in OnEnable when it is left empty, so it does not need to be assigned
		/// by hand.
		/// </summary>
		[HideInInspector]
		public UIPanel panel;

		public GameObject successShields;
		public GameObject bonusShield;

		/// <summary>
		/// Shows the cash pool bonus percentage; RefreshUI hides it at alpha 0 and Animation shows
		/// it only when the percentage is above zero.
		/// </summary>
		public UILabel cashPoollabel;

		public UIShield[] shields;
		public SharedUI sharedUi;

		/// <summary>
		/// Returns the first shield whose name matches, or null if none does; RefreshUI asks for
		/// "Center", "Left" and "Right", so those entries must exist.
		/// </summary>
		public UIShield getShieldByName(string _name) {
			return shields.FirstOrDefault(s => s.name == _name);
		}
	}

	/// <summary>
	/// Containers and per-goal labels and bars for one result layout; the two disable containers
	/// are switched off when the layout is shown.
	/// </summary>
	[System.Serializable]
	public class ResultUI {
		public GameObject container;
		public GameObject disableContainer;
		public GameObject subContainer;
		public GameObject disableSubContainer;

		public UILabel damageLabel;
		public UILabel timeLabel;
		public UILabel smashLabel;

		public UISprite damageProgress;
		public UISprite timeProgress;
		public UISprite smashProgress;
	
		public GameObject damageBroken;
		public GameObject damageNormal;
	}

	/// <summary>
	/// One medal slot that can show gold, silver, bronze or broken. calc keeps exactly one of the
	/// four active.
	/// </summary>
	[System.Serializable]
	public class UIShield {
		public string name;
		public GameObject goldShield;
		public GameObject silverShield;
		public GameObject bronzeShield;
		public GameObject brokenShield;

		/// <summary>
		/// For higher-is-better goals the value must reach a tier; with reversed set (used for
		/// time), it must stay at or below the tier. Example, reversed with gold 60, silver 90,
		/// bronze 120: a value of 75 fails the gold check, passes the silver one and shows silver.
		/// A value of 130 shows broken.
		/// </summary>
		public void calc(MissionGoal.Goal goal, float value, bool reversed = false) {
			disableAll();
			if (!reversed) {
				if (value >= goal.gold) {
					goldShield.SetActive(true);
				} else if (value >= goal.silver) {
					silverShield.SetActive(true);
				} else if (value >= goal.bronze) {
					bronzeShield.SetActive(true);
				} else {
					brokenShield.SetActive(true);
				}
			} else {
				if (value <= goal.gold) {
					goldShield.SetActive(true);
				} else if (value <= goal.silver) {
					silverShield.SetActive(true);
				} else if (value <= goal.bronze) {
					bronzeShield.SetActive(true);
				} else {
					brokenShield.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Called first by calc so that a shield shown on an earlier call never stays visible next
		/// to the new one.
		/// </summary>
		public void disableAll() {
			goldShield.SetActive(false);
			silverShield.SetActive(false);
			bronzeShield.SetActive(false);
			brokenShield.SetActive(false);
		}
	}

	/// <summary>
	/// Adds the perfect and normal variants that only success layouts have; RefreshUiSuccessPart
	/// detects a success layout by casting to this type.
	/// </summary>
	[System.Serializable]
	public class SuccessResultUI : ResultUI {
		public GameObject timeNormal;
		public GameObject smashNormal;

		public GameObject damagePerfect;
		public GameObject timePerfect;
		public GameObject smashPerfect;
	}

	/// <summary>
	/// Success is only an input value: RefreshUI replaces it with whichever of the three success
	/// variants scored best.
	/// </summary>
	public enum Result {
		Success,
		SuccessDamage,
		SuccessTime,
		SuccessSmash,
		FailByTime,
		FailByDamage,
	}

	/// <summary>
	/// Delays in seconds, used by the Animation and AnimationFail coroutines.
	/// </summary>
	[System.Serializable]
	public class Timing {
		public float showingSuccessUiDelay;
		public float animationDelay = 1;

		public float switchingShieldsDelay = 1;
		public float switchingShieldsBackDelay = 1;
		public float addingStarsDelay = 1;
		public float addingRewardDelay;

		public float showingFailUiDelay = 2;

		/// <summary>
		/// Fill added per second. Example: at 2 and 60 fps a bar gains about 0.033 per frame, so it
		/// reaches 0.5 in about 15 frames.
		/// </summary>
		public float barFillingSpeed = 2;

		public float bonusDelay = 1;
		public float bonusClose = 2;

		public float showingWheelOfFortuneDelay = 5;
		public float spinningWheelOfFortuneDelay = 2;
	}

	[System.Serializable]
	public class Formats {
		public float cameraOrbitSpeed = 10;
		/// <summary>
		/// Alpha changed per frame rather than per second, so the fade length depends on frame
		/// rate: 0.05 takes 20 frames to go from 0 to 1.
		/// </summary>
		public float fadeSpeed = 0.05f;
		public float timeOverride = -1;

		/// <summary>
		/// When true, Start deactivates the object once; RefreshUI runs after something else has
		/// activated it again.
		/// </summary>
		public bool startDisabled = true;
	}

	/// <summary>
	/// Window sprites that can be switched together, plus the rewards object.
	/// </summary>
	[System.Serializable]
	public class SharedUI {
		public UISprite[] windowSprites;
		public GameObject rewards;

		public void SetActiveWindowSprites(bool active) {
			foreach (UISprite spr in windowSprites) {
				spr.gameObject.SetActive(active);
			}
		}
	}

	public static MissionResultUI Singleton {
		get;
		private set;
	}

	public TweenPosition[] feedbackAnimations;

	public int payoutGold;
	public int payoutResearchPoints;

	/// <summary>
	/// Makes sure the startDisabled deactivation in Start happens only once.
	/// </summary>
	private bool disabled;
	/// <summary>
	/// Guards the cash and gold credit so the player is paid at most once per Start.
	/// </summary>
	private bool rewardAdded;

	/// <summary>
	/// Set from outside before RefreshUI: Success, FailByTime or FailByDamage. The three success
	/// variants are chosen inside RefreshUI.
	/// </summary>
	public Result result; 
	public UI ui;

	public Timing timing = new Timing();

	public Formats formats;
	/// <summary>
	/// A value of "garage" is a placeholder that Start replaces with LevelManager's main scene;
	/// continueScene is handled the same way.
	/// </summary>
	public string toScene = "garage";
	public string continueScene = "TheRival";
	/// <summary>
	/// The serialized value is overwritten with the computed reward on every success.
	/// </summary>
	public int payoutCash = 300;

	/// <summary>
	/// Taken from LevelManager.CurrentLevelData in Start when that is not null; RefreshUI needs it
	/// set.
	/// </summary>
	[HideInInspector]
	public LevelData levelData;

	/// <summary>
	/// Chooses the Update fade direction; ContinueClick sets it to false so the panel fades out.
	/// </summary>
	private bool fadein = true;

	/// <summary>
	/// Seconds Animation waits before filling bars; a RankUpEvent raises it to 4 so the rank-up
	/// display can appear first.
	/// </summary>
	public float waitForRankUpInterface = 1f;

	/// <summary>
	/// Bar sprite to target fill, filled by the coroutines in insertion order. It is never cleared,
	/// so a sprite can only be added once: Dictionary.Add throws on a repeated key.
	/// </summary>
	private Dictionary<UISprite, float> bars = new Dictionary<UISprite, float>();

	/// <summary>
	/// Runs before Start, so _wheelOfFortuneUi is already cached when Start calls Refresh on it.
	/// </summary>
	private void Awake()
	{
		if (Singleton == null) Singleton = this;
		if (ui.wheelOfFortunePanel != null) {
			_wheelOfFortuneUi = ui.wheelOfFortunePanel.GetComponentInChildren<WheelOfFortuneUI>();
		}
	}

	/// <summary>
	/// Sets Singleton again in case Awake ran while another instance held it and that instance has
	/// since been cleared.
	/// </summary>
	private void Start() {
		setLabel(ui.payoutResearch, string.Empty);
		if (toScene == "garage") {
			toScene = LevelManager.Singleton.mainScene;
		}
		if (continueScene == "garage") {
			continueScene = LevelManager.Singleton.mainScene;
		}
		if (Singleton == null) Singleton = this;
		if (LevelManager.CurrentLevelData != null) {
			levelData = LevelManager.CurrentLevelData;
		}
		rewardAdded = false;

		// Both buttons are hidden below and only shown once an animation coroutine finishes or a
		// wheel spin ends.
		UIEventListener.Get(ui.confirmButton).onClick += ContinueClick;
		UIEventListener.Get(ui.restartButton).onClick += RestartClick;

		// Deactivating the object here calls OnDisable, which removes the event listeners that
		// OnEnable added.
		if (formats.startDisabled && !disabled) {
			NGUITools.SetActive(this.gameObject, false);
			disabled = true;
		}

		ui.restartButton.SetActive(false);
		ui.confirmButton.SetActive(false);
		if (ui.wheelOfFortunePanel != null) {
			ui.wheelOfFortunePanel.gameObject.SetActive(false);
		}
		if (_wheelOfFortuneUi != null) {
			_wheelOfFortuneUi.Refresh();
		}
	}

	/// <summary>
	/// Alpha starts at 0 so that Update fades the panel in on each enable.
	/// </summary>
	private void OnEnable() {
		if (ui.panel == null)
			ui.panel = GetComponentInChildren<UIPanel>();
		ui.panel.alpha = 0;

		Events.instance.AddListener<RankUpEvent>(OnRankUp);
		Events.instance.AddListener<WheelOfFortuneSpinFinishedEvent>(OnWofSpinFinished);
	}

	/// <summary>
	/// Removes the same two listeners OnEnable adds, so repeated enables do not stack handlers.
	/// </summary>
	private void OnDisable()
	{
		Events.instance.RemoveListener<RankUpEvent>(OnRankUp);
		Events.instance.RemoveListener<WheelOfFortuneSpinFinishedEvent>(OnWofSpinFinished);
	}

	/// <summary>
	/// Only has an effect if it arrives before Animation reaches its rank-up wait.
	/// </summary>
	private void OnRankUp(RankUpEvent e)
	{
		waitForRankUpInterface = 4;
	}

	private void OnWofSpinFinished(WheelOfFortuneSpinFinishedEvent e)
	{
		ui.restartButton.SetActive(true);
		ui.confirmButton.SetActive(true);
	}
	
	/// <summary>
	/// hideUI is handled once per request: it hides the objects SceneFadeInOut lists for pausing,
	/// skipping null entries.
	/// </summary>
	private void Update() {
		if (hideUI) {
			hideUI = false;
			if (SceneFadeInOut.Singleton != null) {
				foreach (GameObject go in SceneFadeInOut.Singleton.UIHideOnPause) {
					if (go == null)
						continue;
					NGUITools.SetActive(go, false);
				}
			}
		}
		// While paused the panel is kept fully transparent and no fading happens.
		if (paused) {
			ui.panel.alpha = 0;
			return;
		}
		if (ui.panel.alpha < 1 && fadein) {
			ui.panel.alpha += formats.fadeSpeed;
		} else if (!fadein && ui.panel.alpha > 0) {
			ui.panel.alpha -= formats.fadeSpeed;
		}
	}

	bool hideUI;

	/// <summary>
	/// Entry point called after the mission ends, with result already set and levelData available.
	/// It orbits the player camera, works out the three bar values, chooses the layout and fills
	/// its labels, then hands off to RefreshUiSuccessPart.
	/// </summary>
	public void RefreshUI()
	{
		ui.cashPoollabel.alpha = 0;
		hideUI = true;
		// Assumes the player car has a CruiseCamera component.
		CruiseCamera cam = GameManager.Player.car.GetComponent<CruiseCamera>();
		cam.state = CruiseCamera.State.Orbit;
		cam.OrbitSpeed = formats.cameraOrbitSpeed;

		int points = 0;
		float time = TimerUI.TotalTime;
		float currentHealthInPercent = 0;
		int totalScore = 0;
		points = TopPanel.Singleton.DestructionPoints;
		// Health stays 0 when the car has no HealthController, so the damage bar and shield fall
		// to their lowest state.
		if (GameManager.Player.car.GetComponent<HealthController>() != null){
			currentHealthInPercent = GameManager.Player.car.GetComponent<HealthController>().currentHealthInPercent;
		}
		
		//Calc damage
		float damagePercentage = Calculator.Map(currentHealthInPercent, levelData.missionGoal.healthGoal.bronze, levelData.missionGoal.healthGoal.gold, 0, 1);// damage state

		//Calc smash
		float clampedPoints = Mathf.Clamp(points, 0, levelData.missionGoal.xpGoal.gold);
		// Points are first clamped to at most the gold target, so points above gold count the same
		// as gold.
		float smashPercentage = Calculator.Map(clampedPoints, levelData.missionGoal.xpGoal.bronze, levelData.missionGoal.xpGoal.gold, 0, 1);// smash state

		//Calc time
		float timePercentage = 1 - Calculator.Map(Calculator.ToSeconds(time), levelData.missionGoal.timeGoal.gold, levelData.missionGoal.timeGoal.bronze, 0, 1);// time state
		// Holds the best value seen so far while the success variant is picked.
		float goal;

		// Picks the goal with the highest bar value; ties keep the earlier goal. Example: damage
		// 0.8, smash 0.6, time 0.9 gives SuccessDamage, smash does not beat 0.8, and time does, so
		// the result is SuccessTime. Time is the last check, so goal is not updated after it.
		if (result == Result.Success) {
			goal = damagePercentage;
			result = Result.SuccessDamage;

			if (goal < smashPercentage) {
				result = Result.SuccessSmash;
				goal = smashPercentage;
			}
			if (goal < timePercentage) {
				result = Result.SuccessTime;
			}
		}

		// Each case puts the winning goal's shield in the centre; health and destruction compare
		// upward and time uses the reversed comparison.
		ResultUI resUi = null;
		switch (result) {
			case Result.SuccessDamage:
				resUi = ui.successDamage;

				setProgress(resUi.damageProgress, damagePercentage);
				setProgress(resUi.timeProgress, timePercentage);
				setProgress(resUi.smashProgress, smashPercentage);

				ui.getShieldByName("Center").calc(levelData.missionGoal.healthGoal, currentHealthInPercent);
				ui.getShieldByName("Left").calc(levelData.missionGoal.timeGoal, time, true);
				ui.getShieldByName("Right").calc(levelData.missionGoal.xpGoal, points);

				Events.instance.Raise(new WinEvent(LevelManager.CurrentLevelData.toScene, LevelManager.CurrentLevelData.sceneOption));

				break;
			case Result.SuccessSmash:
				resUi = ui.successSmash;
				
				setProgress(resUi.smashProgress, smashPercentage);
				setProgress(resUi.timeProgress, timePercentage);
				setProgress(resUi.damageProgress, damagePercentage);
				
				ui.getShieldByName("Left").calc(levelData.missionGoal.healthGoal, currentHealthInPercent);
				ui.getShieldByName("Right").calc(levelData.missionGoal.timeGoal, time, true);
				ui.getShieldByName("Center").calc(levelData.missionGoal.xpGoal, points);

				Events.instance.Raise(new WinEvent(LevelManager.CurrentLevelData.toScene, LevelManager.CurrentLevelData.sceneOption));

				break;
			case Result.SuccessTime:
				resUi = ui.successTime;
				
				setProgress(resUi.timeProgress, timePercentage);
				setProgress(resUi.damageProgress, damagePercentage);
				setProgress(resUi.smashProgress, smashPercentage);
				
				ui.getShieldByName("Left").calc(levelData.missionGoal.healthGoal, currentHealthInPercent);
				ui.getShieldByName("Center").calc(levelData.missionGoal.timeGoal, time, true);
				ui.getShieldByName("Right").calc(levelData.missionGoal.xpGoal, points);

				Events.instance.Raise(new WinEvent(LevelManager.CurrentLevelData.toScene, LevelManager.CurrentLevelData.sceneOption));

				break;
			// Both failure layouts show all three shields as broken whatever the values are, and
			// start AnimationFail instead of the reward animation.
			case Result.FailByDamage:
				resUi = ui.failDamage;

				setProgress(resUi.damageProgress, damagePercentage);
				setProgress(resUi.timeProgress, timePercentage);
				setProgress(resUi.smashProgress, smashPercentage);

				ui.getShieldByName("Center").disableAll();
				ui.getShieldByName("Left").disableAll();
				ui.getShieldByName("Right").disableAll();

				ui.getShieldByName("Center").brokenShield.SetActive(true);
				ui.getShieldByName("Left").brokenShield.SetActive(true);
				ui.getShieldByName("Right").brokenShield.SetActive(true);

				StartCoroutine(AnimationFail());
				Events.instance.Raise(new LoseEvent(Application.loadedLevelName, LevelManager.CurrentLevelData.sceneOption, -1));

				break;
			case Result.FailByTime:
				resUi = ui.failTime;
				
				setProgress(resUi.timeProgress, timePercentage);
				setProgress(resUi.damageProgress, damagePercentage);
				setProgress(resUi.smashProgress, smashPercentage);
				
				ui.getShieldByName("Center").disableAll();
				ui.getShieldByName("Left").disableAll();
				ui.getShieldByName("Right").disableAll();

				ui.getShieldByName("Center").brokenShield.SetActive(true);
				ui.getShieldByName("Left").brokenShield.SetActive(true);
				ui.getShieldByName("Right").brokenShield.SetActive(true);

				StartCoroutine(AnimationFail());
				Events.instance.Raise(new LoseEvent(Application.loadedLevelName, LevelManager.CurrentLevelData.sceneOption, -1));

				break;
		}

		//Show
		setActive(resUi.container, true);
		// Switches the chosen layout on and its disable containers off; the helpers skip any unset
		// references.
		setActive(resUi.subContainer, true);
		setActive(resUi.disableContainer, false);
		setActive(resUi.disableSubContainer, false);
		// The destruction score is shown as ten times the raw points.
		setLabel(resUi.smashLabel, (points * 10).ToString());
		// Arguments are seconds, total minutes and hours, printed in reverse order. Example: 125
		// seconds shows as 00:02:05.
		setLabel(resUi.timeLabel, string.Format("{2:00}:{1:00}:{0:00}", (int)time % 60, (int)time / 60, (int)time / 3600));
		// Health is shown as a truncated percentage, so 0.876 shows as 87%.
		setLabel(resUi.damageLabel, ((int)(currentHealthInPercent * 100)) + "%");

		// The star count comes from this combined score and not from the winning bar value.
		totalScore = levelData.missionGoal.getTotalScore(points, time, currentHealthInPercent);
		RefreshUiSuccessPart(totalScore, resUi, time);
		PauseButton.dontEnable = true;
		// The event's flag is true for every success variant and false for both failure results.
		Events.instance.Raise(new MissionResultUIShownEvent(result != Result.FailByDamage && result != Result.FailByTime));

		// Skipped for levels named exactly "Tutorial" or "Prison Escape"; the analytics further on
		// use Contains instead.
		if (LevelManager.CurrentLevelData.name != "Tutorial" && LevelManager.CurrentLevelData.name != "Prison Escape") {
			Events.instance.Raise(new CheckHintsEvent(HintType.InGame));
		}
	}

	/// <summary>
	/// Setting this also snaps the panel alpha to 0 or 1, so there is no fade on resume.
	/// </summary>
	public bool Paused
	{
		get
		{
			return paused;
		}
		set
		{
			ui.panel.alpha = value ? 0 : 1;
			paused = value;
		}
	}

	bool paused;
	private bool disabledWheelOfFortune = false;
	private WheelOfFortuneUI _wheelOfFortuneUi;

	/// <summary>
	/// For success layouts it computes stars and rewards, credits them, records the best time,
	/// sends analytics and starts Animation. For failure layouts it only raises and reports the
	/// research points, which are still 0 unless set elsewhere.
	/// </summary>
	void RefreshUiSuccessPart(int totalScore, ResultUI state, float time) {
		WaitEndOfFrame();

		// Only in success UI
		SuccessResultUI successResultUI = state as SuccessResultUI;
		if (successResultUI != null) {
			ui.successShields.SetActive(true);
			ui.bonusShield.SetActive(false);
			// gotStars is this run's star count; curStars is the best already saved for this
			// level.
			int gotStars = StarManager.Singleton.getMissionStarsByScore(totalScore);
			int curStars = StarManager.Singleton.getMissionStars(levelData.ID);
			// Base stars for this run are shown right away; the bonus stars are hidden until
			// Animation shows the newly earned ones.
			for (int i = 0; i < ui.stars.Length; i++) {
				setActive(ui.stars[i].gameObject, i < gotStars);
				setActive(ui.bonusStars[i], false);
			}

			// All three payouts are recomputed from scratch, so earlier runs have no effect on
			// them.
			payoutCash = 0;
			payoutGold = 0;
			payoutResearchPoints = 0;

			payoutCash += StarManager.Singleton.getMissionStarCashByStars(gotStars);
			//reward gold only while below 5 stars
			if (curStars < 5)
			{
				// Gold is tied to the saved star count, so a level already at 5 stars gives no
				// gold even when stars are earned again.
				payoutGold += StarManager.Singleton.getMissionStarGoldByStars(gotStars);
			}
			payoutResearchPoints += StarManager.Singleton.getMissionStarResearchPointsByStars(gotStars);

			// The labels show only the base star rewards; the new-star cash and the cash pool
			// bonus added below appear later when Animation updates the labels.
			setLabel(ui.payoutCash, payoutCash.ToString());
			setLabel(ui.payoutGold, payoutGold.ToString());
			
			//reward cash for every new star collected
			payoutCash += StarManager.Singleton.getCashPerNewStars(curStars, gotStars);

			// The saved star count only goes up, never down. The extra cash added just above comes
			// from the old and new star counts.
			if (curStars < gotStars) {
				StarManager.Singleton.setMissionStars(levelData.ID, gotStars);
			}

			// Stores the run time as the best time when it is faster or when no time is stored
			// yet, with 0 meaning none.
			if (LevelManager.CurrentLevelData.missionTime > time || LevelManager.CurrentLevelData.missionTime == 0) {
				LevelManager.CurrentLevelData.missionTime = time;
			}

			// Read before the pool is reduced, so Animation shows the percentage that applied to
			// this payout.
			int currentCashPoolInPercent = LevelManager.CurrentLevelData.currentCashPoolInPercent;

			// The pool reward is computed from the cash total so far and then added to it.
			payoutCash += LevelManager.CurrentLevelData.getCashPoolRward(payoutCash);

			// The whole cash payout, bonus included, is taken out of the level's cash pool.
			LevelManager.CurrentLevelData.currentCashPool -= payoutCash;
			
			if (!rewardAdded) {
				rewardAdded = true;
				GameManager.Player.cash += payoutCash;
				GameManager.Player.gold += payoutGold;
			}

			// Research points are raised as an event instead of being added to the player
			// directly.
			Events.instance.Raise(new AddResearchPointsEvent(payoutResearchPoints));

			// In the analytics calls, Source "1", "2" and "3" go with the cash, gold and research
			// amounts and their player totals; a call is sent only when that amount is above zero.
			if (levelData.name.Contains("Tutorial")) {
				if (payoutCash > 0) {
					RGAnalytics.SendEvent("FTUE", "Intro_Mission_Complete1", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
						"Source", "1", payoutCash.ToString(), GameManager.Player.cash.ToString());
				}
				if (payoutGold > 0) {
					RGAnalytics.SendEvent("FTUE", "Intro_Mission_Complete1", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
						"Source", "2", payoutGold.ToString(), GameManager.Player.gold.ToString());
				}
				if (payoutResearchPoints > 0) {
					RGAnalytics.SendEvent("FTUE", "Intro_Mission_Complete1", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
						"Source", "3", payoutResearchPoints.ToString(), GameManager.Player.researchPoints.ToString());
				}
			} else if (levelData.name.Contains("Prison Escape")) {
				if (payoutCash > 0) {
					RGAnalytics.SendEvent("FTUE", "Intro_Mission_Complete2", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Player.researchPoints.ToString(), string.Empty, string.Empty, string.Empty, string.Empty,
						"Source", "1", payoutCash.ToString(), GameManager.Player.cash.ToString());
				}
				if (payoutGold > 0) {
					RGAnalytics.SendEvent("FTUE", "Intro_Mission_Complete2", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Player.researchPoints.ToString(), string.Empty, string.Empty, string.Empty, string.Empty,
						"Source", "2", payoutGold.ToString(), GameManager.Player.gold.ToString());
				}
				if (payoutResearchPoints > 0) {
					RGAnalytics.SendEvent("FTUE", "Intro_Mission_Complete2", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Player.researchPoints.ToString(), string.Empty, string.Empty, string.Empty, string.Empty,
						"Source", "3", payoutResearchPoints.ToString(), GameManager.Player.researchPoints.ToString());
				}
			}
			else {
				string time_str = Calculator.ToTime(time, "{0:00}:{1:00}:{2:00}");
				// A time of exactly 0 is reported with placeholder dashes instead of a formatted
				// time.
				if (time == 0) {
					time_str = "- - : - - : - -";
				}
				if (payoutCash > 0) {
					RGAnalytics.SendEvent("Race_End", levelData.name, "Mission_Complete", string.Empty, levelData.overallTime, time_str, string.Empty + payoutResearchPoints, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
						"Source", "1", payoutCash.ToString(), GameManager.Player.cash.ToString());
				}
				if (payoutGold > 0) {
					RGAnalytics.SendEvent("Race_End", levelData.name, "Mission_Complete", string.Empty, levelData.overallTime, time_str, string.Empty + payoutResearchPoints, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
						"Source", "2", payoutGold.ToString(), GameManager.Player.gold.ToString());
				}
				if (payoutResearchPoints > 0) {
					RGAnalytics.SendEvent("Race_End", levelData.name, "Mission_Complete", string.Empty, levelData.overallTime, time_str, string.Empty + payoutResearchPoints, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
						"Source", "3", payoutResearchPoints.ToString(), GameManager.Player.researchPoints.ToString());
				}
			}
			// gotStars > curStars decides whether Animation runs the new-star and bonus-shield
			// sequence.
			StartCoroutine(Animation(gotStars > curStars, curStars, gotStars, payoutCash, payoutGold, payoutResearchPoints, currentCashPoolInPercent));
		} else {
			// Failure path: nothing is credited and no stars are saved; only research points are
			// raised and reported, with the analytics event "Mission_Failed".
			Events.instance.Raise(new AddResearchPointsEvent(payoutResearchPoints));

			setLabel(ui.payoutResearch, payoutResearchPoints.ToString());

			string time_str = Calculator.ToTime(time, "{0:00}:{1:00}:{2:00}");
			if (time == 0) {
				time_str = "- - : - - : - -";
			}

			if (payoutCash > 0) {
				RGAnalytics.SendEvent("Race_End", levelData.name, "Mission_Failed", string.Empty, levelData.overallTime, time_str, string.Empty + payoutResearchPoints, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
					"Source", "1", payoutCash.ToString(), GameManager.Player.cash.ToString());
			}
			if (payoutGold > 0) {
				RGAnalytics.SendEvent("Race_End", levelData.name, "Mission_Failed", string.Empty, levelData.overallTime, time_str, string.Empty + payoutResearchPoints, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
					"Source", "2", payoutGold.ToString(), GameManager.Player.gold.ToString());
			}
			if (payoutResearchPoints > 0) {
				RGAnalytics.SendEvent("Race_End", levelData.name, "Mission_Failed", string.Empty, levelData.overallTime, time_str, string.Empty + payoutResearchPoints, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
					"Source", "3", payoutResearchPoints.ToString(), GameManager.Player.researchPoints.ToString());
			}
		}
	}

	IEnumerator WaitEndOfFrame() {
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Runs the success reveal: fixed delay, rank-up wait, bar filling, then either the new-star
	/// sequence or the final payouts straight away, and finally the buttons and the finished event.
	/// </summary>
	IEnumerator Animation(bool newStars, int curStars, int gotStars, int cash, int gold, int researchReward, int currentCashPoolInPercent) {
		setLabel(ui.payoutResearch, researchReward.ToString());

		yield return new WaitForSeconds(timing.animationDelay);

		yield return new WaitForSeconds(waitForRankUpInterface);
		
		// Bars fill one at a time in dictionary order; each loop stops at its target or at 1, and
		// there is an extra frame between bars.
		foreach (KeyValuePair<UISprite, float> kv in bars) {
			while (kv.Key.fillAmount < kv.Value && kv.Key.fillAmount < 1) {
				kv.Key.fillAmount = Mathf.Clamp(kv.Key.fillAmount + timing.barFillingSpeed * Time.deltaTime, 0, kv.Value);
				yield return null;
			}
			yield return null;
		}

		if (newStars) {
			yield return new WaitForSeconds(timing.switchingShieldsDelay);
			//show success shields
			ui.successShields.SetActive(true);

			yield return new WaitForSeconds(timing.addingStarsDelay);
			//show stars
			for (int i = 0; i < ui.bonusStars.Length; i++) {
				// Only the slots between the old and new star counts switch from the normal to the
				// bonus star. Example: curStars 1 and gotStars 3 changes slots 1 and 2.
				if (i >= curStars && i < gotStars) {
					setActive(ui.bonusStars[i], true);
					setActive(ui.stars[i], false);
				}
			}
			yield return new WaitForSeconds(timing.addingRewardDelay);

			// Both branches finish by showing the final cash and gold totals, with the pool bonus
			// already included in cash.
			ui.cashPoollabel.alpha = currentCashPoolInPercent > 0 ? 1 : 0;
			ui.cashPoollabel.text = string.Format("+{0}%", currentCashPoolInPercent);
			//show new payouts
			setLabel(ui.payoutCash, cash.ToString());
			setLabel(ui.payoutGold, gold.ToString());

			yield return new WaitForSeconds(timing.switchingShieldsBackDelay);

			//show bonus shields
			yield return new WaitForSeconds(timing.bonusDelay);
			ui.bonusShield.SetActive(true);
			yield return new WaitForSeconds(timing.bonusClose);
		} else {
			ui.cashPoollabel.alpha = currentCashPoolInPercent > 0 ? 1 : 0;
			ui.cashPoollabel.text = string.Format("+{0}%", currentCashPoolInPercent);
			//show new payouts
			setLabel(ui.payoutCash, cash.ToString());
			setLabel(ui.payoutGold, gold.ToString());
		}

		// Here the buttons become clickable on the success path; OnWofSpinFinished can also show
		// them.
		ui.restartButton.SetActive(true);
		ui.confirmButton.SetActive(true);

		Events.instance.Raise(new MissionResultUIAnimationFinishedEvent());
	}

	/// <summary>
	/// Failure reveal: the same bar filling as Animation but with no rank-up wait and no reward
	/// steps.
	/// </summary>
	IEnumerator AnimationFail() {
		yield return new WaitForSeconds(timing.animationDelay);

		foreach (KeyValuePair<UISprite, float> kv in bars) {
			while (kv.Key.fillAmount < kv.Value && kv.Key.fillAmount < 1) {
				kv.Key.fillAmount = Mathf.Clamp(kv.Key.fillAmount + timing.barFillingSpeed * Time.deltaTime, 0, kv.Value);
				yield return null;
			}
			yield return null;
		}

		ui.restartButton.SetActive(true);
		ui.confirmButton.SetActive(true);
		Events.instance.Raise(new MissionResultUIAnimationFinishedEvent());
	}

	/// <summary>
	/// Restarts by making the current scene the destination and then running the normal continue
	/// path.
	/// </summary>
	void RestartClick(GameObject go) {
		// a replay button can detect the click too.
		if (ui.restartButton.GetComponent<UIReplayButton>() != null) {
			return;
		}
		// Calling ContinueClick with null skips its continueScene override, so a restart always
		// reloads this scene.
		toScene = Application.loadedLevelName;
		ContinueClick(null);
	}
	
	/// <summary>
	/// Starts the fade-out and hands the destination to SceneFadeInOut; without a SceneFadeInOut in
	/// the scene only the panel fade-out happens.
	/// </summary>
	void ContinueClick(GameObject go) {
		fadein = false;

		SceneFadeInOut fade = (SceneFadeInOut) FindObjectOfType(typeof(SceneFadeInOut));

		if (fade) {
			// Only do this automatically if the current level is not fin. 
			if(ObscuredPrefs.GetInt(continueScene+"_Completed") == 0 && go != null) {
				// On a real confirm click, the player is sent to continueScene while its
				// completion flag in ObscuredPrefs is 0, which is also the result when the key
				// does not exist yet.
				toScene = continueScene;
			}

			fade.toScene = toScene;
			fade.showUIBySceneEnding = false;

			if (levelData.name.Contains("Tutorial")) {
				RGAnalytics.SendEvent("FTUE", "Main_Nav1", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
					string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			} else if (levelData.name.Contains("Prison Escape")) {
				RGAnalytics.SendEvent("FTUE", "Main_Nav2", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
					string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			// Setting the state comes last so the destination and the UI flag are already set when
			// the scene-ending fade starts.
			fade.setState(SceneFadeInOut.State.SceneEnding);
		}
	}

	#region Helper functions

	/// <summary>
	/// Null-tolerant helpers, so unassigned inspector fields in a layout are skipped instead of
	/// throwing.
	/// </summary>
	void setActive(GameObject go, bool value) {
		if(go != null)
			NGUITools.SetActive(go, value);
	}
	
	void setActive(UISprite go, bool value) {
		if (go != null)
			NGUITools.SetActive(go.gameObject, value);
	}
	
	void setLabel(UILabel go, string text) {
		if (go != null)
			go.text = text;
	}

	/// <summary>
	/// Resets the bar to empty and queues its clamped target for the coroutines; the bar shows
	/// nothing until Animation or AnimationFail fills it.
	/// </summary>
	void setProgress(UISprite go, float fill) {
		if (go == null)
			return;
		go.fillAmount = 0;
		fill = Mathf.Clamp(fill, 0, 1);
		bars.Add(go, fill);
	}

	#endregion

}
