/*
 * Drives a civilian traffic car along its path, dodging the player and obstacles, and takes it out
 * of play when it is wrecked, finished or far away. Each physics step first refreshes the player's
 * distance and side, then turns lost health into smoke and, at zero health, swaps the car for a
 * launched wreck. Path following runs until the path ends or any reported collision marks the car
 * crashed. sensorDetected can take over control for several seconds. hideSelf and showSelf adjust
 * civilianSpawnManager.showCount as the car leaves or enters play.
 */
using UnityEngine;

public class AICivilian : AIFollowPath
{
    public CivilianSpawnManager civilianSpawnManager;
    public Renderer carModel;
    float _currentDestroyTime;
    public float onBecameInvisibleDestroyTime = 2;
    public float playerDetectionRange = 8;
    /// <summary>
    /// Beyond this distance from the player the car hides itself at once when destroyOnOutOfRange
    /// is set.
    /// </summary>
    public float playerOutesideRange = 100;
    public bool destroyOnOutOfRange = true;
    bool _sleep;
    public GameObject wreckPrefab;
    public float wreckImpactForce = 10;
    public Vector3 wreckVelocityDirection = Vector3.up;
    public Vector3 wreckAngularVelocity = Vector3.one;
    public int destroyXP = 20;
    /// <summary>
    /// Starts at infinity and keeps its last value while no player car exists, so until one is
    /// found the car counts as outside the range.
    /// </summary>
    float _playerDistance = Mathf.Infinity;
    Vector3 _playerDistanceV3 = Vector3.zero;
    float _currentTurnBackTime;
    
    SmokeController _smoke;
    HealthController _healthController;
    Car _playerCar;
    CrashHandler _crashHandler;

    /// <summary>
    /// Dot products with the car's right axis: positive means the player, or the path direction,
    /// lies to the right.
    /// </summary>
    float _playerDirectionAngleSide;
    float _thisLookAtDirectionAngle;

    Car playerCar
    {
        get
        {
            if (_playerCar == null && GameManager.Player != null &&  GameManager.Player.car != null)
            {
                _playerCar = GameManager.Player.car;
            }
            return _playerCar;
        }
    }

    public HealthController healthController
    {
        get
        {
            if (_healthController == null)
            {
                _healthController = transform.GetComponent<HealthController>();
            }
            return _healthController;
        }
    }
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

    void playerPositionInfoCalculator()
    {
        if (playerCar == null) return;

        _playerDistanceV3 = playerCar.transform.position - transform.position;
        _playerDistance = _playerDistanceV3.magnitude;
        _playerDirectionAngleSide = Vector3.Dot(transform.right, _playerDistanceV3.normalized);
        _thisLookAtDirectionAngle = Vector3.Dot(transform.right, lookAtDirection);

    }

    /// <summary>
    /// Subscribed in Awake rather than OnEnable, so the handler stays attached while the car is
    /// deactivated.
    /// </summary>
    void Awake()
    {
        _crashHandler = transform.GetComponent<CrashHandler>();
        if (_crashHandler)
        {
            _crashHandler.OnHitByOtherCollision += OnHitByOtherCollision;
        }
    }

    public override void FixedUpdate()
    {
        playerPositionInfoCalculator();

        if (healthController && smoke)
        {
            // Emission is the lost fraction of health: health 100 with 25 left gives 0.75;
            // reaching 1 means no health remains and triggers the wreck.
            smoke.emissionStrength = 1 - healthController.currentHealth / healthController.health;
            if (smoke.emissionStrength >= 1)
            {
                smoke.explode();

                hideSelf();

                // XP is granted only when a wreck prefab exists; the wreck is woken and thrown
                // along wreckVelocityDirection at wreckImpactForce, by default straight up at 10.
                if (wreckPrefab)
                {
                    GameObject _wreck = Instantiate(wreckPrefab, transform.position, transform.rotation);
                    TopPanel.Singleton.settings.ui.level.addXP(destroyXP, true);

                    BreakableObject _breakableObject = _wreck.GetComponent<BreakableObject>();
                    if (_breakableObject != null)
                    {
                        _breakableObject.sleepByStart = false;
                        _breakableObject.m_rigidbody.velocity = wreckVelocityDirection * wreckImpactForce;
                        _breakableObject.m_rigidbody.angularVelocity = wreckAngularVelocity;
                    }
                }
            }
        }


        // Normal driving needs path points left and no crash; while sensorDetected returns true,
        // its own inputs stand and follow is skipped.
        if (!endOfThePath && path.Count > 0 && !_crashed)
        {
            nextPointController();

            if (!sensorDetected())
            {
                vehicleController.motorInput = motorInput;
                follow(10);
            }
        }
        else if (_crashed)
        {
            vehicleController.steerInput = 0;
            vehicleController.motorInput = 0;
            vehicleController.brakeInput = 5;
            vehicleController.handbrakeInput = 5;
        }
        else
        {
            stopCar();
        }

        // At the path end, once speed falls below 0.01, the car settles into zero throttle and
        // full brake a single time.
        if (!_sleep && endOfThePath)
        {
            if (m_rigidbody.velocity.magnitude < 0.01f) { vehicleController.motorInput = 0; vehicleController.brakeInput = 1; _sleep = true; }
        }

        // At the path end, a car continuously unseen for longer than onBecameInvisibleDestroyTime
        // is hidden; being seen or still on the path zeroes the timer.
        if (endOfThePath && carModel != null && !carModel.isVisible)
        {
            _currentDestroyTime += Time.fixedDeltaTime;
            if (_currentDestroyTime > onBecameInvisibleDestroyTime && destroyOnOutOfRange)
            {
                hideSelf();
            }
        }
        else
        {
            _currentDestroyTime = 0;
        }

        if (isPlayerOutsideOfTheRange && destroyOnOutOfRange)
        {
            hideSelf();
        }
    }

