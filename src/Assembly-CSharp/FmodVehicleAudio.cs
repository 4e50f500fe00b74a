/*
 * Drives the car's FMOD engine, tire-skid, nitro and impact sounds from the physics state of the
 * VehicleController on the same object. Start creates the looping engine and wheel events and the
 * nitro event. OnEnable hooks the global events and the crash handler. FixedUpdate turns the
 * averaged spin of the driven wheels into a simulated gear and engine RPM and writes them to the
 * engine event. Update moves the events, feeds wheel slip into the wheel event, applies fade and
 * mute volumes, and counts down the impact cooldown. The timeScale curve result goes to every
 * event as its TimeScale parameter.
 */
using EVP;
using FMOD;
using FMOD.Studio;
using UnityEngine;

[RequireComponent(typeof(VehicleController))]
public class FmodVehicleAudio : MonoBehaviour
{
    private Nitro _carNitro;
    private CrashHandler _crashHandler;

    /// <summary>
    /// Engine tuning plus runtime FMOD handles; the RPM and gear settings feed the gear simulation
    /// in DoEngineAudio.
    /// </summary>
    [System.Serializable]
    public class Engine
    {

        public bool isEnabled = true;
        public float volume = 1;
        public string eventName = "event:/Vehicles/Car Engine";


        public bool enable3DSpace = false;

        [HideInInspector]
        public float globalvolume = 1f;

        [Space(5)] public float idleRpm = 600;
        public float maxRpm = 6000;
        [Space(5)] public float throttleRpmBoost = 500;

        /// <summary>
        /// Multiplies wheel RPM into engine-relative RPM, e.g. 100 wheel rpm × 16 = 1600.
        /// </summary>
        [Space(5)] public float wheelsToEngineRatio = 16;
        public int gears = 5;
        /// <summary>
        /// Every gear above the first spans gearUpRpm − gearDownRpm (2500 by default), and its
        /// simulated RPM restarts at gearDownRpm.
        /// </summary>
        public float gearDownRpm = 2500;
        public float gearUpRpm = 5000;
        /// <summary>
        /// Lerp speeds per second toward the target RPM; the direction of the last gear change
        /// picks one of them.
        /// </summary>
        [Space(5)] public float gearUpRpmRate = 5;
        public float gearDownRpmRate = 6;

        [HideInInspector] public ParameterInstance parRPM;
        [HideInInspector] public ParameterInstance parLoad;
        [HideInInspector] public ParameterInstance parTimeScale;
        [HideInInspector] public EventInstance eventInstance;
        
        /// <summary>
        /// Written every physics step as the fractional position inside the current gear band.
        /// </summary>
        [Range(0f, 1f)]
        public float load;
        public float engineRpm;
        [HideInInspector] public Transform parent;

        FMOD.Studio.ATTRIBUTES_3D attributes3D;
        Vector3 audioPosition;

        /// <summary>
        /// Places the event at the vehicle when enable3DSpace is set, otherwise at the FMODManager
        /// object; parent is assigned in initEngine, so 3D mode relies on that having run.
        /// </summary>
        public void updatePosition()
        {
            if (!isEnabled)
            {
                return;
            }

            if (eventInstance == null)
            {
                return;
            }

            if (enable3DSpace)
            {
                audioPosition = parent.position;
            }
            else
            {
                audioPosition = FMODManager.Singleton.transform.position;
            }

            attributes3D = FMOD.Studio.UnityUtil.to3DAttributes(audioPosition);
            eventInstance.set3DAttributes(attributes3D);
        }
    }
    /// <summary>
    /// skidRatioChangeRate smooths the skid ratio in DoTireAudio, and wheelsRpmChangeRateLimit caps
    /// how fast m_wheelsRpm may move per second.
    /// </summary>
    [System.NonSerialized]
    public float skidRatioChangeRate = 40.0f;
    [System.NonSerialized]
    public float offroadSpeedChangeRate = 20.0f;
    [System.NonSerialized]
    public float offroadCutoutSpeed = 0.02f;
    [System.NonSerialized]
    public float dragCutoutSpeed = 0.01f;
    [System.NonSerialized]
    public float turboRatioChangeRate = 8.0f;
    [System.NonSerialized]
    public float wheelsRpmChangeRateLimit = 400;

