/*
 * Runs the results screen at the end of a boss race. show takes results already ordered by
 * ResultsData.add and finds the local player's row. It then fills the big finish panel with time,
 * score and rewards, credits cash and gold, and raises one win or loss event. While canShow is
 * set, Update fades the panel in, sends one leaderboard position request after a delay, and
 * returns to the garage if that request fails. The first position response stores the starting cup
 * and score; a response after the race starts the Animation coroutine that fills the cup progress
 * bar. The next button, or the end of the delay when there is no button, opens showOverview, which
 * builds the ranking grid.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossResultUI : MonoBehaviour
{
	public GameObject finishBig;
	public GameObject[] finishBigNumbers;
	public UILabel finishBigPlayerName;
	public Text txt_finishBigPlayerName;
	public UILabel finishBigTime;
	public UILabel finishBigBestTime;
	public UILabel racePointsNew;
	public UILabel racePointsBest;
	public UILabel finishBigGold;
	public UILabel finishBigCash;
	public UILabel finishBigResearch;
	public GameObject overviewGameObject;
	public UIGrid rankGrid;
	public GameObject uiRaceRankListItemPrefab;
	public UIPanel panel;
	public UILabel cashPoollabel;
	public UISprite loadingIcon;

	/// <summary>
	/// Assigned in Awake, so if several instances wake, the last one to do so is the one returned.
	/// </summary>
	public static BossResultUI Singleton { get; private set; }

	/// <summary>
	/// Gates both the panel fade-in and the timed position request in Update; showOverview clears
	/// it, which stops both.
	/// </summary>
	private bool canShow;
	private LevelData levelData;

	/// <summary>
	/// Widgets of the cup progress display; IsRankingDataLoaded shows or hides every one of them
	/// except infoGo.
	/// </summary>
	[Serializable]
	public class CupInfoUI
	{
		public GameObject infoGo;
		public UISprite currentCup;
		public UISprite nextCup;
		public UISprite progressBarBackground;
		public UISprite progressBarCurrent;
		public UISprite progressBarNew;
		public UILabel score;
		public UILabel change;
	}
	public CupInfoUI cupInfoUI = new CupInfoUI();

	private bool rankingDataLoaded = false;
	private bool dailyChallengeGridShown = false;
	private bool animationFinished = false;
	public GameObject nextButton;
	public UIPanel wheelOfFortunePanel;
	private WheelOfFortuneUI _wheelOfFortuneUi;
	public GameObject dailyChallengeGrid;

	[Serializable]
	public class ResultsData
	{
		public List<ResultData> results = new List<ResultData>();
		
		public void Clear()
		{
			results.Clear();
		}
		
		/// <summary>
		/// Appends one racer, then rebuilds the list with finishers first by ascending time and
		/// non-finishers after them by descending distance. Example: times 50, -1 at distance 300,
		/// 42, and -1 at distance 500 end up ordered 42, 50, then the 500 racer, then the 300
		/// racer.
		/// </summary>
		public void add(string _playerName,
		                string _uniqueIdentifier,
		                float _finishTime,
		                float _bestLapTime,
		                int _racePoints,
		                float _distance,
		                string _carName,
		                string _carTier,
		                int _carPower,
		                Texture2D _profileTexture)
		{
			results.Add(new ResultData(_playerName,
			                           _uniqueIdentifier,
			                           _finishTime,
			                           _bestLapTime,
			                           _racePoints,
			                           _distance,
			                           _carName,
			                           _carTier,
			                           _carPower,
			                           _profileTexture));
			
			// A finishTime of -1 marks a racer who did not finish; every other value counts as a
			// finish time.
			List<ResultData> results1 = results.Where(rd => rd.finishTime != -1f).OrderBy(rd => rd.finishTime).ToList();
			// The field now holds only the non-finishers, farthest first, and the loop appends
			// them behind the timed finishers.
			results = results.Where(rd => rd.finishTime == -1f).OrderByDescending(rd => rd.distance).ToList();
			foreach (ResultData item in results)
			{
				if (item.finishTime == -1f)
				{
					results1.Add(item);
				}
			}
			// The field is given a new list object, so any reference taken to the previous list
			// keeps the old order.
			results = results1;
		}
	}

	/// <summary>
	/// One racer's row; show and the grid read finishTime -1 as a did-not-finish result, shown as
	/// DNF.
	/// </summary>
	[Serializable]
	public class ResultData
	{
		public string playerName;
		public string uniqueIdentifier;
		public float finishTime;
		public float bestLapTime;
		public int racePoints;
		public float distance;
		public string carName;
		public string carTier;
		public int carPower;
		public Texture2D profileTexture;

		public ResultData(string _playerName,
		                  string _uniqueIdentifier,
		                  float _finishTime,
		                  float _bestLapTime,
		                  int _racePoints,
		                  float _distance,
		                  string _carName,
		                  string _carTier,
		                  int _carPower,
		                  Texture2D _profileTexture)
		{
			playerName = _playerName;
			finishTime = _finishTime;
			bestLapTime = _bestLapTime;
			racePoints = _racePoints;
			distance = _distance;
			carName = _carName;
			carTier = _carTier;
			carPower = _carPower;
			profileTexture = _profileTexture;
			uniqueIdentifier = _uniqueIdentifier;
		}
	}
	private ResultsData _data = new ResultsData();

	/// <summary>
	/// Leaderboard score captured from the first position response; Animation subtracts it from the
	/// post-race score to get the shown change.
	/// </summary>
	private int startingScore = -1; 
	public float waitSecondsForResponse = 5.0f;
	private float overviewDelay = 8.0f;
	/// <summary>
	/// Starts equal to overviewDelay so Update does not fade anything until show resets it to zero.
	/// Alpha grows by the same real delta time, so the panel is fully opaque after about one second
	/// of the eight.
	/// </summary>
	private float currentOverviewDelay = 8.0f;
	private float _time_spent = 0f;
	/// <summary>
	/// Seconds of unscaled time Update waits, once canShow is set, before sending the position
	/// request.
	/// </summary>
	private float _cup_data_request_delay = 5.0f;
	/// <summary>
	/// False while a position response should be stored as the starting state; set once a request
	/// goes out after the race, so the next response runs the animation instead.
	/// </summary>
	private bool finishedRace;

	private List<UIRaceRankListItem> rankItems = new List<UIRaceRankListItem>();

	public float wheelSpinDelay = 2.0f;
	/// <summary>
	/// Fill amount added per second in Animation; a full bar takes 2.5 seconds.
	/// </summary>
	private float progressBarFillingSpeed = 0.4f;

	private int playerNewScore;
	private int playerBestScore;
	private int playerRank;
	private int payoutCashForRGA;
	private int payoutGoldForRGA;
	private int payoutRPForRGA;
	private float startingPosition;
	/// <summary>
	/// Set when the player's row index is 5 or more; showOverview then shifts the grid's panel so
	/// lower rows are visible.
	/// </summary>
	private bool isLooser = false;
	private bool overviewIsShown = false;
	private bool adPreloadTriggered = false;
	private bool winLoseEventIsTriggerd = false;
	private bool newCupDataIsRequested = false;
	private Cup startingCup;
	/// <summary>
	/// Seconds Animation waits before it starts filling the bar.
	/// </summary>
	private float animationDelay;

	private List<UIWidget> dailyChallengeWidgets = new List<UIWidget>();

	void Awake()
	{
		Singleton = this;
		// The wheel component is looked up here so Start can refresh it and show can check it.
		if (wheelOfFortunePanel != null)
			_wheelOfFortuneUi = wheelOfFortunePanel.GetComponentInChildren<WheelOfFortuneUI>();
	}

	// Use this for initialization
	void Start()
	{
		// levelData is read by NextClick and by the reward step in show, so those need a current
		// level.
		if (LevelManager.CurrentLevelData != null)
			levelData = LevelManager.CurrentLevelData;

		hide();
		// Hides the cup widgets until a position response switches them back on.
		IsRankingDataLoaded = false;

		if (wheelOfFortunePanel != null)
		{
			wheelOfFortunePanel.gameObject.SetActive(false);
			if (_wheelOfFortuneUi != null)
				_wheelOfFortuneUi.Refresh();
		}
	}
	
	void OnEnable()
	{
		if (nextButton)
		{
			UIEventListener.Get(nextButton).onClick += NextClick;
		}

		// Each subscription made here is removed in OnDisable, so a disabled screen gets no
		// position responses, boss finish events or wheel results.
		CupManager.PlayerPositionRequestEvent += PlayerPositionRequestDone;
		Events.instance.AddListener<AIBossFinishEvent>(OnAIBossFinished);

		if (wheelOfFortunePanel != null)
			Events.instance.AddListener<WheelOfFortuneCompletedEvent>(OnWheelOfFortuneCompleted);
	}

	void OnDisable()
	{
		if (nextButton)
		{
			UIEventListener.Get(nextButton).onClick -= NextClick;
		}

		CupManager.PlayerPositionRequestEvent -= PlayerPositionRequestDone;
		Events.instance.RemoveListener<AIBossFinishEvent>(OnAIBossFinished);

		if (wheelOfFortunePanel != null)
			Events.instance.RemoveListener<WheelOfFortuneCompletedEvent>(OnWheelOfFortuneCompleted);
	}

	public bool DailyChallengeGridShown 
	{
		get { return dailyChallengeGridShown; }
		// Works with the end of Animation: whichever of the two finishes last turns the next
		// button on.
		set 
		{
			if (value && animationFinished)
			{
				if (nextButton)
				{
					nextButton.SetActive(true);
				}
			}
			
			dailyChallengeGridShown = value;
		}
	}

	public bool IsRankingDataLoaded 
	{
		get { return rankingDataLoaded; }
		// Touches each cup widget without a null check, so all seven must be assigned before Start
		// runs.
		set 
		{
			cupInfoUI.currentCup.gameObject.SetActive(value);
			cupInfoUI.nextCup.gameObject.SetActive(value);
			cupInfoUI.progressBarBackground.gameObject.SetActive(value);
			cupInfoUI.progressBarCurrent.gameObject.SetActive(value);
			cupInfoUI.progressBarNew.gameObject.SetActive(value);
			cupInfoUI.change.gameObject.SetActive(value);
			cupInfoUI.score.gameObject.SetActive(value);

			rankingDataLoaded = value; 
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (canShow)
		{
			if (currentOverviewDelay < overviewDelay)
			{
				// Real delta time keeps the fade running while the game is paused.
				currentOverviewDelay += GameManager.Pause.realDeltaTime;
				panel.alpha += GameManager.Pause.realDeltaTime;
			}
			else 
			{
				// With no next button the overview opens by itself once the delay ends;
				// showOverview clears canShow, so this happens once.
				if (!nextButton)
				{
					showOverview();
				}
			}

			// After the delay one request is sent if cup player data exists; newCupDataIsRequested
			// is set either way, so the request is never retried.
			if (!newCupDataIsRequested)
			{        
				if (_time_spent < _cup_data_request_delay)
					_time_spent += Time.unscaledDeltaTime;
				else
				{
					if (CupManager.Singleton != null && CupManager.Singleton.playerData != null)
					{
						CupManager.Singleton.playerPositionRequest();
						finishedRace = true;
					}
				      
					newCupDataIsRequested = true;
				}
			}
			else
			{
				// After the request, a failure flag on the cup manager ends the screen by
				// returning to the garage.
				if (CupManager.Singleton == null || !CupManager.Singleton.requestFailed)
				{
					// do nothing
				}
				else
				{
					AsyncManager.Singleton.ReturnToGarage();
					return;
				}
			}

		}
		// Spins the loading icon at 50 degrees per second of real time while it and the finish
		// panel are both visible.
		if (loadingIcon.gameObject.activeInHierarchy && finishBig.activeInHierarchy)
		{
			loadingIcon.transform.eulerAngles -= Vector3.forward*GameManager.Pause.realDeltaTime*50.0f;
		}
	}

	/// <summary>
	/// Sends one analytics event for each reward currency paid above zero; the event family and
	/// fields depend on tutorial state and PVP mode. It then opens the overview.
	/// </summary>
	void NextClick(GameObject go)
	{
		// Empty when there is no cup manager or player data; otherwise the name of the cup for the
		// player's position.
		string cupName = CupManager.Singleton != null && CupManager.Singleton.playerData != null ? CupManager.Singleton.data.GetCupData(CupManager.Singleton.playerData.position).name : string.Empty;
		if (GameManager.Player.CurrentTutorial != Player.Tutorials.Completed)
		{
			if (payoutCashForRGA > 0)
			{
				RGAnalytics.SendEvent("FTUE_M", "Intro_Race_End1", cupName, racePointsNew.text, cupInfoUI.score.text, finishBigBestTime.text, finishBigTime.text, PlayerLocalData.Name, (playerRank + 1).ToString(), "8", "", "Source", "1", payoutCashForRGA.ToString(), GameManager.Player.cash.ToString());
			}
			if (payoutGoldForRGA > 0)
			{
				RGAnalytics.SendEvent("FTUE_M", "Intro_Race_End1", cupName, racePointsNew.text, cupInfoUI.score.text, finishBigBestTime.text, finishBigTime.text, PlayerLocalData.Name, (playerRank + 1).ToString(), "8", "", "Source", "2", payoutGoldForRGA.ToString(), GameManager.Player.gold.ToString());
			}
			if (payoutRPForRGA > 0)
			{
				RGAnalytics.SendEvent("FTUE_M", "Intro_Race_End1", cupName, racePointsNew.text, cupInfoUI.score.text, finishBigBestTime.text, finishBigTime.text, PlayerLocalData.Name, (playerRank + 1).ToString(), "8", "", "Source", "3", payoutRPForRGA.ToString(), GameManager.Player.researchPoints.ToString());
			}
		}
		else
		{
			// Season events send the season rank name and win-streak count where casual events
			// send the cup name and race points.
			if (PVPLocalData.PVPSelectedMode == PVPLocalData.PVPMode.CASUAL)
			{
				if (payoutCashForRGA > 0)
				{
					RGAnalytics.SendEvent("Multiplayer_Race_End", levelData.timesPlayed.ToString(), "Casual", cupName, racePointsNew.text, cupInfoUI.score.text, (playerRank == 0 ? "Win" : "Loss"), PlayerLocalData.Name, (playerRank + 1).ToString(), "8", "", "Source", "1", payoutCashForRGA.ToString(), GameManager.Player.cash.ToString());
				}
				if (payoutGoldForRGA > 0)
				{
					RGAnalytics.SendEvent("Multiplayer_Race_End", levelData.timesPlayed.ToString(), "Casual", cupName, racePointsNew.text, cupInfoUI.score.text, (playerRank == 0 ? "Win" : "Loss"), PlayerLocalData.Name, (playerRank + 1).ToString(), "8", "", "Source", "2", payoutGoldForRGA.ToString(), GameManager.Player.gold.ToString());
				}
				if (payoutRPForRGA > 0)
				{
					RGAnalytics.SendEvent("Multiplayer_Race_End", levelData.timesPlayed.ToString(), "Casual", cupName, racePointsNew.text, cupInfoUI.score.text, (playerRank == 0 ? "Win" : "Loss"), PlayerLocalData.Name, (playerRank + 1).ToString(), "8", "", "Source", "3", payoutRPForRGA.ToString(), GameManager.Player.researchPoints.ToString());
				}
			}
			else if (PVPLocalData.PVPSelectedMode == PVPLocalData.PVPMode.SEASON)
			{
				if (payoutCashForRGA > 0)
				{
					RGAnalytics.SendEvent("Multiplayer_Race_End", levelData.timesPlayed.ToString(), "Season", PVPSeasonManager.Singleton.seasonRanks.currentRank.name, EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount.ToString(), cupInfoUI.score.text, (playerRank == 0 ? "Win" : "Loss"), PlayerLocalData.Name, "", "", "", "Source", "1", payoutCashForRGA.ToString(), GameManager.Player.cash.ToString());
				}
				if (payoutGoldForRGA > 0)
				{
					RGAnalytics.SendEvent("Multiplayer_Race_End", levelData.timesPlayed.ToString(), "Season", PVPSeasonManager.Singleton.seasonRanks.currentRank.name, EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount.ToString(), cupInfoUI.score.text, (playerRank == 0 ? "Win" : "Loss"), PlayerLocalData.Name, "", "", "", "Source", "2", payoutGoldForRGA.ToString(), GameManager.Player.gold.ToString());
				}
				if (payoutRPForRGA > 0)
				{
					RGAnalytics.SendEvent("Multiplayer_Race_End", levelData.timesPlayed.ToString(), "Season", PVPSeasonManager.Singleton.seasonRanks.currentRank.name, EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount.ToString(), cupInfoUI.score.text, (playerRank == 0 ? "Win" : "Loss"), PlayerLocalData.Name, "", "", "", "Source", "3", payoutRPForRGA.ToString(), GameManager.Player.researchPoints.ToString());
				}
			}
		}

		// During the tutorial the rank is worked out again with the same did-not-finish rule used
		// in show; the local variable hides the playerRank field.
		if (GameManager.Player.CurrentTutorial != Player.Tutorials.Completed)
		{
			int playerRank = 0;
			for (int i = 0; i < _data.results.Count; i++) 
			{
				ResultData resultData = _data.results[i];
				if (PlayerLocalData.UniqueIdentifier == resultData.uniqueIdentifier)
				{	
					playerRank = i;
					// A player listed first without a finish time is moved to the end. Example:
					// with four results and the player at index 0 with -1, the player moves to
					// index 3 and rank becomes 3.
					if (resultData.finishTime == -1 && i == 0)
					{
						_data.results.RemoveAt(i);
						_data.results.Add(resultData);
						playerRank = _data.results.Count-1;
					}
				}			
			}

			// Any rank other than first is reported as a retry, and first as a win.
			RGAnalytics.SendEvent("FTUE_M", "Next3", (playerRank > 0 ? "Try_Again" : "You_Win"), "", "", "", "", "", "", "", "", "", "", "", "");
		}
		showOverview();
	}

	/// <summary>
	/// Rebuilds the grid when a boss finishes after the overview is up: fresh results are fetched,
	/// old rows destroyed and one row made per result. Here the player's row is matched by name and
	/// car power instead of the unique identifier.
	/// </summary>
	void OnAIBossFinished (AIBossFinishEvent e)
	{
		if (overviewIsShown)
		{
			Debug.LogError("REFRESHING GRID");
			_data = BossEndRaceTrigger.Singleton.getResultsData();

			foreach (UIRaceRankListItem item in rankItems)
			{
				// DestroyImmediate removes the old rows at once, so the grid does not hold them
				// when it repositions below.
				DestroyImmediate(item.gameObject);
			}
			rankItems.Clear();
			
			for (int i = 0; i < _data.results.Count; i++) 
			{
				GameObject item = GameObject.Instantiate(uiRaceRankListItemPrefab, Vector3.zero, uiRaceRankListItemPrefab.transform.rotation) as GameObject;
				item.transform.parent = rankGrid.transform;
				item.transform.localScale = uiRaceRankListItemPrefab.transform.localScale;
				item.transform.localPosition = uiRaceRankListItemPrefab.transform.localPosition;
				UIRaceRankListItem uiRaceRankListItem = item.GetComponent<UIRaceRankListItem>();
				rankItems.Add(uiRaceRankListItem);
				if (uiRaceRankListItem.selector != null)
				{
					if (_data.results[i].playerName == PlayerLocalData.Name && _data.results[i].carPower == GameManager.Player.car.getHP())
					{
						uiRaceRankListItem.HoldSelectorTweenColor();
						uiRaceRankListItem.selector.SetActive(true);
						isLooser = i >= 5;
					}
					else 
					{
						uiRaceRankListItem.selector.SetActive(false);
					}
				}
				uiRaceRankListItem.Set(_data.results[i], i, 10000);
				uiRaceRankListItem.setProfileImage(_data.results[i].profileTexture, i);
				
				item.gameObject.SetActive(true);
			}
			
			uiRaceRankListItemPrefab.SetActive(false);

			if (isLooser)
			{
				Vector3 pos1 = rankGrid.transform.parent.localPosition;
				Vector4 clip = rankGrid.transform.parent.GetComponent<UIPanel>().clipRange;
				
				// update pos
				rankGrid.transform.parent.localPosition = pos1;
				rankGrid.transform.parent.GetComponent<UIPanel>().clipRange = clip;
			}
			
			rankGrid.Reposition();
		}
	}

	/// <summary>
	/// Takes over the steps show skips on the wheel path: it shows the results panel, raises the
	/// shown event, requests the position straight away and feeds the daily challenges.
	/// </summary>
	void OnWheelOfFortuneCompleted (WheelOfFortuneCompletedEvent e)
	{
		canShow = true;

		wheelOfFortunePanel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);

		PauseButton.dontEnable = true;
		Events.instance.Raise(new BossResultUIShownEvent());

		if (CupManager.Singleton != null && CupManager.Singleton.playerData != null)
		{
			CupManager.Singleton.playerPositionRequest();
			finishedRace = true;
		}

		// Daily challenges get the race data, and their widgets are raised one depth after two
		// frames.
		if (DailyChallengeManager.currentChallenges.Count != 0)
		{
			DailyChallengeManager.SendDataToChallenges();
			StartCoroutine(_RefreshDailyChallengeUiDepth());
		}
	}

	/// <summary>
	/// Hides the finish panel and next button, preloads an ad once per screen, then creates one row
	/// per result under rankGrid and marks the player's row by unique identifier.
	/// </summary>
	public void showOverview()
	{
		canShow = false;

		finishBig.SetActive(false);
		if (nextButton)
		{
			nextButton.SetActive(false);
		}
		
		overviewGameObject.SetActive(true);
		
		// adPreloadTriggered keeps the preload to one call, however often the overview is opened.
		if (FuseManager.Singleton != null && !adPreloadTriggered)
		{
			FuseManager.Singleton.selectZoneByName("MULTIPLAYER_EXIT");
			FuseManager.Singleton.currentZone.preloadAd();
			adPreloadTriggered = true;
		}

		for (int i = 0; i < _data.results.Count; i++) 
		{
			GameObject item = GameObject.Instantiate(uiRaceRankListItemPrefab, Vector3.zero, uiRaceRankListItemPrefab.transform.rotation) as GameObject;
			item.transform.parent = rankGrid.transform;
			item.transform.localScale = uiRaceRankListItemPrefab.transform.localScale;
			item.transform.localPosition = uiRaceRankListItemPrefab.transform.localPosition;
			UIRaceRankListItem uiRaceRankListItem = item.GetComponent<UIRaceRankListItem>();
			rankItems.Add(uiRaceRankListItem);
			if (uiRaceRankListItem.selector != null)
			{
				if (_data.results[i].uniqueIdentifier == PlayerLocalData.UniqueIdentifier)
				{
					uiRaceRankListItem.selector.SetActive(true);
					isLooser = i >= 5;
				}
				else 
				{
					uiRaceRankListItem.selector.SetActive(false);
				}
			}
			uiRaceRankListItem.Set(_data.results[i], i, 10000);
			uiRaceRankListItem.setProfileImage(_data.results[i].profileTexture, i);
		}
		
		uiRaceRankListItemPrefab.SetActive(false);

		// The panel moves up 200 while its clip centre moves down 200, so the visible window stays
		// in place and the rows below the fifth come into view.
		if (isLooser)
		{
			Vector3 pos = rankGrid.transform.parent.localPosition;
			Vector4 clip = rankGrid.transform.parent.GetComponent<UIPanel>().clipRange;
			clip.y = clip.y -200;
			pos.y = pos.y + 200;
			
			// update pos
			rankGrid.transform.parent.localPosition = pos;
			rankGrid.transform.parent.GetComponent<UIPanel>().clipRange = clip;
		}
		
		// Reposition lays out the newly parented rows in grid order.
		rankGrid.Reposition();

		Events.instance.Raise(new CheckHintsEvent(HintType.InGame));

		overviewIsShown = true;
	}

	public void hide()
	{
		finishBig.SetActive(false);
		overviewGameObject.SetActive(false);
	}

	/// <summary>
	/// Entry point for results. It returns to the garage when there is no network. With
	/// overviewOnly it stops after the rank lookup, so no rewards, finish panel or events come from
	/// that call.
	/// </summary>
	public void show(ResultsData _data, bool overviewOnly = false)
	{
		if (SceneFadeInOut.Singleton != null)
		{
			SceneFadeInOut.Singleton.setHUDUIActive(false);
		}

		if (TimerUI.Singleton != null)
		{
			TimerUI.Singleton.isActive = false;
		}

		if (RaceProgressNotificationsUI.Singleton != null)
		{
			RaceProgressNotificationsUI.Singleton.panel.alpha = 0;
		}

		if (!ZalreLia.Utilities.Util.IsNetworkAvailable())
		{
			AsyncManager.Singleton.ReturnToGarage();
			return;
		}

		FMODManager.SFXMute = true;
		this._data = _data;
		
		// Defaults to the first row if no result carries the local player's identifier.
		int playerRank = 0;
		for (int i = 0; i < _data.results.Count; i++) 
		{
			ResultData resultData = _data.results[i];
			if (PlayerLocalData.UniqueIdentifier == resultData.uniqueIdentifier)
			{
				playerRank = i;
				if (resultData.finishTime == -1 && i == 0)
				{
					_data.results.RemoveAt(i);
					_data.results.Add(resultData);
					playerRank = _data.results.Count-1;
				}
			}
		}

		if (overviewOnly)
		{
			if (wheelOfFortunePanel == null)
			{
				canShow = true;
			}
			return;
		}

		// One number object per rank; only the one matching the player's rank is shown, and none
		// if the rank is past the end of the array.
		for (int j = 0; j < finishBigNumbers.Length; j++) 
		{
			if (j == playerRank)
			{
				finishBigNumbers[j].SetActive(true);
			}
			else 
			{
				finishBigNumbers[j].SetActive(false);
			}
		}
		
		// The panel starts transparent; Update raises its alpha once canShow is set.
		panel.alpha = 0;

		if (wheelOfFortunePanel == null)
		{
			canShow = true;
		}
		// Resetting the delay starts the fade-in and the countdown to the automatic overview.
		currentOverviewDelay = 0f;
		finishBig.SetActive(true);
		overviewGameObject.SetActive(false);

		// substringName keeps at most ten characters and adds an ellipsis.
		if (finishBigPlayerName != null) finishBigPlayerName.text = this._data.results[playerRank].playerName;
		if (finishBigPlayerName != null) finishBigPlayerName.text = substringName(finishBigPlayerName.text);

		if (txt_finishBigPlayerName != null) txt_finishBigPlayerName.text = this._data.results[playerRank].playerName;
		if (txt_finishBigPlayerName != null) txt_finishBigPlayerName.text = substringName(txt_finishBigPlayerName.text);

		// The label ends up showing the local player's stored name, without truncation.
		if (finishBigPlayerName != null) finishBigPlayerName.text = PlayerLocalData.Name;
		if (txt_finishBigPlayerName != null) txt_finishBigPlayerName.text = PlayerLocalData.Name;
		

		// A finish time of -1 is shown as DNF, as is a stored mission time of -1 on the next line.
		finishBigTime.text = (this._data.results[playerRank].finishTime != -1f ? Calculator.ToTime(this._data.results[playerRank].finishTime) : "DNF");

		finishBigBestTime.text =  (LevelManager.CurrentLevelData.missionTime != -1f ? Calculator.ToTime(LevelManager.CurrentLevelData.missionTime) : "DNF");

		playerNewScore = DataHelper.CalculateScore(this._data.results[playerRank].finishTime);
		playerBestScore = DataHelper.CalculateScore(LevelManager.CurrentLevelData.missionTime);
		racePointsNew.text = playerNewScore.ToString();
		racePointsBest.text = playerBestScore.ToString();
		if (racePointsBest.text == "100000")
		{
			racePointsBest.text = "0";
		}

		// Stores a new record only for a finished race that beats the stored time, or when the
		// stored time is zero or below. Example: stored 55 and finish 61.2 stays 55; stored 0 and
		// finish 61.2 becomes 61.2.
		if (this._data.results[playerRank].finishTime != -1f && (LevelManager.CurrentLevelData.missionTime > this._data.results[playerRank].finishTime || LevelManager.CurrentLevelData.missionTime <= 0))
		{
			LevelManager.CurrentLevelData.missionTime = this._data.results[playerRank].finishTime;
			Debug.Log("Setting new record : " + this._data.results[playerRank].finishTime);
		}

		int cash = 0;
		int gold = 0;
		int rp = 0;

		// Rewards are read by rank index, so PVPRewards needs an entry for every rank that can
		// occur.
		if ((levelData.PVPRewards != null) && levelData.PVPRewards.Count > 0)
		{
			levelData.PVPRewards[playerRank].checkCurrency();
			cash = levelData.PVPRewards[playerRank].cash;
			gold = levelData.PVPRewards[playerRank].gold;
			rp = levelData.PVPRewards[playerRank].researchPoints;
		}

		cashPoollabel.alpha = 0;
		
		finishBigCash.text = cash.ToString();
		finishBigGold.text = gold.ToString();
		finishBigResearch.text = rp.ToString();

		// Cash and gold are added to the player directly, while research points go through an
		// event.
		GameManager.Player.cash += cash;
		GameManager.Player.gold += gold;
		Events.instance.Raise(new AddResearchPointsEvent(rp));

		// The flag limits the win or loss event to one per screen, even if show runs again.
		if (!winLoseEventIsTriggerd)
		{
			winLoseEventIsTriggerd = true;
			if (playerRank == 0)
			{
				Events.instance.Raise(new WinEvent(LevelManager.CurrentLevelData.toScene, LevelManager.CurrentLevelData.sceneOption));
			}
			else
			{
				Events.instance.Raise(new LoseEvent(LevelManager.CurrentLevelData.toScene, LevelManager.CurrentLevelData.sceneOption, playerRank));
			}
		}

		// Kept for the analytics events sent by NextClick.
		payoutCashForRGA = cash;
		payoutGoldForRGA = gold;
		payoutRPForRGA = rp;

		this.playerRank = playerRank;

		wheelOfFortunePanel = null;

		// if WoF panel is assigned and wof is loaded and player did not DNF
		if (wheelOfFortunePanel != null && _wheelOfFortuneUi != null && this._data.results[playerRank].finishTime != -1f)
		{
			wheelOfFortunePanel.gameObject.SetActive(true);
			panel.gameObject.SetActive(false);

			StartCoroutine(SpinWof());
		}
		else
		{
			canShow = true;
		}

		// When results show directly, this repeats the steps OnWheelOfFortuneCompleted takes on
		// the wheel path.
		if (canShow)
		{
			PauseButton.dontEnable = true;
			Events.instance.Raise(new BossResultUIShownEvent());
			if (DailyChallengeManager.currentChallenges.Count != 0)
			{
				DailyChallengeManager.SendDataToChallenges();
				StartCoroutine(_RefreshDailyChallengeUiDepth());
			}
		}
	}

	/// <summary>
	/// Example: "Speedracer99", twelve characters, becomes "Speedracer..."; names of ten characters
	/// or fewer come back unchanged.
	/// </summary>
	string substringName(string name)
	{
		if (name.Length > 10)
			name = name.Substring(0, 10) + "...";
		return name;
	}

	/// <summary>
	/// Handles each position response from the cup manager. A null response shows "-" as the score
	/// and marks the animation finished, so the next button can still appear.
	/// </summary>
	void PlayerPositionRequestDone(WALeaderboardDisplayData playerData)
	{
		if(playerData != null)
		{
			Debug.LogError("playerData.position "+playerData.position);
			Debug.LogError("playerData.score "+playerData.score);
		}
		else 
		{
			Debug.LogError("playerData == null");
			IsRankingDataLoaded = false;
			loadingIcon.gameObject.SetActive(false);
			cupInfoUI.score.gameObject.SetActive(true);
			cupInfoUI.score.text = "-";
		
			animationFinished = true;
		}

		cupInfoUI.progressBarNew.fillAmount = 0.0f;

		// Before the race is marked finished, the response is stored as the starting score,
		// position and cup, and both cup icons are set.
		if (!finishedRace)
		{
			if (CupManager.Singleton != null && CupManager.Singleton.playerData != null)
			{
				startingScore = CupManager.Singleton.playerData.score.Value;
				startingPosition = CupManager.Singleton.playerData.position;
				if (cupInfoUI.score != null)
				{
					cupInfoUI.score.text = startingScore.ToString(); 
				}

				startingCup = CupManager.Singleton.data.GetCupData(CupManager.Singleton.playerData.position);
				if (cupInfoUI.currentCup != null)
				{
					cupInfoUI.currentCup.atlas = startingCup.atlas;
					cupInfoUI.currentCup.spriteName = startingCup.smallIconSpriteName;
				}

				Cup nextCup = CupManager.Singleton.data.GetNextCup(startingCup);
				if (cupInfoUI.nextCup != null)
				{
					cupInfoUI.nextCup.atlas = nextCup.atlas;
					cupInfoUI.nextCup.spriteName = nextCup.smallIconSpriteName;
				}

				if (cupInfoUI.progressBarCurrent != null)
					cupInfoUI.progressBarCurrent.fillAmount = (CupManager.Singleton.playerData.position - startingCup.position) / (nextCup.position - startingCup.position);

				IsRankingDataLoaded = true;
				loadingIcon.gameObject.SetActive(true);
			}
			else
			{
				cupInfoUI.currentCup.gameObject.SetActive(false);
				cupInfoUI.nextCup.gameObject.SetActive(false);
				cupInfoUI.score.gameObject.SetActive(false);
				cupInfoUI.change.gameObject.SetActive(false);
				cupInfoUI.progressBarCurrent.gameObject.SetActive(false);
				cupInfoUI.progressBarNew.gameObject.SetActive(false);
				if (cupInfoUI.progressBarBackground != null)
					cupInfoUI.progressBarBackground.gameObject.SetActive(false);
			}
		}
		else if (playerData != null && cupInfoUI.currentCup != null && cupInfoUI.nextCup != null && cupInfoUI.score != null && cupInfoUI.progressBarCurrent != null)
		{
			IsRankingDataLoaded = true;
			loadingIcon.gameObject.SetActive(false);
			StartCoroutine(Animation(playerData.position, playerData.score.Value));
		}
	}

	/// <summary>
	/// Waits wheelSpinDelay seconds of scaled time, then spins the wheel if its panel is still
	/// active.
	/// </summary>
	IEnumerator SpinWof()
	{
		yield return new WaitForSeconds(wheelSpinDelay);

		if (wheelOfFortunePanel != null && wheelOfFortunePanel.isActiveAndEnabled)
		{
			_wheelOfFortuneUi.Spin();
		}
		else
		{
			Debug.LogError("Wheel of Fortune panel is not set or is disabled");
		}
	}

	/// <summary>
	/// Animates the cup progress from the starting state to the new position and score, stepping
	/// through every cup passed on the way.
	/// </summary>
	IEnumerator Animation(float currentPosition, float currentScore)
	{
		yield return new WaitForSeconds(animationDelay);

		bool done = false;
		Cup currentCup = CupManager.Singleton.data.GetCupData(currentPosition);
		Cup currentShownCup = startingCup;
		Cup nextCup = CupManager.Singleton.data.GetNextCup(startingCup);

		// Example: starting score 500 and new score 620 show "+120".
		float scoreChange = currentScore - startingScore;
		if (currentScore > startingScore)
		{
			cupInfoUI.change.text = "+" + scoreChange;
		}
		else if (playerNewScore > playerBestScore)
		{
			scoreChange = playerNewScore - playerBestScore;
			float positionPercent = Mathf.Clamp(1-scoreChange/currentScore, 0.5f, 1);
			currentScore -= scoreChange;
			currentPosition = startingPosition * positionPercent;
			cupInfoUI.change.text = "+" + scoreChange;
		}

		cupInfoUI.progressBarNew.fillAmount = (startingPosition - startingPosition) / (nextCup.position - startingPosition);

		// if position was changed
		if (startingPosition > currentPosition || scoreChange > 0)
		{
			bool reachedNewCup = false;
			float initialShownScore = startingScore;

			int newScore = 0;
			// Each pass fills the bar for one cup. While the player's cup differs from the shown
			// one, the bar fills to 1, the shown cup moves to the next and both bars reset, until
			// the shown cup is the player's.
			do
			{
				float targetFillAmount = (currentCup.position == currentShownCup.position ? (currentPosition - currentCup.position) / (nextCup.position - currentCup.position) : 1.0f);
				float targetPositionChange = (currentShownCup.position != startingCup.position ? (nextCup.position - currentShownCup.position) / (currentPosition - startingPosition) : (nextCup.position - startingPosition) / (currentPosition - startingPosition));
				if (startingCup.position == currentCup.position)
				{
					targetPositionChange = 1;
				}

				// On the player's own cup the target is the final score; on a cup passed on the
				// way it is a share of the change.
				float targetScore = (currentCup.position == currentShownCup.position ? currentScore : initialShownScore + scoreChange * targetPositionChange);
				// Each frame adds speed times scaled delta time, clamped to the target, and the
				// shown score follows the fill between the current bar and the target.
				while (cupInfoUI.progressBarNew.fillAmount < targetFillAmount && cupInfoUI.progressBarNew.fillAmount < 1.0f)
				{
					cupInfoUI.progressBarNew.fillAmount = Mathf.Clamp(cupInfoUI.progressBarNew.fillAmount + progressBarFillingSpeed * Time.deltaTime, 0, targetFillAmount);
					newScore = (int)Mathf.Lerp(initialShownScore, targetScore, (cupInfoUI.progressBarNew.fillAmount - cupInfoUI.progressBarCurrent.fillAmount) / (targetFillAmount - cupInfoUI.progressBarCurrent.fillAmount));
					cupInfoUI.score.text = newScore.ToString();
					yield return null;
				}

				if (currentCup.position != currentShownCup.position)
				{
					// next cup is reached
					reachedNewCup = true;
					// The next cup's count starts from the score shown when the previous cup
					// filled.
					initialShownScore = newScore;
					currentShownCup = nextCup;
					nextCup = CupManager.Singleton.data.GetNextCup(currentShownCup);

					cupInfoUI.progressBarCurrent.fillAmount = 0;
					cupInfoUI.progressBarNew.fillAmount = 0;

					if (cupInfoUI.currentCup != null)
					{
						cupInfoUI.currentCup.atlas = currentShownCup.atlas;
						cupInfoUI.currentCup.spriteName = currentShownCup.smallIconSpriteName;
					}

					if (cupInfoUI.nextCup != null)
					{
						cupInfoUI.nextCup.atlas = nextCup.atlas;
						cupInfoUI.nextCup.spriteName = nextCup.smallIconSpriteName;
					}
				}
				else
				{
					done = true;

					if (reachedNewCup)
					{
						// The dialog is raised once, after the last pass, and only if at least one
						// new cup was reached.
						Events.instance.Raise(new UIShowDialogEvent("next_cup_reached", "Next Cup Reached!", string.Empty, "character_girl_2", string.Empty, true, "OK", false, "Cancel", "main_menu", 0, true));
					}
				}
			} while (!done);
		}

		cupInfoUI.score.text = currentScore.ToString();
		
		// Works with the DailyChallengeGridShown setter, so the next button appears once both are
		// done.
		animationFinished = true;
		if (dailyChallengeGridShown)
		{
			if (nextButton)
			{
				nextButton.SetActive(true);
			}
		}

		// In-game Win/Loss Event
		if (PVPSeasonManager.Singleton != null && PVPLocalData.PVPSelectedMode == PVPLocalData.PVPMode.SEASON && PVPSeasonManager.Singleton.isSeasonActive && PVPSeasonManager.Singleton.enabled)
		{
			Events.instance.Raise(PVPSeasonManager.Singleton.raceEndResultDialog);
		}
	}

	/// <summary>
	/// Waits two end-of-frame points so the challenge grid has built its children, then raises each
	/// collected widget's depth by one.
	/// </summary>
	IEnumerator _RefreshDailyChallengeUiDepth()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		findAllUIWidgets(dailyChallengeGrid.transform);
		foreach (UIWidget widget in dailyChallengeWidgets)
		{
			widget.depth += 1;
		}
	}

	/// <summary>
	/// Walks the hierarchy depth first and collects the UIWidget components of every descendant;
	/// the starting transform's own widgets are not included.
	/// </summary>
	void findAllUIWidgets(Transform _transform)
	{
		foreach (Transform child in _transform)
		{
			UIWidget[] widgets = child.GetComponents<UIWidget>();
			if (widgets.Length > 0)
			{
				dailyChallengeWidgets.AddRange(widgets);
			}
			findAllUIWidgets(child);
		}
	}
}
