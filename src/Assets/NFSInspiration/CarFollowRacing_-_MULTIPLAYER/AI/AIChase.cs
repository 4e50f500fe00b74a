/*
 * Drives a pursuit car against the player's car. Each physics step it decides whether the chase is
 * active, asks followTraceController to follow the player's CarTrace, and sets throttle, brakes
 * and the siren. The chase is active during a grace window after reset or while the player is
 * inside the detection radius. A hit by the player suspends throttle and trace following for a
 * recovery period, and the sensor can take over steering to swerve around obstacles. Cars left
 * unseen are deactivated after a timeout and announced with CarCleanUpEvent, while
 * StopChasersEvent and CarDestroyedEvent end the chase by braking or by exploding the car.
 */
using UnityEngine;

public class AIChase : AIFollowPath
{
	public float awarenessRange = 40;
    public Renderer carModel;
    [HideInInspector]
    public bool isPlayerCaught;
    /// <summary>
    /// Seconds of continuous fixed-step time the car must stay unseen (plus the branch conditions
    /// in cleanUp) before it is deactivated.
    /// </summary>
    public float cleanedUpTime = 10;
    /// <summary>
    /// Seconds after a hit by the player during which throttle is zero and trace following is
    /// skipped.
    /// </summary>
    public float lossOfControlTimeByImpact = 2;
    public int destroyXP = 20;
    public int destroyCash = 10;
    public FollowTraceController followTraceController;
    /// <summary>
    /// Live radius used by isPlayerInRange and isPlayerOutsideOfTheRange; reset overwrites it with
    /// awarenessRange, so the initial 10 only holds before Start.
    /// </summary>
    float _playerDetectionRange = 10;
    CrashHandler _crashHandler;
    private AudioPlayer audioPlayer;
    /// <summary>
    /// Grace threshold on a slowed clock: _currentIgnoreAwarenessRangeTime grows at a tenth of
    /// fixed time, so 1 here lasts 10 seconds after reset, during which the car chases regardless
    /// of distance.
    /// </summary>
    float ignoreAwarenessRangeTime = 1;
    /// <summary>
    /// Counts up from 0 after a player hit and is clamped at lossOfControlTimeByImpact; control
    /// returns only once it reaches that cap.
    /// </summary>
    float _currentLossOfControlTimeByImpact;
    /// <summary>
    /// Becomes true once the chase has been active since reset; the out-of-range branch of cleanUp
    /// requires it, so that branch never removes a car that has not engaged.
    /// </summary>
    bool canCleanedUp;
    float _cleanedUpCurrentTime;
    /// <summary>
    /// Remaining time the sensor keeps steering after an obstacle stops being hit; it keeps
    /// counting below zero.
    /// </summary>
    float _currentTurnBackTime;
    CruiseChaseController _cruiseChaseController;
    float _currentIgnoreAwarenessRangeTime;
    TimerBarController _timerBarController;
    /// <summary>
    /// Looked up lazily and cached; setActive and OnStopChasers skip the bar when this returns
    /// null.
    /// </summary>
    TimerBarController timerBarController
    {
        get
        {
            if (_timerBarController == null)
            {
                _timerBarController = GetComponent<TimerBarController>();
            }
            return _timerBarController;
        }
    }
    DamageFeedbackController _damageFeedbackController;
    SmokeController _smoke;
    SmokeController smoke
    {
        get
        {
            if (_smoke == null)
            {
                _smoke = transform.GetComponent<SmokeController>();
            }
            return _smoke;
        }
    }
    /// <summary>
    /// Caches sibling components and subscribes to hits, and disables sensor logic when no aiSensor
    /// is assigned. It then passes the player's CarTrace to the trace controller, or null when no
    /// player car exists. reset(0) follows, putting the car into its chase-ready state.
    /// </summary>
    public override void Start()
    {
        _damageFeedbackController = transform.GetComponent<DamageFeedbackController>();
        _crashHandler = transform.GetComponent<CrashHandler>();
        if (_crashHandler)
        {
            _crashHandler.OnHitByOtherCollision += onHitByOtherCollision;
        }
        audioPlayer = transform.GetComponent<AudioPlayer>();
        if (aiSensor == null) isAISensorActive = false;
        CarTrace _p = null;
        if (GameManager.Player.car != null) _p = GameManager.Player.car.GetComponent<CarTrace>();
        followTraceController.init(transform, _p);
        reset(0);
    }
    public override void FixedUpdate()
    {
        // With no active player car, the pursuer just holds full brake and handbrake with no
        // throttle.
        if (GameManager.Player.car == null || !GameManager.Player.car.gameObject.activeSelf)
        {
            vehicleController.brakeInput = 1;
            vehicleController.handbrakeInput = 1;
            vehicleController.motorInput = 0;
        }
        else
        {
            // At fixedDeltaTime 0.02 each step adds 0.002, so the 1-second grace threshold is
            // crossed after 500 steps, that is 10 seconds.
            _currentIgnoreAwarenessRangeTime += Time.fixedDeltaTime * 0.1f;
            if (isPlayerCaught)
            {
                vehicleController.brakeInput = 1;
                vehicleController.handbrakeInput = 1;
                vehicleController.motorInput = 0;
            }
            else
            {
                // Chase is active inside the grace window or while the player is within
                // _playerDetectionRange; the siren plays only in that case.
                if (_currentIgnoreAwarenessRangeTime < ignoreAwarenessRangeTime || isPlayerInRange)
                {
                    canCleanedUp = true;
                    // Trace following yields while the sensor is steering around an obstacle and
                    // while the car is still recovering from a player hit.
                    if (!sensorDetected() && _currentLossOfControlTimeByImpact >= lossOfControlTimeByImpact)
                    {
                        followTraceController.followTrace();
                    }
                    if (audioPlayer)
                    {
                        AudioPlayer.Audio _a = audioPlayer.getAudioByName("Police_Siren");
                        _a.play();
                    }
                }
                else if (audioPlayer)
                {
                    AudioPlayer.Audio _a = audioPlayer.getAudioByName("Police_Siren");
                    _a.stop();
                }
                // These run on every step the player is not caught, active chase or not;
                // speedController sets motorInput on each call.
                brakeController();
                speedController();
                cleanUp();
                addToCruiseChaseControllerList();
            }
        }
    }
    /// <summary>
    /// Restores chase state. The parameter lets a caller start the cleanup timer part way: reset(5)
    /// with cleanedUpTime 10 leaves 5 seconds of unseen time. Loss of control starts at its cap, so
    /// the car can steer and drive at once.
    /// </summary>
    public void reset(float _cleanedUpCurrentTime = 0)
    {
        _playerDetectionRange = awarenessRange;
        isPlayerCaught = false;
        canCleanedUp = false;
        this._cleanedUpCurrentTime = _cleanedUpCurrentTime;
        _currentTurnBackTime = 0;
        // Front wheels get half the configured sideways grip, rear wheels the full value.
        vehicleController.frontSidewaysGrip = sidewaysGrip * 0.5f;
        vehicleController.rearSidewaysGrip = sidewaysGrip;
        vehicleController.motorInput = motorInput;
        _currentIgnoreAwarenessRangeTime = 0;
        _currentLossOfControlTimeByImpact = lossOfControlTimeByImpact;
    }
    /// <summary>
    /// XP and cash are granted only with giveXp; CarCleanUpEvent is raised only without it, after
    /// the car is already deactivated.
    /// </summary>
    public void explode(bool giveXp = true)
    {
        if (_damageFeedbackController != null) _damageFeedbackController.action();

        if (giveXp)
        {
            TopPanel.Singleton.settings.ui.level.addXP(destroyXP, true);
            Events.instance.Raise(new AddCashEvent(destroyCash));
        }
        setActive(false);
        if (!giveXp) Events.instance.Raise(new CarCleanUpEvent(gameObject));
    }
    /// <summary>
    /// Turns toward the player, faster when close: percent = 21 − clamp(distance, 0,
    /// 20·motorInput). With motorInput 1, a distance of 5 gives a slerp factor of 16·dt and 20 or
    /// more gives 1·dt; with motorInput 0 the factor is always 21·dt.
    /// </summary>
    void chasePlayer()
    {
        if (playerVehicleController != null)
        {
            Vector3 _distanceV3 = playerVehicleController.transform.position - transform.position;
            float _distance = _distanceV3.magnitude;
            Vector3 _norm = (playerVehicleController.transform.position - transform.position).normalized;
            float percent = Mathf.Clamp(_distance, 0, 20 * vehicleController.motorInput);
            percent = 21 - percent;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(_norm, Vector3.up), Time.fixedDeltaTime * percent);
        }
    }
    /// <summary>
    /// Both branches need the model off-screen and share one timer. The first covers a finished
    /// chase: player beyond range, chase engaged, grace over. The second covers a car the trace
    /// controller cannot follow. Any other state, such as being visible, zeroes the timer, so the
    /// unseen time must be continuous.
    /// </summary>
    void cleanUp()
    {
        if (carModel != null && !carModel.isVisible && isPlayerOutsideOfTheRange && canCleanedUp && _currentIgnoreAwarenessRangeTime > ignoreAwarenessRangeTime)
        {
            _cleanedUpCurrentTime += Time.fixedDeltaTime;
            if (_cleanedUpCurrentTime > cleanedUpTime)
            {
                setActive(false);
                Events.instance.Raise(new CarCleanUpEvent(gameObject));
            }
        }
        else if (carModel != null && !carModel.isVisible && !followTraceController.canFollow)
        {
            _cleanedUpCurrentTime += Time.fixedDeltaTime;
            if (_cleanedUpCurrentTime > cleanedUpTime)
            {
                setActive(false);
                Events.instance.Raise(new CarCleanUpEvent(gameObject));
            }
        }
        else
        {
            _cleanedUpCurrentTime = 0;
        }
    }
    void speedController()
    {
        // With lossOfControlTimeByImpact 2, a hit drops this to 0 and throttle stays 0 for 2
        // seconds; throttle is also 0 whenever the trace cannot be followed.
        _currentLossOfControlTimeByImpact = Mathf.Clamp(_currentLossOfControlTimeByImpact + Time.fixedDeltaTime, 0, lossOfControlTimeByImpact);
        if (followTraceController.canFollow && _currentLossOfControlTimeByImpact >= lossOfControlTimeByImpact)
        {
            vehicleController.motorInput = motorInputBasedOnDistance;
        }
        else
        {
            vehicleController.motorInput = 0;
        }
    }
    void brakeController()
    {
        // Brake and handbrake rise with spin: angular speed from the 3 to 10 range is mapped onto
        // 0 to 1.
        vehicleController.brakeInput = Calculator.Map(m_rigidbody.angularVelocity.magnitude, 3, 10, 0, 1);
        vehicleController.handbrakeInput = vehicleController.brakeInput;
    }
    /// <summary>
    /// Returns true while it steers instead of the trace. A hit on anything but the player arms 0.3
    /// s of turn-back and slerps toward the side given by the sign of aiSensor.steerInput. Once
    /// nothing is hit, that remaining time is spent turning toward the player.
    /// </summary>
    public override bool sensorDetected()
    {
        if (!isAISensorActive) return false;

        if (aiSensor.onHitOneOfAll && !aiSensor.onHitPlayerOneOfAll)
        {
            _currentTurnBackTime = 0.3f;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(transform.right * Mathf.Sign(aiSensor.steerInput), Vector3.up), Time.fixedDeltaTime * 1.5f);
            return true;
        }
        else
        {
            _currentTurnBackTime -= Time.fixedDeltaTime;
            if (_currentTurnBackTime > 0)
            {
                Vector3 heading = (playerVehicleController.transform.position - transform.position).normalized;
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(heading, Vector3.up), Time.fixedDeltaTime * 1.5f);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Strictly closer than _playerDetectionRange; isPlayerOutsideOfTheRange is strictly farther,
    /// so at exactly the range, or with no player controller, both are false.
    /// </summary>
    public bool isPlayerInRange
    {
        get
        {
            if (playerVehicleController != null)
            {
                if (Vector3.Distance(transform.position, playerVehicleController.transform.position) < _playerDetectionRange)
                {
                    return true;
                }
            }
            return false;
        }
    }
    bool isPlayerOutsideOfTheRange
    {
        get
        {
            if (playerVehicleController != null)
            {
                if (Vector3.Distance(transform.position, playerVehicleController.transform.position) > _playerDetectionRange)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// After the grace window, a player beyond range yields 0. Otherwise distance is clamped to 3
    /// to 4 and mapped onto 0 to 1: from 4 on the throttle is full, at 3 or less the car coasts.
    /// </summary>
    private float motorInputBasedOnDistance
    {
        get
        {
            float _motorImput = 0;
            if (isPlayerOutsideOfTheRange && _currentIgnoreAwarenessRangeTime > ignoreAwarenessRangeTime)
            {
                return _motorImput;
            }
            if (playerVehicleController != null)
            {
                float _normalisedDistance = Vector3.Distance(transform.position, playerVehicleController.transform.position);
                _normalisedDistance = Mathf.Clamp(_normalisedDistance, 3, 4);
                _motorImput = Calculator.Map(_normalisedDistance, 3, 4, 0, 1);
            }
            return _motorImput;
        }
    }
    /// <summary>
    /// Registers this chaser with the player's CruiseChaseController once; the flag prevents
    /// duplicate entries and is not cleared by reset.
    /// </summary>
    void addToCruiseChaseControllerList()
    {
        if (!isAddedToCruiseChaseControllerList && playerVehicleController != null)
        {
            _cruiseChaseController = playerVehicleController.GetComponent<CruiseChaseController>();
            if (_cruiseChaseController)
            {
                isAddedToCruiseChaseControllerList = true;
                _cruiseChaseController.chasers.Add(this);
            }
        }
    }
    bool isAddedToCruiseChaseControllerList = false;
    /// <summary>
    /// Only a collision with the player's car restarts the recovery period checked by
    /// speedController and FixedUpdate.
    /// </summary>
    void onHitByOtherCollision(GameObject hitByGameObject)
    {
        if (hitByGameObject == GameManager.Player.car.gameObject)
        {
            _currentLossOfControlTimeByImpact = 0;
        }
    }
    /// <summary>
    /// Listeners exist only while the object is active; setActive(false) triggers OnDisable, which
    /// removes them.
    /// </summary>
    public void OnEnable()
    {
        Events.instance.AddListener<StopChasersEvent>(OnStopChasers);
        Events.instance.AddListener<CarDestroyedEvent>(OnCarDestroyed);
        if (smoke)
        {
            smoke.reset();
        }
    }

    public void OnDisable()
    {
        Events.instance.RemoveListener<StopChasersEvent>(OnStopChasers);
        Events.instance.RemoveListener<CarDestroyedEvent>(OnCarDestroyed);
    }
    /// <summary>
    /// Reacts only when this car was destroyed by the player: a rewarded explosion, then its health
    /// is restored.
    /// </summary>
    void OnCarDestroyed(CarDestroyedEvent e)
    {
        if (e.destroyedObject == gameObject && e.destroyedByObject == GameManager.Player.car.gameObject)
        {
            explode(true);
            GetComponent<HealthController>().reset();
        }
    }
    /// <summary>
    /// Without explosion the car counts as caught, and FixedUpdate then holds full brake and zero
    /// throttle on every step until reset.
    /// </summary>
    void OnStopChasers(StopChasersEvent e)
    {
        if (e.withExplosion)
        {
            explode(false);
        }
        else
        {
            isPlayerCaught = true;
            vehicleController.brakeInput = 1;
            vehicleController.handbrakeInput = 1;
            if (timerBarController) timerBarController.show(false);
        }
    }

    /// <summary>
    /// Shows or hides the timer bar together with the GameObject.
    /// </summary>
    public void setActive(bool value)
    {
        if (timerBarController) timerBarController.show(value);

        gameObject.SetActive(value);
    }
    /// <summary>
    /// Green shows the live detection radius, red the configured awarenessRange; they coincide
    /// after reset.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, _playerDetectionRange);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, awarenessRange);
    }
}