    [System.Serializable]
    public class Wheels
    {
        public bool isEnabled = true;
        public string eventName = "event:/allrounderwheels";

        [HideInInspector]
        public float globalvolume = 1f;

        /// <summary>
        /// Combined tire slip is mapped from this range onto 0..1, e.g. slip 4.5 → InverseLerp(2,
        /// 7, 4.5) = 0.5.
        /// </summary>
        public float skidMinSlip = 2.0f;
        public float skidMaxSlip = 7.0f;

        [HideInInspector] public ParameterInstance parVolume;
        [HideInInspector] public ParameterInstance parPitch;
        [HideInInspector] public ParameterInstance parTimeScale;
        [HideInInspector] public EventInstance eventInstance;

        [Range(0f, 1f)]
        public float volume;

        /// <summary>
        /// Pitch moves from skidMinPitch with no skid to skidMaxPitch at full skid; the defaults
        /// make it fall from 0.9 to 0.8.
        /// </summary>
        [Range(0f, 3f)] public float skidMinPitch = 0.9f;

        [Range(0f, 3f)] public float skidMaxPitch = 0.8f;

        [Range(0f, 1f)] public float skidMaxVolume = 0.75f;

        public float pitch;

        FMOD.Studio.ATTRIBUTES_3D attributes3D;

        /// <summary>
        /// Also resets the event volume to globalvolume every frame; Update then forces it to 0
        /// when audio is muted.
        /// </summary>
        public void updatePosition()
        {
            if (!isEnabled)
            {
                return;
            }

            if (eventInstance == null)
            {
                return;
            }

            attributes3D = FMOD.Studio.UnityUtil.to3DAttributes(FMODManager.Singleton.transform.position);
            eventInstance.set3DAttributes(attributes3D);
            eventInstance.setVolume(globalvolume);
        }
    }

    [System.Serializable]
    public class Impacts
    {
        public bool isEnabled = true;
        public float volume = 1f;

        public string eventWall = "event:/allrounderImpactWall";
        public string eventNoDamage = "event:/allrounderImpactNoDamage";
        public string eventDamage = "event:/allrounderImpactDamage";
        public string eventHighDamage = "event:/allrounderImpactHighDamage";

        /// <summary>
        /// A single cooldown is shared by all four impact kinds, so any hit blocks the others for
        /// this long.
        /// </summary>
        public float coolDownTime = 0.3f;

        private float currentCoolDownTime;
        
        /// <summary>
        /// Called from Update, so the cooldown runs in frame time.
        /// </summary>
        public void update()
        {
            if (currentCoolDownTime > 0)
            {
                currentCoolDownTime -= Time.deltaTime;
            }
        }

        /// <summary>
        /// The mute check comes before arming the cooldown, so muted hits don't consume it. Each
        /// call creates a fresh instance, positions it, sets TimeScale, then starts and releases it
        /// so FMOD frees it once playback ends.
        /// </summary>
        private void playOneShot(string _event, Vector3 _position, float _timeScale)
        {
            if(currentCoolDownTime > 0)
            {
                return;
            }
            if (!isEnabled || !FMODManager.IsSFXEnabled || FMODManager.Mute || FMODManager.SFXMute)
            {
                return;
            }
            currentCoolDownTime = coolDownTime;
            EventInstance eventInstance = FMOD_StudioSystem.instance.GetEvent(_event);
            FMOD.Studio.ATTRIBUTES_3D attributes = FMOD.Studio.UnityUtil.to3DAttributes(_position);
            FMOD.Studio.UnityUtil.ERRCHECK(eventInstance.set3DAttributes(attributes));
            FMOD.Studio.ParameterInstance param;
            if (eventInstance.getParameter("TimeScale", out param) != FMOD.RESULT.OK)
            {
                Debug.LogError("RPM parameter not found on engine.eventInstance event");
            }
            else
            {
                param.setValue(_timeScale);
            }
            FMOD.Studio.UnityUtil.ERRCHECK(eventInstance.start());
            FMOD.Studio.UnityUtil.ERRCHECK(eventInstance.release());
        }

