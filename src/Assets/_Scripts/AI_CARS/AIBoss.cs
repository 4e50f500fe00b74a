/*
 * Drives a rival car along a waypoint path, turning it by rotating its transform directly while
 * throttle, brake and grip go to the vehicle controller. FixedUpdate handles the physics step in
 * priority order: the stopped state, the loss-of-control timer after impacts, jam detection, then
 * an attack, obstacle avoidance, path following or a reverse turn, and finally brakes and
 * throttle. Update runs each frame and handles the attack timer, door damage, race progress, the
 * one-time finish event and scheduled nitro bursts. When setRaceRecordData receives a recorded
 * run, speed, grip, friction, mass, aggression and the name plate come from that record instead of
 * inspector values. The attack, impact and jam timers are plain fields on this object, and both
 * update loops share them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AIBoss : AIFollowPath
{
	/// <summary>
	/// The first boss to wake becomes the Singleton, and every boss adds itself to that instance's
	/// bosses list. The list is therefore only filled on the Singleton.
	/// </summary>
	public static AIBoss Singleton { get; private set; }
	public List<AIBoss> bosses = new List<AIBoss>();
	public SpeedBasedOnDistance speedBasedOnDistance = new SpeedBasedOnDistance();
	public LossOfControl lossOfControl = new LossOfControl();
	public BrakeControl brake = new BrakeControl();
	/// <summary>
	/// Multiplies the distance from the path line to get the follow damping, which FixedUpdate then
	/// floors at 1.
	/// </summary>
	public float steeringDampingAmplifier = 1.5f;
	public float minimumSteeringDamping = 0.2f;
	/// <summary>
	/// Fractions of full health. Update unlocks the doors below the first and detaches them below
	/// the second, and it checks both every frame.
	/// </summary>
	public float openDoorsHealthPercent = 0.5f;
	public float comeOffDoorsHealthPercent = 0.3f;
	public List<CarDoorLock> carDoors = new List<CarDoorLock>();

	public Renderer carModel;
	public GameObject UIIndicatorPrefab;
	public DistanceCalculator distanceCalculator;
	/// <summary>
	/// Stays false until the countdown-end event, and a stop event clears it again. While it is
	/// false, FixedUpdate holds the handbrake and the attack timer does not advance.
	/// </summary>
	[HideInInspector]public bool canDrive = new bool ();
	/// <summary>
	/// A value of -1 means the boss has not finished. Update stores the race timer here once and
	/// raises the finish event.
	/// </summary>
	[HideInInspector]public float finishTime = -1.0f;
	public int profileImageIndex = 0;
	public Texture2D profileImage;

	/// <summary>
	/// A percentage from 0 to 100 used by checkAttack. A random roll above it cancels an attack
	/// that has just started.
	/// </summary>
	public int focuseOnAttack = 100;
	public Color uiIndicatorColor = Color.yellow;

	private ProgressIndicatorUI progressIndicatorUI;

	/// <summary>
	/// Seconds left to keep steering away after the sensor stops reporting a hit. Each hit sets it
	/// to 0.5.
	/// </summary>
	private float _currentTurnBackTime;

	/// <summary>
	/// Set once health reaches zero. FixedUpdate then brakes fully until show clears it.
	/// </summary>
	private bool _onChallengeTriggerd = new bool ();
	private bool _hasJammed = new bool();
	/// <summary>
	/// The best progress toward the current end point seen so far. It is reset to infinity when the
	/// next point changes.
	/// </summary>
	private float _closestLinePointToEndPointDistance = float.PositiveInfinity;

	private WayPoints[] _wayPoints;

	//CrazyDrive and SpeedBasedOnDistance
	private float startMotorMax = new float();
	private float startMaxSpeed = new float();
	private float currentStartSpeedTime = new float();
	private CrashHandler _crashHandler;
	private HealthController _healthController;
	private TimerBarController _timerBarController;
	private Player _player;
	/// <summary>
	/// The attack cycle: while the timer is below attackTime the boss attacks, up to attackTime +
	/// nextAttackTime it cools down, and at that value with a target present it is ready again.
	/// </summary>
	private float _currentAttackTime;
	private float nextAttackTime = 3;
	private float attackTime = 5;
	private bool _canApplayXP;

	//----Losses of control
	private int hasJammedCount;

	/// <summary>
	/// Counts consecutive physics steps spent facing against the path. Above 20 it starts the same
	/// recovery as a jam.
	/// </summary>
	private int wrongOrientationCount;

	private AIBossFinishEvent _AIBossFinishEvent;

	/// <summary>
	/// The reverse of the car's facing, captured when a jam starts. turnBack rotates toward it
	/// during the one-second recovery.
	/// </summary>
	private Vector3 jammedBackDirection = Vector3.zero;
	#region FriendsData
	[HideInInspector]public int overallScore = 10000;
	#endregion
	#region agressionTypes
	public enum AgressionType{ Clean, Normal, Hunting }
	[HideInInspector]public AgressionType currentAgressionType = AgressionType.Normal;
	private NitroStartEvent _NitroStartEvent;
	private Nitro nitro;
	private AIObjectDetector _AIObjectDetector;
	private int agressionTypeToPercent{get{return AsyncManager.agressionTypeToPercent (currentAgressionType);}}

	/// <summary>
	/// Once an AIObjectDetector is attached, which happens only in setRaceRecordData, its closest
	/// transform is returned even when it is null, and the player's car is no longer considered.
	/// </summary>
	private Transform attackTarget {
		get {
			if (_AIObjectDetector != null) {
				return _AIObjectDetector.closestTransform;
			}
			if (_player == null || _player.car == null) {
				return null;
			}
			return _player.car.transform;
		}
	}
	#endregion
	#region AsyncRace
	public int  RacePoints
	{
		get {
			// Derived from finishTime, so before the boss finishes it is computed from the -1
			// sentinel.
			return DataHelper.CalculateScore(finishTime, 100000, 240);
		}
	}
	private WAPvpData _raceRecordData;
	/// <summary>
	/// Configures this boss as a replay of a recorded run: it loads the record's JSON, takes its
	/// speed range, aggression and mass, and fills in the name plate. Start treats a null record as
	/// an inspector-configured boss, so call this before Start runs.
	/// </summary>
	public void setRaceRecordData(WAPvpData _raceRecordData, FilterSheet _filterSheet, int _focuseOnAttack = 50)
	{
		this._raceRecordData = _raceRecordData;
		_raceRecordData.loadFromJson ();
		speedBasedOnDistance.minSpeed = _raceRecordData.averageSpeed;
		speedBasedOnDistance.maxSpeed = _raceRecordData.maxSpeed;
		speedBasedOnDistance.minDistance = 0;
		speedBasedOnDistance.maxDistance = 50;
		vehicleController.setInitialMaxSpeed (_raceRecordData.maxSpeed);

		// Adding the detector switches attackTarget from the player's car to whatever the detector
		// finds closest.
		_AIObjectDetector = gameObject.AddComponent<AIObjectDetector> ();

		currentAgressionType = (AgressionType) _raceRecordData.agressionType;
		focuseOnAttack = _raceRecordData.agressionLevel;
		// Grip, drift friction, steering damping and motor strength are each chosen by where the
		// recorded average speed falls between the record's max speed plus the filter sheet's low
		// and high offsets. That position is mapped onto the matching range for each value.
		sidewaysGrip = Calculator.Map (_raceRecordData.averageSpeed, 
			_raceRecordData.maxSpeed + _filterSheet.maxSpeedMinRange, 
			_raceRecordData.maxSpeed + _filterSheet.maxSpeedMaxRange, 
			_raceRecordData.carGrip + _filterSheet.gripMinRange,
			_raceRecordData.carGrip + _filterSheet.gripMaxRange);

		vehicleController.sidewaysDriftFriction = Calculator.Map (_raceRecordData.averageSpeed, 
			_raceRecordData.maxSpeed + _filterSheet.maxSpeedMinRange, 
			_raceRecordData.maxSpeed + _filterSheet.maxSpeedMaxRange, 
			_raceRecordData.carFriction + _filterSheet.frictionMinRange,
			_raceRecordData.carFriction + _filterSheet.frictionMaxRange);

		steeringDampingAmplifier = Calculator.Map (_raceRecordData.averageSpeed, 
			_raceRecordData.maxSpeed + _filterSheet.maxSpeedMinRange, 
			_raceRecordData.maxSpeed + _filterSheet.maxSpeedMaxRange, 
			_filterSheet.steeringDampingMinRange,
			_filterSheet.steeringDampingMaxRange);

		vehicleController.frontSidewaysGrip = sidewaysGrip;
		vehicleController.motorMax = Calculator.Map (_raceRecordData.averageSpeed, 
			_raceRecordData.maxSpeed + _filterSheet.maxSpeedMinRange, 
			_raceRecordData.maxSpeed + _filterSheet.maxSpeedMaxRange, 
			_raceRecordData.motorMax + _filterSheet.accelerationMinRange,
			_raceRecordData.motorMax + _filterSheet.accelerationMaxRange);

		m_rigidbody.mass = _raceRecordData.mass;

		_timerBarController = transform.GetComponent<TimerBarController> ();
		_timerBarController.setName (_raceRecordData.playerName);
		_timerBarController.showName = true;
		_timerBarController.setPower (playerCarPower.ToString ());
		_timerBarController.showPower = true;

		// A missing image name falls back to the player name. A name containing .png is fetched
		// asynchronously, and any other name is looked up as a fake image. Both paths use the
		// default image when nothing comes back.
		string profileImageData = _raceRecordData.profileImage;
		if (profileImageData == null) {
			profileImageData = _raceRecordData.playerName;
		}
		if (profileImageData.Contains (".png")) {
			StartCoroutine(ImageDataHelper.getTexture2DProfileImage ((texture) => {
				if(texture != null){
					profileImage = texture;
				}else{
					if(texture == null){
						texture = GameManager.Singleton.defaultProfileImage;
					}
					profileImage = texture;
				}
				_timerBarController.setProfileImage (profileImage, profileImageIndex, AsyncManager.isActive);
			}, profileImageData));
		} else {
			profileImage = GameManager.Singleton.getFakeProfileImageByName (profileImageData);
			if (profileImage == null) {
				profileImage = GameManager.Singleton.defaultProfileImage;
			}
			_timerBarController.setProfileImage (profileImage, profileImageIndex, AsyncManager.isActive);
		}
		_timerBarController.setAgressionType (currentAgressionType);
	}
	public HealthController healthController{
		get{
			if (_healthController == null) {
				_healthController = GetComponent<HealthController> ();
			}
			return _healthController;
		}
	}
	public string playerName{
		get{
			// The index is zero-based within the Singleton's list, unlike currentAIIndex, which is
			// the list count after registration.
			string name = "Boss" + Singleton.bosses.IndexOf (this);
			if (_raceRecordData != null) {
				name = _raceRecordData.playerName;
			}
			return name;
		}
	}
	public string playerCarTier{
		get{ 
			if (_raceRecordData != null) {
				return _raceRecordData.carTier;
			}
			return string.Empty;
		}
	}
	public string playerCarName{
		get{ 
			if (_raceRecordData != null) {
				return _raceRecordData.carName;
			}
			return string.Empty;
		}
	}
	public int playerCarPower{
		get{
			if (_raceRecordData != null) {
				return _raceRecordData.carPower;
			}
			return 0;
		}
	}
	/// <summary>
	/// Feeds the mass and a plain sum of max speed, both grip values, motor strength and nitro
	/// duration into the horsepower formula. Nitro duration counts as 0 when there is no Nitro
	/// component.
	/// </summary>
	public int getHP(){
		return (int)Calculator.EngineHorsepower (m_rigidbody.mass, vehicleController.maxSpeed+
			vehicleController.frontSidewaysGrip+vehicleController.sidewaysDriftFriction+vehicleController.motorMax+((nitro != null) ? nitro.properties.duration : 0));
	}
	/// <summary>
	/// Sets the countdown used by speedController. While the countdown is zero or above, throttle
	/// is refreshed from motorInputBasedOnDistance on every physics step.
	/// </summary>
	public void applyConstantSpeedByStart(float time = 3){
		currentStartSpeedTime = time;
	}
	#endregion
	public float currentHealth{get{ return healthController.currentHealth; }}
	public float health{get{ return _healthController.health; }}
	public bool canApplayXP{get{ return _canApplayXP;}}
	/// <summary>
	/// After two seconds, allows XP and restores the motor and speed limits captured in Start.
	/// </summary>
	private IEnumerator switchToStartSpeed()
	{
		yield return new WaitForSeconds(2);
		_canApplayXP = true;
		vehicleController.motorMax = startMotorMax;
		vehicleController.maxSpeed = startMaxSpeed;
	}

	public WayPoints[] wayPoints
	{
		get{ 
			// Fetched lazily by path group. An empty result is fetched again on the next access.
			if (_wayPoints == null || _wayPoints.Length == 0) {
				_wayPoints = SpawnPointManager.Singleton.getGroupWayPoints(pathGroupName).ToArray();
			}
			return _wayPoints;
		}
	}
	private void Awake()
	{
		if (Singleton == null) {
			Singleton = this;
		}
		Singleton.bosses.Add (this);
		// Read after the add, so the first boss gets 1.
		currentAIIndex = Singleton.bosses.Count;
	}
	void OnEnable()
	{
		Events.instance.AddListener<SetLapCountEvent> (OnSetLapCount);
		Events.instance.AddListener<StopAIBossesEvent> (OnStopAIBosses);
		Events.instance.AddListener<UICountDownEndEvent> (OnCountDownEnd);
		Events.instance.AddListener<NitroStartEvent> (OnNitroStart);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<SetLapCountEvent> (OnSetLapCount);
		Events.instance.RemoveListener<StopAIBossesEvent> (OnStopAIBosses);
		Events.instance.RemoveListener<UICountDownEndEvent> (OnCountDownEnd);
		Events.instance.RemoveListener<NitroStartEvent> (OnNitroStart);
	}
	private void OnCountDownEnd (UICountDownEndEvent e)
	{
		canDrive = true;
	}
	private void OnStopAIBosses (StopAIBossesEvent e)
	{
		if (e.option == StopAIBossesEvent.Option.All) {
			canDrive = false;
		} else if(e.option == StopAIBossesEvent.Option.Target){
			if (e.targets.Contains (this)) {
				canDrive = false;
			}
		}
	}
	private void OnNitroStart (NitroStartEvent e)
	{
		// Reacts only in async mode and only to the player's own nitro. If the boss is within 10
		// units of the player's car, its first queued nitro is moved to fire 0 to 2 seconds from
		// now.
		if (!AsyncManager.isActive || !GameManager.IsPlayerGameObject(e.sender.gameObject) ) {
			return;
		}

		if (nitroDataList.Count > 0 && Vector3.Distance (transform.position,GameManager.Player.car.transform.position) < 10) {
			nitroDataList[0].startTime = Time.timeSinceLevelLoad + Random.Range (0, 2f);
		}
	}
	#region Nitro
	private List<NitroData> nitroDataList = new List<NitroData> ();
	#endregion
	void OnSetLapCount(SetLapCountEvent e){	distanceCalculator.lapCount = e.lapCount; }
	public override void Start ()
	{
		base.Start ();
		// Starting at the full window keeps the boss out of loss of control until the first impact
		// resets the timer to zero.
		lossOfControl.currentTimeByImpact = lossOfControl.timeByImpact + lossOfControl.carCorectionTime;
		#region CrazyDrive
		// Enforces 0 ≤ minThrottle ≤ maxThrottle ≤ 1.
		speedBasedOnDistance.maxThrottle = Mathf.Clamp (speedBasedOnDistance.maxThrottle, 0, 1);
		speedBasedOnDistance.minThrottle = Mathf.Clamp (speedBasedOnDistance.minThrottle, 0, speedBasedOnDistance.maxThrottle);
		#endregion

		_crashHandler = transform.GetComponent<CrashHandler> ();
		_timerBarController = transform.GetComponent<TimerBarController> ();

		// Without a record, the inspector's maxSpeed becomes the starting limit and the aggression
		// indicator is hidden.
		if (_raceRecordData == null) {
			vehicleController.setInitialMaxSpeed (speedBasedOnDistance.maxSpeed);
			_timerBarController.setAgressionActive (false);
		}
		vehicleController.frontSidewaysGrip = sidewaysGrip;
		vehicleController.rearSidewaysGrip = sidewaysGrip;
		//---CrazyDrive
		startMaxSpeed = vehicleController.maxSpeed;
		startMotorMax = vehicleController.motorMax;
		_player = GameManager.Player;
		if (_crashHandler) {
			_crashHandler.OnHitByOther += onHitByOther;
		}
		_currentAttackTime = attackTime;

		// Each boss tracks its own progress along the race indicator path. The lap count comes
		// from the shared path and is later overwritten by SetLapCountEvent.
		distanceCalculator = new DistanceCalculator (RaceProgressIndicatorPath.Singleton.waypoints, RaceProgressIndicatorPath.Singleton.lapCount);
		distanceCalculator.pathLength = RaceProgressIndicatorPath.Singleton.pathLength;
		if (UIIndicatorPrefab != null) {
			progressIndicatorUI = Instantiate (UIIndicatorPrefab).GetComponent<ProgressIndicatorUI> ();
			progressIndicatorUI.setCollor (uiIndicatorColor);
			progressIndicatorUI.aiBoss = this;
		}
		nitro = GetComponent<Nitro> ();
		_AIBossFinishEvent = new AIBossFinishEvent (this);
		_NitroStartEvent = new NitroStartEvent (nitro);
	}
	public override void FixedUpdate ()
	{
		// Holding the handbrake keeps the car parked during the countdown and after a stop event.
		if (!canDrive) {
			vehicleController.handbrakeInput = 1;
			vehicleController.motorInput = 0;
			return;
		}
		// A wrecked boss latches the challenge flag and skips all driving logic.
		if (currentHealth <= 0) {
			_onChallengeTriggerd = true;
			return;
		}
		#region losseOfControl
		// The impact timer has three phases. For the first timeByImpact seconds the car slides
		// with reduced grip and no inputs. For the next carCorectionTime seconds it steers back
		// with damping 2 while brakeController brakes hard. After that, normal front grip returns.
		// For example, with values 1 and 0.5 the car slides at 0.4 s, corrects at 1.2 s and drives
		// normally once the clamp holds the timer at 1.5 s.
		lossOfControl.currentTimeByImpact = Mathf.Clamp (lossOfControl.currentTimeByImpact + Time.fixedDeltaTime, 0, lossOfControl.timeByImpact + lossOfControl.carCorectionTime);
		if (lossOfControl.currentTimeByImpact < lossOfControl.timeByImpact) {
			vehicleController.motorInput = 0;
			vehicleController.brakeInput = 0;
			vehicleController.frontSidewaysGrip = lossOfControl.sidewaysGrip;
			vehicleController.rearSidewaysGrip = lossOfControl.sidewaysGrip;
			Vector3 angularVelocity = m_rigidbody.angularVelocity;
			// Caps the yaw rate at 5 rad/s in either direction while sliding.
			angularVelocity.y = Mathf.Clamp (angularVelocity.y, -5, 5f);
			m_rigidbody.angularVelocity = angularVelocity;
			// Returning here skips jam checks, steering and brakeController, so only physics moves
			// the car in this phase.
			return;
		} else if (lossOfControl.currentTimeByImpact < lossOfControl.timeByImpact + lossOfControl.carCorectionTime) {
			follow (2.0f);
		} else {
			vehicleController.frontSidewaysGrip = sidewaysGrip;
		}
		#endregion

		chackHasJammed ();
		if (_onChallengeTriggerd) {
			vehicleController.brakeInput = 1;
			vehicleController.handbrakeInput = 1;
			vehicleController.motorInput = 0;
			return;
		}
		#region followOrAttack
		// Steering priority: an active attack comes first, then obstacle avoidance, then path
		// following. While jammed, the car only turns toward the stored reverse direction.
		if (path.Count > 0) {
			targetCalc ();
			if (isAttacking) {
				attack ();
			} else if (!_hasJammed) {
				nextPointController ();
				if (!sensorDetected ()) {
					// Damping grows with distance from the path line but never drops below 1. With
					// the amplifier at 1.5, a car 0.4 units off gets 1 and a car 4 units off gets
					// 6.
					float dampingCurve = Mathf.Clamp (linePointToCarDistance * steeringDampingAmplifier, 1, float.PositiveInfinity);
					follow (dampingCurve);
				}
			} else {
				turnBack (5.0f);
			}
		}
		#endregion

		// Brakes and then throttle are set last, so they override whatever inputs the steering
		// branches left.
		brakeController ();
		speedController ();
	}
	/// <summary>
	/// The turn rate is (damping + 1) minus the distance from the path line, with that distance
	/// capped at damping × motorInput, so the car turns fastest when it is on the line. With
	/// damping 2 at full throttle, 0.5 units off gives a rate of 2.5, 5 units off is capped at 2
	/// and gives 1, and zero throttle always gives 3. At the end of the path it picks a new start
	/// point, enters attack cooldown and resets the path.
	/// </summary>
	public override void follow(float _damping = 10)
	{
		if (!endOfThePath) {
			
			float clampedDistance = Mathf.Clamp (linePointToCarDistance, 0, _damping * vehicleController.motorInput);
			clampedDistance = (_damping + 1) - clampedDistance;
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (pathDirection, Vector3.up), Time.fixedDeltaTime * (clampedDistance));

		} else {
			findNewPathDirectionToTheCar ();
			_currentAttackTime = attackTime;
			reset ();
			endOfThePath = false;
		}
	}
	#region Challenge
	/// <summary>
	/// Prepares the boss for a new challenge: it clears the wrecked flag, restores health, restarts
	/// the path and puts the attack timer into cooldown.
	/// </summary>
	public void show()
	{
		_currentAttackTime = attackTime;
		reset ();
		endOfThePath = false;
		_onChallengeTriggerd = false;
		healthController.reset ();
	}
	public bool onChallengeTriggerd{get{ return _onChallengeTriggerd; }}

	#endregion
	#region Losses of control
	/// <summary>
	/// Progress means a shrinking distance from the line point to the current end point, and loss
	/// of control also counts as progress. Each step without progress adds one to the count. Above
	/// 15 units per second that step is cancelled out, so a fast car never accumulates a count. At
	/// a 0.02 s fixed step, 41 stalled steps take about 0.8 s.
	/// </summary>
	private void chackHasJammed()
	{
		if (onChangeNextPoint) {
			_closestLinePointToEndPointDistance = float.PositiveInfinity;
			hasJammedCount = 0;
		} else {
			if (_closestLinePointToEndPointDistance > linePointToEndPointDistance || isLosseOfControl) {
				_closestLinePointToEndPointDistance = linePointToEndPointDistance;
				hasJammedCount = 0;
			} else {
				hasJammedCount++;
			}
			if (m_rigidbody.velocity.magnitude > 15) {
				hasJammedCount--;
				if (hasJammedCount < 0) {
					hasJammedCount = 0;
				}
			}
		}
		// Facing more than about 96 degrees away from the path direction counts as wrong
		// orientation.
		if (isWrongOrientation ()) {
			wrongOrientationCount++;
		} else {
			wrongOrientationCount = 0;
		}

		// _hasJammed keeps a second recovery from starting while one is already running.
		if (hasJammedCount > 40 || wrongOrientationCount > 20) {
			if (!_hasJammed) {
				wrongOrientationCount = 0;
				StartCoroutine (hasJammedFindAWay ());
			}
		}
	}
	private bool isLosseOfControl
	{
		get{ return lossOfControl.currentTimeByImpact < lossOfControl.timeByImpact + lossOfControl.carCorectionTime; }
	}
	/// <summary>
	/// During the one-second wait, FixedUpdate calls turnBack instead of following the path.
	/// Afterwards a new start point in the car's facing direction is chosen and attacks go into
	/// cooldown.
	/// </summary>
	private IEnumerator hasJammedFindAWay()
	{
		_hasJammed = true;
		jammedBackDirection = -transform.forward;
		yield return new WaitForSeconds (1);
		findNewPathDirectionToTheCar ();
		_currentAttackTime = attackTime;
		reset ();
		_hasJammed = false;
	}
	/// <summary>
	/// Uses the same rate formula as follow, including the path-line distance, but aims at
	/// jammedBackDirection.
	/// </summary>
	private void turnBack(float _damping = 10)
	{
		float clampedDistance = Mathf.Clamp (linePointToCarDistance, 0, _damping * vehicleController.motorInput);
		clampedDistance = (_damping + 1) - clampedDistance;
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (jammedBackDirection, Vector3.up), Time.fixedDeltaTime * (clampedDistance));
	}
	#endregion

	/// <summary>
	/// Removes the name plate and the boss object only once health is gone. forceCleanup does the
	/// same without checking health.
	/// </summary>
	private void destroy()
	{
		if (currentHealth <= 0) {
			if (_timerBarController) {
				_timerBarController.destroySelf ();
			}
			Destroy (this.gameObject);
		}
	}
	public void forceCleanup()
	{
		if (_timerBarController) {
			_timerBarController.destroySelf ();
		}
		Destroy (this.gameObject);
	}
	/// <summary>
	/// While the start timer is zero or above, it counts down and throttle comes from
	/// motorInputBasedOnDistance. A negative timer is set back to zero without touching throttle,
	/// which keeps its value from the previous step.
	/// </summary>
	private void speedController()
	{
		if (currentStartSpeedTime < 0) {
			currentStartSpeedTime = 0;
		} else {
			currentStartSpeedTime -= Time.fixedDeltaTime;
			vehicleController.motorInput = motorInputBasedOnDistance;
			return;
		}
	}
	private void brakeController()
	{
		// Applies full brake and handbrake during the correction phase of loss of control.
		// Otherwise both scale with spin through Calculator.Map, and the defaults map angular
		// speeds from 0.5 to 6 onto inputs of at most 0.1.
		if (lossOfControl.currentTimeByImpact>lossOfControl.timeByImpact && lossOfControl.currentTimeByImpact < lossOfControl.timeByImpact + lossOfControl.carCorectionTime) {
			vehicleController.brakeInput = 1;
			vehicleController.handbrakeInput = 1;
		} else {
			vehicleController.brakeInput = Calculator.Map (m_rigidbody.angularVelocity.magnitude, brake.brakeByAngularMinVelocity, brake.brakeByAngularMaxVelocity, 0, brake.maxBrakeInput);
			vehicleController.handbrakeInput = Calculator.Map (m_rigidbody.angularVelocity.magnitude, brake.handbrakeByAngularMinVelocity, brake.handbrakeByAngularMaxVelocity, 0, brake.maxHandbrakeInput);
		}
	}

	#region AIAgression

	/// <summary>
	/// Returning true tells FixedUpdate to skip path following for this step. On a sensor hit the
	/// car turns toward its right or left side, depending on the sign of the sensor's steer input.
	/// It keeps turning toward lookAtDirection for 0.5 s after the hit clears.
	/// </summary>
	public override bool sensorDetected()
	{
		if (!isAISensorActive) {
			return false;
		}
		if (_hasJammed) {
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (lookAtDirection, Vector3.up), Time.fixedDeltaTime * 1.5f);
			return true;
		}
		if (aiSensor.onHitOneOfAll) {
			_currentTurnBackTime = 0.5f;
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (transform.right * Mathf.Sign(aiSensor.steerInput), Vector3.up), Time.fixedDeltaTime * 1.5f);
			return true;
		} else {
			_currentTurnBackTime -= Time.fixedDeltaTime;
			if (_currentTurnBackTime > 0) {
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (lookAtDirection, Vector3.up), Time.fixedDeltaTime * 1.5f);
				return true;
			}
		}
		return false;
	}
	#endregion
	/// <summary>
	/// Always returns maxThrottle; its real effect is on max speed. The boss's lead over
	/// RaceProgressIndicatorPath's current distance is clamped to the distance band and inverted.
	/// With the default band of 1 to 10, a lead of 3 gives 10 − 3 + 1 = 8, a lead of 10 or more
	/// gives 1, and a boss at or behind it gives 10. Without a record, that value selects a max
	/// speed between minSpeed and maxSpeed.
	/// </summary>
	private float motorInputBasedOnDistance
	{
		get{ 
			float motorInput = speedBasedOnDistance.maxThrottle;
			if (_player !=null&&_player.car != null) {
				float distance = distanceCalculator.currentDistance - RaceProgressIndicatorPath.Singleton.currentDistance;
				distance = Mathf.Clamp (distance, speedBasedOnDistance.minDistance, speedBasedOnDistance.maxDistance);
				distance = speedBasedOnDistance.maxDistance - distance;
				distance += speedBasedOnDistance.minDistance;
				if (_raceRecordData == null) {
					vehicleController.setInitialMaxSpeed (Calculator.Map (distance, speedBasedOnDistance.minDistance, speedBasedOnDistance.maxDistance, 
						speedBasedOnDistance.minSpeed, speedBasedOnDistance.maxSpeed));
				}
			}
			return motorInput;
		}
	}
	/// <summary>
	/// Picks the nearest waypoint whose direction opposes the current path direction. startPoint
	/// becomes null when no waypoint qualifies.
	/// </summary>
	private void findNewPath()
	{
		WayPoints newStartPoint = null;
		float closestDistance = float.PositiveInfinity;
		for (int i = 0; i < wayPoints.Length; i++) {
			if (Vector3.Distance (wayPoints [i].transform.position, transform.position) < closestDistance) {
				float dot = Vector3.Dot (wayPoints [i].direction, pathDirection);
				if (dot < 0) {
					newStartPoint = wayPoints [i];
					closestDistance = Vector3.Distance (wayPoints [i].transform.position, transform.position);
				}
			}
		}
		startPoint = newStartPoint;
	}
	/// <summary>
	/// Picks the nearest waypoint, by squared distance, whose direction points toward the car's
	/// rear.
	/// </summary>
	private void findNewPathReversDirectionToTheCar()
	{
		WayPoints newStartPoint = null;
		float closestDistance = float.PositiveInfinity;
		for (int i = 0; i < wayPoints.Length; i++) {
			loc_diff = wayPoints[i].transform.position - transform.position;
			float WPdistance = loc_diff.sqrMagnitude;
			float dot = Vector3.Dot (wayPoints[i].direction,-transform.forward);

			if (dot < 0) {
				continue;
			}
			if (WPdistance < closestDistance) {
				newStartPoint = wayPoints [i];
				closestDistance = WPdistance;
			}
		}
		startPoint = newStartPoint;
	}
	/// <summary>
	/// Picks the nearest waypoint whose direction does not point toward the car's rear, so the new
	/// path runs roughly the way the car faces. startPoint becomes null when no waypoint qualifies.
	/// </summary>
	private void findNewPathDirectionToTheCar()
	{
		WayPoints newStartPoint = null;
		float closestDistance = float.PositiveInfinity;
		for (int i = 0; i < wayPoints.Length; i++) {
			loc_diff = wayPoints[i].transform.position - transform.position;
			float WPdistance = loc_diff.sqrMagnitude;
			float dot = Vector3.Dot (wayPoints[i].direction,-transform.forward);

			if (dot > 0) {
				continue;
			}
			if (WPdistance < closestDistance) {
				newStartPoint = wayPoints [i];
				closestDistance = WPdistance;
			}
		}
		startPoint = newStartPoint;
	}
	void Update()
	{
		
		if (_raceRecordData != null) {
			// The name plate shows Hunting while attacking, Clean during cooldown or when the
			// target is more than 10 units away, and Normal otherwise. distanceToTarget is only
			// updated in FixedUpdate.
			if (isAttacking) {
				_timerBarController.setAgressionType (AgressionType.Hunting);
			} else if (isCoolDown || distanceToTarget > 10) {
				_timerBarController.setAgressionType (AgressionType.Clean);
			} else {
				_timerBarController.setAgressionType (AgressionType.Normal);
			}
		}
		// Both door checks run every frame once health is low enough, and null or disabled doors
		// are skipped.
		if (currentHealth <= health * openDoorsHealthPercent) {
			for (int i = 0; i < carDoors.Count; i++) {
				if (carDoors [i] == null || !carDoors [i].enabled) {
					continue;
				}
				carDoors [i].setState (false);
			}
		}
		if (currentHealth <= health * comeOffDoorsHealthPercent) {
			for (int i = 0; i < carDoors.Count; i++) {
				if (carDoors [i] == null || !carDoors [i].enabled) {
					continue;
				}
				carDoors [i].comeOff ();
			}
		}
		checkAttack ();
		distanceCalculator.update (transform.position);
		if (progressIndicatorUI != null) {
			progressIndicatorUI.setPosition (distanceCalculator.distanceInPercent);
		}
		// The -1 sentinel makes the finish event fire only once, when the current lap reaches the
		// lap count.
		if (finishTime == -1 && distanceCalculator.currentLap == distanceCalculator.lapCount) {
			finishTime = TimerUI.TimeSinceTimerStarted;
			Events.instance.Raise (_AIBossFinishEvent);
		}
		if (_raceRecordData != null) {
			// The list is re-read from the record every frame. At most one due entry fires per
			// frame: its settings are copied to the Nitro component and the entry is then removed
			// from the record.
			nitroDataList = _raceRecordData.getNitroDataList ();
			for (int i = 0; i < nitroDataList.Count; i++) {
				NitroData nitro = nitroDataList [i];
				if (Time.timeSinceLevelLoad >= nitro.startTime) {
					this.nitro.properties = nitro.properties;
					this.nitro.capacity = nitro.capacity;
					Events.instance.Raise(_NitroStartEvent);
					_raceRecordData.removeAtNitro (i, false);
					return;
				}
			}
		}
	}

	/// <summary>
	/// A hit from the player's car for more than 10 damage starts loss of control, but not while a
	/// previous loss of control is still running.
	/// </summary>
	private void onHitByOther(float _damage, GameObject hitByGameObject)
	{
		if (_damage > 10 && lossOfControl.currentTimeByImpact >= lossOfControl.timeByImpact + lossOfControl.carCorectionTime && _player != null && _player.car != null && _player.car.gameObject == hitByGameObject) {
			lossOfControl.currentTimeByImpact = 0;
		}
	}
	/// <summary>
	/// During an attack, touching anything with a CrashHandler restarts loss of control, even
	/// partway through the window.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		CrashHandler crashHandler = collision.gameObject.GetComponent<CrashHandler>();
		if (collision.contacts.Length > 0 && crashHandler != null && isAttacking) {
			lossOfControl.currentTimeByImpact = 0;
		} 

	}
	/// <summary>
	/// When the boss is ready and a target is within squared distance 60 (about 7.7 units) and in
	/// front, the timer is zeroed to start an attack. In the same frame, a roll from 0 to 100 that
	/// lands above focuseOnAttack puts the timer back at the ready value, so 100 never cancels and
	/// 0 almost always does. Otherwise the timer climbs by the frame time, only while canDrive is
	/// true, and is capped at the ready value.
	/// </summary>
	private void checkAttack()
	{
		if (canAttack) {
			currentAttackTarget = attackTarget;
			loc_diff = currentAttackTarget.position - transform.position;
			Vector3 direction = loc_diff.normalized;
			float sdrtDistance = loc_diff.sqrMagnitude;
			if (sdrtDistance < 60f) {

				float dot = Vector3.Dot (transform.forward, direction);
				if (dot > 0) {
					_currentAttackTime = 0;
				}
			
				focuseOnAttack = Mathf.Clamp (focuseOnAttack, 0, 100);
				if (Random.Range (0, 101) > focuseOnAttack) {
					_currentAttackTime = attackTime + nextAttackTime;
				}
			}
		} else {
			if (canDrive) {
				_currentAttackTime += Time.deltaTime;
				_currentAttackTime = Mathf.Clamp (_currentAttackTime, 0, attackTime + nextAttackTime);
			}
		}
	}
	/// <summary>
	/// The target locked when an attack starts. attack re-reads attackTarget only when this target
	/// is more than 10 units away.
	/// </summary>
	private Transform currentAttackTarget;
	private bool isTargetFrontOfMe()
	{
		if (attackTarget == null) {
			return false;
		}
		loc_diff = attackTarget.position - transform.position;
		Vector3 diff = loc_diff.normalized;
		float _dot = Vector3.Dot (transform.forward, diff);
		// A threshold of 0.1 corresponds to a half-angle of about 84 degrees.
		return _dot > 0.1f;
	}
	private bool isWrongOrientation()
	{
		float dot = Vector3.Dot (transform.forward, pathDirection);
		return dot < -0.1f;
	}
	/// <summary>
	/// With attackTime 5 and nextAttackTime 3, a timer below 5 means attacking, 5 to 8 means
	/// cooldown, and 8 means ready.
	/// </summary>
	private bool isAttacking{get{ return _currentAttackTime < attackTime; }}
	private bool isCoolDown {get{ return !isAttacking && _currentAttackTime < attackTime + nextAttackTime; }}
	private bool canAttack{get{ return _currentAttackTime >= attackTime + nextAttackTime && attackTarget != null; }}
	public int currentAIIndex;

	/// <summary>
	/// A scratch offset shared by several methods. attack draws its debug line from the value
	/// targetCalc left here.
	/// </summary>
	private Vector3 loc_diff;
	private Vector3 targetDirection = Vector3.zero;
	private float distanceToTarget;
	private void targetCalc()
	{
		// Keeps the previous direction and distance when no target is locked.
		if(currentAttackTarget == null){return;}
		loc_diff = currentAttackTarget.position - transform.position;
		targetDirection = loc_diff.normalized;
		distanceToTarget = loc_diff.magnitude;
	}
	/// <summary>
	/// The turn rate is 7 minus the target distance, with the distance capped at 6 × motorInput, so
	/// closer targets are tracked harder. For example, a target 2 units away at full throttle gives
	/// a rate of 5. A target that drifts beyond 10 units is re-picked, and losing it ends the
	/// attack by moving to cooldown.
	/// </summary>
	private void attack()
	{
		if (isAttacking) {
			const float clampMax = 6;
			float clampedDistance = Mathf.Clamp (distanceToTarget, 0, clampMax * vehicleController.motorInput);
			clampedDistance = (clampMax + 1) - clampedDistance;
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (targetDirection, Vector3.up), Time.fixedDeltaTime * (clampedDistance));
			Debug.DrawLine (transform.position, transform.position + loc_diff);
			Debug.DrawLine (transform.position, transform.position + Vector3.up * 2);
			if (distanceToTarget > 10) {
				currentAttackTarget = attackTarget;
				if (currentAttackTarget == null) {
					_currentAttackTime = attackTime;
				}
			}
		}
	}
	/// <summary>
	/// The distance band and speed range used for rubber-banding. Start clamps the throttle values
	/// to the range 0 to 1.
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
	/// Times are in seconds. currentTimeByImpact counts up from 0 after an impact, through
	/// timeByImpact and then carCorectionTime.
	/// </summary>
	[System.Serializable]
	public class LossOfControl
	{
		public float sidewaysGrip;
		public float timeByImpact;
		[HideInInspector]public float currentTimeByImpact;
		public float carCorectionTime;
	}
	/// <summary>
	/// The angular-speed ranges over which brake and handbrake scale up to their maximum inputs.
	/// </summary>
	[System.Serializable]
	public class BrakeControl
	{
		public float maxBrakeInput = 0.1f;
		public float brakeByAngularMinVelocity = 0.5f;
		public float brakeByAngularMaxVelocity = 6;

		public float maxHandbrakeInput = 0.1f;
		public float handbrakeByAngularMinVelocity = 0.5f;
		public float handbrakeByAngularMaxVelocity = 6;
	}
}
