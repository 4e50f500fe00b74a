/*
 * Runs a collection deal. startDeal shows the pickups, sets the multiplayer objective and starts
 * the timer, while MissionPickUpTrigger counts pickups down and asks the manager to finish.
 * succeedDeal pays out; unsucceed hides obstructions and pickups and charges the investment. Both
 * clear the deal, disable the component and reset any multiplayer objective.
 */
using UnityEngine;

public class MissionPickUpController : MissionController
{
	private TraffickingDeal _deal;

	public MissionPickUpController()
	{
	}
	
	public void startDeal(TraffickingDeal _deal)
	{
		this._deal = _deal;
		
		if (_deal.pickUp.pickUpTriggers.Length > 0)
		{
			_deal.pickUp.show(true);
		}

        if (MultiplayerUI.Singleton != null)
        {
            // The multiplayer objective target equals the number of pickups still needed.
            MultiplayerUI.Singleton.ObjectiveMax = _deal.pickUp.count;
            MultiplayerUI.Singleton.ObjectiveType = "Pickup";
        }
		
		TraffickingManager.currentManager.timerUI.isActive = true;
		TraffickingManager.currentManager.timerUI.init(_deal.withTime, _deal.time);
	}
	
	public void succeedDeal()
	{
		TraffickingManager.currentManager.missionCompleteUI.show(_deal);
		TraffickingManager.currentManager.timerUI.isActive = false;

		GameManager.Player.cash += (int)_deal.payout;
		_deal = null;

		TraffickingManager.Deal = null;
		enabled = false;

        if (MultiplayerUI.Singleton != null)
        {
            MultiplayerUI.Singleton.resetObjective();
        }
	}
	
	public void unsucceed()
	{
		_deal.missionObstructionsGroup.hide();
		
		TraffickingManager.currentManager.showmissionFailedUI(_deal, _deal.withTime && TimerUI.Singleton.timeOut);
		TraffickingManager.currentManager.timerUI.isActive = false;
		
		_deal.pickUp.show(false);

		// Same zero floor as the delivery failure: cash 200 and investment 350 give 0.
		GameManager.Player.cash = (int)Mathf.Max(0, GameManager.Player.cash - _deal.investment);
		_deal = null;

		TraffickingManager.Deal = null;
		TraffickingManager.state = TraffickingManager.State.NoDeal;
		
		enabled = false;
		if (MultiplayerUI.Singleton != null)
		{
			MultiplayerUI.Singleton.resetObjective();
		}
	}

	private void Update()
	{
		if (_deal == null)
		{
			return;
		}
		
		// Timer expiry fails the deal only while one is held.
		if (TraffickingManager.currentManager.timerUI.timeOut)
		{
			unsucceed();
		}
	}
}