        public void playWall(Vector3 _position, float _timeScale)
        {
            if (!isEnabled)
            {
                return;
            }
            playOneShot(eventWall, _position, _timeScale);
        }

        public void playNoDamage(Vector3 _position, float _timeScale)
        {
            if (!isEnabled)
            {
                return;
            }
            playOneShot(eventNoDamage, _position, _timeScale);
        }

        public void playDamage(Vector3 _position, float _timeScale)
        {
            if (!isEnabled)
            {
                return;
            }
            playOneShot(eventDamage, _position, _timeScale);
        }

        public void playHighDamage(Vector3 _position, float _timeScale)
        {
            if (!isEnabled)
            {
                return;
            }
            playOneShot(eventHighDamage, _position, _timeScale);
        }
    }

    [System.Serializable]
    public class NitroSttings
    {

        public bool isEnabled = true;
        [HideInInspector] public ParameterInstance parTime;
        [HideInInspector] public ParameterInstance parTimeScale;
        [HideInInspector] public EventInstance eventInstance;
        [HideInInspector] public bool isPlaying;

        public float volume = 1;
        public string eventName = "event:/allrounderNitro";
        public float time;

        FMOD.Studio.ATTRIBUTES_3D attributes3D;

        /// <summary>
        /// Volume is forced to 1 here each frame; Update zeroes it afterwards when muted.
        /// </summary>
        public void updatePosition(float _timeScale)
        {
            if (!isEnabled)
            {
                return;
            }

            if (eventInstance == null)
            {
                return;
            }

            attributes3D = FMOD.Studio.UnityUtil.to3DAttributes(FMODManager.Singleton.transform.position);
            eventInstance.set3DAttributes(attributes3D);
            if (parTimeScale != null)
            {
                parTimeScale.setValue(_timeScale);
            }
            eventInstance.setVolume(1);
        }

        /// <summary>
        /// Time is written before start, so the event begins with the nitro duration already set.
        /// </summary>
        public void play(float _time)
        {
            if (!isEnabled)
            {
                return;
            }

            if (eventInstance == null)
            {
                return;
            }
            isPlaying = true;
            if (parTime != null)
            {
                parTime.setValue(_time);
            }
            eventInstance.start();
        }

        /// <summary>
        /// Clears isPlaying and writes Time (0 by default); it doesn't call stop on the event
        /// instance.
        /// </summary>
        public void stop(float _time = 0)
        {
            if (!isEnabled)
            {

                return;
            }

            if (eventInstance == null)
            {
                return;
            }
            isPlaying = false;
            if (parTime != null)
            {
                parTime.setValue(_time);
            }
        }
    }

    [Space(2)]
    public Engine engine = new Engine();
    [Space(2)]
    public Wheels wheels = new Wheels();
    [Space(2)]
    public Impacts impacts = new Impacts();
    [Space(2)]
    public NitroSttings nitro = new NitroSttings();

    /// <summary>
    /// Copied into engine and wheels only in Start, so later edits don't reach them.
    /// </summary>
    [Range(0.0f, 1f)]
    public float globalvolume = 0.5f;
    /// <summary>
    /// Its result is the TimeScale value sent to all events; OnTriggerSlowmotion starts it.
    /// </summary>
    public CurvePlayer timeScale;
    public CurvePlayer volumeFadeOut;
    public CurvePlayer volumeFadeIn;
    /// <summary>
    /// Points at whichever fade curve last started; only the engine volume follows it.
    /// </summary>
    private CurvePlayer volumeFader;

    VehicleController m_vehicle;

    float m_engineRpm;
    /// <summary>
    /// 0 near standstill, -1 in reverse, 1 to engine.gears going forward.
    /// </summary>
    public int simulatedGear
    {
        get { return m_gear; }
    }
    public float simulatedEngineRpm
    {
        get { return m_engineRpm; }
    }
    float m_engineThrottleRpm;
    float m_engineRpmDamp;
    float m_wheelsRpm;
    int m_gear;
    int m_lastGear;
    /// <summary>
    /// Scale factor for relativeRpm once it reaches maxRpm; it climbs from 0.3 to 1 and wraps.
    /// </summary>
    float transmisionCurvePosition;

