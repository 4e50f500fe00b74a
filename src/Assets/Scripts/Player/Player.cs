using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The local player: registers itself as GameManager.Player on Awake, keeps its stored values in
// PlayerLocalData, holds its car collection and current car, spawns the car and switches its control.
public class Player : MonoBehaviour
{
    // Tutorial steps in the order they are played; stored as an int, 0 for a new player.
    public enum Tutorials
    {
        MovementIntro,
        OpponentTakedown,
        PrisonEscape,
        MissionSelection,
        PurchaseAndResearch,
        Multiplayer,
        FirstRaceCompleted,
        Season,
        Completed,
        Disabled
    }

    public PlayerCarCollection carCollection;
    public Car car;
    // Spawn the car on Awake; otherwise one frame after Start, announced by PlayerSpawned.
    public bool autoSpawn = true;
    // Where the car spawns; when empty, the scene's PlayerSpawnPoint.
    public Transform spawnPoint;
    public bool ignoreCarPattern = false;
    public bool infiniteNitro = false;
    public int infiniteNitroLevel = 0;
    [HideInInspector]
    public int health = 100;

    public event System.Action<Car> PlayerSpawned;

    public PlayerCarCollection carCollectionInstance { get; private set; }
    public bool isControleOn { get; private set; }

    public int cash
    {
        get { return PlayerLocalData.Cash; }
        set
        {
            int previous = PlayerLocalData.Cash;
            PlayerLocalData.Cash = value;
            if (value != previous)
                Events.instance.Raise(new CashValueChangedEvent());
        }
    }

    public int gold
    {
        get { return PlayerLocalData.Gold; }
        set
        {
            int previous = PlayerLocalData.Gold;
            PlayerLocalData.Gold = value;
            if (value != previous)
                Events.instance.Raise(new GoldValueChangedEvent(value - previous));
        }
    }

    public int level { get { return PlayerLocalData.Level; } }
    public int xp { get { return PlayerLocalData.XP; } set { PlayerLocalData.XP = value; } }
    public int researchPoints { get { return PlayerLocalData.ResearchPoints; } }
    public int tutorialStage { get { return PlayerLocalData.TutorialStage; } set { PlayerLocalData.TutorialStage = value; } }
    public Tutorials CurrentTutorial { get { return PlayerLocalData.CurrentTutorial; } set { PlayerLocalData.CurrentTutorial = value; } }
    public bool joystickControl { get { return PlayerLocalData.JoystickControl; } }
    public bool profileIsCreated { get { return PlayerLocalData.ProfileIsCreated; } set { PlayerLocalData.ProfileIsCreated = value; } }
    public int profileImageIndex { get { return PlayerLocalData.ProfileImageIndex; } set { PlayerLocalData.ProfileImageIndex = value; } }
    public Texture2D profileImage { get { return PlayerLocalData.T2DprofileImage; } }
    public bool nameIsset { get { return PlayerLocalData.NameIsset; } }
    public List<int> nitro_car { get { return PlayerLocalData.NitroCar; } set { PlayerLocalData.NitroCar = value; } }

    public string currentCarName
    {
        get
        {
            if (car != null)
                return car.fullName;
            return carCollectionInstance != null ? carCollectionInstance.getSelectedCar() : string.Empty;
        }
    }

    // The race (low-poly) prefabs of the collection's cars.
    public GameObject[] carPrefabs
    {
        get
        {
            if (carCollectionInstance == null)
                return new GameObject[0];
            return carCollectionInstance.holders.Where(h => h.lowPolyPrefab != null).Select(h => h.lowPolyPrefab).ToArray();
        }
    }

    void Awake()
    {
        GameManager.Player = this;
        isControleOn = true;

        if (carCollection != null)
        {
            carCollectionInstance = Instantiate(carCollection);
            List<PlayerCarHolder> holders = carCollectionInstance.holders;
            carCollectionInstance.init(holders.Count > 0 ? holders[0].patternInstance.fullName : string.Empty);
        }

        if (autoSpawn)
            spawnCar();
    }

    void Start()
    {
        if (!autoSpawn)
            StartCoroutine(delayedSpawn());
    }

    void OnEnable()
    {
        Events.instance.AddListener<PlayerControleEvent>(OnPlayerControle);
        Events.instance.AddListener<AddCashEvent>(OnAddCash);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<PlayerControleEvent>(OnPlayerControle);
        Events.instance.RemoveListener<AddCashEvent>(OnAddCash);
    }

    // Cash picked up or earned on the road (collectables, wrecked chasers).
    void OnAddCash(AddCashEvent e)
    {
        cash += e.value;
    }

    void OnPlayerControle(PlayerControleEvent e)
    {
        if (e.enable)
            controlOn();
        else
            controlOff();
    }

    IEnumerator delayedSpawn()
    {
        yield return null;
        spawnCar();
    }

    // Puts the selected car of the collection at the spawn location; scenes without one (the garage) spawn nothing.
    void spawnCar()
    {
        Vector3 position;
        Quaternion rotation;
        if (car != null || carCollectionInstance == null || !getSpawnLocation(false, out position, out rotation))
            return;

        PlayerCarHolder holder = carCollectionInstance.getCarHolderByCarName(carCollectionInstance.getSelectedCar());
        if (holder == null || holder.lowPolyPrefab == null)
            return;

        holder.isPlayer = true;
        car = holder.getLowPolyCar;
        car.moveTo(position, rotation);

        if (PlayerSpawned != null)
            PlayerSpawned(car);
    }

    // Back in the scene the player left: where the car was; else the spawn point.
    bool getSpawnLocation(bool ignorePreviousScene, out Vector3 position, out Quaternion rotation)
    {
        GameManager.PreviewSceneData previous = GameManager.previewSceneData;
        if (!ignorePreviousScene && previous.SceneName == Application.loadedLevelName && previous.playerPosition != Vector3.zero)
        {
            position = previous.playerPosition;
            rotation = previous.playerRotation;
            return true;
        }

        Transform point = spawnPoint;
        if (point == null)
        {
            PlayerSpawnPoint marker = FindObjectOfType<PlayerSpawnPoint>();
            if (marker != null)
                point = marker.transform;
        }

        position = point != null ? point.position : Vector3.zero;
        rotation = point != null ? point.rotation : Quaternion.identity;
        return point != null;
    }

    // Puts the car back on the spawn point (or where it is), stopped, with control on.
    public void respawnPlayer(bool toSpawnPoint)
    {
        if (car == null)
        {
            spawnCar();
            return;
        }

        Vector3 position;
        Quaternion rotation;
        if (toSpawnPoint && getSpawnLocation(true, out position, out rotation))
            car.moveTo(position, rotation);

        car.gameObject.SetActive(true);
        controlOn();
        stopCar();
    }

    public void controlOn()
    {
        setControl(true);
    }

    public void controlOff()
    {
        setControl(false);
        stopCar();
    }

    void setControl(bool on)
    {
        isControleOn = on;
        if (CBController.Singleton != null)
            CBController.Singleton.isEnabled = on;
        if (Joystick.Singleton != null)
            Joystick.Singleton.enabled = on;
        if (car != null && car.vehicleController != null)
        {
            car.vehicleController.motorInput = 0f;
            car.vehicleController.brakeInput = on ? 0f : 1f;
        }
    }

    void stopCar()
    {
        if (car == null || car.m_rigidbody == null)
            return;
        car.m_rigidbody.velocity = Vector3.zero;
        car.m_rigidbody.angularVelocity = Vector3.zero;
    }
}
