/*
 * Runs a timed bank-robbery mission as a state machine. The player drives a bank route of
 * waypoints revealed one at a time, may collect cash pickups, then follows an escape route, with
 * each leg on its own TimerUI countdown. Assigning state runs StateChange to set up the new leg,
 * the waypoint callbacks advance the legs, and Update watches for timeout or a wrecked player.
 * Both failure and success end in a coroutine that shows MissionResultUI after a delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class  BankRobberyFlow: MonoBehaviour
{
	/// <summary>
	/// Starting chains straight on to Started; BankSmashed and PickupStart are reached only when
	/// skipPickups is false.
	/// </summary>
	public enum State{ Starting, Started, BankSmashed, PickupStart,  PickupDone, Escaped }

	private BankRobberyFlow.State _state;

	public List<MissionWaypoint> bankRoute;

	public float bankRouteTime = 30;

	public List<MissionWaypoint> cashPickups;

	public List<MissionWaypoint> escapeRoute;

	public float escapeRouteTime = 90;

	public float cashPickupsTime = 15;

	public bool skipPickups = true;

	public float slowMotionScale = 0.6f;

	public float slowMotionTime = 2.0f;

	public float textDuration = 3;

	public string pickupText = "Pickup all the money";

	public string escapeText = "Escape form the cops";

	private float slomoTimer;

	private float slomoTarget;

	private CruiseChaseController playerController;

	private bool failed;

	private int bankIndex;

	private int pickupCount;

	private int escapeIndex;


	/// <summary>
	/// The setter re-runs StateChange even for an unchanged value, and StateChange may assign state
	/// again, so one assignment can pass through two states.
	/// </summary>
	public BankRobberyFlow.State state
	{
		get{ return this._state; }
		set
		{
			this._state = value;
			this.StateChange();
		}
	}

	/// <summary>
	/// Waypoints are hooked up and hidden until their leg reveals them; the final StateChange sees
	/// the default Starting value and chains on to Started.
	/// </summary>
	private void Start()
	{
		foreach (MissionWaypoint current in this.bankRoute)
		{
			current.WaypointTriggered += new MissionWaypoint.WaypointEvent(this.BankWaypointTriggered);
			current.gameObject.SetActive(false);
		}
		foreach (MissionWaypoint current2 in this.cashPickups)
		{
			current2.WaypointTriggered += new MissionWaypoint.WaypointEvent(this.PickupTriggered);
			current2.gameObject.SetActive(false);
		}
		foreach (MissionWaypoint current3 in this.escapeRoute)
		{
			current3.WaypointTriggered += new MissionWaypoint.WaypointEvent(this.EscapeWaypointTriggered);
			current3.gameObject.SetActive(false);
		}
		this.StateChange();
	}

	private void PreviewClosed(GameObject go)
	{
		this.state = BankRobberyFlow.State.Started;
	}

	/// <summary>
	/// With three waypoints, the first two triggers reveal entries 1 and 2 and the third reaches
	/// Count, ending the leg; calls with triggerCount above zero are ignored.
	/// </summary>
	private void BankWaypointTriggered(MissionWaypoint wp)
	{
		if (wp.triggerCount > 0)
		{
			return;
		}
		this.bankIndex++;
		if (this.bankIndex >= this.bankRoute.Count)
		{
			if (!this.skipPickups)
			{
				this.state = BankRobberyFlow.State.BankSmashed;
			}
			else
			{
				this.state = BankRobberyFlow.State.PickupDone;
				// PickupStart, which normally forces chaser spawns, is never reached when pickups
				// are skipped, so spawning is forced here.
				ChaseSpawnManager.Singleton.forceSpawn = true;
			}
		}
		else
		{
			this.bankRoute[this.bankIndex].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The first pickup moves BankSmashed on to PickupStart; once pickupCount reaches the list size
	/// the leg ends, so a single pickup does both in one call.
	/// </summary>
	private void PickupTriggered(MissionWaypoint wp)
	{
		if (wp.triggerCount > 0)
		{
			return;
		}
		this.pickupCount++;
		if (this.state == BankRobberyFlow.State.BankSmashed)
		{
			if (!this.skipPickups)
			{
				this.state = BankRobberyFlow.State.PickupStart;
			}
			else
			{
				this.state = BankRobberyFlow.State.PickupDone;
			}
		}
		if (this.pickupCount >= this.cashPickups.Count)
		{
			this.state = BankRobberyFlow.State.PickupDone;
		}
	}

	/// <summary>
	/// Each counted trigger reveals the next escape waypoint; the last one ends the mission as
	/// Escaped.
	/// </summary>
	private void EscapeWaypointTriggered(MissionWaypoint wp)
	{
		if (wp.triggerCount > 0)
		{
			return;
		}
		this.escapeIndex++;
		if (this.escapeIndex >= this.escapeRoute.Count)
		{
			this.state = BankRobberyFlow.State.Escaped;
		}
		else
		{
			this.escapeRoute[this.escapeIndex].gameObject.SetActive(true);
		}
	}

	private void SlowMotion(float time, float scale)
	{
		Time.timeScale = scale;
		this.slomoTimer = 0f;
		this.slomoTarget = time;
	}

	private void Update()
	{
		// deltaTime is already scaled down, so it is boosted by 2 - timeScale: at 0.6 each real
		// second adds 0.6 × 1.4 = 0.84, so a 2.0 target lasts about 2.4 real seconds.
		if (Time.timeScale < 1f && this.slomoTarget > 0f)
		{
			this.slomoTimer += Time.deltaTime * (2f - Time.timeScale);
			if (this.slomoTimer >= this.slomoTarget)
			{
				this.slomoTimer = 0f;
				this.slomoTarget = 0f;
				Time.timeScale = 1f;
			}
		}
		// playerController is set only once Started runs; zero health or a deactivated car fails
		// the mission by damage.
		if (this.playerController != null && (this.playerController.currentPlayerHealth <= 0f || !this.playerController.gameObject.activeSelf))
		{
			this.Fail(false);
		}
		switch (this.state)
		{
		case BankRobberyFlow.State.Started:
		case BankRobberyFlow.State.PickupDone:
			if (TimerUI.Singleton.timeOut)
			{
				this.Fail(true);
			}
			break;
		case BankRobberyFlow.State.BankSmashed:
		case BankRobberyFlow.State.PickupStart:
			if (TimerUI.Singleton.timeOut)
			{
				this.Fail(true);
			}
			break;
		}
	}

	/// <summary>
	/// The failed flag makes this run once, although Update may call it on every later frame.
	/// </summary>
	private void Fail(bool time)
	{
		if (this.failed)
		{
			return;
		}
		this.failed = true;
		if (TimerUI.Singleton)
		{
			TimerUI.Singleton.pause = true;
		}
		base.StartCoroutine(this.ieShowmissionFailedUI(time));
	}

	/// <summary>
	/// Chasers stop without explosions and control is removed at once; the level flags are set only
	/// after the delay.
	/// </summary>
	private System.Collections.IEnumerator ieShowmissionFailedUI(bool time)
	{
		AudioFaderEvent event2 = new AudioFaderEvent();
		event2.option = AudioFaderEvent.Option.FadeOut;
		Events.instance.Raise(event2);
		Events.instance.Raise(new ShowHideHealthBarEvent(false));
		CameraManager.Zoom.play(0);
		GameManager.Player.controlOff();
		GameManager.Player.car.GetComponent<CruiseCamera>().state = CruiseCamera.State.Orbit;
		this.stopChasers(false);
		yield return new WaitForSeconds(MissionResultUI.Singleton.timing.showingFailUiDelay);
		NGUITools.SetActive(MissionResultUI.Singleton.gameObject, true);
		MissionResultUI.Singleton.result = ((!time) ? MissionResultUI.Result.FailByDamage : MissionResultUI.Result.FailByTime);
		MissionResultUI.Singleton.RefreshUI();
		GameManager.levelFailed = true;
		GameManager.levelEnding = true;
		yield break;
	}

	private System.Collections.IEnumerator ieShowmissionSuccessUI()
	{
		AudioFaderEvent event2 = new AudioFaderEvent();
		event2.option = AudioFaderEvent.Option.FadeOut;
		Events.instance.Raise(event2);
		Events.instance.Raise(new ShowHideHealthBarEvent(false));
		yield return new WaitForSeconds(MissionResultUI.Singleton.timing.showingSuccessUiDelay);
		NGUITools.SetActive(MissionResultUI.Singleton.gameObject, true);
		MissionResultUI.Singleton.result = MissionResultUI.Result.Success;
		MissionResultUI.Singleton.RefreshUI();
		yield break;
	}

	private void stopChasers(bool destroy = true)
	{
		StopChasersEvent stopChasersEvent = new StopChasersEvent();
		stopChasersEvent.withExplosion = destroy;
		Events.instance.Raise(stopChasersEvent);
	}

	/// <summary>
	/// Each timed leg re-initialises TimerUI with its own duration; bankRoute and escapeRoute need
	/// at least one entry, since index 0 is read directly.
	/// </summary>
	private void StateChange()
	{
		switch (this.state)
		{
		case BankRobberyFlow.State.Starting:
			TimerUI.Singleton.isActive = false;
			this.state = BankRobberyFlow.State.Started;
			break;
		case BankRobberyFlow.State.Started:
			this.bankRoute[0].gameObject.SetActive(true);
			TimerUI.Singleton.isActive = true;
			TimerUI.Singleton.init(true, this.bankRouteTime);
			this.playerController = GameManager.Player.car.GetComponent<CruiseChaseController>();
			this.playerController.switchSceneOnCrash = false;
			break;
		case BankRobberyFlow.State.BankSmashed:
			TimerUI.Singleton.isActive = true;
			TimerUI.Singleton.init(true, this.cashPickupsTime);
			foreach (MissionWaypoint current in this.cashPickups)
			{
				current.gameObject.SetActive(true);
			}
			MissionText.Singleton.animate = true;
			MissionText.Singleton.showText(this.pickupText, this.textDuration);
			this.SlowMotion(this.slowMotionTime, this.slowMotionScale);
			break;
		case BankRobberyFlow.State.PickupStart:
			ChaseSpawnManager.Singleton.forceSpawn = true;
			break;
		case BankRobberyFlow.State.PickupDone:
			this.escapeRoute[0].gameObject.SetActive(true);
			TimerUI.Singleton.isActive = true;
			TimerUI.Singleton.init(true, this.escapeRouteTime);
			MissionText.Singleton.animate = true;
			MissionText.Singleton.showText(this.escapeText, this.textDuration);
			this.SlowMotion(this.slowMotionTime, this.slowMotionScale);
			break;
		case BankRobberyFlow.State.Escaped:
			TimerUI.Singleton.isActive = false;
			this.stopChasers(true);
			base.StartCoroutine(this.ieShowmissionSuccessUI());
			GameManager.Player.controlOff();
			GameManager.levelEnding = true;
			break;
		}
	}
}
