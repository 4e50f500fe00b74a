/*
 * Shows hint dialogs when the player's progress matches configured conditions. Each
 * CheckHintsEvent is ignored until the tutorial is completed or disabled. Otherwise it first
 * counts down every hint's stored delay, then runs check on the hints whose showIn matches the
 * event, in array order, stopping at the first one that fires. check gates on enabled, campaign
 * context, delay and remaining count, then requires every criterion switched on in its fields to
 * be met. Both counters live in ObscuredPrefs, keyed by the hint's name.
 */
using System;
using UnityEngine;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class HintManager : MonoBehaviour 
{
	[Serializable]
	public class CheckHints
	{
		public bool enabled = true;
		public string name;
		private int currentCheckCount
		{ 
			get
			{
				// Defaults to checkCount until a value is stored. -1 is never decremented, so it
				// allows unlimited firings, while 0 blocks the hint permanently.
				return ObscuredPrefs.GetInt("currentCheckCount_" + name, checkCount);
			}
			set
			{
				ObscuredPrefs.SetInt("currentCheckCount_" + name, value);
			}
		}

		public int currentcheckDelay
		{ 
			get
			{
				// Set to checkDelay when the hint fires, then reduced by one on each allowed
				// CheckHintsEvent before the checks run. With a delay of 5, the hint is next
				// eligible on the fifth event after it fired.
				return ObscuredPrefs.GetInt("currentcheckDelay" + name, 0);
			}
			set
			{
				ObscuredPrefs.SetInt("currentcheckDelay" + name, value);
			}
		}
		public string ID;
		public HintType showIn = HintType.Garage;
		public int checkCount = 1;
		public int checkDelay = 5;
		[HideInInspector]
		public HintManager parent;
		/// <summary>
		/// Threshold fields below 1 switch their criterion off. These two defaults of 2 count as
		/// switched on unless the inspector changes them.
		/// </summary>
		public int totalLoseInARowCount = 2;
		public int totalWinInARowCount = 2;
		public int totalPlayerSmashedInARow = -1;
		public int inSameLevelLoseInARowCount = -1;
		public bool canUpgrade = false;
		public string upgradeCategory = string.Empty;
		public bool dontHaveEnoughMoneyForAnUpgrade = false;
		public bool canResearchAndBuyABetterCar = false;
		public bool dontHaveEnoughMoneyToBuyAHigherTierCar = false;
		public int totalStarsAchievedCount = -1;
		public string levelId = string.Empty;
		public UIShowDialogEvent dialog;
		public bool checkCarTierUnlocked = false;
		public bool campaignOnly = false;

		public bool check()
		{
			if(!enabled)
				return false;
			
			//Check for campaign only
			if(campaignOnly)
			{
				// A campaign-only hint is skipped unless the mission result screen exists and is
				// active.
				if(MissionResultUI.Singleton == null || !MissionResultUI.Singleton.gameObject.activeInHierarchy)
					return false;
			}
				
				//Check Delay
				if(currentcheckDelay > 0)
				return false;

			//Check Count
			if(currentCheckCount == 0)
				return false;

			// Each switched-on criterion adds one to totalReqToComplete and, when met, one to
			// totalRequirementsMet. The hint fires only when the two are equal and not zero.
			int totalReqToComplete = 0;
			int totalRequirementsMet = 0;

			//Lose Limit
			if(totalLoseInARowCount >= 1)
			{
				totalReqToComplete++;
				if(EventTrackingManager.Singleton.inGameTotalLoseInARowCount >= totalLoseInARowCount)
					totalRequirementsMet++;
			}

			//Level Lose Limit
			if(inSameLevelLoseInARowCount >= 1)
			{
				totalReqToComplete++;
				if(EventTrackingManager.Singleton.inSameLevelLoseInARowCount >= inSameLevelLoseInARowCount)
					totalRequirementsMet++;
			}

			//Win Limit
			if(totalWinInARowCount >= 1)
			{
				totalReqToComplete++;
				if(EventTrackingManager.Singleton.inGameTotalWinInARowCount >= totalWinInARowCount)
					totalRequirementsMet++;
			}

			//Player Smashed
			if(totalPlayerSmashedInARow >= 1)
			{
				totalReqToComplete++;
				if(EventTrackingManager.Singleton.inGameTotalPlayerSmashedInARow >= totalPlayerSmashedInARow)
					totalRequirementsMet++;
			}

			//Can Upgrade
			if(canUpgrade && upgradeCategory == string.Empty)
			{
				totalReqToComplete++;
				CarComponent cc =  GameManager.Player.carCollectionInstance.getBestAvailableUpgrade(GameManager.Player.cash, ResearchManager.Singleton.points, GameManager.Player.car.fullName, string.Empty);
				if(cc != null)
				{
					totalRequirementsMet++;
					// The redirect is built inside the dialog's action. After the garage scene
					// loads, a persistent RedirectOnSceneLoad opens the page for the suggested
					// part's category, or "upgrade" for any other category. A later met criterion
					// that also sets dialog.action replaces this one.
					dialog.action = () => 
					{
						GameObject go = new GameObject("Redirect After Scene Load");
						LoadSceneAction lsa = go.AddComponent<LoadSceneAction>();
						RedirectOnSceneLoad roc = go.AddComponent<RedirectOnSceneLoad>();
						lsa.sceneName = "garage_Zenroza_Test";
						lsa.loadMainScene = true;
						lsa.OnEnter();

						string pageName = string.Empty;
						switch(cc.researchTopic.upgradeCategory)
						{
						case "Engine": pageName = "top_speed"; break;
						case "Acceleration": pageName = "acceleration"; break; 
						case "Grip": pageName = "wheel_grip"; break;
						case "Nitro": pageName = "nitro"; break;
						case "Impact": pageName = "power"; break;
						default: pageName = "upgrade"; break;
						}

						roc.toPage = pageName;
					};
				}
			}

			//Can Upgrade Specific
			if(canUpgrade && upgradeCategory != string.Empty)
			{
				totalReqToComplete++;
				if(GameManager.Player.carCollection.canUpgradeCategory(GameManager.Player.cash, ResearchManager.Singleton.points, GameManager.Player.car.fullName, upgradeCategory))
				{
					totalRequirementsMet++;
					dialog.action = () => 
					{
						GameObject go = new GameObject("Redirect After Scene Load");
						LoadSceneAction lsa = go.AddComponent<LoadSceneAction>();
						RedirectOnSceneLoad roc = go.AddComponent<RedirectOnSceneLoad>();
						lsa.sceneName = "garage_Zenroza_Test";
						lsa.loadMainScene = true;
						lsa.OnEnter();
						roc.toPage = "power";
					};
				}
			}

			//Dont have enough money
			if(dontHaveEnoughMoneyForAnUpgrade)
			{
				totalReqToComplete++;
				if(!GameManager.Player.carCollectionInstance.haveEnoughCashForAnUpgrade(GameManager.Player.cash, GameManager.Player.car.fullName))
					totalRequirementsMet++;
			}

			//canResearchAndBuyABetterCar
			if(canResearchAndBuyABetterCar)
			{
				totalReqToComplete++;
				PlayerCarHolder pch = GameManager.Player.carCollectionInstance.getBestCarToResearchAndBuy(GameManager.Player.cash, ResearchManager.Singleton.points);
				if(pch != null)
				{
					totalRequirementsMet++;
					dialog.action = () => 
					{
						GameObject go = new GameObject("Redirect After Scene Load");
						LoadSceneAction lsa = go.AddComponent<LoadSceneAction>();
						RedirectOnSceneLoad roc = go.AddComponent<RedirectOnSceneLoad>();
						lsa.sceneName = "garage_Zenroza_Test";
						lsa.loadMainScene = true;
						lsa.OnEnter();
						roc.toPage = "dealer";
						roc.carName = pch.pattern.fullName;
					};
				}
			}

			//dontHaveEnoughMoneyToBuyAHigherTierCar
			if(dontHaveEnoughMoneyToBuyAHigherTierCar)
			{
				totalReqToComplete++;
				if(!GameManager.Player.carCollection.haveEnoughCashToBuyACar(GameManager.Player.cash))
					totalRequirementsMet++;
			}

			//totalStarsAchievedCount
			int totalAchievedStars = StarManager.Singleton.getTotalAchievedStars();
			if(totalStarsAchievedCount > 0)
			{
				totalReqToComplete++;
				if(totalAchievedStars >= totalStarsAchievedCount)
					totalRequirementsMet++;
			}

			//Check if Level Completed
			if(levelId != string.Empty)
			{
				totalReqToComplete++;
				if(LevelManager.isLevelCompleted(levelId))
					totalRequirementsMet++;
			}

			//Car Tier Unlocked Event
			if(checkCarTierUnlocked)
			{
				totalReqToComplete++;
				CarTierLock ctl = CarTierManager.Singleton.getUnlockedCarTier();
				if(ctl != null)
				{
					totalRequirementsMet++;
					// The tier event is raised here as soon as an unlocked tier is found, whether
					// or not the other criteria let the hint fire.
					dialog.text = ctl.tier.ToString() + " Is Unlocked!";

                    //Raise Event
                    Events.instance.Raise(new CarTierUnlockedEvent(ctl));
				}
			}

			// Counts as one requirement that is always met, so a campaign-only hint with nothing
			// else switched on still fires once its gates pass.
			if(campaignOnly)
			{
				totalReqToComplete++;
				totalRequirementsMet++;

				dialog.action = () => 
				{
					GameObject go = new GameObject("Redirect After Scene Load");
					LoadSceneAction lsa = go.AddComponent<LoadSceneAction>();
					RedirectOnSceneLoad roc = go.AddComponent<RedirectOnSceneLoad>();
					lsa.sceneName = "garage_Zenroza_Test";
					lsa.loadMainScene = true;
					lsa.OnEnter();
					roc.toPage = "multiplayer";
				};
			}


			//Check
			if(totalReqToComplete != 0 && totalReqToComplete == totalRequirementsMet)
			{
				Events.instance.Raise(dialog);
				Events.instance.Raise(new HintEnterEvent(this));

				// Resets the tracked smash streak to 0, so the streak must build up again before
				// this criterion can be met.
				if(totalPlayerSmashedInARow >= 1)
					EventTrackingManager.Singleton.inGameTotalPlayerSmashedInARow = 0;
				if(currentCheckCount != -1)
					currentCheckCount--;
				currentcheckDelay = checkDelay;
				return true;
			}

			return false;
		}
	}

	public CheckHints[] checkHints;


	void Start()
	{
		// Unity runs OnEnable before Start, so this manager's own listener is already registered
		// for the garage check raised here.
		if(Application.loadedLevelName.Contains(LevelManager.Singleton.mainScene))
		{
			Events.instance.Raise(new CheckHintsEvent(HintType.Garage));
		}
	}


	void OnEnable()
	{
		Events.instance.AddListener<CheckHintsEvent>(OnCheckHints);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<CheckHintsEvent>(OnCheckHints);
	}

	void OnCheckHints(CheckHintsEvent e)
	{
		if(GameManager.Player.CurrentTutorial != Player.Tutorials.Completed && GameManager.Player.CurrentTutorial != Player.Tutorials.Disabled)
			return;

		// The countdown covers every hint, including hints of other types, and runs before any
		// check.
		foreach(CheckHints ch in checkHints)
		{
			if(ch.currentcheckDelay> 0)//checkDelay
			{
				ch.currentcheckDelay--;
			}
		}

		foreach (CheckHints ch in checkHints)
		{
			if(ch.showIn != e.type)
				continue;

			//Check
			ch.parent = this;
			// Stopping at the first hint that fires shows at most one hint per event.
			if(ch.check())
				break;
		}
	}
}
