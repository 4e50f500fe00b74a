/*
 * Runs a three-stage driving mission with a countdown timer: the player passes the parking
 * waypoints in list order, then triggers every gate waypoint in any order, then passes the escape
 * waypoints in list order. Start subscribes a handler to each waypoint, hides all of them, and
 * runs StateChange for the initial Starting state, which moves straight on to Started. Each
 * assignment to the state property reruns StateChange, which shows the next waypoints, restarts
 * the timer, and may briefly slow time. Update restores normal time after slow motion and fails
 * the mission once on player death or timeout. Reaching Escaped shows the success screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrisonEscapeFlow : MonoBehaviour
{
	public enum State
	{
		Starting,
		Started,
		ParkingPassed,
		GateSmashed,
		Escaped
	}

	private State _state;
	/// <summary>
	/// The setter calls StateChange on every assignment, even when the value does not change. An
	/// assignment made inside StateChange runs the next case recursively.
	/// </summary>
	public State state 
	{
		get { return _state; }
		set 
		{ 
			_state = value;
			StateChange ();
		}
	}

	public float parkingRouteTime = 30f;
	public float escapeRouteTime = 90f;
	public GameObject tutorialUI;

	public float slowMotionScale = 0.6f;
	public float slowMotionTime = 2f;
	public float textDuration = 3f;
	public string pickupText = "Smash the gate";
	public string escapeText = "Escape form the cops";

	/// <summary>
	/// Counts up toward slomoTarget. A target of 0 means no slow motion is pending, so Update
	/// leaves Time.timeScale alone.
	/// </summary>
	private float slomoTimer = 0f;
	private float slomoTarget = 0f;

	public List<MissionWaypoint> parkingRoute;
	public List<MissionWaypoint> gate;
	public List<MissionWaypoint> escapeRoute;
	private CruiseChaseController playerController;
	private bool failed = false;
	/// <summary>
	/// Index of the parking waypoint expected next. It is also the only parking waypoint that is
	/// active.
	/// </summary>
	private int bankIndex = 0;
	/// <summary>
	/// Counts gate triggers in any order. The gate stage ends when the count reaches gate.Count.
	/// </summary>
	private int pickupCount = 0;
	private int escapeIndex = 0;

	void Start () 
	{
		foreach (MissionWaypoint wp in parkingRoute)
		{
			wp.WaypointTriggered += ParkingWaypointTriggered;
			wp.gameObject.SetActive (false);
		}
		foreach (MissionWaypoint wp in gate)
		{
			wp.WaypointTriggered += GateTriggered;
			wp.gameObject.SetActive (false);
		}
		foreach (MissionWaypoint wp in escapeRoute)
		{
			wp.WaypointTriggered += EscapeWaypointTriggered;
			wp.gameObject.SetActive (false);
		}

		StateChange ();
	}

	private void PreviewClosed (GameObject go)
	{
		state = State.Started;
	}

	private void ParkingWaypointTriggered (MissionWaypoint wp)
	{
		// Ignores triggers from any waypoint other than the current one, and all triggers once the
		// route is finished. This forces the route to be driven in list order.
		if (bankIndex >= parkingRoute.Count || (wp != parkingRoute [bankIndex]))
			return;

		parkingRoute [bankIndex].gameObject.SetActive (false);

		bankIndex++;

		// With three waypoints, the third trigger raises bankIndex to 3, which switches to
		// ParkingPassed. Otherwise the next waypoint is revealed.
		if (bankIndex >= parkingRoute.Count)
			state = State.ParkingPassed;
		else 
			parkingRoute [bankIndex].gameObject.SetActive (true);
	}

	private void GateTriggered (MissionWaypoint wp)
	{
		wp.gameObject.SetActive (false);
		pickupCount++;
		if (pickupCount >= gate.Count) {
			state = State.GateSmashed;
		}
	}

	private void EscapeWaypointTriggered (MissionWaypoint wp)
	{
		if (escapeIndex >= escapeRoute.Count || (wp != escapeRoute [escapeIndex]))
			return;

		escapeRoute [escapeIndex].gameObject.SetActive (false);

		escapeIndex++;

		if (escapeIndex >= escapeRoute.Count)
			state = State.Escaped;
		else 
			escapeRoute [escapeIndex].gameObject.SetActive (true);
	}

	/// <summary>
	/// Slows time immediately. Update puts timeScale back to 1 once slomoTimer reaches the target.
	/// </summary>
	private void SlowMotion(float time, float scale)
	{
		Time.timeScale = scale;
		slomoTimer = 0f;
		slomoTarget = time;
	}

	void Update () 
	{
		if (Time.timeScale < 1f && slomoTarget > 0f) 
		{
			// deltaTime is already scaled, so at scale 0.6 one real second adds 0.6 × 1.4 = 0.84.
			// The default 2-second target therefore lasts about 2.4 real seconds.
			slomoTimer += Time.deltaTime * (2f - Time.timeScale);
			if (slomoTimer >= slomoTarget)
			{
				slomoTimer = 0f;
				slomoTarget = 0f;
				Time.timeScale = 1f;
			}
		}

		// Checked every frame. Fail ignores repeat calls, so this can stay true without effect.
		if (playerController != null && playerController.currentPlayerHealth <= 0f)
		{
			Fail (false);
		}

		// The timer is not checked in Starting, before StateChange has set it up.
		if (state != State.Starting && TimerUI.Singleton.timeOut)
			Fail (true);
	}

	private void Fail(bool time)
	{
		// The failed flag makes the failure sequence run at most once, even if death and timeout
		// both occur.
		if (failed)
			return;
		
		failed = true;
		if (TimerUI.Singleton) TimerUI.Singleton.pause = true;
		StartCoroutine (ieShowmissionFailedUI (time));
	}

	private IEnumerator ieShowmissionFailedUI(bool time)
	{
		Events.instance.Raise(new AudioFaderEvent() { option = AudioFaderEvent.Option.FadeOut });
		Events.instance.Raise(new ShowHideHealthBarEvent(false));
		CameraManager.Zoom.play(0);

		GameManager.Player.controlOff();
		GameManager.Player.car.GetComponent<CruiseCamera>().state = CruiseCamera.State.Orbit;
		GameManager.levelEnding = true;
		stopChasers(false);

		// WaitForSeconds uses scaled time, so the delay stretches if slow motion is still active.
		yield return new WaitForSeconds(MissionResultUI.Singleton.timing.showingFailUiDelay);
		NGUITools.SetActive(MissionResultUI.Singleton.gameObject, true);
		MissionResultUI.Singleton.result = time ? MissionResultUI.Result.FailByTime : MissionResultUI.Result.FailByDamage;
		MissionResultUI.Singleton.RefreshUI();
		
		GameManager.levelFailed = true;            
	}

	private void stopChasers(bool destroy = true)
	{
		Events.instance.Raise(new StopChasersEvent() { withExplosion = destroy });
	}

	private IEnumerator ieShowmissionSuccessUI()
	{
	    Events.instance.Raise(new AudioFaderEvent() { option = AudioFaderEvent.Option.FadeOut });
        Events.instance.Raise(new ShowHideHealthBarEvent(false));
	    
        yield return new WaitForSeconds(MissionResultUI.Singleton.timing.showingSuccessUiDelay);
        NGUITools.SetActive(MissionResultUI.Singleton.gameObject, true);
        MissionResultUI.Singleton.result = MissionResultUI.Result.Success;
        MissionResultUI.Singleton.RefreshUI();      
	}

	private void StateChange ()
	{
		switch (state)
		{
			case State.Starting:
			{
				// Starting hides the timer and shows the tutorial only while no stars have been
				// earned. It then assigns Started, which re-enters StateChange.
				TimerUI.Singleton.isActive = false;
				if (StarManager.Singleton.getTotalAchievedStars () <= 0) 
				{
					NGUITools.SetActive (tutorialUI, true);
				}
				state = State.Started;
			}
			break;
			case State.Started:
			{
				// Reveals only the first parking waypoint and starts the parking timer. It also
				// caches the player controller that Update polls for health.
				parkingRoute [0].gameObject.SetActive (true);
				TimerUI.Singleton.isActive = true;
				TimerUI.Singleton.init (true, parkingRouteTime);
				playerController = GameManager.Player.car.GetComponent<CruiseChaseController> ();
				playerController.switchSceneOnCrash = false;
			}
			break;
			case State.ParkingPassed:
			{
				foreach (MissionWaypoint mwp in gate)
				{
					mwp.gameObject.SetActive (true);
				}
				MissionText.Singleton.animate = true;
				MissionText.Singleton.showText (pickupText, textDuration);
				SlowMotion (slowMotionTime, slowMotionScale);
			}
			break;
			case State.GateSmashed:
			{
				// The escape stage restarts the timer with escapeRouteTime and reveals only the
				// first escape waypoint.
				TimerUI.Singleton.isActive = false;
				
				escapeRoute[0].gameObject.SetActive(true);

				TimerUI.Singleton.isActive = true;
				TimerUI.Singleton.init (true, escapeRouteTime);
				MissionText.Singleton.animate = true;
				MissionText.Singleton.showText (escapeText, textDuration);
				SlowMotion (slowMotionTime, slowMotionScale);
			}
			break;
			case State.Escaped:
			{
				// Stops the timer, removes the chasers with explosions, records the level as
				// completed, and disables player control before the delayed success screen.
				TimerUI.Singleton.isActive = false;
				stopChasers(true);
                UILevelCompleted.CompletLevel(Application.loadedLevelName);
				GameManager.Player.controlOff();
				GameManager.Player.car.GetComponent<CBController>().reset();
				GameManager.levelEnding = true;

				StartCoroutine(ieShowmissionSuccessUI());
                
                // When the stored "_Completed" value for this level reads 0, the result screen is
                // pointed at the TheRival scene.
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(
                    Application.loadedLevelName + "_Completed") == 0)
                {
                    MissionResultUI.Singleton.toScene = "TheRival";
                }
			}
			break;
		}
	}
}
