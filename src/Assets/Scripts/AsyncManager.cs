/*
 * Sets up an asynchronous PVP race against recorded opponent runs fetched from the web API. On
 * start, a mode-specific coroutine picks a speed window from the player's car and a difficulty
 * position stored in PVPLocalData, then sends the search through Pvp, and OutputPVP receives the
 * result table. Update times each sent request out after five unscaled seconds and retries through
 * Retry_Init, up to twenty times, before returning to the garage. Once the table exists and
 * CupManager and LeaderboardDatabaseManager (when present) have settled, spawnAI runs once and
 * places low-poly AI cars, with the player slotted into the grid by difficulty. Win and lose
 * events move the stored position, which feeds the next race's speed window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using RestSharp;
using ZalreLia.Utilities;
using EVP;

public class AsyncManager: MonoBehaviour {
    /// <summary>
    /// True between OnEnable and OnDisable. It is static, so other code can check it without
    /// holding a reference.
    /// </summary>
    public static bool isActive;
    /// <summary>
    /// The dialog that ReturnToGarage pushes onto the dialog stack when it starts a transition.
    /// </summary>
    private UIShowDialogEvent InternetReachabilityDialog = new UIShowDialogEvent("internet_reachability", "OOPS!", "CONNECTION LOST.", string.Empty, string.Empty, true, "OK!", true, string.Empty, string.Empty, 0f, true);

    /// <summary>
    /// Assigned in Awake, so the last instance to wake wins. AgressionTypeMaper.getAgressionLevel
    /// reads its ranges through this property, so it must be set before that method is called.
    /// </summary>
    public static AsyncManager Singleton { get; private set; }

    [System.Serializable]
    public class APIPVPRequest {
        public float averageSpeedMin;
        public float averageSpeedMax;
        public string playerUniqueIdentifier;
        public string levelID;
        public float minSpeed;
        public float maxSpeed;
        public string tier;

        public APIPVPRequest(float averageSpeedMin, float averageSpeedMax, string playerUniqueIdentifier, string levelID, float minSpeed, float maxSpeed, string tier = "") {
            this.averageSpeedMin = averageSpeedMin;
            this.averageSpeedMax = averageSpeedMax;
            this.playerUniqueIdentifier = playerUniqueIdentifier;
            this.levelID = levelID;
            this.minSpeed = minSpeed;
            this.maxSpeed = maxSpeed;
            this.tier = tier;
        }

        /// <summary>
        /// Writes every field to the log on a single line.
        /// </summary>
        public void debug () {
            Debug.Log("averageSpeedMin:" + averageSpeedMin + " averageSpeedMax:" + averageSpeedMax + " minSpeed:" + minSpeed + " maxSpeed:" + maxSpeed + " tier:" + tier + " playerUniqueIdentifier:" + playerUniqueIdentifier + " levelID:" + levelID);
        }
    }

    [System.Serializable]
    public class AgressionSettings {
        public AgressionTypeMaper agressionTypeMaper;
        /// <summary>
        /// The default list holds eight entries: two Normal, two Clean and four Hunting.
        /// </summary>
        public List<AIBoss.AgressionType> agressionTypeList = new List<AIBoss.AgressionType>() { AIBoss.AgressionType.Normal, AIBoss.AgressionType.Normal, AIBoss.AgressionType.Clean, AIBoss.AgressionType.Clean, AIBoss.AgressionType.Hunting, AIBoss.AgressionType.Hunting, AIBoss.AgressionType.Hunting, AIBoss.AgressionType.Hunting };
        public AgressionTypeRange normalRange;
        public AgressionTypeRange huntingRange;
        public AgressionTypeRange cleanRange;
    }

    [System.Serializable]
    public class AgressionTypeRange {
        public int from;
        public int to = 25;

        public int getRandom () {
            // The int overload of Random.Range excludes the upper bound, so the defaults 0 and 25
            // give 0 to 24. If from equals to, the result is from.
            return UnityEngine.Random.Range(from, to);
        }
    }

    [System.Serializable]
    public class AgressionTypeMaper {
        public float damageCount;
        public float clean = 50;
        public float normal = 100;
        public float hunting = 150;

        /// <summary>
        /// The thresholds are tested in ascending order, so each branch implies the earlier ones
        /// failed. With the defaults 50/100/150, damage 30 gives Clean, 75 gives Normal and 120
        /// gives Hunting. Damage of 200 falls past all three tests and is also Hunting.
        /// </summary>
        public AIBoss.AgressionType getAgressionType (float _damage) {
            if (_damage < clean) {
                return AIBoss.AgressionType.Clean;
            } else if (_damage < normal) {
                return AIBoss.AgressionType.Normal;
            } else if (_damage < hunting) {
                return AIBoss.AgressionType.Hunting;
            }
            return AIBoss.AgressionType.Hunting;
        }

        /// <summary>
        /// Remaps damage from its threshold band onto the matching range in the Singleton's
        /// settings, and the int cast truncates the result. Any negative damage is below clean and
        /// uses the clean band. Damage at or above hunting skips the remap and returns a fixed 100.
        /// </summary>
        public int getAgressionLevel (float _damage) {
            if (_damage < clean) {
                return (int)Calculator.Map(_damage, 0, clean, AsyncManager.Singleton.agressionSettings.cleanRange.from, AsyncManager.Singleton.agressionSettings.cleanRange.to);
            } else if (_damage < normal) {
                return (int)Calculator.Map(_damage, clean, normal, AsyncManager.Singleton.agressionSettings.normalRange.from, AsyncManager.Singleton.agressionSettings.normalRange.to);
            } else if (_damage < hunting) {
                return (int)Calculator.Map(_damage, normal, hunting, AsyncManager.Singleton.agressionSettings.huntingRange.from, AsyncManager.Singleton.agressionSettings.huntingRange.to);
            }
            return 100;
        }
    }

    /// <summary>
    /// Caches the AsyncManagerHelper found on this GameObject. If no such component exists, the
    /// cache stays null and the lookup repeats on every access. The season position properties
    /// depend on this helper for their bounds.
    /// </summary>
    public AsyncManagerHelper asyncHelper {
        get {
            if (_asyncHelper == null) {
                _asyncHelper = this.gameObject.GetComponent<AsyncManagerHelper>();
            }

            return _asyncHelper;
        }
    }

    /// <summary>
    /// Supplies the step size, bounds and thresholds. Casual and event modes also take their
    /// position bounds from it, and every mode uses its steps and getMaxValue.
    /// </summary>
    public MaxSpeedFilterOptions maxSpeedFilterOptions;

    /// <summary>
    /// The difficulty position for casual and event races. The getter treats a stored -1 as unset
    /// and returns minAmplifier; any other stored value is returned as it is. The setter clamps to
    /// the amplifier bounds. A compound update such as -= reads through the getter and writes
    /// through the setter, so the result always lands in range.
    /// </summary>
    public float maxSpeedRangePosition {
        get {
            float _result = PVPLocalData.Casual_MaxSpeedRangePosition;

            if (_result == -1) {
                _result = maxSpeedFilterOptions.minAmplifier;
            }

            return _result;
        }
        set {
            value = Mathf.Clamp(value, maxSpeedFilterOptions.minAmplifier, maxSpeedFilterOptions.maxAmplifier);
            PVPLocalData.Casual_MaxSpeedRangePosition = value;
        }
    }

    /// <summary>
    /// The difficulty position for season races. Unlike the casual getter, this one also clamps
    /// what it reads into the helper's season bounds. A stored -1 becomes season_minAmplifier.
    /// </summary>
    public float season_maxSpeedRangePosition {
        get {
            float _result = PVPLocalData.Season_MaxSpeedRangePosition;

            if (_result == -1) {
                _result = asyncHelper.season_minAmplifier; 
            }

            if (_result < asyncHelper.season_minAmplifier) {
                _result = asyncHelper.season_minAmplifier;
            }

            if (_result > asyncHelper.season_maxAmplifier) {
                _result = asyncHelper.season_maxAmplifier;
            }

            return _result;
        }
        set {
            value = Mathf.Clamp(value, asyncHelper.season_minAmplifier, asyncHelper.season_maxAmplifier);
            PVPLocalData.Season_MaxSpeedRangePosition = value;
        }
    }
    /// <summary>
    /// Copied into ToMaxImpactForce on each spawned AI car's CrashHandler.
    /// </summary>
    public float crashHandlerToMaxImpactForce = 10;

    public float season_previousMaxSpeed {
        get {
            return PVPLocalData.Season_PreviousMaxSpeed;
        }
        set {
            PVPLocalData.Season_PreviousMaxSpeed = value;
        }
    }

    /// <summary>
    /// IE_Init_Casual compares this with the car's current engine max speed to detect that the car
    /// changed, for example after an upgrade.
    /// </summary>
    public float previousMaxSpeed {
        get {
            return PVPLocalData.Casual_PreviousMaxSpeed;
        }
        set {
            PVPLocalData.Casual_PreviousMaxSpeed = value;
        }
    }

    /// <summary>
    /// Passed to each AIBoss through setRaceRecordData.
    /// </summary>
    public int focuseOnAttack = 25;
    /// <summary>
    /// A single instance handed to every spawned AIBoss, so all of them share its state.
    /// </summary>
    public AIFollowPath.PickChanceController pathDirectionpickChanceController = new AIFollowPath.PickChanceController();
    /// <summary>
    /// Receives each AIBoss that spawnAI creates.
    /// </summary>
    private List<AIBoss> _buffer = new List<AIBoss>();

    /// <summary>
    /// Lookups match a sheet whose maxSpeed exactly equals a float speed. The next and previous
    /// helpers step through this array in its stored order.
    /// </summary>
    public FilterSheet[] filterSheets;
    public AgressionSettings agressionSettings;
    [HideInInspector]
    public AsyncSpawnPoint[] spawnPoints;
    /// <summary>
    /// Copied to each AI car's CrashHandler and, after spawning, to the player's.
    /// </summary>
    public bool applayCarsImpact;

    private AsyncManagerHelper _asyncHelper;
    private string playerUniqueIdentifier = string.Empty;

    /// <summary>
    /// Counts retries. Retry_Init gives up on the 21st.
    /// </summary>
    private int _retry_attempts;
    /// <summary>
    /// True while a response is awaited; Update runs the timeout clock only while it is set.
    /// </summary>
    private bool _requestIsSent;
    /// <summary>
    /// Set by a failed response or a timeout. Update consumes it on its next frame.
    /// </summary>
    private bool _retry;
    public bool requestFailed;
    /// <summary>
    /// Once set, any later responses are ignored, so a retry overlapping a slow first reply cannot
    /// replace the table.
    /// </summary>
    public bool requestSuccesfull;
    /// <summary>
    /// Being non-null is what lets Update move on to spawning. spawnAI sets it back to null.
    /// </summary>
    private List<WAPvpData> pvpQueryTable;

    /// <summary>
    /// Built once by the init coroutine and resent unchanged on every retry.
    /// </summary>
    private WARaceDataSearchParams pvpParam = new WARaceDataSearchParams();
    /// <summary>
    /// While this is true, Update returns at once, which stops timers, retries and spawning.
    /// </summary>
    private bool returningToGarage;

    private float _time_spent;
    /// <summary>
    /// Measured in seconds of Time.unscaledDeltaTime, so the timeout does not depend on
    /// Time.timeScale.
    /// </summary>
    private float _wait_for_response_time = 5;

    /// <summary>
    /// Picks a random percent for an aggression type. With a Singleton present it uses the
    /// configured ranges; without one it falls back to fixed bands of 10–49 for Normal, 0–9 for
    /// Clean and 50–99 for Hunting, since the upper bound is exclusive. Any other enum value
    /// returns 0.
    /// </summary>
    public static int agressionTypeToPercent (AIBoss.AgressionType _type) {
        if (Singleton != null) {
            switch (_type) {
                case AIBoss.AgressionType.Normal:
                    return Singleton.agressionSettings.normalRange.getRandom();
                case AIBoss.AgressionType.Clean:
                    return Singleton.agressionSettings.cleanRange.getRandom();
                case AIBoss.AgressionType.Hunting:
                    return Singleton.agressionSettings.huntingRange.getRandom();
            }
        } else {
            switch (_type) {
                case AIBoss.AgressionType.Normal:
                    return UnityEngine.Random.Range(10, 50);
                case AIBoss.AgressionType.Clean:
                    return UnityEngine.Random.Range(0, 10);
                case AIBoss.AgressionType.Hunting:
                    return UnityEngine.Random.Range(50, 100);
            }
        }
        return 0;
    }

    /// <summary>
    /// Registers the singleton before any Start runs and passes this instance to
    /// ConfigDataManager.setData when that manager exists.
    /// </summary>
    private void Awake () {
        Singleton = this;

        if (ConfigDataManager.Singleton != null) {
            ConfigDataManager.Singleton.setData(this);
        }
    }

    /// <summary>
    /// Caches the player's identifier so that OutputPVP can drop the player's own record. EVENT
    /// mode reuses the casual initialisation, and any other mode value starts nothing.
    /// </summary>
    private void Start () {
        playerUniqueIdentifier = PlayerLocalData.UniqueIdentifier;

        switch (PVPLocalData.PVPSelectedMode) {
            case PVPLocalData.PVPMode.CASUAL:
                StartCoroutine(IE_Init_Casual());
                break;

            case PVPLocalData.PVPMode.SEASON:
                StartCoroutine(IE_Init_Season());
                break;

            case PVPLocalData.PVPMode.EVENT:
                StartCoroutine(IE_Init_Casual());
                break;
        }
    }

    /// <summary>
    /// Waits for the end of the frame, starts the fade-in, waits half a second, pauses the game,
    /// then builds the search parameters and sends the request.
    /// </summary>
    IEnumerator IE_Init_Casual () {
        yield return new WaitForEndOfFrame();
        UIFader.Singleton.playFadeIn(1f);

        yield return new WaitForSeconds(0.5f);

        GameManager.Pause.setState(true);

        Debug.Log("IE_Init_Casual");

        float _maxSpeed = GameManager.Player.car.pattern.getEngineMaxSpeed(10);
        float _defaultMaxSpeed = GameManager.Player.car.pattern.getEngineDefaultMaxSpeed(10);
        // The position is read before the upgrade reset below. This request therefore still uses
        // the old position, while later reads such as _playerPositionIndex see the reset value.
        float _position = maxSpeedRangePosition;

        // A changed max speed moves the position down by steps × postUpgradeResetSteps; with the
        // defaults of 0.1 and 5 that is 0.5. The setter clamps the result at minAmplifier.
        if (previousMaxSpeed != _maxSpeed) {
            previousMaxSpeed = _maxSpeed;
            maxSpeedRangePosition -= maxSpeedFilterOptions.steps * maxSpeedFilterOptions.postUpgradeResetSteps;
        }

        // A sheet whose maxSpeed equals the car's max speed must exist, because its
        // MaxSpeedFilterRange is read when the parameters are built.
        FilterSheet filterSheet = getFilterSheetBySpeed(_maxSpeed);
        // This is the next sheet's maxSpeed, or the car's own speed when it matches the last sheet
        // or no sheet at all.
        float _nextFilterSheetBySpeed = getNextFilterSheetBySpeed(_maxSpeed);

        // Below the threshold the speed ceiling stays at the car's own top speed. At or above it,
        // the next sheet's speed widens the search to faster cars.
        if (_position < maxSpeedFilterOptions.higherCarPowerThreshold) {
            _nextFilterSheetBySpeed = _maxSpeed;
        }

        UILoading.IsActive = true;

        if (_retry_attempts == 0) {
            Events.instance.Raise(
                new BadConnectionWarningEvent(6, "AsyncManager", string.Empty)
            );
        }

        // Starts the timeout clock in Update.
        _requestIsSent = true;

        this.pvpParam = new WARaceDataSearchParams();
        this.pvpParam.averageSpeedMin = 0;
        // getMaxValue returns default + position × range. For example, a default max speed of 200,
        // position 0.5 and range 10 give 205, so the average-speed window is 0 to 205.
        this.pvpParam.averageSpeedMax = maxSpeedFilterOptions.getMaxValue(_defaultMaxSpeed, _position, filterSheet.MaxSpeedFilterRange);
        this.pvpParam.levelID = LevelManager.CurrentLevelData.ID;
        this.pvpParam.minSpeed = 0;
        this.pvpParam.maxSpeed = _nextFilterSheetBySpeed;
        // Casual and event searches send no tier.
        this.pvpParam.cartier = null;

        this.Pvp();
    }

    /// <summary>
    /// Follows the same steps as the casual path, but uses the season position and applies no
    /// post-upgrade reset.
    /// </summary>
    IEnumerator IE_Init_Season () {
        yield return new WaitForEndOfFrame();
        UIFader.Singleton.playFadeIn(1f);

        yield return new WaitForSeconds(0.5f);

        GameManager.Pause.setState(true);

        float _maxSpeed = GameManager.Player.car.pattern.getEngineMaxSpeed(10);
        float _defaultMaxSpeed = GameManager.Player.car.pattern.getEngineDefaultMaxSpeed(10);
        float _position = season_maxSpeedRangePosition;

        FilterSheet filterSheet = getFilterSheetBySpeed(_maxSpeed);
        float _nextFilterSheetBySpeed = getNextFilterSheetBySpeed(_maxSpeed);

        if (_position < maxSpeedFilterOptions.higherCarPowerThreshold) {
            _nextFilterSheetBySpeed = _maxSpeed;
        }

        UILoading.IsActive = true;

        if (_retry_attempts == 0) {
            Events.instance.Raise(
                new BadConnectionWarningEvent(6, "AsyncManager", string.Empty)
            );
        }
        _requestIsSent = true;

        this.pvpParam = new WARaceDataSearchParams();
        this.pvpParam.averageSpeedMin = 0;
        this.pvpParam.averageSpeedMax = maxSpeedFilterOptions.getMaxValue(_defaultMaxSpeed, _position, filterSheet.MaxSpeedFilterRange);
        this.pvpParam.levelID = LevelManager.CurrentLevelData.ID;
        this.pvpParam.minSpeed = 0;
        this.pvpParam.maxSpeed = _nextFilterSheetBySpeed;
        // Sends the selected season tier as text, or null when that text is empty.
        this.pvpParam.cartier = !string.IsNullOrEmpty(PVPLocalData.Season_SelectedCarTier.ToString()) ? PVPLocalData.Season_SelectedCarTier.ToString() : null;

        this.Pvp();
    }

    /// <summary>
    /// Attempts 1 to 20 resend the same pvpParam. The 21st attempt marks the request as failed and
    /// returns to the garage, showing the offline feedback only if CupManager has also failed.
    /// </summary>
    void Retry_Init () {
        _retry_attempts++;

        if (_retry_attempts < 21) {
            Debug.Log("RETRY TO GET PVP QUERY TABLE - " + _retry_attempts);
            Pvp();
        } else {
            requestFailed = true;

            if (CupManager.Singleton != null && CupManager.Singleton.requestFailed) {
                BadConnectionWarning.Singleton.ShowOfflineFeedback();
            }

            ReturnToGarage();
        }
    }

    /// <summary>
    /// Checks network reachability, logs the parameters as JSON, and hands them to the API manager
    /// with OutputPVP as the callback.
    /// </summary>
    public void Pvp() {
        if (!Util.IsNetworkAvailable()) {
            BadConnectionWarning.Singleton.ShowOfflineFeedback();
            ReturnToGarage();
        }

        Debug.Log("WARaceDataSearchParams " + Newtonsoft.Json.JsonConvert.SerializeObject(pvpParam));
        AzureWebAppApiManager.Singleton.Pvp(pvpParam, OutputPVP);
    }

    /// <summary>
    /// Counts as a success only when data is non-null and error is exactly the empty string. It
    /// removes the first row whose identifier equals the player's, and if exactly eight rows remain
    /// it drops the last one, so an eight-row reply without the player becomes seven. A failure
    /// schedules a retry for the next Update.
    /// </summary>
    void OutputPVP(List<WAPvpData> data, string error) {
        if (requestSuccesfull) {
            Debug.Log("AsyncManager: succesfull response is already received");
            _requestIsSent = false;
            return;
        }

        Debug.Log("OutputPVP:  " + data.Count);
        if (data != null && error == string.Empty) {
            Debug.Log("AsyncManager: SUCCESS (" + _time_spent + ")");

            this.pvpQueryTable = data;

            for (int i = 0; i < pvpQueryTable.Count; i++) {
                if (pvpQueryTable[i].uniqueIdentifier == playerUniqueIdentifier) {
                    pvpQueryTable.RemoveAt(i);
                    break;
                }
            }

            if (pvpQueryTable.Count == 8) {
                pvpQueryTable.RemoveAt(pvpQueryTable.Count - 1);
            }

            Debug.Log("AsyncManager: pvpQueryTable.Count = " + pvpQueryTable.Count);

            requestSuccesfull = true;
            BadConnectionWarning.Singleton.clearDelayList();
        } else {
            Debug.LogError("AsyncManager: FAIL (" + _time_spent + ")");
            _retry = true;
        }

        // Cleared in both branches so that the timeout clock stops.
        _requestIsSent = false;
    }
    /// <summary>
    /// Subscribes to win and lose events; OnDisable removes the same two listeners.
    /// </summary>
    void OnEnable () {
        isActive = true;

        Events.instance.AddListener<WinEvent>(OnWin);
        Events.instance.AddListener<LoseEvent>(OnLose);
    }

    void OnDisable () {
        isActive = false;
        Events.instance.RemoveListener<WinEvent>(OnWin);
        Events.instance.RemoveListener<LoseEvent>(OnLose);
    }

    /// <summary>
    /// Runs three stages in order each frame: the timeout check, any pending retry, and the gate
    /// before spawning.
    /// </summary>
    void Update () {
        if (returningToGarage) {
            return;
        }

        if (_requestIsSent) {
            // Accumulates unscaled time. At five seconds it stops waiting and schedules a retry; a
            // late reply to the abandoned request still reaches OutputPVP.
            if (_time_spent < _wait_for_response_time) {
                _time_spent += Time.unscaledDeltaTime;
            } else {
                _requestIsSent = false;
                _time_spent = 0;
                _retry = true;

                Debug.Log("AsyncManager: TIMEOUT");
            }
        } else {
            // The clock resets whenever no request is in flight.
            _time_spent = 0;
        }

        // The flag is cleared only after Retry_Init returns.
        if (_retry) {
            Retry_Init();
            _retry = false;
        }

        // Spawning waits for the table and for each optional manager. While a manager has neither
        // succeeded nor failed, Update returns and checks again next frame; if a manager has
        // failed, it starts the return to the garage.
        if (pvpQueryTable != null) {
            if (CupManager.Singleton != null) {
                if (!CupManager.Singleton.requestSuccesfull && !CupManager.Singleton.requestFailed) {
                    return;
                } else {
                    if (CupManager.Singleton != null && CupManager.Singleton.requestFailed) {
                        if (!returningToGarage) {
                            ReturnToGarage();
                        } else {
                            return;
                        }
                    }
                }
            }

            if (LeaderboardDatabaseManager.Singleton != null) {
                if (!LeaderboardDatabaseManager.Singleton.requestSuccesfull && !LeaderboardDatabaseManager.Singleton.requestFailed) {
                    return;
                } else {
                    if (LeaderboardDatabaseManager.Singleton.requestFailed) {
                        if (!returningToGarage) {
                            ReturnToGarage();
                        } else {
                            return;
                        }
                    }
                }
            }

            // spawnAI guards itself and sets the table to null. Because of that, this block and
            // the loading-screen change run only once.
            spawnAI();

            UILoading.IsActive = false;
        }
    }

    /// <summary>
    /// Converts the position into a grid row by counting back from the end of the table. With 7
    /// rows and a percent of 0.5, Map gives 3.5, RoundToInt gives 4, and the index is 7 − 4 − 1 =
    /// 2. Percent 0 gives 6, and percent 1 gives −1, which spawnAI clamps to 0.
    /// </summary>
    private int _playerPositionIndex {
        get {
            float _position = 0;

            switch (PVPLocalData.PVPSelectedMode) {
                case PVPLocalData.PVPMode.CASUAL:
                    _position = maxSpeedRangePosition;
                    break;

                case PVPLocalData.PVPMode.SEASON:
                    _position = season_maxSpeedRangePosition;
                    break;

                case PVPLocalData.PVPMode.EVENT:
                    _position = maxSpeedRangePosition;
                    break;
            }

            return pvpQueryTable.Count - Mathf.RoundToInt(Calculator.Map(maxSpeedFilterOptions.getPercent(_position), 0, 1, 0, pvpQueryTable.Count)) - 1;
        }
    }

    bool spawnIsStarted;

    /// <summary>
    /// Walks the table once. At the player's index the player takes that spawn point, and every
    /// later opponent shifts one point further on. With index 2 in a seven-row table, rows 0 and 1
    /// use points 0 and 1, the player uses point 2, and rows 2 to 6 use points 3 to 7.
    /// </summary>
    void spawnAI () {
        if (spawnIsStarted) {
            return;
        } else {
            spawnIsStarted = true;
        }

        float _playerDefaultMaxSpeed = GameManager.Player.carCollectionInstance.getBestPurchasedHolderDefaultMaxSpeed;
        int _playerPositionIndex = this._playerPositionIndex;

        // −1 occurs when the position sits at the maximum amplifier.
        if (_playerPositionIndex < 0) {
            _playerPositionIndex = 0;
        }

        GameManager.Player.car.gameObject.AddComponent<AIObjectDetector>();

        int numberOfCharacters = 0;
        int offset = 0;
        for (int i = 0; i < pvpQueryTable.Count; i++) {
            AsyncSpawnPoint spawnPoint = spawnPoints[i];
            WAPvpData pvpData = pvpQueryTable[i];

            // The player takes this row's point before the offset is applied, so the opponent for
            // this same row goes to the next point.
            if (i == _playerPositionIndex) {
                GameManager.Player.car.transform.position = spawnPoint.spawnPoint.position;
                GameManager.Player.car.transform.rotation = spawnPoint.spawnPoint.rotation;
                offset = 1;
            }

            spawnPoint = spawnPoints[i + offset];

            PlayerCarHolder _carHolder = GameManager.Player.carCollectionInstance.getCarHolderByCarName(pvpData.carName);

            // A row whose car or low-poly prefab is missing is skipped. Its spawn point stays
            // empty, and numberOfCharacters is not incremented for it.
            if (_carHolder == null) {
                Debug.LogError(pvpData.carName + " car does not exist anymore in car collection!!!");
                continue;
            }

            if (_carHolder.lowPolyPrefab == null) {
                Debug.LogError(pvpData.carName + " (lowPolyPrefab)  does not exist anymore in car collection!!!");
                continue;
            }



            #region INSTANTIATE A GO
            // Builds the opponent from the low-poly prefab and then strips off the player-only
            // components. The prefab must have an Audio child containing an Engine child.
            GameObject _injectedAIGo = (GameObject)Instantiate(_carHolder.lowPolyPrefab, spawnPoint.spawnPoint.position, spawnPoint.spawnPoint.rotation);
            _injectedAIGo.name = _carHolder.patternInstance.displayName + "(AIBoss)";

            //REMOVING PLAYER SCRIPTS
            Destroy(_injectedAIGo.GetComponent<Car>());
            Destroy(_injectedAIGo.GetComponent<CruiseCamera>());
            Destroy(_injectedAIGo.GetComponent<CarTrace>());
            Destroy(_injectedAIGo.GetComponent<NitroVisualization>());
            Destroy(_injectedAIGo.GetComponent<CruiseChaseController>());
            Destroy(_injectedAIGo.transform.FindChild("Audio").FindChild("Engine").gameObject);
            Destroy(_injectedAIGo.GetComponent<VehicleAudio>());
            Destroy(_injectedAIGo.GetComponent<CBController>());
            Destroy(_injectedAIGo.GetComponent<VehicleTireEffects>());
            Destroy(_injectedAIGo.GetComponent<MoneyVisualizationManager>());

            #region AUDIO


            // Keeps the engine sound, lowered and placed in 3D space, and switches off wheel and
            // nitro audio.
            FmodVehicleAudio vahicleAudio = _injectedAIGo.GetComponent<FmodVehicleAudio>();
            if (vahicleAudio != null) {
                vahicleAudio.engine.volume = .6f;
                vahicleAudio.engine.enable3DSpace = true;
                vahicleAudio.wheels.isEnabled = false;
                vahicleAudio.nitro.isEnabled = false;
            }

            #endregion

            #region REPLACING COMPONENTS

            AIBoss _aiBossComponent = _injectedAIGo.AddComponent<AIBoss>();
            numberOfCharacters++;
            // The profile index counts only the cars actually spawned, starting at 1.
            _aiBossComponent.profileImageIndex = numberOfCharacters;

            _buffer.Add(_aiBossComponent);

            _aiBossComponent.pickChanceController = pathDirectionpickChanceController;

            _aiBossComponent.startPoint = spawnPoint.pathStartPoint;

            //DYNAMIC CAR SPEED
            int _realRndAgressionType = UnityEngine.Random.Range(0, agressionSettings.agressionTypeList.Count);
            // The filter sheet is looked up by the recorded run's max speed, so it is null when no
            // sheet matches exactly.
            _aiBossComponent.setRaceRecordData(pvpData, this.getFilterSheetBySpeed(pvpData.maxSpeed), focuseOnAttack);

            // The prefab must carry a HyperMode component, since it is disabled here without a
            // null check.
            _injectedAIGo.GetComponent<HyperMode>().enabled = false;

            #endregion

            #region CRASH HANDLER

            // The crash handler is optional. When present, its effects are disabled and it takes
            // the shared impact settings.
            CrashHandler _crashHandler = _injectedAIGo.GetComponent<CrashHandler>();
            if (_crashHandler != null) {
                _crashHandler.FXEnabled = false;
                _crashHandler.ToMaxImpactForce = crashHandlerToMaxImpactForce;
                _crashHandler.applayImpact = applayCarsImpact;
            }

            #endregion





            #region UI INDICATOR

            _aiBossComponent.UIIndicatorPrefab = spawnPoint.UIIndicatorPrefab;
            _aiBossComponent.uiIndicatorColor = spawnPoint.uiIndicatorColor;

            #endregion

            #region AI - ACTIVATE SENSOR
            // The prefab must carry an AISensor component.
            _injectedAIGo.GetComponent<AISensor>().enabled = true;
            #endregion

            #region AI - SKIN
            // Applies the recorded skin, passing the pattern's default skin as well. The damage
            // feedback is updated only when a skin controller exists.
            CarSkinController _carSkinController = _injectedAIGo.GetComponent<CarSkinController>();
            DamageFeedbackController _damageFeedbackController = _injectedAIGo.GetComponent<DamageFeedbackController>();

            if (_carSkinController != null) {
                CarSkin _skin = _carHolder.patternInstance.getCarSkinById(pvpData.carSkinId);
                CarSkin _defaultSkin = _carHolder.patternInstance.getDefaultCarSkin();

                _carSkinController.SetCarSkin(_skin, _defaultSkin);

                if (_damageFeedbackController != null) {
                    _damageFeedbackController.SetCarSkin(_skin, _defaultSkin);
                }
            }
            #endregion
            #endregion
        }

        GameManager.Player.car.GetComponent<CrashHandler>().applayImpact = applayCarsImpact;

        // Clearing the table keeps Update from reaching the spawn stage again.
        pvpQueryTable = null;

        StartCoroutine(UIFaderFadeOut());
    }

    /// <summary>
    /// Waits one frame, then fades out and unpauses with the 1-second argument.
    /// </summary>
    IEnumerator UIFaderFadeOut () {
        yield return new WaitForEndOfFrame();

        UIFader.Singleton.playFadeOut();
        GameManager.Pause.setState(false, 1f);
    }

    /// <summary>
    /// Matches speeds by exact float equality and returns null when no sheet matches.
    /// </summary>
    private FilterSheet getFilterSheetBySpeed (float _speed) {
        return filterSheets.FirstOrDefault<FilterSheet>(f => f.maxSpeed == _speed);
    }

    /// <summary>
    /// Returns the maxSpeed of the sheet after the match in array order, or the input otherwise.
    /// With sheets 100/150/200, 150 gives 200, 200 gives 200, and 120 gives 120.
    /// </summary>
    private float getNextFilterSheetBySpeed (float _speed) {
        for (int i = 0; i < filterSheets.Length; i++) {
            FilterSheet _filterSheet = filterSheets[i];

            if (_filterSheet.maxSpeed == _speed) {
                if (i + 1 < filterSheets.Length) {
                    return filterSheets[i + 1].maxSpeed;
                }
            }
        }

        return _speed;
    }

    /// <summary>
    /// Returns the maxSpeed of the preceding sheet only when the match is at index 2 or later;
    /// every other case returns the input. With sheets 100/150/200, 200 gives 150 and 150 gives
    /// 150.
    /// </summary>
    private float getPreviousFilterSheetBySpeed (float _speed) {
        for (int i = 0; i < filterSheets.Length; i++) {
            FilterSheet _filterSheet = filterSheets[i];

            if (_filterSheet.maxSpeed == _speed) {
                if (i - 1 > 0) {
                    return filterSheets[i - 1].maxSpeed;
                }
            }
        }

        return _speed;
    }

    /// <summary>
    /// Raises the position by steps × (win streak + 1), capped at difficultyUpStepsMultiplayerMax ×
    /// steps. With steps 0.1 and a streak of 2 that is 0.3; a streak of 10 reaches the 0.5 cap.
    /// Event mode uses the casual position and the casual streak.
    /// </summary>
    void OnWin (WinEvent e) {
        switch (PVPLocalData.PVPSelectedMode) {
            case PVPLocalData.PVPMode.CASUAL:
                float _casualDifficultyUp = maxSpeedFilterOptions.steps * EventTrackingManager.Singleton.inGameTotalWinInARowCount + maxSpeedFilterOptions.steps;
                _casualDifficultyUp = Mathf.Clamp(_casualDifficultyUp, 0, maxSpeedFilterOptions.difficultyUpStepsMultiplayerMax * maxSpeedFilterOptions.steps);
                maxSpeedRangePosition += _casualDifficultyUp;
                break;

            case PVPLocalData.PVPMode.SEASON:
                float _seasonDifficultyUp = maxSpeedFilterOptions.steps * EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount + maxSpeedFilterOptions.steps;
                _seasonDifficultyUp = Mathf.Clamp(_seasonDifficultyUp, 0, maxSpeedFilterOptions.difficultyUpStepsMultiplayerMax * maxSpeedFilterOptions.steps);
                season_maxSpeedRangePosition += _seasonDifficultyUp;
                break;

            case PVPLocalData.PVPMode.EVENT:
                float _eventDifficultyUp = maxSpeedFilterOptions.steps * EventTrackingManager.Singleton.inGameTotalWinInARowCount + maxSpeedFilterOptions.steps;
                _eventDifficultyUp = Mathf.Clamp(_eventDifficultyUp, 0, maxSpeedFilterOptions.difficultyUpStepsMultiplayerMax * maxSpeedFilterOptions.steps);
                maxSpeedRangePosition += _eventDifficultyUp;
                break;
        }
    }

    /// <summary>
    /// Lowers the position by steps × (loss streak + 1), capped at
    /// difficultyDownStepsMultiplayerMax × steps. With the default cap of 1, each loss drops
    /// exactly one step. Season mode also reads inGameTotalLoseInARowCount.
    /// </summary>
    void OnLose (LoseEvent e) {
        switch (PVPLocalData.PVPSelectedMode) {
            case PVPLocalData.PVPMode.CASUAL:
                float _casualDifficultyDown = maxSpeedFilterOptions.steps * EventTrackingManager.Singleton.inGameTotalLoseInARowCount + maxSpeedFilterOptions.steps;
                _casualDifficultyDown = Mathf.Clamp(_casualDifficultyDown, 0, maxSpeedFilterOptions.difficultyDownStepsMultiplayerMax * maxSpeedFilterOptions.steps);
                maxSpeedRangePosition -= _casualDifficultyDown;
                break;
            case PVPLocalData.PVPMode.SEASON:
                float _seasonDifficultyDown = maxSpeedFilterOptions.steps * EventTrackingManager.Singleton.inGameTotalLoseInARowCount + maxSpeedFilterOptions.steps;
                _seasonDifficultyDown = Mathf.Clamp(_seasonDifficultyDown, 0, maxSpeedFilterOptions.difficultyDownStepsMultiplayerMax * maxSpeedFilterOptions.steps);
                season_maxSpeedRangePosition -= _seasonDifficultyDown;
                break;
            case PVPLocalData.PVPMode.EVENT:
                float _eventDifficultyDown = maxSpeedFilterOptions.steps * EventTrackingManager.Singleton.inGameTotalLoseInARowCount + maxSpeedFilterOptions.steps;
                _eventDifficultyDown = Mathf.Clamp(_eventDifficultyDown, 0, maxSpeedFilterOptions.difficultyDownStepsMultiplayerMax * maxSpeedFilterOptions.steps);
                maxSpeedRangePosition -= _eventDifficultyDown;
                break;
        }
    }

    /// <summary>
    /// If a SceneFadeInOut exists and is not already ending, both guard flags reset so that a new
    /// transition can start. The transition then runs only while it is not done, the component is
    /// enabled and no return is already under way: it queues the connection dialog and calls
    /// startTransition.
    /// </summary>
    public void ReturnToGarage () {
        Debug.LogError("_transitionDone = " + _transitionDone + " | enabled = " + this.enabled + " | returningToGarage = " + returningToGarage);

        SceneFadeInOut _sceneFadeInOut = GameObject.FindObjectOfType(typeof(SceneFadeInOut)) as SceneFadeInOut;

        if (_sceneFadeInOut != null) {
            if (_sceneFadeInOut.state != SceneFadeInOut.State.SceneEnding) {
                _transitionDone = false;
                returningToGarage = false;
            }
        }

        if (!_transitionDone && this.enabled && !returningToGarage) {
            returningToGarage = true;

            if (DialogStackManager.Singleton != null) {
                DialogStackManager.Singleton.AddDialogToStack(InternetReachabilityDialog, true);
            }

            Debug.LogError("START TRANSITION TO GARAGE");
            startTransition();
        }
    }

    /// <summary>
    /// Set only on the SceneFadeInOut path of startTransition.
    /// </summary>
    bool _transitionDone;

    /// <summary>
    /// Tries three paths in order: hand the main scene to SceneFadeInOut, otherwise fade in through
    /// UIFader, otherwise load the scene directly.
    /// </summary>
    void startTransition () {
        SceneFadeInOut _sceneFadeInOut = GameObject.FindObjectOfType(typeof(SceneFadeInOut)) as SceneFadeInOut;

        string _sceneName = LevelManager.Singleton.mainScene;

        if (_sceneFadeInOut) {
            _sceneFadeInOut.toScene = _sceneName;
            _sceneFadeInOut.setState(SceneFadeInOut.State.SceneEnding);
            _transitionDone = true;
            Debug.LogError("_transitionDone = true;");

            // Records the current scene and the player's pose in previewSceneData, with no
            // challengers, for the scene being loaded.
            GameManager.previewSceneData.SceneName = Application.loadedLevelName;
            if (GameManager.Player.car.vehicleController != null) {
                GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
                GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
            }

            GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.None;
        } else if (UIFader.Singleton != null) {
            UIFader.Singleton.playFadeIn(0f);
        } else {
            GameManager.LoadLevel(_sceneName);
        }

        Debug.Log("_sceneFadeInOut = " + (_sceneFadeInOut != null) + " | UIFader.Singleton = " + (UIFader.Singleton != null));
    }
}
