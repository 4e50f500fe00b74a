/*
 * Drives an AI car along a waypoint path on top of AIFollowPath, adding three behaviours: a timed
 * loss-of-control state after hard hits, a jam detector that reverses and picks a new start
 * waypoint, and short attack runs at the player's car. FixedUpdate handles physics-rate control in
 * order: the health check, the loss-of-control timer, the jam check, then one of attack, path
 * following or turning back, and finally braking and the start-speed boost. Update runs once per
 * frame. It opens or detaches doors as health falls and advances the attack timer through
 * checkAttack. Both loops and the collision callbacks read and reset two shared values:
 * _currentAttackTime and lossOfControl.currentTimeByImpact.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AITutorial : AIFollowPath
{
    [HideInInspector]
    public float finishTime = -1f;

    /// <summary>
    /// Multiplies linePointToCarDistance to give the follow damping in FixedUpdate, and the product
    /// is clamped to at least 1.
    /// </summary>
    public float steeringDampingAmplifier = 1.5f;
    public float minimumSteeringDamping = 0.2f;


    /// <summary>
    /// Start clamps maxThrottle into 0..1 and minThrottle into 0..maxThrottle, then passes maxSpeed
    /// to the vehicle as its initial maximum speed.
    /// </summary>
    [System.Serializable]
    public class SpeedBasedOnDistance
    {
        public float minDistance = 1f;
        public float maxDistance = 10f;
        public float minThrottle = 0.5f;
        public float maxThrottle = 1f;
        public float minSpeed = 5f;
        public float maxSpeed = 30f;
    }

    /// <summary>
    /// currentTimeByImpact counts seconds since the last impact. Below timeByImpact the car skids,
    /// and from there up to timeByImpact + carCorectionTime it recovers. With the defaults 0.5 and
    /// 0.5, the car skids for 0 to 0.5 s, corrects for 0.5 to 1.0 s and drives normally at 1.0 s.
    /// </summary>
    [System.Serializable]
    public class LossOfControl
    {
        [HideInInspector]
        public float currentTimeByImpact;
        public float sidewaysGrip = 0.5f;
        public float timeByImpact = 0.5f;
        public float carCorectionTime = 0.5f;
    }

    /// <summary>
    /// brakeController passes the angular speed, one of these min/max pairs and an output range of
    /// 0 to the matching max input to Calculator.Map.
    /// </summary>
    [System.Serializable]
    public class BrakeControl
    {
        public float maxBrakeInput = 0.1f;
        public float brakeByAngularMinVelocity = 0.5f;
        public float brakeByAngularMaxVelocity = 6f;

        public float maxHandbrakeInput = 0.1f;
        public float handbrakeByAngularMinVelocity = 0.5f;
        public float handbrakeByAngularMaxVelocity = 6f;
    }

    public LossOfControl lossOfControl;
    public BrakeControl brake;
    public SpeedBasedOnDistance speedBasedOnDistance;
    public List<CarDoorLock> carDoors;
    public Renderer carModel;
    /// <summary>
    /// Both values are fractions of max health. With health 100, doors unlock at 50 or below and
    /// come off at 30 or below, and below 30 both actions run every frame.
    /// </summary>
    public float openDoorsHealthPercent = 0.5f;
    public float comeOffDoorsHealthPercent = 0.3f;

    /// <summary>
    /// checkAttack clamps this to 0..100 and compares it with Random.Range(0, 101), which yields
    /// 0..100. At 100 no attack is cancelled. At 70 a roll of 71 to 100 (30 of 101 values) cancels
    /// the attack.
    /// </summary>
    public int focuseOnAttack = 100;

    /// <summary>
    /// Smallest linePointToEndPointDistance seen since the last waypoint change. The jam check uses
    /// it as its measure of progress.
    /// </summary>
    float _closestLinePointToEndPointDistance = Mathf.Infinity;
    public GameObject UIIndicatorPrefab;
    public Color uiIndicatorColor = Color.yellow;
    ProgressIndicatorUI progressIndicatorUI;

    /// <summary>
    /// After a sensor hit, sensorDetected keeps steering toward lookAtDirection until this 0.5 s
    /// hold runs out.
    /// </summary>
    float _currentTurnBackTime;

    /// <summary>
    /// Set when health reaches zero and cleared by show(). While it is set and health is above
    /// zero, FixedUpdate holds full brake and handbrake.
    /// </summary>
    bool _onChallengeTriggerd = false;
    public bool onChallengeTriggerd { get { return _onChallengeTriggerd; } }

    /// <summary>
    /// Sets the start boost to 3 seconds, during which speedController forces full throttle.
    /// </summary>
    public void applyConstantSpeedByStart(float time = 3f)
    {
        currentStartSpeedTime = 3f;
    }

    /// <summary>
    /// True for the one second that hasJammedFindAWay runs. FixedUpdate then turns back instead of
    /// following the path.
    /// </summary>
    bool _hasJammed;
    WayPoints[] _wayPoints;

    public float currentHealth { get { return _healthController.currentHealth; } }
    public float health { get { return _healthController.health; } }

    float startMotorMax;
    float startMaxSpeed;
    float currentStartSpeedTime;
    bool _canApplayXP;
    public bool canApplayXP { get { return _canApplayXP; } }

    /// <summary>
    /// Awake keeps the first instance, and later instances do not replace it.
    /// </summary>
    public static AITutorial Singleton { get; private set; }
    CrashHandler _crashHandler;
    HealthController _healthController;
    TimerBarController _timerBarController;
    Player _player;

    float _currentAttackTime;
    /// <summary>
    /// Attack cycle: while _currentAttackTime is below attackTime (5) the car is attacking. From
    /// attackTime + nextAttackTime (8) a new attack may start, and values in between are the
    /// cooldown.
    /// </summary>
    float nextAttackTime = 3f;
    float attackTime = 5f;

    /// <summary>
    /// These are consecutive-tick counters for chackHasJammed, which triggers recovery above 40 and
    /// 20 respectively.
    /// </summary>
    int hasJammedCount;
    int wrongOrientationCount;

    /// <summary>
    /// Captured as the reverse of the car's facing when a jam starts, and turnBack steers toward
    /// it.
    /// </summary>
    Vector3 jammedBackDirection = Vector3.zero;


    /// <summary>
    /// After two seconds, enables XP and restores the motor and speed limits captured in Start.
    /// </summary>
    IEnumerator switchToStartSpeed()
    {
        yield return new WaitForSeconds(2f);
        _canApplayXP = true;
        vehicleController.motorMax = startMotorMax;
        vehicleController.maxSpeed = startMaxSpeed;
    }

    void Awake()
    {
        if (Singleton == null)
        {
            Singleton = this;
        }
    }

    public override void Start()
    {
        base.Start();
        // Starting the timer at the full sum means the car begins fully recovered, outside both
        // the skid and correction phases.
        lossOfControl.currentTimeByImpact = lossOfControl.timeByImpact + lossOfControl.carCorectionTime;

        speedBasedOnDistance.maxThrottle = Mathf.Clamp(speedBasedOnDistance.maxThrottle, 0f, 1f);
        speedBasedOnDistance.minThrottle = Mathf.Clamp(speedBasedOnDistance.minThrottle, 0f, speedBasedOnDistance.maxThrottle);
        vehicleController.setInitialMaxSpeed(speedBasedOnDistance.maxSpeed);

        // sidewaysGrip is the normal grip, separate from lossOfControl.sidewaysGrip, which is used
        // only while skidding.
        vehicleController.frontSidewaysGrip = sidewaysGrip;
        vehicleController.rearSidewaysGrip = sidewaysGrip;

        // Waypoints are cached once here, so all path re-selection searches only the objects
        // present at Start.
        _wayPoints = (WayPoints[])FindObjectsOfType(typeof(WayPoints));

        // These are read after setInitialMaxSpeed, so switchToStartSpeed restores the limits that
        // include that change.
        startMaxSpeed = vehicleController.maxSpeed;
        startMotorMax = vehicleController.motorMax;

        _healthController = transform.GetComponent<HealthController>();
        _crashHandler = transform.GetComponent<CrashHandler>();
        _timerBarController = transform.GetComponent<TimerBarController>();
        _player = GameManager.Player;

        if (_crashHandler)
        {
            _crashHandler.OnHitByOther += onHitByOther;
        }
        // Starting at attackTime puts the car in cooldown. Update must add nextAttackTime (3 s)
        // before canAttack can become true.
        _currentAttackTime = attackTime;

        if (UIIndicatorPrefab != null)
        {
            progressIndicatorUI = Instantiate(UIIndicatorPrefab).GetComponent<ProgressIndicatorUI>();
            progressIndicatorUI.setCollor(uiIndicatorColor);
        }
    }

    public override void FixedUpdate()
    {
        // A dead car flags the challenge and skips all control for this tick.
        if (currentHealth <= 0)
        {
            _onChallengeTriggerd = true;
            return;
        }

        // The clamp stops the timer at the sum, so isLosseOfControl turns false and stays false
        // until a hit resets the timer to 0.
        lossOfControl.currentTimeByImpact = Mathf.Clamp(lossOfControl.currentTimeByImpact + Time.fixedDeltaTime, 0f, lossOfControl.timeByImpact + lossOfControl.carCorectionTime);
        // Skid phase: no motor or brake input, low grip, and yaw rate limited to ±5 rad/s. The
        // return skips steering, braking and the start boost.
        if (lossOfControl.currentTimeByImpact < lossOfControl.timeByImpact)
        {
            vehicleController.motorInput = 0f;
            vehicleController.brakeInput = 0f;
            vehicleController.frontSidewaysGrip = lossOfControl.sidewaysGrip;
            vehicleController.rearSidewaysGrip = lossOfControl.sidewaysGrip;

            Vector3 angularVelocity = m_rigidbody.angularVelocity;
            angularVelocity.y = Mathf.Clamp(angularVelocity.y, -5f, 5f);
            m_rigidbody.angularVelocity = angularVelocity;
            return;
        }
        else
        if (lossOfControl.currentTimeByImpact < lossOfControl.timeByImpact + lossOfControl.carCorectionTime)
        {
            // Correction phase: a gentle follow with damping 2. Execution continues below, so the
            // normal steering also runs this tick.
            follow(2f);
        }
        else
        {
            vehicleController.frontSidewaysGrip = sidewaysGrip;
            vehicleController.rearSidewaysGrip = sidewaysGrip;
        }

        chackHasJammed();

        if (_onChallengeTriggerd == true)
        {
            vehicleController.brakeInput = 1;
            vehicleController.handbrakeInput = 1;
            vehicleController.motorInput = 0;
            return;
        }
        else
        {
            // Priority order is attack first, then path following when not jammed, otherwise
            // turning back toward jammedBackDirection.
            if (path.Count > 0)
            {
                if (isAttacking)
                {
                    attack();
                }
                else if (_hasJammed == false)
                {
                    nextPointController();

                    if (!sensorDetected())
                    {
                        // Example: line distance 2 with amplifier 1.5 gives damping 3. A distance
                        // of 0.4 gives 0.6, which is raised to 1.
                        float damping = Mathf.Clamp(linePointToCarDistance * steeringDampingAmplifier, 1f, Mathf.Infinity);
                        follow(damping);
                    }
                }
                else
                {
                    turnBack(5f);
                }
            }
            

            brakeController();
        }

        // Runs last so the start boost can override motorInput set above. The brake-hold branch
        // returns before reaching it.
        speedController();
    }

    public override void follow(float _damping = 10)
    {
        if (endOfThePath == false)
        {
            // Slerp rate = damping + 1 − clamp(distance, 0, damping × motorInput). Example:
            // damping 3, motorInput 1, distance 2 gives a rate of 2. At distance 0 or with no
            // throttle the rate is 4.
            float _direction = Mathf.Clamp(linePointToCarDistance, 0f, _damping * vehicleController.motorInput);
            _direction = _damping + 1f - _direction;

            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(pathDirection, Vector3.up), Time.fixedDeltaTime * _direction);
        }
        else
        {
            // At the end of the path, picks the nearest waypoint not aligned against the car's
            // facing. It then sets the attack timer to cooldown and resets the base path state.
            findNewPathDirectionToTheCar();
            _currentAttackTime = attackTime;
            reset();
            endOfThePath = false;
        }
    }

    /// <summary>
    /// Re-arms the car for another run by resetting the attack timer, path state, challenge flag
    /// and health.
    /// </summary>
    public void show()
    {
        _currentAttackTime = attackTime;
        reset();
        endOfThePath = false;
        _onChallengeTriggerd = false;

        _healthController.reset();
    }

    void chackHasJammed()
    {
        // A new target waypoint restarts the progress measurement.
        if (onChangeNextPoint)
        {
            _closestLinePointToEndPointDistance = Mathf.Infinity;
            hasJammedCount = 0;
        }
        else
        {
            // Progress toward the end point, or being in skid or correction, counts as not stuck.
            if (_closestLinePointToEndPointDistance > linePointToEndPointDistance ||
                isLosseOfControl == true)
            {
                _closestLinePointToEndPointDistance = linePointToEndPointDistance;
                hasJammedCount = 0;
            }
            else
            {
                hasJammedCount++;
            }

            // Above 15 m/s the decrement cancels that tick's increment, so a fast car never builds
            // up a jam count.
            if (m_rigidbody.velocity.magnitude > 15f)
            {
                hasJammedCount--;

                if (hasJammedCount < 0)
                {
                    hasJammedCount = 0;
                }
            }
        }

        if (isWrongOrientation())
        {
            wrongOrientationCount++;
        }
        else
        {
            wrongOrientationCount = 0;
        }

        // Recovery starts after more than 40 ticks without progress or more than 20 ticks facing
        // backward. The _hasJammed guard stops a second coroutine while one is running.
        if (hasJammedCount > 40 || wrongOrientationCount > 20)
        {
            if (_hasJammed == false)
            {
                wrongOrientationCount = 0;
                StartCoroutine(hasJammedFindAWay());
            }
        }
    }

    /// <summary>
    /// True during both the skid phase and the correction phase.
    /// </summary>
    bool isLosseOfControl
    {
        get
        {
            return lossOfControl.currentTimeByImpact < lossOfControl.timeByImpact + lossOfControl.carCorectionTime;
        }
    }

    /// <summary>
    /// The flag is set before the wait, so chackHasJammed cannot start a second run during the
    /// one-second turn-back.
    /// </summary>
    IEnumerator hasJammedFindAWay()
    {
        _hasJammed = true;
        jammedBackDirection = -transform.forward;
        yield return new WaitForSeconds(1f);

        findNewPathDirectionToTheCar();
        _currentAttackTime = attackTime;
        reset();
        _hasJammed = false;
    }

    void turnBack(float _damping = 10)
    {
        // Uses the same rate formula as follow, but aims at jammedBackDirection instead of the
        // path direction.
        float _direction = Mathf.Clamp(linePointToCarDistance, 0f, _damping * vehicleController.motorInput);
        _direction = _damping + 1f - _direction;

        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(jammedBackDirection, Vector3.up), Time.fixedDeltaTime * _direction);
    }

    void destroy()
    {
        // Removes the car only when health has reached zero, destroying its timer bar first.
        // forceCleanup below does the same without the health check.
        if (currentHealth <= 0)
        {
            if (_timerBarController)
            {
                _timerBarController.destroySelf();
            }

            Destroy(gameObject);
        }
    }

    public void forceCleanup()
    {
        if (_timerBarController)
        {
            _timerBarController.destroySelf();
        }

        Destroy(gameObject);
    }

    void speedController()
    {
        // Counts the boost down by fixedDeltaTime with full throttle. Example: 3 s becomes 0 after
        // 3 s of ticks, then the value is pinned at 0.
        if (currentStartSpeedTime > 0)
        {
            currentStartSpeedTime -= Time.fixedDeltaTime;
            vehicleController.motorInput = 1;
        }
        else
        {
            currentStartSpeedTime = 0;
        }
    }

    void brakeController()
    {
        // The comparisons are strict, so exactly at a boundary the angular-speed mapping applies
        // instead of the full brake.
        if (lossOfControl.currentTimeByImpact > lossOfControl.timeByImpact &&
                    lossOfControl.currentTimeByImpact < lossOfControl.timeByImpact + lossOfControl.carCorectionTime)
        {
            vehicleController.brakeInput = 1f;
            vehicleController.handbrakeInput = 1f;
        }
        else
        {
            vehicleController.brakeInput = Calculator.Map(m_rigidbody.angularVelocity.magnitude,
                brake.brakeByAngularMinVelocity, brake.brakeByAngularMaxVelocity, 0f, brake.maxBrakeInput);
            vehicleController.handbrakeInput = Calculator.Map(m_rigidbody.angularVelocity.magnitude,
                brake.handbrakeByAngularMinVelocity, brake.handbrakeByAngularMaxVelocity, 0f, brake.maxHandbrakeInput);
        }
    }

    /// <summary>
    /// Returns true when it has taken over steering this tick, which makes FixedUpdate skip follow.
    /// Mathf.Sign(0) is 1, so a zero steerInput turns right. A hit also arms a 0.5 s hold that
    /// counts down on later clear ticks.
    /// </summary>
    public override bool sensorDetected()
    {
        if (isAISensorActive == false)
        {
            return false;
        }

        if (_hasJammed)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookAtDirection, Vector3.up), Time.fixedDeltaTime * 1.5f);
            return true;
        }

        if (aiSensor.onHitOneOfAll)
        {
            _currentTurnBackTime = 0.5f;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(transform.right * Mathf.Sign(aiSensor.steerInput), Vector3.up), Time.fixedDeltaTime * 1.5f);
            return true;
        }

        _currentTurnBackTime -= Time.fixedDeltaTime;

        if (_currentTurnBackTime > 0)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookAtDirection, Vector3.up), Time.fixedDeltaTime * 1.5f);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Nearest waypoint whose direction opposes pathDirection (dot &lt; 0). startPoint becomes null
    /// if none qualifies.
    /// </summary>
    void findNewPath()
    {
        WayPoints _wayPoint = null;

        float tempDistance = Mathf.Infinity;
        foreach (WayPoints _checkWayPoint in _wayPoints)
        {
            if (Vector3.Distance(_checkWayPoint.transform.position, transform.position) < tempDistance)
            {
                float temp = Vector3.Dot(_checkWayPoint.direction, pathDirection);

                if (temp < 0)
                {
                    _wayPoint = _checkWayPoint;
                    tempDistance = Vector3.Distance(_checkWayPoint.transform.position, transform.position);

                }
            }
        }
        startPoint = _wayPoint;
    }

    /// <summary>
    /// Skips waypoints whose direction opposes the car's reversed facing, then takes the nearest by
    /// squared distance, which orders points the same way as true distance. Null if none qualifies.
    /// </summary>
    void findNewPathReversDirectionToTheCar()
    {
        WayPoints _wayPoint = null;
        float tempDistance = Mathf.Infinity;

        foreach (WayPoints _checkWayPoint in _wayPoints)
        {
            Vector3 direction = _checkWayPoint.transform.position - transform.position;
            float directionLenght = direction.sqrMagnitude;
            float temp = Vector3.Dot(_checkWayPoint.direction, -transform.forward);

            if (temp < 0)
            {
                continue;
            }

            if (directionLenght < tempDistance)
            {
                _wayPoint = _checkWayPoint;
                tempDistance = directionLenght;
            }
        }

        startPoint = _wayPoint;

    }

    /// <summary>
    /// Keeps waypoints with dot(direction, −forward) ≤ 0, meaning those pointing along or across
    /// the car's forward, and takes the nearest by squared distance. Null if none qualifies.
    /// </summary>
    void findNewPathDirectionToTheCar()
    {
        WayPoints _wayPoint = null;
        float tempDistance = Mathf.Infinity;

        foreach (WayPoints _checkWayPoint in _wayPoints)
        {
            Vector3 direction = _checkWayPoint.transform.position - transform.position;
            float directionLenght = direction.sqrMagnitude;
            float temp = Vector3.Dot(_checkWayPoint.direction, -transform.forward);

            if (temp > 0)
            {
                continue;
            }

            if (directionLenght < tempDistance)
            {
                _wayPoint = _checkWayPoint;
                tempDistance = directionLenght;
            }
        }

        startPoint = _wayPoint;
    }


    void Update()
    {
        if (currentHealth <= health * openDoorsHealthPercent)
        {
            for (int i = 0; i < carDoors.Count; i++)
            {
                // Destroyed or disabled doors are skipped. Working doors receive the call again
                // every frame while health stays below the threshold.
                if (carDoors[i] == null || !carDoors[i].enabled)
                {
                    continue;
                }
                carDoors[i].setState(false);
            }
        }

        if (currentHealth <= health * comeOffDoorsHealthPercent)
        {
            for (int i = 0; i < carDoors.Count; i++)
            {
                if (carDoors[i] == null || !carDoors[i].enabled)
                {
                    continue;
                }
                carDoors[i].comeOff();
            }
        }

        checkAttack();
    }

    void onHitByOther(float _damage, GameObject hitByGameObject)
    {
        // Only a hit of more than 10 damage from the player's car, while fully recovered, starts a
        // skid, so a hit during skid or correction does not restart the timer.
        if (_damage > 10 &&
            lossOfControl.currentTimeByImpact >= lossOfControl.timeByImpact + lossOfControl.carCorectionTime &&
            hitByGameObject == _player.car.gameObject)
        {
            lossOfControl.currentTimeByImpact = 0f;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        CrashHandler _crashHandler = collision.gameObject.GetComponent<CrashHandler>();
        // During an attack, touching anything with a CrashHandler ends the attack (timer set to
        // attackTime means cooldown) and starts a skid.
        if (collision.contacts.Length > 0 && _crashHandler != null && isAttacking)
        {
            _currentAttackTime = attackTime;
            lossOfControl.currentTimeByImpact = 0f;
        }
    }

    void checkAttack()
    {
        if (canAttack)
        {
            Vector3 direction = _player.car.transform.position - transform.position;

            Vector3 direction01 = direction.normalized;
            float sqrMagnitude = direction.sqrMagnitude;

            // Checks whether the player is within about 7.75 m.
            if (sqrMagnitude < 60) // sqrt(60) = 7.7...
            {
                float forwardDirection = Vector3.Dot(transform.forward, direction01);
                if (forwardDirection > 0)
                {
                    // Zeroing the timer starts an attack, which lasts until Update's deltaTime
                    // brings it back to 5 s or a collision ends it.
                    _currentAttackTime = 0;
                }

                focuseOnAttack = Mathf.Clamp(focuseOnAttack, 0, 100);
                // The roll runs after the start, so a cancel pushes the timer to 8 and the car
                // keeps waiting instead of attacking.
                if (Random.Range(0, 101) > focuseOnAttack)
                {
                    _currentAttackTime = attackTime + nextAttackTime;
                }
            }

        }
        else
        {
            // Runs whenever an attack is not allowed, including during an attack, capped at 8 so
            // canAttack is reachable as soon as the player is ahead.
            _currentAttackTime += Time.deltaTime;
            _currentAttackTime = Mathf.Clamp(_currentAttackTime, 0f, attackTime + nextAttackTime);
        }
    }

    bool isThePlayerForMe()
    {
        Vector3 direction = _player.car.transform.position - transform.position;
        Vector3 direction01 = direction.normalized;
        float temp = Vector3.Dot(transform.forward, direction01);

        // The player counts as ahead within about 84° of the car's forward direction (dot > 0.1).
        return temp > 0.1f ? true : false;
    }

    bool isWrongOrientation()
    {
        float temp = Vector3.Dot(transform.forward, pathDirection);
        // Facing more than about 96° away from pathDirection (dot < −0.1) counts as wrong
        // orientation.
        return temp < -0.1f ? true : false;
    }

    bool isAttacking
    {
        get
        {
            // If the player leaves the forward cone, attack steering stops but the timer keeps
            // running.
            return _currentAttackTime < attackTime && isThePlayerForMe();
        }
    }

    bool canAttack
    {
        get
        {
            return _currentAttackTime >= attackTime + nextAttackTime && isThePlayerForMe();
        }
    }

    void attack()
    {
        if (isAttacking)
        {
            Vector3 direction = _player.car.transform.position - transform.position;
            Vector3 direction01 = direction.normalized;

            float damping = 6f;

            // Same rate formula with damping 6 and the distance to the player. Example: 10 m at
            // full throttle gives rate 1, and 2 m gives rate 5.
            float _direction = Mathf.Clamp(direction.magnitude, 0f, damping * vehicleController.motorInput);
            _direction = damping + 1f - _direction;

            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction01, Vector3.up), Time.fixedDeltaTime * _direction);
        }
    }
}