    /// <summary>
    /// Resized in FixedUpdate whenever the controller's wheel count differs.
    /// </summary>
    WheelAudioData[] m_audioData = new WheelAudioData[0];
    float m_skidRatio;

    private void setm_gear(int _value)
    {
        m_gear = _value;
    }
    /// <summary>
    /// The engine.engineRpm mirror is updated only when the RPM parameter was found.
    /// </summary>
    private void setm_engineRpm(float _value)
    {
        m_engineRpm = _value;
        if (engine.parRPM != null)
        {
            engine.parRPM.setValue(m_engineRpm);
            engine.engineRpm = m_engineRpm;
        }
        if (engine.parTimeScale != null)
        {
            engine.parTimeScale.setValue(timeScale.result);
        }
    }

    /// <summary>
    /// Cached lazily; stays null when the object has no CrashHandler, and OnEnable/OnDisable skip
    /// the subscription then.
    /// </summary>
    private CrashHandler crashHandler
    {
        get
        {
            if (_crashHandler == null)
            {
                _crashHandler = GetComponent<CrashHandler>();
            }
            return _crashHandler;
        }

    }
    private Nitro carNitro
    {
        get
        {
            if (_carNitro == null)
            {
                _carNitro = GetComponent<Nitro>();
            }
            return _carNitro;
        }

    }

    /// <summary>
    /// Runs after the first OnEnable, so the event instances only exist from here on; the fade-in
    /// starts with the first frame.
    /// </summary>
    private void Start()
    {
        initEngine();
        initWheels();
        initNitro();
        volumeFader = volumeFadeIn;
        volumeFader.play();
    }

    /// <summary>
    /// A missing parameter is only logged; the event still starts, and the null checks elsewhere
    /// skip that parameter.
    /// </summary>
    private void initEngine()
    {
        if (!engine.isEnabled)
        {
            return;
        }

        engine.globalvolume = globalvolume;

        engine.eventInstance = FMOD_StudioSystem.instance.GetEvent(engine.eventName);

        if (engine.eventInstance == null)
        {
            Debug.LogError("engine.eventInstance event not found");
            return;
        }

        if (engine.eventInstance.getParameter("RPM", out engine.parRPM) != FMOD.RESULT.OK)
        {
            Debug.LogError("RPM parameter not found on engine.eventInstance event");
        }
        if (engine.eventInstance.getParameter("Load", out engine.parLoad) != FMOD.RESULT.OK)
        {
            Debug.LogError("Load parameter not found on engine.eventInstance event");
        }
        if (engine.eventInstance.getParameter("TimeScale", out engine.parTimeScale) != FMOD.RESULT.OK)
        {
            Debug.LogError("TimeScale parameter not found on engine.eventInstance event");
        }

        engine.parent = transform;

        engine.updatePosition();
        engine.eventInstance.start();
    }

    private void initWheels()
    {
        if (!wheels.isEnabled)
        {
            return;
        }

        wheels.globalvolume = globalvolume;

        wheels.eventInstance = FMOD_StudioSystem.instance.GetEvent(wheels.eventName);

        if (wheels.eventInstance == null)
        {
            Debug.LogError("wheels.eventInstance event not found");
            return;
        }

        if (wheels.eventInstance.getParameter("Volume", out wheels.parVolume) != FMOD.RESULT.OK)
        {
            Debug.LogError("Volume parameter not found on wheels.eventInstance event");
        }
        if (wheels.eventInstance.getParameter("Pitch", out wheels.parPitch) != FMOD.RESULT.OK)
        {
            Debug.LogError("Pitch parameter not found on wheels.eventInstance event");
        }
        if (wheels.eventInstance.getParameter("TimeScale", out wheels.parTimeScale) != FMOD.RESULT.OK)
        {
            Debug.LogError("TimeScale parameter not found on wheels.eventInstance event");
        }

        wheels.updatePosition();
        wheels.eventInstance.start();
    }

