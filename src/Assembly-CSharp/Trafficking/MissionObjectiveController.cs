/*
 * Runs a delivery deal. Start builds an on-screen marker for the drop-off point and disables the
 * component. startDeal aims that marker at the deal's drop-off and starts the manager's timer. A
 * deal ends through succeedDeal, which pays out, or unsucceed, which charges the investment; both
 * clear the deal here and on TraffickingManager, then disable the component.
 */
using UnityEngine;

public class MissionObjectiveController : MissionController
{
    private TrackingTarget _trackingDropoffPoint;
	private TraffickingDeal _deal;

	private void Start()
	{
		TraffickingManager manager = GetComponent<TraffickingManager>();
		
		// The marker is built only when both a prefab and the UI camera are assigned. startDeal
		// and both end methods use it directly, so they expect it to exist.
		if (manager.trackingDropoffPointPrefab && manager._UICamera)
		{
			GameObject gb = (GameObject) Instantiate(manager.trackingDropoffPointPrefab, manager._UICamera.transform.position, manager._UICamera.transform.rotation);
			_trackingDropoffPoint = gb.GetComponent<TrackingTarget>();
			_trackingDropoffPoint.transform.parent = (manager.trackingTargetParent == null) ? manager._UICamera.transform : manager.trackingTargetParent.transform;;
			_trackingDropoffPoint.transform.localScale = Vector3.one;
			
			_trackingDropoffPoint.setCollor(manager.trackingTargetColor);
			_trackingDropoffPoint.camera = Camera.main;
			_trackingDropoffPoint.isActive = false;
		}

		// Kept disabled so Update does not poll until something enables the component again.
		enabled = false;
	}
	
	public void startDeal(TraffickingDeal _deal)
	{
		this._deal = _deal;
		
		// A missing drop-off is looked up by GameObject name and stored on the deal, so later
		// calls reuse it.
		if (_deal.dropoffPoint == null)
		{
			_deal.dropoffPoint = GameObject.Find(_deal.dropoffPointGameObjectName).GetComponent<DealDropoffPoint>();
		}
		
		_trackingDropoffPoint.target 	= _deal.dropoffPoint.transform;
		_trackingDropoffPoint.isActive 	= true;
		
		_trackingDropoffPoint.target.GetComponent<DealDropoffPoint>().visualModel.SetActive(true);
		
		_trackingDropoffPoint.iconSprite = _deal.trackingTargetIcon;
		
		TraffickingManager.currentManager.timerUI.isActive = true;
		TraffickingManager.currentManager.timerUI.init(_deal.withTime, _deal.time);
	}
	
	public void succeedDeal()
	{
		_trackingDropoffPoint.isActive = false;

		TraffickingManager.currentManager.missionCompleteUI.show(_deal);
		TraffickingManager.currentManager.timerUI.isActive = false;

		GameManager.Player.cash += (int)_deal.payout;
		_deal = null;

		TraffickingManager.Deal = null;
		enabled = false;
	}
	
	public void unsucceed()
	{
		_deal.missionObstructionsGroup.hide();
		
		_trackingDropoffPoint.isActive = false;
		TraffickingManager.currentManager.showmissionFailedUI(_deal, _deal.withTime && TimerUI.Singleton.timeOut);
		TraffickingManager.currentManager.timerUI.isActive = false;
		
		_deal.dropoffPoint.SetActive(false);
		
		// The investment is subtracted with a floor of zero, e.g. cash 300 and investment 500
		// leave 0.
		GameManager.Player.cash = (int)Mathf.Max(0, GameManager.Player.cash - _deal.investment);
		_deal = null;

		TraffickingManager.Deal = null;
		TraffickingManager.state = TraffickingManager.State.NoDeal;
		
		enabled = false;
	}

	private void Update()
	{
		if (_deal == null)
		{
			return;
		}
					
		// Running out of time fails the deal; unsucceed clears _deal, so this fires once per deal.
		if (TraffickingManager.currentManager.timerUI.timeOut)
		{
			unsucceed();
		}
	}
}