    float dodgeDirection = -1;

    /// <summary>
    /// Returns true while it controls the car, which stops FixedUpdate from applying throttle and
    /// path following.
    /// </summary>
    public override bool sensorDetected()
    {
        if (!isAISensorActive) return false;

        // Dodges when the player is within 10 and the path direction is within about 37° of the
        // car's forward or backward axis. The side is picked only once turn-back time has run out.
        // sin(−side) has the opposite sign to the player's side, so a player on the right (side
        // 0.5, giving about −0.48) makes the car turn left.
        if (_playerDistance < 10 && Mathf.Abs(_thisLookAtDirectionAngle) < 0.6f)
        {
            if (_currentTurnBackTime <= 0)
            {
                dodgeDirection = Mathf.Sin(-1 * _playerDirectionAngleSide);
            }

            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(transform.right * dodgeDirection, Vector3.up), Time.fixedDeltaTime * m_rigidbody.velocity.magnitude * 0.15f);
            _currentTurnBackTime = 5;
            return true;
        }

        // On a sensor hit the car stops driving and brakes with the sensor's value. A hit on the
        // player also arms 5 s of turn-back and turns toward the steer side when the speed mapped
        // from 1 to 10 is above zero.
        if (aiSensor.onHitOneOfAll)
        {
            if (aiSensor.onHitPlayer)
            {
                _currentTurnBackTime = 5;
                if (Calculator.Map(m_rigidbody.velocity.magnitude, 1.0f, 10.0f, 0, 1) > 0)
                {
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(transform.right * Mathf.Sign(aiSensor.steerInput), Vector3.up), Time.fixedDeltaTime * 1.5f);
                }
            }
            vehicleController.steerInput = 0;
            vehicleController.motorInput = 0;
            vehicleController.brakeInput = aiSensor.brakeInput;
            vehicleController.handbrakeInput = aiSensor.brakeInput;
            return true;
        }
        else
        {
            // After the obstacle clears, the car coasts for the remaining turn-back time, then for
            // one more second slerps toward lookAtDirection. With the timer at 0, as showSelf
            // leaves it, the first second after spawning goes to that realignment.
            _currentTurnBackTime -= Time.fixedDeltaTime;
            if (_currentTurnBackTime > 0)
            {
                return true;
            }
            else if (_currentTurnBackTime > -1)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation,
                    Quaternion.LookRotation(lookAtDirection, Vector3.up), Time.fixedDeltaTime * 1.5f);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Used when the path is empty or finished without a crash: no steering or throttle, half
    /// braking.
    /// </summary>
    void stopCar()
    {
        vehicleController.steerInput = 0;
        vehicleController.motorInput = 0;
        vehicleController.brakeInput = 0.5f;
        vehicleController.handbrakeInput = 0.5f;
    }
    bool isPlayerInRange
    {
        get
        {
            return _playerDistance < playerDetectionRange;
        }
    }
    bool isPlayerOutsideOfTheRange
    {
        get
        {
            return _playerDistance > playerOutesideRange;
        }
    }
    /// <summary>
    /// Stops smoke and motion and, when a manager is set, lowers its showCount before deactivating.
    /// </summary>
    public void hideSelf()
    {
        if (smoke)
        {
            smoke.emit(false);
        }
        m_rigidbody.velocity = Vector3.zero;
        if (civilianSpawnManager != null) civilianSpawnManager.showCount -= 1;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores position, motion, health, smoke and the inherited reset state before activation, so
    /// the first FixedUpdate sees full health and zero smoke emission.
    /// </summary>
    public void showSelf(SpawnPointManager.SpawnPoint spawnPoint)
    {
        transform.position = spawnPoint.position;
        transform.forward = spawnPoint.direction;
        m_rigidbody.velocity = Vector3.zero;
        m_rigidbody.angularVelocity = Vector3.zero;

        if (healthController)
        {
            healthController.reset();
        }

        if (smoke)
        {
            smoke.reset();
        }

        reset();

        if (civilianSpawnManager != null) civilianSpawnManager.showCount += 1;
        _currentTurnBackTime = 0;
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Any reported collision, not only one with the player, ends the path and marks the car
    /// crashed.
    /// </summary>
    void OnHitByOtherCollision(GameObject hitByGameObject)
    {
        endOfThePath = true;
        _crashed = true;
    }
}
