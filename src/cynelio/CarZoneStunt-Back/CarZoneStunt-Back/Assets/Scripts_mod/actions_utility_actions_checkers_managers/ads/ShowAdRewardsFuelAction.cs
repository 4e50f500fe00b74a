/*
 * Grants free fuel for watching a rewarded video. OnEnter asks the mediation manager for a
 * Free_Fuel video, or only logs when there is no FuseManager. On a request that did not fail and
 * should release a reward, the callback adds the reported quantity through FuelManager and stores
 * it in rewardFuel. It also starts the free fuel timer on a new AdsManager and raises the
 * singleton's refill dialog. Fuse ad events for the REWARDS_FUEL zone go to OnAdFinished. That
 * method adds fuel on reward completion, shows the no-ad notice on failure when enabled, and sets
 * isDone.
 */
using System;
using ZalreLia.AdMediation;
using ZalreLia.Utilities;
using UnityEngine;

public class ShowAdRewardsFuelAction : Action
{	
	public bool isDone;
	public bool showNoAdFound;
	public UIShowDialogEvent refillFuelCompletedDialog;
	private string zoneName = "REWARDS_FUEL";
	/// <summary>
	/// Defaults to 20 and is replaced by the quantity from each successful mediation callback, so
	/// later reward-completed events add that amount.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt rewardFuel = 20;

	public ShowAdRewardsFuelAction()
	{
	}

	public override void OnEnter()
	{
        // Without a FuseManager, isDone is left unchanged and only a log line is written.
        if (FuseManager.Singleton != null)
        {
            this.isDone = false;
            RGAdMediationManager.ShowVideoAd("Free_Fuel", onAdFuelCompletion);
            // In the editor the action finishes as FAILED immediately after the request, so the
            // no-ad notice appears when showNoAdFound is set.
            if (Application.isEditor)
            {
                this.OnAdFinished(AdAction.FAILED);
            }
        }
        else
        {
            ZalreLiaLogs.Log("Fuse Manager is null;");
        }
    }

    private void onAdFuelCompletion(AdRequestInfo reqInfo) {
        // Exceptions raised while granting the fuel are caught, and only their message is logged.
        try {
            ZalreLiaLogs.Log("onAdFuelCompletion reqInfo.IsRequestFailed :- "+reqInfo.IsRequestFailed + "  reqInfo.ShouldReleaseReward :- "+reqInfo.ShouldReleaseReward);
            // Fuel is added only when the request did not fail and the reward should be released.
            if (!reqInfo.IsRequestFailed && reqInfo.ShouldReleaseReward) {
                FuelManager.Singleton.addFuel(reqInfo.Quantity);
                rewardFuel = reqInfo.Quantity;
                AdsManager adsManager = new AdsManager();
                adsManager.freeFuelTimer.start();
                Events.instance.Raise(AdsManager.Singleton.refillFuelCompletedDialog);
                ZalreLiaLogs.Log("on ad complete number of coins "+ reqInfo.Quantity);

            } else {
                ZalreLiaLogs.Log("Failure on video ads");
                
            }

        }
        catch (Exception e) {
            ZalreLiaLogs.Log(e.Message);
        }
    }

	/// <summary>
	/// The listeners are registered only while the component is enabled and removed again in
	/// OnDisable.
	/// </summary>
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
		// Events whose zone name differs from REWARDS_FUEL are ignored by every Fuse handler.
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
		// An availability response is only filtered by zone and changes no state.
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
        Debug.LogError("ShowAdRewardsFuelAction| OnFuseAdFailedToDisplay:"+e.zone.toString());
    }

	/// <summary>
	/// Every action sets isDone at the end, including DID_SHOW and DISMISSED, which otherwise do
	/// nothing.
	/// </summary>
	private void OnAdFinished(AdAction action)
	{
		switch (action)
		{
			case AdAction.REWARD_COMPLETED:
            // A zero or negative rewardFuel adds nothing, records no tracking and raises no refill
            // event.
            if (rewardFuel > 0)
            {
                // The fuel level is read before adding, so tracking receives the amount the player
                // had before the refill.
                float oldFuel = FuelManager.Singleton.fuel;
                FuelManager.Singleton.addFuel((int)this.rewardFuel);
                EventTrackingManager.FuseEventTracking.RegisterWatchAnAdToRefuel(oldFuel);
                Events.instance.Raise(new RefillFreeFuelEvent());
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
