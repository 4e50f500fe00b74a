using UnityEngine;

// Runs the trafficking deals of a city scene. Driving into a DealSpawnPoint's radius offers one of its deals
// (DealUI); an accepted deal becomes TraffickingManager.Deal and is handed to the mission controller beside
// this component that fits it (pick-ups, chase, smash, or the drop-off point). The controllers report back
// through SucceedDeal / FailDeal; the result screens call DealCompleteTrigger.
public class TraffickingManager : MonoBehaviour
{
	public enum State { NoDeal, DealOffered, ChaseInProgress, DealCompleted }

	public static TraffickingDeal Deal { get; set; }
	public static State state { get; set; }
	public static TraffickingManager currentManager { get; private set; }

	public DealUI dealUI;
	public MissionCompleteUI missionCompleteUI;
	public MissionFailedUI missionFailedUI;
	public TimerUI timerUI;

	public Color trackingTargetColor = Color.red;
	public GameObject trackingTargetParent;
	public GameObject trackingDropoffPointPrefab;
	public UICamera _UICamera;

	// seconds the deal offer waits before it starts by itself (DealUIAuto)
	public float RaceStartTime = 10f;

	private TraffickingDeal _offeredDeal;
	private DealSpawnPoint _offeredAt;
	private MissionController _controller;

	private void Awake()
	{
		currentManager = this;
		// the objective controllers beside this component read the UI camera in their own Start
		if (_UICamera == null) _UICamera = FindObjectOfType(typeof(UICamera)) as UICamera;
	}

	private void OnDestroy()
	{
		if (currentManager == this)
		{
			currentManager = null;
			if (Deal == null) state = State.NoDeal;
		}
	}

	private void Start()
	{
		if (timerUI == null) timerUI = TimerUI.Singleton;
		if (dealUI != null && dealUI.manager == null) dealUI.manager = this;
		if (missionCompleteUI != null && missionCompleteUI.manager == null) missionCompleteUI.manager = this;
	}

	private void Update()
	{
		if (state != State.NoDeal || Deal != null || dealUI == null) return;
		if (GameManager.Player == null || GameManager.Player.car == null) return;

		Vector3 carPosition = GameManager.Player.car.transform.position;
		if (_offeredAt != null)
		{
			// a declined offer comes back only after the player has left the point
			if (Vector3.Distance(_offeredAt.transform.position, carPosition) <= _offeredAt.triggerRadius) return;
			_offeredAt = null;
		}

		foreach (DealSpawnPoint point in FindObjectsOfType(typeof(DealSpawnPoint)))
		{
			if (point.deals.Count > 0 && Vector3.Distance(point.transform.position, carPosition) <= point.triggerRadius)
			{
				offerDeal(point);
				return;
			}
		}
	}

	private void offerDeal(DealSpawnPoint _point)
	{
		_offeredAt = _point;
		_offeredDeal = _point.deals[Random.Range(0, _point.deals.Count)];
		state = State.DealOffered;
		dealUI.show(_offeredDeal);
	}

	public void StartDeal()
	{
		if (_offeredDeal == null) return;

		Deal = _offeredDeal;
		_offeredDeal = null;
		state = State.ChaseInProgress;

		if (Deal.missionObstructionsGroup != null && Deal.missionObstructionsGroup.obstructions != null)
			Deal.missionObstructionsGroup.show();

		if (Deal.pickUp.count > 0)
		{
			MissionPickUpController pickUp = GetComponent<MissionPickUpController>();
			_controller = pickUp;
			pickUp.enabled = true;
			pickUp.startDeal(Deal);
		}
		else if (Deal.chase.smashAmount > 0 || Deal.smash.count > 0)
		{
			MissionChaseController chase = GetComponent<MissionChaseController>();
			_controller = chase;
			chase.enabled = true;
			if (Deal.smash.count > 0) Deal.smash.show(true);
			chase.startDeal(Deal);
		}
		else
		{
			MissionObjectiveController objective = GetComponent<MissionObjectiveController>();
			_controller = objective;
			objective.enabled = true;
			objective.startDeal(Deal);
		}
	}

	public void StopDeal()
	{
		_offeredDeal = null;
		state = State.NoDeal;
	}

	public void SucceedDeal()
	{
		if (Deal == null) return;
		state = State.DealCompleted;

		if (_controller is MissionPickUpController) ((MissionPickUpController)_controller).succeedDeal();
		else if (_controller is MissionChaseController) ((MissionChaseController)_controller).succeedDeal();
		else if (_controller is MissionObjectiveController) ((MissionObjectiveController)_controller).succeedDeal();
		_controller = null;
	}

	public void FailDeal()
	{
		if (Deal == null) return;

		if (_controller is MissionPickUpController) ((MissionPickUpController)_controller).unsucceed();
		else if (_controller is MissionChaseController) ((MissionChaseController)_controller).unsucceed();
		else if (_controller is MissionObjectiveController) ((MissionObjectiveController)_controller).unsucceed();
		_controller = null;
		state = State.NoDeal;
	}

	// the player closed the deal's result screen: the next deal may be offered
	public void DealCompleteTrigger()
	{
		Deal = null;
		state = State.NoDeal;
	}

	// a deal that ran out of time shows its own failure texts; any other failure the screen's defaults
	public void showmissionFailedUI(TraffickingDeal _deal, bool _timeOut)
	{
		if (missionFailedUI != null)
		{
			missionFailedUI.manager = this;
			missionFailedUI.show(_timeOut ? _deal : null);
		}
	}
}
