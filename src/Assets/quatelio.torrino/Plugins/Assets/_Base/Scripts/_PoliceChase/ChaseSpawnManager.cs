/*
 * Keeps a pool of pre-instantiated AIChase cars and activates them one at a time at points on the
 * player's car trace. Start fills the pool once the player car exists, either immediately or on
 * the PlayerSpawned event. Update gates spawning on the global stop flag, the trafficking state
 * and forceSpawn, then waits spawnDelay before spawning at a trace point that is off screen and
 * clear of colliders. Each spawn raises activeCarCount, the destroy and clean-up events lower it,
 * and count caps it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChaseSpawnManager : MonoBehaviour
{
    /// <summary>
    /// Each prefab must carry an AIChase component, because every pooled instance is read through
    /// it.
    /// </summary>
    public List<GameObject> prefabs;

    float _currentDelay;

    public bool forceSpawn = false;
    /// <summary>
    /// The default value 1 selects only layer 0.
    /// </summary>
    public LayerMask inTheWayLayerMask = 1;

    /// <summary>
    /// Sets how many instances of each prefab initCars creates and caps how many cars spawn
    /// activates at once. OnSpawnChasers overwrites it, and AddBuffer raises it.
    /// </summary>
    public int count = 5;
    public float spawnDelay = 1f;
    public float spawnStartVelocity = 40f;
    /// <summary>
    /// Spawning activates only pooled cars whose carType equals this exactly.
    /// </summary>
    public string carType = string.Empty;
    public int wantedLevelToEnable = 1;

    List<AIChase> _buffer = new List<AIChase>();


    CarTrace playerCarTrace;
    float spawnRangeFromPlayer = 60f;

    public static ChaseSpawnManager Singleton { get; private set; }

    void Awake()
    {
        // Each Awake overwrites the reference, so the last manager to awake is the one exposed.
        Singleton = this;
    }

    void Start()
    {
        if (GameManager.Player.autoSpawn)
        {
            playerCarTrace = GameManager.Player.car.GetComponent<CarTrace>();
            initCars();
        }
        else
        {
            // Without auto spawn the player car does not exist yet, so filling the pool waits for
            // PlayerSpawned.
            GameManager.Player.PlayerSpawned += DelayedSpawn;
        }

        _currentDelay = 0f;
    }

    public void OnEnable()
    {
        Events.instance.AddListener<SpawnChasersEvent>(OnSpawnChasers);
        Events.instance.AddListener<CarDestroyedEvent>(OnCarDestroyedEvent);
        Events.instance.AddListener<CarCleanUpEvent>(OnCarCleanUpEvent);
        Events.instance.AddListener<StopChasersEvent>(OnStopChasers);
    }

    public void OnDisable()
    {
        Events.instance.RemoveListener<SpawnChasersEvent>(OnSpawnChasers);
        Events.instance.RemoveListener<CarDestroyedEvent>(OnCarDestroyedEvent);
        Events.instance.RemoveListener<CarCleanUpEvent>(OnCarCleanUpEvent);
        Events.instance.RemoveListener<StopChasersEvent>(OnStopChasers);
    }

    /// <summary>
    /// Forces spawning on regardless of the current deal and replaces the cap and car type. The
    /// pool itself is not enlarged.
    /// </summary>
    void OnSpawnChasers(SpawnChasersEvent e)
    {
        count = e.count;
        forceSpawn = true;
        carType = e.carType;
    }

    void OnCarDestroyedEvent(CarDestroyedEvent e)
    {
        // Only AIChase objects lower the active count, which has no lower bound here.
        bool isActive = e.destroyedObject.GetComponent<AIChase>() != null;
        if (isActive)
        {
            activeCarCount--;
        }
    }

    void OnCarCleanUpEvent(CarCleanUpEvent e)
    {
        bool isActive = e.currentObject.GetComponent<AIChase>() != null;
        if (isActive)
        {
            activeCarCount--;
        }
    }

    /// <summary>
    /// With an explosion, only forced spawning stops, so Update destroys active cars once no chase
    /// is in progress. Otherwise the global stop flag makes Update mark cars as caught and disable
    /// this component.
    /// </summary>
    void OnStopChasers(StopChasersEvent e)
    {
        if (e.withExplosion)
            forceSpawn = false;
        else
            GameManager.stopCops = true;
    }

    void DelayedSpawn(Car car)
    {
        playerCarTrace = car.GetComponent<CarTrace>();
        initCars();
    }

    void initCars()
    {
        // Creates count × prefabs.Count inactive cars at the origin. For example, 5 with 2 prefabs
        // gives 10 cars.
        for (int j = 0; j < count; j++)
        {
            for (int i = 0; i < prefabs.Count; i++)
            {
                GameObject newPrefab = Instantiate(prefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
                AIChase _chaseComponent = newPrefab.GetComponent<AIChase>();
                _chaseComponent.setActive(false);
                _buffer.Add(_chaseComponent);
            }
        }
    }

    /// <summary>
    /// Adds _count cars, each from a random prefab unless one is given, and raises the cap by the
    /// same amount.
    /// </summary>
    public void AddBuffer(int _count, GameObject prefab = null)
    {
        count += _count;
        for (int i = 0; i < _count; i++)
        {
            GameObject _prefab = prefabs[Random.Range(0, prefabs.Count)];

            if (prefab != null)
            {
                _prefab = prefab;
            }

      
            GameObject newPrefab = Instantiate(_prefab, Vector3.zero, Quaternion.identity) as GameObject;
            AIChase _chaseComponent = newPrefab.GetComponent<AIChase>();
            _chaseComponent.setActive(false);
            _buffer.Add(_chaseComponent);
        }
    }

    /// <summary>
    /// Adopts already-existing chasers into the pool and raises the cap to match.
    /// </summary>
    public void AddBuffer(List<AIChase> _aiChasers)
    {
        count += _aiChasers.Count;
        _buffer.AddRange(_aiChasers);
    }

    void destroyAllCars()
    {
        // Explodes every active pooled car. Update repeats this each frame while no chase is
        // running and spawning is not forced.
        for (int i = 0; i < _buffer.Count; i++)
        {
            if (_buffer[i].gameObject.activeSelf)
            {
                _buffer[i].explode(false);
            }
        }
    }

    public void stopAllCars()
    {
        for (int i = 0; i < _buffer.Count; i++)
        {
            if (_buffer[i].gameObject.activeSelf)
            {
                _buffer[i].isPlayerCaught = true;
            }
        }
    }

    void Update()
    {
        // The stop flag takes priority over everything else: cars are marked caught once and this
        // component disables itself.
        if (GameManager.stopCops)
        {
            stopAllCars();
            enabled = false;
            return;
        }

        if (canDestroyAllCars())
        {
            destroyAllCars();
            return;
        }

        if (!canSpawn())
        {
            return;
        }
        
        if (playerCarTrace != null)
        {
            _currentDelay += Time.deltaTime;

            if (_buffer != null && _currentDelay > spawnDelay)
            {
                // Random.Range with int bounds excludes the upper bound, so with 20 traces the
                // index falls in 10..19, the second half of the list.
                Vector3 position = playerCarTrace.traces[UnityEngine.Random.Range((int)(playerCarTrace.traces.Count * 0.5f), playerCarTrace.traces.Count)];

                // A visible or blocked point skips this frame without resetting the delay, so
                // another point is tried next frame.
                if (!isOutsideTheScreen(position) || isThereAnythingInTheWay(position))
                    return;

                spawn(position);
                _currentDelay = 0f;
            }
        }
    }

    bool canDestroyAllCars()
    {
        return !(TraffickingManager.state == TraffickingManager.State.ChaseInProgress || forceSpawn);
    }

    bool canSpawn()
    {
        return (TraffickingManager.Deal != null && TraffickingManager.Deal.withPolice) || forceSpawn;
    }

    int activeCarCount = 0;

    public void spawn(Vector3 spawnPosition)
    {
        for (int i = 0; i < _buffer.Count; i++)
        {
            // Activates at most one car per call, taking the first inactive pooled car of the
            // requested type while activeCarCount is below count. The car faces the player and is
            // launched toward them at spawnStartVelocity.
            bool isLimitedByActive = activeCarCount < count && !_buffer[i].gameObject.activeSelf && _buffer[i].carType == carType;
            if (isLimitedByActive)
            {
                _buffer[i].gameObject.transform.position = spawnPosition;
                _buffer[i].gameObject.transform.rotation =
                    Quaternion.LookRotation((GameManager.Player.car.transform.position - spawnPosition).normalized, Vector3.up);
                _buffer[i].m_rigidbody.velocity =
                    (GameManager.Player.car.transform.position - spawnPosition).normalized * spawnStartVelocity;

                _buffer[i].gameObject.SetActive(true);
                _buffer[i].reset(0f);

                activeCarCount++;
                break;
            }
        }
    }

    public void spawnWithoutVelocity(Vector3 spawnPosition, Quaternion rotation)
    {
        for (int i = 0; i < _buffer.Count; i++)
        {
            // The cap check here uses <=, so this path can bring activeCarCount to count + 1. It
            // keeps the given rotation and passes −10 to reset instead of 0.
            bool isLimitedByActive = activeCarCount <= count && !_buffer[i].gameObject.activeSelf && _buffer[i].carType == carType;
            if (isLimitedByActive)
            {
                _buffer[i].gameObject.transform.position = spawnPosition;
                _buffer[i].gameObject.transform.rotation = rotation;

                _buffer[i].gameObject.SetActive(true);
                _buffer[i].reset(-10f);

                activeCarCount++;
                break;
            }
        }
    }

    public void addAndSpawn(List<AIChase> _aiChasers)
    {
        StartCoroutine(IE_addAndSpawn(_aiChasers));
    }

    IEnumerator IE_addAndSpawn(List<AIChase> _aiChasers)
    {
        // Waits for the end of the frame before the first activation, then activates one car per
        // frame. These cars are counted but not added to the pool.
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < _aiChasers.Count; i++)
        {
            _aiChasers[i].gameObject.SetActive(true);
            _aiChasers[i].reset(-10f);

            activeCarCount++;
            
            yield return new WaitForEndOfFrame();
        }

        _currentDelay = 0f;
    }

    bool isOutsideTheScreen(Vector3 _worldPosition)
    {
        if (GameManager.Player.car == null)
        {
            return true;
        }

        if (Camera.main == null)
        {
            return false;
        }

        _worldPosition = Camera.main.WorldToViewportPoint(_worldPosition);
        // The screen is widened by 20% on each side, so a viewport coordinate outside −0.2..1.2
        // counts as off screen. With no player car the result is true, and with no main camera it
        // is false.
        if (_worldPosition.x < -0.2f || _worldPosition.x > 1.2f || _worldPosition.y < -0.2f || _worldPosition.y > 1.2f)
        {
            return true;
        }

        return false;
    }

    bool isCloseToThePlayer(Vector3 _worldPosition)
    {
        Car playerCar = GameManager.Player.car;
        if (playerCar != null)
        {
            float distance = Vector3.Distance(_worldPosition, playerCar.transform.position);

            // Within 60 units counts as close, and a missing player car also counts as close.
            if (distance < spawnRangeFromPlayer)
            {
                return true;
            }

            return false;
        }

        return true;
    }

    bool isWayPointBehindThePlayer(WayPoints _wayPoint)
    {
        Car playerCar = GameManager.Player.car;
        if (playerCar != null)
        {
            Vector3 direction = (playerCar.transform.position - _wayPoint.transform.position).normalized;
            float temp = Vector3.Dot(playerCar.transform.forward, direction);

            // True when the waypoint lies within about 60° of straight behind the player (dot >
            // 0.5).
            if (temp > 0.5f)
            {
                return true;
            }
        }

        return false;
    }

    bool isThereAnythingInTheWay(Vector3 _worldPosition)
    {
        // Any collider on the masked layers within a radius of 1 blocks the spawn point.
        if (Physics.CheckSphere(_worldPosition, 1f, inTheWayLayerMask))
        {
            return true;
        }
        return false;
    }
}
