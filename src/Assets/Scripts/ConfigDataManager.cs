/*
 * Keeps a game configuration XML document and copies its values into other components. The active
 * text is a downloaded copy kept in ObscuredPrefs under one key; when nothing is stored, it falls
 * back to the TextAsset assigned to configXML. getDataFromServer refreshes that stored copy
 * whenever scene 0 or 1 loads. Each setData overload parses LocalXMLDATA afresh and pushes
 * selected nodes into the component it targets, using the get...FromXML helpers to turn XPath
 * matches into settings objects, timer arrays or product lists. A setData call reads whatever text
 * is stored at that moment, so it sees downloaded values only after the download callback has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using ZalreLia.Utilities;
using UnityEngine;

public class ConfigDataManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so any later instance that wakes overwrites it; other classes reach the config
	/// through this property.
	/// </summary>
	public static ConfigDataManager Singleton { get; private set; }

	/// <summary>
	/// Bundled XML that serves as the default for LocalXMLDATA and as the body sent by
	/// uploadConfigToServer.
	/// </summary>
	public TextAsset configXML;

	/// <summary>
	/// Base address; getDataFromServer appends "config.xml" to it.
	/// </summary>
	public string dataContainerUrl = "https://storage.example/datacontainer/";

    void Awake()
    {
        Singleton = this;
    }

    void Start()
    {
    }

    void OnLevelWasLoaded(int level)
    {
        // Only scene indices 0 and 1 trigger a refresh; other scene loads keep the stored copy.
        if (level == 0 || level == 1)
        {
            getDataFromServer();
        }
    }

	public void uploadConfigToServer()
	{
		// Sends the bundled TextAsset, not the copy stored in ObscuredPrefs.
		AzureWebAppApiManager.Singleton.UploadConfig (configXML);
	}

    public void getDataFromServer()
    {
        // Without a connection, the stored copy, or else the bundled default, stays in use.
        if (!Util.IsNetworkAvailable())
        {
            Debug.Log("No Network Connection!!");
            return;
        }

        StartCoroutine(XMLDataHelper.getXMLData(
            delegate(string data)
            {
                // A non-empty download replaces the stored copy, and the old entry is deleted
                // before the new one is written.
                if (data != string.Empty)
                {
                    ObscuredPrefs.DeleteKey("ConfigDataManager_LocalXMLDATA");
                    LocalXMLDATA = data;
                }
                else
                {
                    // An empty result removes the stored copy, so LocalXMLDATA falls back to
                    // configXML.text.
                    ObscuredPrefs.DeleteKey("ConfigDataManager_LocalXMLDATA");
                }
                    
                
            }, "config.xml", dataContainerUrl));
    }

    public string LocalXMLDATA
    {
        // When no value is stored under the key, the bundled XML text is returned.
        get { return ObscuredPrefs.GetString("ConfigDataManager_LocalXMLDATA", configXML.text); }
        set
        {
            ObscuredPrefs.SetString("ConfigDataManager_LocalXMLDATA", value);
            // Persists the new value straight after each write.
            ObscuredPrefs.Save();
        }
    }

    public void setData(AsyncManager _asyncManager)
    {
        // create a new instance of an XmlDocument object
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops the parser from fetching external resources, such as DTDs, that
        // the text refers to; every setData overload does the same.
        xmlDoc.XmlResolver = null;

        // Each overload parses the full text again; a malformed document throws XmlException here,
        // before anything is assigned.
        xmlDoc.LoadXml(LocalXMLDATA);

        AsyncManager asyncManager = AsyncManager.Singleton;
        // The options are stored on AsyncManager.Singleton; the _asyncManager argument is not
        // read.
        asyncManager.maxSpeedFilterOptions = getPVPMaxSpeedFilterOptions(xmlDoc, "config/PVP/maxSpeedFilterOptions");
    }

    public void setData(Joystick _joystick)
    {
        // create a new instance of an XmlDocument object
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        xmlDoc.LoadXml(LocalXMLDATA);

        // Only the two range amplifiers are copied from these parsed objects; the joystick's own
        // settings objects are kept, not replaced.
        Joystick.StickSettings stickSettings = getStickSettingsFromXML(xmlDoc, "config/Joystick/StickSettings");
        Joystick.SliderSettings sliderSettings = getSliderSettingsFromXML(xmlDoc, "config/Joystick/SliderSettings");

        _joystick.stickSettings.phoneRangeAmplifier = stickSettings.phoneRangeAmplifier;
        _joystick.stickSettings.tabletRangeAmplifier = stickSettings.tabletRangeAmplifier;

        _joystick.sliderSettings.phoneRangeAmplifier = sliderSettings.phoneRangeAmplifier;
        _joystick.sliderSettings.tabletRangeAmplifier = sliderSettings.tabletRangeAmplifier;
    }

    public void setData(EconomyManager _economyManager)
    {
        // create a new instance of an XmlDocument object
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        xmlDoc.LoadXml(LocalXMLDATA);

        // Each list is rebuilt from its own product node set; a section with no product nodes
        // yields an empty list, not null.
        _economyManager.products.cashProducts = getProductListFromXML(xmlDoc, "config/economy/products/cashProducts/product");
        _economyManager.products.goldProducts = getProductListFromXML(xmlDoc, "config/economy/products/goldProducts/product");

        _economyManager.products.offerProducts = getProductListFromXML(xmlDoc, "config/economy/products/offerProducts/product");

        _economyManager.products.discountProducts = getProductListFromXML(xmlDoc, "config/economy/products/discountProducts/product");

        // Comes back as an empty string when the IOSBundleId node is absent.
        _economyManager.iosBundleID = getNodeInnerText(xmlDoc, "config/economy/IOSBundleId");
    }

    public void setData(EditProfile _editProfile)
    {
        // create a new instance of an XmlDocument object
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        xmlDoc.LoadXml(LocalXMLDATA);

        // A missing price node gives string.Empty, which int.Parse rejects with a FormatException.
        EditProfile.price = int.Parse(getNodeInnerText(xmlDoc, "config/EditProfile/price"));
    }

    public void setData(EventPlayerManager _eventPlayerManager, string currentLevelId)
    {
        // create a new instance of an XmlDocument object
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        xmlDoc.LoadXml(LocalXMLDATA);

        TimerStartEvent[] timers = getEventPlayerManagerTimerStartEventFromXML(xmlDoc, currentLevelId);

        int timerCounter = 0;
        // Timer values are handed out in order, players first and then each player's trigger
        // events, so the n-th TimerStartEvent trigger gets the n-th XML timer. With two XML timers
        // and three such triggers, the first two take the XML time and threshold, and the third
        // keeps its own; surplus XML timers are ignored.
        for (int i = 0; i < _eventPlayerManager.players.Count; i++)
        {
            for (int j = 0; j < _eventPlayerManager.players[i].triggerEvents.Count; j++)
            {
                if (_eventPlayerManager.players[i].triggerEvents[j].TriggerEventType == "TimerStartEvent" &&
                    timers != null && timers.Length > timerCounter)
                {
                    _eventPlayerManager.players[i].triggerEvents[j].timerStartEvent.time = timers[timerCounter].time;
                    _eventPlayerManager.players[i].triggerEvents[j].timerStartEvent.criticalThreshold =
                        timers[timerCounter].criticalThreshold;
                    timerCounter++;
                }
            }
        }
    }

    public Joystick.StickSettings getStickSettingsFromXML(XmlDocument xmlDoc,
        string xPath = "config/Joystick/StickSettings")
    {
        Joystick.StickSettings stickSettings = new Joystick.StickSettings();

        // With no match, a default-constructed settings object is returned; with several matches,
        // the last node's values win because each pass overwrites the same object. A node missing
        // either child element makes the indexer return null, and the InnerText access throws.
        XmlNodeList nodes = xmlDoc.SelectNodes(xPath);
        for (int i = 0; i < nodes.Count; i++)
        {
            // Invariant culture keeps "1.5" parsing as one and a half whatever the device locale.
            float phone = float.Parse(nodes[i]["phoneRangeAmplifier"].InnerText, CultureInfo.InvariantCulture);
            float tablet = float.Parse(nodes[i]["tabletRangeAmplifier"].InnerText, CultureInfo.InvariantCulture);

            stickSettings.phoneRangeAmplifier = phone;
            stickSettings.tabletRangeAmplifier = tablet;
        }

        return stickSettings;
    }

    public Joystick.SliderSettings getSliderSettingsFromXML(XmlDocument xmlDoc,
        string xPath = "config/Joystick/SliderSettings")
    {
        Joystick.SliderSettings sliderSettings = new Joystick.SliderSettings();

        // Same rules as the stick reader: the last match wins, and no match leaves the defaults.
        XmlNodeList nodes = xmlDoc.SelectNodes(xPath);
        for (int i = 0; i < nodes.Count; i++)
        {
            float phone = float.Parse(nodes[i]["phoneRangeAmplifier"].InnerText, CultureInfo.InvariantCulture);
            float tablet = float.Parse(nodes[i]["tabletRangeAmplifier"].InnerText, CultureInfo.InvariantCulture);

            sliderSettings.phoneRangeAmplifier = phone;
            sliderSettings.tabletRangeAmplifier = tablet;
        }

        return sliderSettings;
    }

    public TimerStartEvent[] getEventPlayerManagerTimerStartEventFromXML(XmlDocument xmlDoc, string level_id)
    {
        // The level id becomes an element name in the path, so level "L1" reads
        // config/EventPlayerManager/L1/TimerStartEvent.
        string xPath = "config/EventPlayerManager/" + level_id + "/TimerStartEvent";

        XmlNodeList nodes = xmlDoc.SelectNodes(xPath);
        // The array length equals the match count, so a level with no timers yields an empty array
        // rather than null.
        TimerStartEvent[] timers = new TimerStartEvent[nodes.Count];
        for (int i = 0; i < nodes.Count; i++)
        {
            timers[i] = new TimerStartEvent();
            timers[i].time = float.Parse(nodes[i]["time"].InnerText, CultureInfo.InvariantCulture);
            timers[i].criticalThreshold = float.Parse(nodes[i]["criticalThreshold"].InnerText, CultureInfo.InvariantCulture);
        }

        return timers;
    }

    public MaxSpeedFilterOptions getPVPMaxSpeedFilterOptions(XmlDocument xmlDoc,
        string xPath = "config/PVP/maxSpeedFilterOptions")
    {
        MaxSpeedFilterOptions maxSpeedFilterOptions = new MaxSpeedFilterOptions();

        // As with the joystick readers, the last matching node wins, and no match leaves the
        // defaults.
        XmlNodeList nodes = xmlDoc.SelectNodes(xPath);
        for (int i = 0; i < nodes.Count; i++)
        {
            float minAmp = float.Parse(nodes[i]["minAmplifier"].InnerText, CultureInfo.InvariantCulture);
            float maxAmp = float.Parse(nodes[i]["maxAmplifier"].InnerText, CultureInfo.InvariantCulture);
            float highCarPoT = float.Parse(nodes[i]["higherCarPowerThreshold"].InnerText, CultureInfo.InvariantCulture);
            float steps = float.Parse(nodes[i]["steps"].InnerText, CultureInfo.InvariantCulture);
            int postUpgradeReset = int.Parse(nodes[i]["postUpgradeResetSteps"].InnerText);
            int upMax = int.Parse(nodes[i]["difficultyUpStepsMultiplayerMax"].InnerText);
            int downMax = int.Parse(nodes[i]["difficultyDownStepsMultiplayerMax"].InnerText);

            maxSpeedFilterOptions.minAmplifier = minAmp;
            maxSpeedFilterOptions.maxAmplifier = maxAmp;
            maxSpeedFilterOptions.higherCarPowerThreshold = highCarPoT;
            maxSpeedFilterOptions.steps = steps;
            maxSpeedFilterOptions.postUpgradeResetSteps = postUpgradeReset;
            maxSpeedFilterOptions.difficultyUpStepsMultiplayerMax = upMax;
            maxSpeedFilterOptions.difficultyDownStepsMultiplayerMax = downMax;
        }

        return maxSpeedFilterOptions;
    }

    public string getNodeInnerText(XmlDocument xmlDoc, string xPath = "config/economy/IOSBundleId")
    {
        XmlNodeList nodes = xmlDoc.SelectNodes(xPath);
        // Returns the first match's text, since the loop body exits on its first pass; with no
        // match, it returns an empty string.
        for (int i = 0; i < nodes.Count; i++)
        {
            return nodes[i].InnerText;
        }
        return string.Empty;
    }

    public List<EconomyManager.Product> getProductListFromXML(XmlDocument xmlDoc,
        string xPath = "config/economy/products/cashProducts/product")
    {
        List<EconomyManager.Product> products = new List<EconomyManager.Product>();

        XmlNodeList nodes = xmlDoc.SelectNodes(xPath);
        for (int i = 0; i < nodes.Count; i++)
        {
            string nameProducs = nodes[i]["name"].InnerText;
            string spriteName = nodes[i]["spriteName"].InnerText;
            int buyCash = int.Parse(nodes[i]["buyCash"].InnerText);
            int buyGold = int.Parse(nodes[i]["buyGold"].InnerText);
            int freeFuelTime = int.Parse(nodes[i]["freeFuelTime"].InnerText);
            string carName = (nodes[i]["carName"].InnerText);
            // The car skin comes from attributes rather than child elements, in the form <carSkin
            // car_name="..." skin_id="..."/>.
            string car_name = (nodes[i]["carSkin"].Attributes["car_name"]).Value;
            string skin_id = (nodes[i]["carSkin"].Attributes["skin_id"]).Value;
            int bestValue = int.Parse(nodes[i]["bestValue"].InnerText);
            int mostPopular = int.Parse(nodes[i]["mostPopular"].InnerText);
            string AndroidProductId = nodes[i]["AndroidProductId"].InnerText;
            string IOSProductId = nodes[i]["IOSProductId"].InnerText;

            // Flags are stored as integers, so any non-zero value, not just 1, sets bestValue or
            // mostPopular. Every product built here gets payCurrency Real, and IAPProductId takes
            // the Android id.
            EconomyManager.Product product = new EconomyManager.Product()
            {
                name = nameProducs,
                spriteName = spriteName,
                buyInGameCurrency = new Price
                {
                    cash = buyCash,
                    gold = buyGold,
                    freeFuelTime = freeFuelTime,
                    carName = carName,
                    skinCarName = car_name,
                    skinID = skin_id
                },
                bestValue = bestValue == 0 ? false : true,
                mostPopular = mostPopular == 0 ? false : true,
                IAPProductId = AndroidProductId,
                IOSProductId = IOSProductId,
                payCurrency = BuyResourcesButton.Resource.Real
            };

            // Currency follows which prices are positive: cash 100 and gold 0 gives Cash, and both
            // positive gives CashAndGold. When neither is positive, the currency keeps Price's
            // default.
            if (buyCash > 0 && buyGold > 0)
                product.buyInGameCurrency.currency = Currency.CashAndGold;
            else if (buyCash > 0)
                product.buyInGameCurrency.currency = Currency.Cash;
            else if (buyGold > 0)
                product.buyInGameCurrency.currency = Currency.Gold;

            products.Add(product);
        }

        return products;
    }


    [Serializable]
    public class ConfigResult
    {
        /// <summary>
        /// Maps the JSON "message" key onto this property for Newtonsoft deserialisation.
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string message { get; set; }
    }
}