    /// <summary>
    /// The nitro event is only created here; NitroSttings.play starts it.
    /// </summary>
    private void initNitro()
    {
        if (!nitro.isEnabled)
        {
            return;
        }

        nitro.eventInstance = FMOD_StudioSystem.instance.GetEvent(nitro.eventName);

        if (nitro.eventInstance == null)
        {
            Debug.LogError("nitro.eventInstance event not found");
            return;
        }

        if (nitro.eventInstance.getParameter("Time", out nitro.parTime) != FMOD.RESULT.OK)
        {
            Debug.LogError("Time parameter not found on nitro.eventInstance event");
        }
        if (nitro.eventInstance.getParameter("TimeScale", out nitro.parTimeScale) != FMOD.RESULT.OK)
        {
            Debug.LogError("TimeScale parameter not found on nitro.eventInstance event");
        }
    }

    /// <summary>
    /// On the first enable the event instances are still null, so only later re-enables restart
    /// them here.
    /// </summary>
    void OnEnable()
    {
        Events.instance.AddListener<NitroStartEvent>(OnNitroStart);
        Events.instance.AddListener<NitroStopEvent>(OnNitroStop);
        Events.instance.AddListener<AudioFaderEvent>(OnAudioFader);
        Events.instance.AddListener<TriggerSlowmotionEvent>(OnTriggerSlowmotion);
        if (crashHandler != null)
        {
            crashHandler.OnImpactTrigger += OnImpactTrigger;
        }
        
        m_vehicle = GetComponent<VehicleController>();
        m_vehicle.processContacts = true;
        m_vehicle.computeExtendedTireData = true;

        // The gear math assigns gear 2 and up and subtracts gears − 2, so at least two gears are
        // required.
        if (engine.gears < 2)
        {
            engine.gears = 2;
        }
        m_engineRpmDamp = engine.gearUpRpmRate;
        m_wheelsRpm = 0;

        if (engine.eventInstance != null)
        {
            engine.eventInstance.start();
        }
        if (wheels.eventInstance != null)
        {
            wheels.eventInstance.start();
        }
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<NitroStartEvent>(OnNitroStart);
        Events.instance.RemoveListener<NitroStopEvent>(OnNitroStop);
        Events.instance.RemoveListener<AudioFaderEvent>(OnAudioFader);
        Events.instance.RemoveListener<TriggerSlowmotionEvent>(OnTriggerSlowmotion);
        if (crashHandler != null)
        {
            crashHandler.OnImpactTrigger -= OnImpactTrigger;
        }
        
        if (engine.eventInstance != null)
        {
            engine.eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
        if (wheels.eventInstance != null)
        {
            wheels.eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Events is shared by all cars, so only this object's Nitro sender is handled.
    /// </summary>
    void OnNitroStart(NitroStartEvent e)
    {
        if (e.sender != carNitro)
        {
            return;
        }
        nitro.play(e.sender._nitroTime);
        nitro.time = e.sender._nitroTime;
    }

    void OnNitroStop(NitroStopEvent e)
    {
        if (e.sender != carNitro)
        {
            return;
        }
        nitro.stop();
        nitro.time = 0;
    }

    void OnAudioFader(AudioFaderEvent e)
    {
        switch (e.option)
        {
            case AudioFaderEvent.Option.FadeIn:
                volumeFader = volumeFadeIn;
                volumeFader.play();
                break;
            case AudioFaderEvent.Option.FadeOut:
                volumeFader = volumeFadeOut;
                volumeFader.play();
                break;
        }
    }

    /// <summary>
    /// Wheel audio data is rebuilt before the engine step so its length matches the wheels.
    /// </summary>
    void FixedUpdate()
    {
        if (m_vehicle.wheelData.Length != m_audioData.Length)
        {
            InitializeAudioData();
        }
        DoEngineAudio();
    }

    /// <summary>
    /// Order matters: the fader volume is set first and the mute block last, so mute overrides
    /// every other volume written this frame.
    /// </summary>
    void Update()
    {
        impacts.update();
        timeScale.update();
        engine.updatePosition();
        nitro.updatePosition(timeScale.result);
        wheels.updatePosition();
		DoTireAudio();
        volumeFader.update();
        if (volumeFader.isPlaying)
        {
            if (engine.eventInstance != null)
            {
                engine.eventInstance.setVolume(volumeFader.result * engine.volume * engine.globalvolume);
            }
        }
        else
        {
            if (engine.eventInstance != null)
            {
                engine.eventInstance.setVolume(engine.volume * engine.globalvolume);
            }
        }

        if (!FMODManager.IsSFXEnabled || FMODManager.Mute || FMODManager.SFXMute)
        {
            if (engine.eventInstance != null)
            {
                engine.eventInstance.setVolume(0);
            }
            if (wheels.eventInstance != null)
            {
                wheels.eventInstance.setVolume(0);
            }
            if (nitro.eventInstance != null)
            {
                nitro.eventInstance.setVolume(0);
            }
        }

    }

    private void OnTriggerSlowmotion(TriggerSlowmotionEvent e)
    {
        timeScale.play();
    }

    private void InitializeAudioData()
    {
        m_audioData = new WheelAudioData[m_vehicle.wheelData.Length];
        for (int i = 0; i < m_audioData.Length; i++)
        {
            m_audioData[i] = new WheelAudioData();
        }
    }
    /// <summary>
    /// Averages the angular velocity of the driven wheels and maps it onto a simulated gearbox.
    /// </summary>
    private void DoEngineAudio()
    {
        float angularVelocity = 0;
        int driveCount = 0;
        foreach (WheelData wd in m_vehicle.wheelData)
        {
            if (wd.wheel.drive)
            {
                driveCount++;
                angularVelocity += wd.angularVelocity;
            } 
        }
        // With no driven wheels the engine event is stopped and the step ends.
        if (driveCount == 0)
        {
            engine.eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            return;
        }
        angularVelocity /= driveCount;
        // rad/s × Rad2Deg ÷ 6 is revolutions per minute; the change is limited to 400 rpm per
        // second by default.
        m_wheelsRpm = Mathf.MoveTowards(m_wheelsRpm, (angularVelocity * Mathf.Rad2Deg) / 6f, wheelsRpmChangeRateLimit * Time.deltaTime);
        float relativeRpm = m_wheelsRpm * engine.wheelsToEngineRatio;

        // At or above maxRpm the value is scaled by a factor rising 0.1 per second from 0.3 to 1,
        // which then drops back to 0.3.
        if (relativeRpm >= engine.maxRpm)
        {
            transmisionCurvePosition += Time.deltaTime * 0.1f;
            transmisionCurvePosition = Mathf.Clamp(transmisionCurvePosition, 0, 1);
            if (transmisionCurvePosition == 1)
            {
                transmisionCurvePosition = 0.3f;
            }
            relativeRpm*= transmisionCurvePosition;
        }
        else
        {
            transmisionCurvePosition = 0.3f;
        }
        float angularVelocityRpm;
        // Below 1 wheel rpm the car counts as stopped: gear 0, idle plus any leftover RPM.
        if (Mathf.Abs(m_wheelsRpm) < 1)
        {
            setm_gear(0);
            angularVelocityRpm = engine.idleRpm + Mathf.Abs(relativeRpm);
        }
        else
        {
            if (relativeRpm >= 0)
            {
                // Default band 5000 − 600 = 4400; relativeRpm 3000 gives gear 1 and 3600 rpm.
                float firstGearRpm = (engine.gearUpRpm - engine.idleRpm);

                if (relativeRpm < firstGearRpm)
                {
                    setm_gear(1);
                    angularVelocityRpm = relativeRpm + engine.idleRpm;
                }
                else
                {
                    float gearRangeRpm = engine.gearUpRpm - engine.gearDownRpm;
                    // relativeRpm 5000 gives gear 2 + (int)(600 / 2500) = 2 and Repeat(600, 2500)
                    // + 2500 = 3100 rpm.
                    setm_gear(2 + (int)((relativeRpm - firstGearRpm) / gearRangeRpm));
                    if (m_gear > engine.gears)
                    {
                        setm_gear(engine.gears);
                        // Above the top gear the RPM keeps rising past gearUpRpm instead of
                        // wrapping; the clamp below caps it at maxRpm.
                        angularVelocityRpm = relativeRpm - firstGearRpm - (engine.gears - 2) * (gearRangeRpm) + (engine.gearDownRpm);
                    }
                    else
                    {
                        angularVelocityRpm = Mathf.Repeat(relativeRpm - firstGearRpm, gearRangeRpm) + (engine.gearDownRpm);
                    }
                }
            }
            else
            {
                setm_gear(-1);
                angularVelocityRpm = Mathf.Abs(relativeRpm) + engine.idleRpm;
            }
        }
        // Bounds the target to 10..maxRpm before smoothing.
        angularVelocityRpm = Mathf.Clamp(angularVelocityRpm, 10, engine.maxRpm);
        // The first step of a new gear picks the damp rate: down or equal uses gearDownRpmRate, up
        // uses gearUpRpmRate.
        if (m_gear != m_lastGear)
        {
            m_engineRpmDamp = m_gear <= m_lastGear ? engine.gearDownRpmRate : engine.gearUpRpmRate;
            m_lastGear = m_gear;
        }
        // With rate 5 and a 0.02 s step, the RPM closes 10% of the gap each step.
        setm_engineRpm(Mathf.Lerp(m_engineRpm, angularVelocityRpm, m_engineRpmDamp * Time.deltaTime));
        m_engineThrottleRpm = Mathf.Lerp(m_engineThrottleRpm, m_vehicle.throttleInput * engine.throttleRpmBoost, m_engineRpmDamp * Time.deltaTime);

        // Same band math as the gears: relativeRpm 5000 gives 2.24, and the floor leaves load
        // 0.24.
        engine.load = 2+((relativeRpm - (engine.gearUpRpm - engine.idleRpm)) / (engine.gearUpRpm - engine.gearDownRpm));
        engine.load -= Mathf.FloorToInt(engine.load);

        if (engine.parLoad != null)
        {
            engine.parLoad.setValue(engine.load);
        }
    }

	/// <summary>
	/// Each wheel on hard ground or with no ground material adds its 0..1 slip share to the sum, so
	/// the sum can exceed 1.
	/// </summary>
	private void DoTireAudio()
	{
		float skidRatio = 0;
		
		for (int i = 0; i < m_vehicle.wheelData.Length; i++)
		{
			if (m_vehicle.wheelData[i].groundMaterial == null || m_vehicle.wheelData[i].groundMaterial.surfaceType == GroundMaterial.SurfaceType.Hard)
			{
				skidRatio += Mathf.InverseLerp(wheels.skidMinSlip, wheels.skidMaxSlip, m_vehicle.wheelData[i].combinedTireSlip);
			}
		}

		// Smoothed in frame time at 40 per second by default.
		m_skidRatio = Mathf.Lerp(m_skidRatio, skidRatio, skidRatioChangeRate * Time.deltaTime);

        ProcessWheelsAudio(m_skidRatio, wheels.skidMinPitch, wheels.skidMaxPitch, 0, wheels.skidMaxVolume);
    }

    /// <summary>
    /// Codes 0 to 3 map to wall, no damage, damage and high damage; other codes play nothing.
    /// </summary>
    private void OnImpactTrigger(int _type)
    {
        switch (_type)
        {
            case 0:
                impacts.playWall(transform.position, timeScale.result);
                break;
            case 1:
                impacts.playNoDamage(transform.position, timeScale.result);
                break;
            case 2:
                impacts.playDamage(transform.position, timeScale.result);
                break;
            case 3:
                impacts.playHighDamage(transform.position, timeScale.result);
                break;
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps ratio to 0..1, so a skid sum above 1 gives the maxPitch and maxVolume
    /// values.
    /// </summary>
    private void ProcessWheelsAudio(float ratio, float minPitch, float maxPitch, float minVolume, float maxVolume)
    {
        
        if (wheels.parTimeScale != null)
        {
            wheels.parTimeScale.setValue(timeScale.result);
        }
        if (wheels.parPitch != null)
        {
            wheels.pitch = Mathf.Lerp(minPitch, maxPitch, ratio);
            wheels.parPitch.setValue(wheels.pitch);
        }
        if (wheels.parVolume != null)
        {
            wheels.volume = Mathf.Lerp(minVolume, maxVolume, ratio);
            wheels.parVolume.setValue(wheels.volume);
        }
    }
}
