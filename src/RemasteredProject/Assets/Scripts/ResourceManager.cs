/*
 * Handles running out of cash or gold and paying gold for missing research points, converting
 * between currencies with the ExchangeRate values. An OutOfResourceEvent raises the matching
 * dialog and remembers it in currentDialog, and an ExchangeGoldToResearchPointsEvent raises a
 * priced exchange dialog. A UIDialogActionEvent confirm either spends gold and raises
 * AddResearchPointsEvent or, outside the main scene, loads the main scene. The page to open there
 * is kept in the static redirectToPage, which the next ResourceManager's Start turns into a
 * RedirectEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceManager : MonoBehaviour {
	
	public bool isPublisherBuild;
	public static ResourceManager Singleton { get; private set; }
	
	public ExchangeRate exchangeRate;
	
	public UIShowDialogEvent OutOfResourceGoldDialog;
	public UIShowDialogEvent OutOfResourceCashDialog;
	public UIShowDialogEvent ExchangeGoldToResearchPointsDialog;
	
	private UIShowDialogEvent currentDialog;
	/// <summary>
	/// Points requested by the last exchange event, kept for the analytics values sent on confirm.
	/// </summary>
	private float researchPointsGained;
	
	public int convertGoldToCash (int gold)
	{
		// For example, 3 gold at the default rate of 1000 gives 3000 cash.
		return gold * (int)exchangeRate.GoldToCash;
	}
	
	public int convertCashToGold (int cash)
	{
		// Rounded to the nearest integer: 2600 cash at 1000 per gold gives 2.6, so 3 gold.
		return Mathf.RoundToInt ((1.000f / (int)exchangeRate.GoldToCash) * cash);
	}
	
	public int convertGoldToResearchPoints (int gold)
	{
		return gold * (int)exchangeRate.GoldToResearchPoint;
	}

	public int convertResearchPointsToGold (int researchPoints)
	{
		// Rounds up so the gold covers the points: 20 points at 15 per gold is 1.33, RoundToInt
		// gives 1, and the positive remainder bumps it to 2. 23 points gives 1.53, which rounds to
		// 2 and stays 2.
		float goldFloat = (1.000f / (int)exchangeRate.GoldToResearchPoint) * researchPoints;
		int goldResult = Mathf.RoundToInt (goldFloat);
		if (goldFloat - goldResult > 0) {
			goldResult++;
		}
		return goldResult;
	}
	
	void Awake ()
	{
		Singleton = this;
	}
	
	IEnumerator Start ()
	{	
			// Waiting until the end of the first frame lets other components finish Start before
			// the RedirectEvent is raised. Clearing the page makes the redirect happen once.
			yield return new WaitForEndOfFrame ();
			if (redirectToPage!=string.Empty){
					Debug.Log("From in game :"+redirectToPage);
					Events.instance.Raise (new RedirectEvent (redirectToPage, false, false));
					redirectToPage = string.Empty;
			}

	}

	void OnEnable ()
	{
		Events.instance.AddListener<OutOfResourceEvent> (OnOutOfResource);
		Events.instance.AddListener<UIDialogActionEvent> (OnUIDialogAction);
		Events.instance.AddListener<ExchangeGoldToResearchPointsEvent> (OnExchangeGoldToResearchPoints);
	}
	
	void OnDisable ()
	{
		Events.instance.RemoveListener<OutOfResourceEvent> (OnOutOfResource);
		Events.instance.RemoveListener<UIDialogActionEvent> (OnUIDialogAction);
		Events.instance.RemoveListener<ExchangeGoldToResearchPointsEvent> (OnExchangeGoldToResearchPoints);		
	}
	
	void OnOutOfResource (OutOfResourceEvent e)
	{
		// Only Cash and Gold have dialogs; other currencies raise nothing and leave currentDialog
		// unchanged.
		if(e.currency ==  Currency.Cash){
			currentDialog = OutOfResourceCashDialog;	
			Events.instance.Raise(currentDialog);	
		}
		else if ( e.currency == Currency.Gold){
			currentDialog = OutOfResourceGoldDialog;	
			Events.instance.Raise(currentDialog);	
		}
	
	}

	void OnExchangeGoldToResearchPoints (ExchangeGoldToResearchPointsEvent e)
	{
		// The gold price comes from convertResearchPointsToGold and is stored in the dialog data,
		// so the confirm handler charges the amount shown.
		ExchangeGoldToResearchPointsDialog.buttonGoText = string.Format ("[G] {0}", convertResearchPointsToGold (e.points).ToString ());
		ExchangeGoldToResearchPointsDialog.data = new Dictionary<string, object> (){{"gold", convertResearchPointsToGold (e.points)},{"componentCategory", e.componentCategory},{"componentLevel", e.componentLevel}};
		researchPointsGained = e.points;
		Events.instance.Raise (ExchangeGoldToResearchPointsDialog);
	}
	
	void OnUIDialogAction (UIDialogActionEvent e)
	{
		if (e.action == UIDialogActionEvent.Action.Confirm && e.sender.ID == "exchange_gold_to_researchpoints") {
			// These values come back from the dialog's data dictionary filled in
			// OnExchangeGoldToResearchPoints, and the casts require those value types.
			int gold = (int)e.sender.data ["gold"];
			string componentCategory = (string)e.sender.data ["componentCategory"];
			string componentLevel = (string)e.sender.data ["componentLevel"];
			
			// If the player cannot pay, the gold dialog's action is set to hide the research tree
			// view and the out-of-resource flow starts instead.
			if (gold > GameManager.Player.gold) {
				OutOfResourceGoldDialog.action = () => {
					Events.instance.Raise (new HideUIResearchTreeViewEvent ());
				};
				Events.instance.Raise (new OutOfResourceEvent (Currency.Gold));
			} else {
				GameManager.Player.gold -= gold;
				EventTrackingManager.FuseEventTracking.RegisterSpendPremium (gold, EventTrackingManager.FuseEventTracking.SpendPremiumTarget.Research_Points);
				EventTrackingManager.FuseEventTracking.RegisterSpendGoldForMissingResearchPointsEvent(componentCategory, componentLevel, gold);	
				
				EventTrackingManager.FuseEventTracking.GoldSpentOnResearchPointsByCampaignProgress += gold;
				
				//RGAnalytics event
				RGAnalytics.SendEvent ("Currency_Conversion", "Insuficient_Points", "Currency Conversion Screen", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Sink", "2", gold.ToString (), GameManager.Player.gold.ToString ());
				RGAnalytics.SendEvent ("Currency_Conversion", "Insuficient_Points", "Currency Conversion Screen", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Source", "3", researchPointsGained.ToString (), (GameManager.Player.researchPoints + researchPointsGained).ToString ());

				// Credits the points that the gold buys: 20 requested points cost 2 gold, and 2
				// gold at 15 gives 30 points.
				Events.instance.Raise (new AddResearchPointsEvent (convertGoldToResearchPoints (gold)));
			}
			
		}
		// In the main scene the out-of-resource confirm is not handled here and no scene change
		// happens. This check also runs after the exchange branch.
		if (Application.loadedLevelName.Contains (LevelManager.Singleton.mainScene)) {
			return;
		}

		if (e.action == UIDialogActionEvent.Action.Confirm && e.sender.ID == "out_of_resource") {
			// Stored statically so it outlives this scene; currentDialog is the dialog last raised
			// by OnOutOfResource.
			redirectToPage = currentDialog.goToPage;
			goToGarageAndRedirectToShop ();
		}
		
	}
	public static string redirectToPage = string.Empty;

	void goToGarageAndRedirectToShop ()
	{
		// When a fader is present, the scene change goes through its ending state at full alpha,
		// and the current scene name and player car pose are stored in
		// GameManager.previewSceneData. Without one, the main scene loads directly.
		SceneFadeInOut fade = (SceneFadeInOut)FindObjectOfType (typeof(SceneFadeInOut));
		if (fade) {
			fade.toScene = LevelManager.Singleton.mainScene;
			fade.showUIBySceneEnding = false;
			fade.setState(SceneFadeInOut.State.SceneEnding);
			fade.alpha = 1;
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			if(GameManager.Player.car != null && GameManager.Player.car.vehicleController != null){
				GameManager.previewSceneData.playerPosition =  GameManager.Player.car.vehicleController.transform.position;
				GameManager.previewSceneData.playerRotation =  GameManager.Player.car.vehicleController.transform.rotation;
			}
		} else {
			GameManager.LoadLevel (LevelManager.Singleton.mainScene);
		}
	}
}

[System.Serializable]
public class ExchangeRate
{
	/// <summary>
	/// Stored as ObscuredInt and cast to int at each use.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GoldToCash = 1000;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GoldToResearchPoint = 15;
}
