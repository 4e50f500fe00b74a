/*
 * Grants free cash for watching a rewarded video. OnEnter asks the mediation manager for a
 * Free_Cash video. On a request that did not fail and should release a reward, the callback adds
 * the reported quantity to the player's cash and stores it in rewardCash. It also starts the free
 * cash timer on a new AdsManager and raises the singleton's completion dialog. Separately, Fuse ad
 * events for the REWARDS_CASH zone go to OnAdFinished. That method credits rewardCash on reward
 * completion, shows the no-ad notice on failure when enabled, and sets isDone. Those listeners
 * exist only while the component is enabled.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ZalreLia;
using ZalreLia.AdMediation;
using ZalreLia.Utilities;
using System;
using UnityEngine;

public class ShowAdRewardsCashAction : Action
{	
	public bool isDone;
	public bool showNoAdFound;
	public UIShowDialogEvent earnCashCompletedDialog;
	private string zoneName = "REWARDS_CASH";
	/// <summary>
	/// Starts at 1000 and is overwritten by the quantity from each successful mediation callback,
	/// so later reward-completed events credit that amount.
	/// </summary>
	public ObscuredInt rewardCash = 1000;

	public ShowAdRewardsCashAction()
	{
	}

	public override void OnEnter()
	{
        // With no FuseManager nothing happens, and isDone keeps its previous value.
        if (FuseManager.Singleton != null)
        {
            this.isDone = false;

            RGAdMediationManager.ShowVideoAd("Free_Cash",onAdCashCompletion);
            // In the editor the action finishes as FAILED right after the request, which shows the
            // no-ad notice when showNoAdFound is set.
            if (Application.isEditor)
            {
                this.OnAdFinished(AdAction.FAILED);
            }
        }
    }

    private void onAdCashCompletion(AdRequestInfo reqInfo)
    {
        // Any exception thrown while granting the reward is caught, and only its message is
        // logged.
        try {
            ZalreLiaLogs.Log("onAdCashCompletion reqInfo.IsRequestFailed :- "+reqInfo.IsRequestFailed + "  reqInfo.ShouldReleaseReward :- "+reqInfo.ShouldReleaseReward);
            // Both conditions must hold: a request that succeeded but should not release a reward
            // credits nothing.
            if (!reqInfo.IsRequestFailed && reqInfo.ShouldReleaseReward) {
                GameManager.Player.cash = GameManager.Player.cash + reqInfo.Quantity;
                rewardCash = reqInfo.Quantity;
                AdsManager adsManager = new AdsManager();
                adsManager.freeCashTimer.start();
                Events.instance.Raise(AdsManager.Singleton.earnCashCompletedDialog);
                ZalreLiaLogs.Log("on ad complete number of coins "+ reqInfo.Quantity);
                
            } else {
                ZalreLiaLogs.Log("Failure on video ads");
                
            }

        }
        catch (Exception e) {
            ZalreLiaLogs.Log(e.Message);
        }
    }

    void OnEnable()
	{
		Events.instance.AddListener<FuseAdAvailabilityResponseEvent>(this.OnFuseAdAvailabilityResponse);
		Events.instance.AddListener<FuseAdWillCloseEvent>(this.OnFuseAdWillClose);
		Events.instance.AddListener<FuseAdFailedToDisplayEvent>(this.OnFuseAdFailedToDisplay);
		Events.instance.AddListener<FuseAdDidShowEvent>(this.OnFuseAdDidShow);
		Events.instance.AddListener<FuseRewardedAdCompletedWithObjectEvent>(this.OnFuseRewardedAdCompletedWithObject);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<FuseAdAvailabilityResponseEvent>(this.OnFuseAdAvailabilityResponse);
		Events.instance.RemoveListener<FuseAdWillCloseEvent>(this.OnFuseAdWillClose);
		Events.instance.RemoveListener<FuseAdFailedToDisplayEvent>(this.OnFuseAdFailedToDisplay);
		Events.instance.RemoveListener<FuseAdDidShowEvent>(this.OnFuseAdDidShow);
		Events.instance.RemoveListener<FuseRewardedAdCompletedWithObjectEvent>(this.OnFuseRewardedAdCompletedWithObject);
	}

	private void OnFuseRewardedAdCompletedWithObject(FuseRewardedAdCompletedWithObjectEvent e)
	{
		// Every Fuse handler drops events from other zones, so only REWARDS_CASH events reach
		// OnAdFinished.
		if (e.zone.name != this.zoneName)
		{
			return;
		}
		this.OnAdFinished(AdAction.REWARD_COMPLETED);
	}

	private void OnFuseAdDidShow(FuseAdDidShowEvent e)
	{	
		if (e.zone.name != this.zoneName)
		{
			return;
		}
		this.OnAdFinished(AdAction.DID_SHOW);
	}

	private void OnFuseAdAvailabilityResponse(FuseAdAvailabilityResponseEvent e)
	{
		if (e.zone.name != this.zoneName)
		{
			return;
		}
	}

	private void OnFuseAdWillClose(FuseAdWillCloseEvent e)
	{
		if (e.zone.name != this.zoneName)
		{
			return;
		}
		this.OnAdFinished(AdAction.DISMISSED);
	}

	private void OnFuseAdFailedToDisplay(FuseAdFailedToDisplayEvent e)
	{
		if (e.zone.name != this.zoneName)
		{
			return;
		}
		this.OnAdFinished(AdAction.FAILED);
        Debug.LogError("ShowAdRewardsCashAction|OnFuseAdFailedToDisplay:"+e.zone.toString());
	}

	/// <summary>
	/// DID_SHOW and DISMISSED change nothing besides setting isDone, which every action sets.
	/// </summary>
	private void OnAdFinished(AdAction action)
	{
		switch (action)
		{
			case AdAction.REWARD_COMPLETED:
            // A zero or negative rewardCash credits nothing and raises no earn event.
            if (rewardCash > 0)
            {
                GameManager.Player.cash += (int)this.rewardCash;
                Events.instance.Raise(new EarnFreeCashEvent((int)this.rewardCash));
            }
                break;
            case AdAction.FAILED:
				if (this.showNoAdFound)
				{
					AdsManager.Singleton.ShowNoAdFound();
				}
				break;
		}
		this.isDone = true;
	}
}
