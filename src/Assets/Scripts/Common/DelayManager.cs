/*
 * Tracks real-time waits for component upgrades, car deliveries and special car offers, keyed by
 * string ID. Game events create a RealTimeDelay with type-specific data. addDelay stores it, saves
 * the whole dictionary as JSON in obscured prefs and starts a runtime timer with the same ID in
 * UnbiasedTimerManager. Update drives every delay each frame. When a timer stops, the completion
 * event reaches OnRealTimeDelayComplited, which applies the result (upgrade flag, car purchase or
 * UI refresh) and then removes and saves the delay.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class DelayManager : MonoBehaviour
{
    public static DelayManager Singleton { get; private set; }

    /// <summary>
    /// Scratch copy of the dictionary keys, refilled before each pass so entries can be removed
    /// while the delays are walked.
    /// </summary>
    private List<string> keyList;

    /// <summary>
    /// When true, new delays complete at once and both checkDelay overloads report false.
    /// </summary>
    public ObscuredBool ignoreAllDelays = false;
    public List<ObscuredInt> componentUpgradeDelays = new List<ObscuredInt>();

    public Dictionary<string, RealTimeDelay> delays = new Dictionary<string, RealTimeDelay>();

    /// <summary>
    /// Divisor in calcSkipGold: seconds of waiting per gold when skipping.
    /// </summary>
    public ObscuredInt timeGoldRatio = 120;  // 120sec = 1 gold

    public List<CarDeliveryDelay> carDeliveryDelays = new List<CarDeliveryDelay>();

    void Awake()
    {
        Singleton = this;
    }

    void OnEnable()
    {
        // Replaces the delays dictionary with the saved one and hands it to UnbiasedTimerManager
        // before the handlers below are registered.
        loadData();
        Events.instance.AddListener<ComponentUpgradeEvent>(OnComponentUpgrade);
        Events.instance.AddListener<BuyCarEvent>(OnBuyCar);
        Events.instance.AddListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayComplited);
        Events.instance.AddListener<CarOfferEvent>(OnCarOffer);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<ComponentUpgradeEvent>(OnComponentUpgrade);
        Events.instance.RemoveListener<BuyCarEvent>(OnBuyCar);
        Events.instance.RemoveListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayComplited);
        Events.instance.RemoveListener<CarOfferEvent>(OnCarOffer);
    }

    void OnCarOffer(CarOfferEvent e)
    {
        // The car name is the delay ID, so a second offer for the same car is dropped by addDelay
        // while the first still runs.
        string ID = e.carName;
        int seconds = e.seconds;

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("ID", "Special_Car_Offer_Delay");

        data.Add("carName", e.carName);
        data.Add("offerInPercent", e.offerInPercent);

        addSpecialCarOfferDelay(ID, seconds, data);
    }

    void OnComponentUpgrade(ComponentUpgradeEvent e)
    {
        Car car = CarDealerManager.Singleton.getCarByName(e.carName);

        ResearchTopicNode topicNode = car.pattern.researchTopic.parentResearchTopicNode;

        // Keyed by the component's research topic ID, so the same upgrade cannot be queued twice.
        string ID = e.component.researchTopic.ID;

        // Reads the entry one past componentIndex, e.g. index 0 uses componentUpgradeDelays[1]; an
        // index of Count - 1 or more throws.
        int seconds = componentUpgradeDelays[e.componentIndex + 1];

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("ID", "Upgrade_Delay");

        data.Add("carName", e.carName);
        data.Add("componentCategory", e.componentCategory);
        data.Add("componentIndex", e.componentIndex);
        data.Add("componentName", e.component.description);
        data.Add("iconSpriteName", topicNode.icon_name);
        data.Add("iconSpriteSizeX", topicNode.icon_size.x.ToString());
        data.Add("iconSpriteSizeY", topicNode.icon_size.y.ToString());

        addUpgradeDelay(ID, seconds, data);
    }

    void OnBuyCar(BuyCarEvent e)
    {
        string ID = e.sender.fullName;

        // Cars without an entry in carDeliveryDelays get 0 seconds.
        int seconds = getCarDeliveryDelayByCarName(e.sender.fullName);

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("ID", "Buy_Car_Delay");

        data.Add("carName", e.sender.fullName);
        data.Add("carTier", e.sender.tier.ToString());

        addBuyCarDelay(ID, seconds, data);
        Debug.Log(e.sender.displayName);
    }

    int getCarDeliveryDelayByCarName(string carName)
    {
        for (int i = 0; i < carDeliveryDelays.Count; i++)
        {
            if (carDeliveryDelays[i].carName == carName)
            {
                return carDeliveryDelays[i].delayInSeconds;
            }
        }
        return 0;
    }

    void OnRealTimeDelayComplited(RealTimeDelayComplitedEvent e)
    {
        if (e.sender.delayType == RealTimeDelay.DelayType.Upgrade)
        {
            // The upgrade is applied and saved only if the player still holds the car and the
            // component exists; the delay is removed below either way.
            PlayerCarHolder holder = GameManager.Player.carCollectionInstance.getCarHolderByCarName(e.sender.data["carName"].ToString());
            if (holder != null)
            {
                CarComponent component = holder.patternInstance.getComponent(e.sender.data["componentCategory"].ToString(), (int)e.sender.data["componentIndex"]);
                if (component != null)
                {
                    component.isUpgraded = true;
                    holder.patternInstance.saveData(string.Empty);

                    Events.instance.Raise(new RefreshUpgradeUIEvent());
                }
            }
        }
        else if (e.sender.delayType == RealTimeDelay.DelayType.Car)
        {
            // For a car delay, completion performs the actual purchase.
            GameManager.Player.carCollectionInstance.BuyCar(e.sender.data["carName"].ToString());
            if (CarDealerUI.Singleton != null)
                CarDealerUI.Singleton.UpdateUI();
        }
        else if (e.sender.delayType == RealTimeDelay.DelayType.SpecialCarOffer)
        {
            if (CarDealerUI.Singleton != null)
                CarDealerUI.Singleton.UpdateUI();
        }
        Debug.Log("Remove  " + e.sender.ID);
        // Runs for every type; for delays completed through ignoreAllDelays, which were never
        // stored, it does nothing.
        removeDelayByID(e.sender.ID);
    }

    void Update()
    {
        // Keys are copied first because a delay's update can raise the completion event, whose
        // handler removes that entry from delays during the loop.
        keyList = new List<string>(delays.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            delays[keyList[i]].update();
        }
    }

    void addUpgradeDelay(string ID, int seconds, Dictionary<string, object> _data)
    {
        RealTimeDelay delay = new RealTimeDelay(RealTimeDelay.DelayType.Upgrade, ID, seconds);
        delay.data = _data;

        addDelay(delay);
    }

    void addBuyCarDelay(string ID, int seconds, Dictionary<string, object> _data)
    {
        RealTimeDelay delay = new RealTimeDelay(RealTimeDelay.DelayType.Car, ID, seconds);
        delay.data = _data;

        addDelay(delay);
    }

    void addSpecialCarOfferDelay(string ID, int seconds, Dictionary<string, object> _data)
    {
        RealTimeDelay delay = new RealTimeDelay(RealTimeDelay.DelayType.SpecialCarOffer, ID, seconds);
        delay.data = _data;

        addDelay(delay);
    }

    void addDelay(RealTimeDelay delay)
    {
        // With delays ignored, the completion event fires right away, so the result is applied at
        // once and nothing is stored or timed.
        if (ignoreAllDelays)
        {
            delay.complete();
            return;
        }

        // A delay whose ID already exists is dropped silently, and the first delay's timer keeps
        // running.
        if (!delays.ContainsKey(delay.ID))
        {
            delays.Add(delay.ID, delay);
            saveData();

            // The timer shares the delay's ID, which is how RealTimeDelay.timer later finds it.
            UnbiasedTimerManager.Singleton.AddRunTimeTimer(delay.ID, delay.timeInSeconds, true);
        }
    }

    void removeDelayByID(string id)
    {
        if (delays.ContainsKey(id))
        {
            delays.Remove(id);
            UnbiasedTimerManager.Singleton.removeRunTimeTimer(id);
            saveData();
        }
    }

    void saveData()
    {
        // Before serializing, each delay's cached timer is cleared and ignoreTimmer is set, so the
        // timer property reads null instead of looking up a runtime timer. Both are reset
        // afterwards so the next read looks the timer up again.
        keyList = new List<string>(delays.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            delays[keyList[i]].ignoreTimmer = true;
            delays[keyList[i]].timer = null;
        }

        ObscuredPrefs.SetString("RealTime_Delay_Manager_Delays", LitJson.JsonMapper.ToJson(delays));

        for (int i = 0; i < keyList.Count; i++)
        {
            delays[keyList[i]].ignoreTimmer = false;
            delays[keyList[i]].timer = null;
        }
    }

    void loadData()
    {
        // With nothing saved, the default is the JSON of an empty dictionary, so the first run
        // starts with no delays.
        delays = LitJson.JsonMapper.ToObject<Dictionary<string, RealTimeDelay>>(ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", LitJson.JsonMapper.ToJson(new Dictionary<string, RealTimeDelay>())));
        keyList = new List<string>(delays.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            // Clearing ignoreTimmer and the cached timer lets each loaded delay fetch its timer by
            // ID again.
            delays[keyList[i]].ignoreTimmer = false;
            delays[keyList[i]].timer = null;
        }
        if (UnbiasedTimerManager.Singleton != null)
        {
            // Restores the runtime timers for the loaded delays; without a timer manager only an
            // error is logged.
            UnbiasedTimerManager.Singleton.loadDelayTimers(delays);
        }
        else
        {
            Debug.LogError("UnbiasedTimerManager.Singleton = null");
        }
    }

    public bool checkDelay(string id)
    {
        if (ignoreAllDelays)
            return false;
        return delays.ContainsKey(id);
    }

    public bool checkDelay(RealTimeDelay.DelayType type)
    {
        if (ignoreAllDelays)
            return false;
        foreach (RealTimeDelay delay in delays.Values)
            if (delay.delayType == type)
                return true;
        return false;
    }

    public RealTimeDelay getDelay(string id)
    {
        if (delays.ContainsKey(id))
            return delays[id];
        return null;
    }

    public int calcSkipGold(int _seconds)
    {
        // Integer division rounds down, with a floor of 1 gold: e.g. 300 s at 120 s per gold gives
        // 2, and 60 s gives 0, which is raised to 1.
        int result = _seconds / timeGoldRatio;
        if (result <= 0)
            result = 1;

        return result;
    }

    public int GetUpgradeDelayByComponentIndex(int componentIndex)
    {
        // Returns -1 for an out-of-range index instead of throwing, and uses the index as given.
        if (componentIndex < componentUpgradeDelays.Count && componentIndex >= 0)
        {
            return componentUpgradeDelays[componentIndex];
        }
        else return -1;
    }

    public int GetCarDelayByCarName(string carName)
    {
        return getCarDeliveryDelayByCarName(carName);
    }
}
