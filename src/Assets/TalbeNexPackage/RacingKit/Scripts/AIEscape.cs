/*
 * Drives an escaping AI car on top of AIFollowPath: each physics step it first handles a timed
 * loss of control after strong player hits, then either chases the player's trace while far away
 * or, once within openSequenceRange, unpauses the game and switches to fleeing along waypoints.
 * Fleeing steers toward the current path point, yields to the obstacle sensor, turns back and
 * picks a new start waypoint when progress stalls, and sets throttle and braking from player
 * distance and spin. Update handles door damage by health and raises EscaperRichedDestinationEvent
 * near a destination path end, and Opponent cars that stay unseen and far from the player destroy
 * themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AIEscape : AIFollowPath
{
	/// <summary>
	/// Inspector-tuned ranges: player distance between minDistance and maxDistance picks a throttle
	/// between maxThrottle (near) and minThrottle (far), and minSpeed is a floor imposed on the
	/// rigidbody velocity. Start clamps the throttles to 0..1 with min not above max, and uses
	/// maxSpeed as the initial speed cap.
	/// </summary>
	[System.Serializable]
	public class SpeedBasedOnDistance
	{
		public float minDistance = 1;
		public float maxDistance = 10;
		public float minThrottle = 0.5f;
		public float maxThrottle = 1;
		public float minSpeed = 5;
		public float maxSpeed = 30;
	}

	/// <summary>
	/// Opponent cars chase the player first and clean themselves up when out of sight; Manually
	/// cars skip both the chase and the cleanup.
	/// </summary>
	public enum Mode
	{
		Opponent,
		Manually
	}

	public Mode mode
	{
		get{ return _mode; }
		set{ _mode = value; }
	}

	/// <summary>
	/// Grip applied to both axles while an impact has taken control away; sidewaysGrip from the
	/// base is restored after the correction window.
	/// </summary>
	public float lossOfControlsidewaysGrip = 0.5f;

	/// <summary>
	/// Angular speed range that brakeController maps onto 0..maxBrakeInput outside the post-impact
	/// correction window.
	/// </summary>
	public float brakeByAngularMinVelocity = 0.5f;
	public float brakeByAngularMaxVelocity = 3;
	public float maxBrakeInput = 1;

	public float handbrakeByAngularMinVelocity = 0.5f;
	public float handbrakeByAngularMaxVelocity = 3;
	public float maxHandbrakeInput = 1;

	public float steeringDampingAmplifier = 1.5f;
	public float minimumSteeringDamping = 0.2f;

	/// <summary>
	/// Fractions of max health: at or below the first, every enabled door is unlocked each frame;
	/// at or below the second, doors come off.
	/// </summary>
	public float openDoorsHealthPercent = 0.5f;
	public float comeOffDoorsHealthPercent = 0.3f;

	/// <summary>
	/// Seconds the car coasts without control after a qualifying player hit, followed by
	/// _carCorectionTimeAfterLossOfControl seconds of full braking and fixed-damping steering.
	/// </summary>
	public float lossOfControlTimeByImpact = 2;

	public float challengeRange = 10;
	public float challengeTriggerTime = 1;
	public float challengeTriggerTimeDownSpeed = 2;

	/// <summary>
	/// Distance beyond which cleanUp counts the player as gone.
	/// </summary>
	public float playerOutesideRange = 100;

	/// <summary>
	/// Seconds the car must stay unseen with the player out of range before cleanUp destroys it.
	/// </summary>
	public float cleanedUpTime = 10;

	/// <summary>
	/// Distance to the player at which the chase ends and waypoint fleeing begins.
	/// </summary>
	public float openSequenceRange = 4.5f;

	public AIEscape.SpeedBasedOnDistance speedBasedOnDistance;

	public List<CarDoorLock> carDoors;

	/// <summary>
	/// Seconds since the last qualifying hit, clamped to lossOfControlTimeByImpact plus the
	/// correction time; reaching that total means normal driving, and onHitByOther resets it to
	/// zero.
	/// </summary>
	private float _currentLossOfControlTimeByImpact = 0;

	/// <summary>
	/// Visibility of this renderer gates cleanUp; if it is unset the car is never cleaned up
	/// automatically.
	/// </summary>
	public Renderer carModel;

	public TimerBarController timerBarController;

	private float _cleanedUpCurrentTime = 0;
	private float _currentTurnBackTime = 0;
	/// <summary>
	/// Best distance to the path end seen since the last point change, used by chackHasJammed to
	/// detect progress.
	/// </summary>
	private float _closestLinePointToEndPointDistance = Mathf.Infinity;

	/// <summary>
	/// Set when health drops to zero; cleared by show.
	/// </summary>
	private bool _onChallengeTriggerd = false;
	/// <summary>
	/// True while the car is in the chase phase; canFollowPlayer clears it when the chase ends.
	/// </summary>
	private bool _followPlayer = true;
	/// <summary>
	/// True during the one-second hasJammedFindAWay coroutine; FixedUpdate turns back instead of
	/// following while it is set.
	/// </summary>
	private bool _hasJammed = false;

	private EscapeSpawnManager _scapeSpawnManager;

	public FollowTraceController followTraceController;


	/// <summary>
	/// Candidate start points for new paths, taken in Start from AIEscapeDestination when present,
	/// otherwise from the spawn manager group named pathGroupName.
	/// </summary>
	private WayPoints[] _wayPoints;

	//================ Speed Controller =====================

	private float startMotorMax;

	/// <summary>
	/// Speed limits captured in Start and restored by switchToStartSpeed two seconds after the
	/// chase ends.
	/// </summary>
	private float startMaxSpeed;

	/// <summary>
	/// Limits applied on every step while chasing the player.
	/// </summary>
	public float followPlayerMotorMax = 12;

	public float followPlayerMaxSpeed = 45;

	/// <summary>
	/// Countdown in seconds during which speedController drives motorInput from player distance;
	/// set by applyConstantSpeedByStart.
	/// </summary>
	private float currentStartSpeedTime = 0;
		
	//================ ================= =====================

	private CrashHandler _crashHandler;

	private HealthController _healthController;

	private AIEscape.Mode _mode = AIEscape.Mode.Opponent;

	/// <summary>
	/// Becomes true two seconds after the chase ends, and false again while chasing or in Manually
	/// mode.
	/// </summary>
	private bool _canApplayXP = false;

	public void applyConstantSpeedByStart(float time = 3)
	{
		currentStartSpeedTime = time;
	}

	/// <summary>
	/// Extra seconds after the coasting phase in which the car brakes fully and steers with fixed
	/// damping before regaining normal grip.
	/// </summary>
	private float _carCorectionTimeAfterLossOfControl = 0.5f;

	public EscapeSpawnManager scapeSpawnManager
	{
		get{ return _scapeSpawnManager; }
		set{ _scapeSpawnManager = value; }
	}
		

	/// <summary>
	/// Returns the health controller.
	/// </summary>
	/// <value>The health controller.</value>
	public HealthController healthController {

		// Looked up once from this GameObject and cached; currentHealth and health both read
		// through it.
		get {
			if (_healthController == null)
				_healthController = GetComponent<HealthController> ();
			return _healthController;
		}
	}

	public float currentHealth
	{
		get{ return healthController.currentHealth; }
	}

	public float health
	{
		get{ return healthController.health; }
	}

	public bool canApplayXP
	{
		get{ return _canApplayXP; }
	}

	/// <summary>
	/// Reading this has side effects: it applies the chase speed limits, and on the step the car
	/// comes within openSequenceRange it ends the chase until show or the setter re-enables it,
	/// schedules the return to start speeds, picks a start waypoint near the player if none is set,
	/// resets the path and unpauses the game. In Manually mode it resets and ends the chase without
	/// touching speeds.
	/// </summary>
	public bool canFollowPlayer
	{
		get 
		{ 
			if (!_followPlayer) 
				return false; 

			if (mode == AIEscape.Mode.Manually) 
			{
				reset ();
				_followPlayer = false; 
				_canApplayXP = false;

				return false;
			}

			vehicleController.motorMax = followPlayerMotorMax;
			vehicleController.maxSpeed = followPlayerMaxSpeed;

			// Still farther than openSequenceRange, so keep chasing.
			if (Vector3.Distance (transform.position, GameManager.Player.car.transform.position) > openSequenceRange)
				return true;

			StartCoroutine (switchToStartSpeed());
			_followPlayer = false;

			_canApplayXP = false;

			// findClosestWayPoint chooses the waypoint nearest the player whose direction does not
			// oppose the player's heading.
			if (startPoint == null)
				startPoint = findClosestWayPoint ();

			reset ();

			GameManager.Pause.setState (false, 1);

			return false;
		}
		set
		{
			_followPlayer = value;
		}


	}

	/// <summary>
	/// Waits two seconds after the chase ends, then allows XP and restores the speed limits
	/// recorded in Start.
	/// </summary>
	IEnumerator switchToStartSpeed()
	{
		yield return new WaitForSeconds (2);

		_canApplayXP = true;
		vehicleController.motorMax = startMotorMax;
		vehicleController.maxSpeed = startMaxSpeed;
	}

	public override void Start ()
	{
		base.Start ();
			
		// Starting the timer at its full value means the car begins under normal control rather
		// than in a loss-of-control phase.
		_currentLossOfControlTimeByImpact = lossOfControlTimeByImpact + _carCorectionTimeAfterLossOfControl;

		speedBasedOnDistance.maxThrottle = Mathf.Clamp (speedBasedOnDistance.maxThrottle, 0, 1);
		speedBasedOnDistance.minThrottle = Mathf.Clamp (speedBasedOnDistance.minThrottle, 0, speedBasedOnDistance.maxThrottle);

		vehicleController.maxSpeed = speedBasedOnDistance.maxSpeed;
		vehicleController.frontSidewaysGrip = sidewaysGrip;
		vehicleController.rearSidewaysGrip = sidewaysGrip;

		CarTrace playerTrace = null;

		if(GameManager.Player.car != null)
			playerTrace = GameManager.Player.car.GetComponent<CarTrace> ();

		followTraceController.init (transform, playerTrace);

		_followPlayer = true;

		// Destination waypoints take priority; the spawn manager group is the fallback.
		if(AIEscapeDestination.Singleton)
			_wayPoints = AIEscapeDestination.Singleton.points.ToArray();
		else
			_wayPoints = SpawnPointManager.Singleton.getGroupWayPoints (pathGroupName).ToArray ();

		// Recorded after maxSpeed was set from speedBasedOnDistance, so switchToStartSpeed returns
		// to that value.
		startMaxSpeed = vehicleController.maxSpeed;
		startMotorMax = vehicleController.motorMax;

		_crashHandler = transform.GetComponent<CrashHandler> ();
		if (_crashHandler) 
		{
			// onHitByOther starts the loss-of-control phase on strong hits by the player.
			_crashHandler.OnHitByOther += onHitByOther;
		}
	}


	public override void FixedUpdate ()
	{
		// A dead car only sets the challenge flag; the vehicle inputs keep their last values.
		if(currentHealth <= 0)
		{
			_onChallengeTriggerd = true;
			return;
		}

		// Example with lossOfControlTimeByImpact 2 and the 0.5 s correction: after a hit the timer
		// runs from 0 to 2 with the car coasting, then from 2 to 2.5 with follow(2) and full
		// brakes, then stops at 2.5, where grip is restored.
		_currentLossOfControlTimeByImpact = Mathf.Clamp (_currentLossOfControlTimeByImpact + Time.fixedDeltaTime, 0, lossOfControlTimeByImpact  + _carCorectionTimeAfterLossOfControl);

		// Coasting phase: no throttle, a light handbrake and reduced grip, with no steering or
		// chase logic this step.
		if (_currentLossOfControlTimeByImpact < lossOfControlTimeByImpact) 
		{
			vehicleController.motorInput = 0;

			vehicleController.brakeInput = 0;

			vehicleController.handbrakeInput = 0.2f;

			vehicleController.frontSidewaysGrip = lossOfControlsidewaysGrip;
			vehicleController.rearSidewaysGrip = lossOfControlsidewaysGrip;

			return;
		}
		// Correction window: steer back toward the path with a fixed damping of 2; brakeController
		// applies full brakes in this window.
		if (_currentLossOfControlTimeByImpact < lossOfControlTimeByImpact + _carCorectionTimeAfterLossOfControl) 
		{
			follow (2);
		} 
		else 
		{
			vehicleController.frontSidewaysGrip = sidewaysGrip;
			vehicleController.rearSidewaysGrip = sidewaysGrip;
		}
			
		// mode is checked first so that canFollowPlayer's side effects only run for Opponent cars.
		if(mode != AIEscape.Mode.Manually && canFollowPlayer)
		{
			followPlayer ();
			return;
		}

		chackHasJammed ();

		// Once flagged, the car is held with full brake and handbrake and does no path work.
		if (_onChallengeTriggerd) 
		{
			vehicleController.brakeInput = 1;
			vehicleController.handbrakeInput = 1;
			vehicleController.motorInput = 0;

			return;
		}

		if (path.Count > 0) 
		{ 
			if (_hasJammed == false) 
			{
				nextPointController ();


				if ( !sensorDetected() ) 
				{
					// A car farther from the path line gets a larger damping value, never below 1;
					// for example, 4 units with amplifier 1.5 gives follow(6).
					float damping = Mathf.Clamp (linePointToCarDistance * steeringDampingAmplifier, 1.0f, Mathf.Infinity);

					follow (damping); // to move and follow the path.
				}
			} 
			else 
			{
				// While jammed, rotate toward the backward direction captured when the jam was
				// detected.
				turnBack (5);
			}
		}

		brakeController ();
		speedController ();

		// Only Opponent cars clean themselves up.
		switch (_mode) 
		{
		case Mode.Opponent:
			cleanUp ();
			break;
		}

	}

	/// <summary>
	/// Chase step: follows the player's recorded trace unless the sensor is steering, always at
	/// full throttle, with angular-velocity braking.
	/// </summary>
	public void followPlayer()
	{
		if (!followPlayerSensorDetected ()) 
		{
			followTraceController.followTrace ();
		} 

		vehicleController.motorInput = 1;

		brakeController ();
	}

	/// <summary>
	/// Turn rate shrinks as the car drifts from the path line: the distance is clamped to _damping
	/// × motorInput and subtracted from _damping + 1. For example, with _damping 6 at full
	/// throttle, 4 units away gives rate 3, while on the line gives 7. At the end of the path, the
	/// nearest waypoint not opposing the car's heading becomes the start point and reset is called.
	/// </summary>
	public override void follow(float _damping = 10.0f)
	{

		if (endOfThePath == false) 
		{
			float linePointToCarDistance = Mathf.Clamp (this.linePointToCarDistance, 0, _damping * vehicleController.motorInput);

			float damping = (_damping + 1) - linePointToCarDistance;

			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (currentPointDirection, Vector3.up), Time.fixedDeltaTime * damping);
		}
		else // if end of the path found
		{ 
			findNewPathDirectionToTheCar ();
			reset ();
			endOfThePath = false;
		}
	}

	/// <summary>
	/// Re-arms the car for reuse: the chase is enabled unless in Manually mode, the path is reset,
	/// the challenge flag is cleared and health is restored through healthController.reset.
	/// </summary>
	public void show()
	{
		if(mode == AIEscape.Mode.Manually)
			_followPlayer = false;
		else
			_followPlayer = true;

		reset ();
		endOfThePath = false;
		_onChallengeTriggerd = false;
	
		healthController.reset ();
	}

	public bool onChallengeTriggerd
	{
		get{ return _onChallengeTriggerd; }
	}
		
	/// <summary>
	/// Net count of physics steps without getting closer to the path end; over 40 starts the jam
	/// recovery.
	/// </summary>
	int hasJammedCount = 0;

	/// <summary>
	/// Progress check on each path step: a point change, a new closest distance to the end point,
	/// or being in loss of control clears the count; otherwise it grows by one. Above 15 units per
	/// second each step also takes one off, so a fast car that is not gaining never accumulates.
	/// The recovery coroutine only starts if one is not already running.
	/// </summary>
	private void chackHasJammed()
	{ 
		if (onChangeNextPoint) 
		{
			_closestLinePointToEndPointDistance = Mathf.Infinity;
			hasJammedCount = 0;
		}
		else 
		{
			if (_closestLinePointToEndPointDistance > linePointToEndPointDistance || isLosseOfControl) 
			{
				_closestLinePointToEndPointDistance = linePointToEndPointDistance;
				hasJammedCount = 0;
			} 
			else
				hasJammedCount++;

			if (m_rigidbody.velocity.magnitude > 15) 
			{
				hasJammedCount--;

				if (hasJammedCount < 0)
					hasJammedCount = 0;
			}
		}

		if (hasJammedCount > 40) 
		{
			if(!_hasJammed)
				StartCoroutine (hasJammedFindAWay ());
		}
	}

	/// <summary>
	/// True from a hit until the correction window ends.
	/// </summary>
	private bool isLosseOfControl
	{
		get{ return _currentLossOfControlTimeByImpact < lossOfControlTimeByImpact +  _carCorectionTimeAfterLossOfControl; }
	}

	/// <summary>
	/// Captured as the car's backward direction when a jam begins.
	/// </summary>
	Vector3 jammedBackDirection = Vector3.zero;

	/// <summary>
	/// Turns back for one second, since FixedUpdate calls turnBack while _hasJammed is set, then
	/// picks the nearest waypoint not opposing the car's current heading and resets the path.
	/// </summary>
	IEnumerator hasJammedFindAWay()
	{
		_hasJammed = true;

		jammedBackDirection = -transform.forward;

		yield return new WaitForSeconds (1);

		findNewPathDirectionToTheCar ();

		reset ();
		_hasJammed = false;
	}

	/// <summary>
	/// Uses the same damping formula as follow but aims at jammedBackDirection; with _damping 5 at
	/// full throttle, the rate ranges from 6 on the line down to 1 at 5 or more units away.
	/// </summary>
	void turnBack(float _damping = 10.0f)
	{
		float linePointToCarDistance = Mathf.Clamp (this.linePointToCarDistance, 0, _damping * vehicleController.motorInput);

		float damping = (_damping + 1) - linePointToCarDistance;

		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (jammedBackDirection, Vector3.up), Time.fixedDeltaTime * damping);
	}

	/// <summary>
	/// Destroy this AI Car.
	/// </summary>
	private void destroy()
	{
		// Does nothing while health is above zero.
		if (currentHealth <= 0) 
		{
			if(timerBarController)
				timerBarController.destroySelf ();

			Destroy (this.gameObject);
		}
	}

	private void cleanUp()
	{
		// The timer only grows while all three conditions hold on consecutive steps; any step
		// where the car is seen or the player comes back resets it.
		if (carModel != null && carModel.isVisible == false && isPlayerOutsideOfTheRange ) 
		{
			_cleanedUpCurrentTime += Time.fixedDeltaTime;

			if (_cleanedUpCurrentTime > cleanedUpTime) 
			{
				if(timerBarController)
					timerBarController.destroySelf ();

				if(_scapeSpawnManager)
					_scapeSpawnManager.reset ();

				Destroy (this.gameObject);
			}
		} 
		else 
		{
			_cleanedUpCurrentTime = 0;
		}
	}

	/// <summary>
	/// Same teardown as cleanUp, but immediate and regardless of mode, visibility or distance.
	/// </summary>
	public void forceCleanup()
	{
		if(timerBarController)
			timerBarController.destroySelf ();

		if(_scapeSpawnManager)
			_scapeSpawnManager.reset ();

		Destroy (this.gameObject);
	}

	/// <summary>
	/// While the countdown set by applyConstantSpeedByStart is not negative, each step subtracts
	/// fixedDeltaTime and sets throttle from motorInputBasedOnDistance; a negative value is reset
	/// to zero.
	/// </summary>
	private void speedController()
	{
		if (currentStartSpeedTime < 0) 
		{
			currentStartSpeedTime = 0;
		} 
		else 
		{
			currentStartSpeedTime -= Time.fixedDeltaTime;

			vehicleController.motorInput = motorInputBasedOnDistance;
		}
	}

	/// <summary>
	/// Brake controller.
	/// </summary>
	private void brakeController()
	{
		// Strictly inside the correction window after coasting: full brake and handbrake.
		if (_currentLossOfControlTimeByImpact > lossOfControlTimeByImpact && _currentLossOfControlTimeByImpact < (lossOfControlTimeByImpact +  _carCorectionTimeAfterLossOfControl) ) 
		{
			vehicleController.brakeInput = 1;
			vehicleController.handbrakeInput = 1;
		} 
		else 
		{
			// Otherwise braking rises with spin: angular speed is mapped from the configured
			// min..max velocity range onto 0..maxBrakeInput, and the handbrake is mapped the same
			// way.
			vehicleController.brakeInput = Calculator.Map (m_rigidbody.angularVelocity.magnitude, brakeByAngularMinVelocity, brakeByAngularMaxVelocity, 0, maxBrakeInput);

			vehicleController.handbrakeInput = Calculator.Map (m_rigidbody.angularVelocity.magnitude, handbrakeByAngularMinVelocity, handbrakeByAngularMaxVelocity, 0, maxHandbrakeInput);
		}
	}

	/// <summary>
	/// Checks if there is any collision/hit detected by the ai sensor.
	/// </summary>
	/// <returns><c>true</c>, if detected <c>false</c> otherwise.</returns>
	public override bool sensorDetected()
	{
		if (!isAISensorActive)
			return false;

		// While jammed, keep turning toward lookAtDirection and report a detection so that follow
		// is skipped.
		if (_hasJammed) 
		{
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (lookAtDirection, Vector3.up), Time.fixedDeltaTime * 1.5f);

			return true;
		}

		if (aiSensor.onHitOneOfAll) 
		{
			// A hit arms a half-second turn-back window; Mathf.Sign gives +1 for zero, so the car
			// turns toward transform.right unless the sensor steers negative.
			_currentTurnBackTime = 0.5f;

			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (transform.right * Mathf.Sign (aiSensor.steerInput), Vector3.up), Time.fixedDeltaTime * 1.5f);
		
			return true;
		}

		// After the hit clears, keep turning toward lookAtDirection until the window runs out.
		_currentTurnBackTime -= Time.fixedDeltaTime;

		if (_currentTurnBackTime > 0) 
		{
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (lookAtDirection, Vector3.up), Time.fixedDeltaTime * 1.5f);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Same sequence as sensorDetected, sharing _currentTurnBackTime, but recovery turns aim at the
	/// player's car; a true result makes followPlayer skip the trace step.
	/// </summary>
	public bool followPlayerSensorDetected()
	{
		if (!isAISensorActive)
			return false;

		Vector3 lookAtToPlayer = (GameManager.Player.car.vehicleController.transform.position - transform.position).normalized;

		if (_hasJammed) 
		{
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (lookAtToPlayer, Vector3.up), Time.fixedDeltaTime * 1.5f);

			return true;
		}

		if (aiSensor.onHitOneOfAll) 
		{
			_currentTurnBackTime = 0.5f;

			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (transform.right * Mathf.Sign (aiSensor.steerInput), Vector3.up), Time.fixedDeltaTime * 1.5f);

			return true;
		}

		_currentTurnBackTime -= Time.fixedDeltaTime;

		if (_currentTurnBackTime > 0) 
		{
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (lookAtToPlayer, Vector3.up), Time.fixedDeltaTime * 1.5f);

			return true;
		}

		return false;
	}

	/// <summary>
	/// True only within challengeRange of the player's vehicle controller; false when the game
	/// manager or player is missing.
	/// </summary>
	private bool isPlayerInRange
	{
		get
		{ 
			if (GameManager.Singleton != null && GameManager.Player != null && GameManager.Player.car.vehicleController != null && 
				Vector3.Distance (transform.position,  GameManager.Player.car.vehicleController.transform.position) < challengeRange) 
				return true;
			
			return false; 
		}
	}

	private bool isPlayerOutsideOfTheRange
	{
		get
		{ 
			if (GameManager.Singleton != null && GameManager.Player != null && GameManager.Player.car != null &&
				 Vector3.Distance (transform.position,  GameManager.Player.car.transform.position) > playerOutesideRange) 
				return true;

			return false; 
		}
	}

	/// <summary>
	/// This getter has a side effect: besides returning throttle, it raises the rigidbody speed to
	/// minSpeed along the car's forward direction when the car is slower.
	/// </summary>
	private float motorInputBasedOnDistance
	{
		get
		{ 
			// Full maxThrottle is used when no player is available.
			float motorInput = speedBasedOnDistance.maxThrottle;

			if (GameManager.Singleton != null && GameManager.Player != null && GameManager.Player.car != null)
			{
				float distance = Vector3.Distance (transform.position,  GameManager.Player.car.transform.position);

				distance = Mathf.Clamp (distance, speedBasedOnDistance.minDistance, speedBasedOnDistance.maxDistance);

				// Inverts the distance inside the range: with min 1 and max 10, a player 3 units
				// away gives 10 − 3 + 1 = 8, at 10 or more units it gives 1, and within 1 unit it
				// gives 10, so nearer players map toward maxThrottle.
				distance = speedBasedOnDistance.maxDistance - distance;

				distance += speedBasedOnDistance.minDistance;


				motorInput = Calculator.Map (distance, speedBasedOnDistance.minDistance, speedBasedOnDistance.maxDistance, speedBasedOnDistance.minThrottle, speedBasedOnDistance.maxThrottle);

				if(m_rigidbody.velocity.magnitude < speedBasedOnDistance.minSpeed)
				{
					m_rigidbody.velocity = transform.forward * speedBasedOnDistance.minSpeed;
				}
			} 

			return motorInput; 
		}
	}

	/// <summary>
	/// Picks the nearest waypoint whose direction points against pathDirection (negative dot
	/// product); a waypoint is only direction-checked if it beats the current best distance.
	/// startPoint becomes null when none qualifies.
	/// </summary>
	private void findNewPath()
	{
		WayPoints newStartPoint = null;
		float closestDistance = Mathf.Infinity;

		foreach (WayPoints point in _wayPoints) 
		{
			if (Vector3.Distance (point.transform.position, transform.position) < closestDistance) 
			{
				float hasSameDirection = Vector3.Dot (point.direction, pathDirection);

				if (hasSameDirection < 0)
				{
					newStartPoint = point;
					closestDistance = Vector3.Distance (point.transform.position, transform.position);
				}
			}
		}
		startPoint = newStartPoint;
	}

	/// <summary>
	/// Picks the nearest waypoint, by squared distance, whose direction is perpendicular to or
	/// against the car's heading; startPoint becomes null when none qualifies.
	/// </summary>
	private void findNewPathReversDirectionToTheCar()
	{
		WayPoints newStartPoint = null;
		float closestDistance = Mathf.Infinity;

		foreach (WayPoints point in _wayPoints) 
		{
			Vector3 differenceVector = point.transform.position -transform.position;
			float distance = differenceVector.sqrMagnitude;

			float hasSameDirection = Vector3.Dot (point.direction, -transform.forward);

			if (hasSameDirection < 0)
				continue;

			if (distance < closestDistance) 
			{
				newStartPoint = point;
				closestDistance = distance ;
			}

		}
		startPoint = newStartPoint;
	}

	/// <summary>
	/// Picks the nearest waypoint whose direction is not against the car's heading (dot with
	/// forward at least zero); squared distance keeps the ordering without a square root.
	/// startPoint becomes null if the list is empty or nothing qualifies.
	/// </summary>
	private void findNewPathDirectionToTheCar()
	{
		WayPoints newStartPoint = null;
		float closestDistance = Mathf.Infinity;

		foreach (WayPoints point in _wayPoints) 
		{
			Vector3 differenceVector = point.transform.position -transform.position;
			float distance = differenceVector.sqrMagnitude;

			float hasSameDirection = Vector3.Dot (point.direction, -transform.forward);

			if (hasSameDirection > 0)
				continue;

			if (distance < closestDistance) 
			{
				newStartPoint = point;
				closestDistance = distance ;
			}

		}
		startPoint = newStartPoint;
	}

	/// <summary>
	/// Same selection as findNewPathDirectionToTheCar, but measured from the player's car position
	/// and heading; returns null when nothing qualifies.
	/// </summary>
	private WayPoints findClosestWayPoint()
	{
		WayPoints newStartPoint = null;
		float closestDistance = Mathf.Infinity;

		foreach (WayPoints point in _wayPoints) 
		{
			Vector3 differenceVector = point.transform.position - GameManager.Player.car.vehicleController.transform.position;
			float distance = differenceVector.sqrMagnitude;

			float hasSameDirection = Vector3.Dot (point.direction, -GameManager.Player.car.vehicleController.transform.forward);

			if (hasSameDirection > 0)
				continue;

			if (distance < closestDistance) 
			{
				newStartPoint = point;
				closestDistance = distance ;
			}
		}

		return newStartPoint;
	}

	void Update()
	{
		// With the default fractions and max health 100, doors unlock at 50 or less and come off
		// at 30 or less; both loops run every frame once their threshold is reached, skipping null
		// or disabled doors.
		if (currentHealth <= (health * openDoorsHealthPercent)) 
		{
			foreach (CarDoorLock carDoor in carDoors) 
			{
				if (carDoor == null || (carDoor != null && carDoor.enabled == false) )
					continue;
				
				carDoor.setState (false);
			}
		} 

		if (currentHealth <= (health * comeOffDoorsHealthPercent)) 
		{
			foreach (CarDoorLock carDoor in carDoors) 
			{
				if (carDoor == null || (carDoor != null && carDoor.enabled == false) )
					continue;
					
				carDoor.comeOff ();
			}
		}

		// Coming within 7 units of the final point of any destination path's last waypoint raises
		// the arrival event and disables this component, which stops Unity calling Update and
		// FixedUpdate.
		if(AIEscapeDestination.Singleton)
		{
			foreach(AIEscapeDestination.Path path in AIEscapeDestination.Singleton.paths)
			{
				if(path.points.Count > 0)
				{
					WayPoints wp = path.points[path.points.Count - 1];

					if(Vector3.Distance(transform.position, wp.points[wp.points.Count - 1]) < 7)
					{
						Events.instance.Raise(new EscaperRichedDestinationEvent(this));
						this.enabled = false;
						vehicleController.motorInput = 0;
						vehicleController.brakeInput = 1;
					}
				}
			}
		}
	}



	/// <summary>
	/// Only hits by the player's car with damage over 10 count, and only when the car has fully
	/// recovered from the previous hit, so repeated hits cannot restart the coasting phase.
	/// </summary>
	void onHitByOther( float _damage , GameObject hitByGameObject)
	{

		if (_damage > 10 && _currentLossOfControlTimeByImpact >= lossOfControlTimeByImpact + _carCorectionTimeAfterLossOfControl && hitByGameObject == GameManager.Player.car.gameObject) 
		{
			_currentLossOfControlTimeByImpact = 0;
		}
	}
}
