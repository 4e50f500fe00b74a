using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Scene component that routes ad calls to a selected zone and forwards game analytics events to
/// FuseSDK. The static members reach it through Singleton.
/// </summary>
public class FuseManager : MonoBehaviour
{
    [SerializeField]
    public List<FuseZone> zones = new List<FuseZone>();
    public static FuseManager Singleton
    {
        get;
        private set;
    }

    /// <summary>
    /// Serializable so its fields appear in the Inspector under FuseManager. It holds a local
    /// record of each registered event, split into six text slots that are filled as each caller
    /// chooses.
    /// </summary>
    [System.Serializable]
    public class EventTrackingDebug
    {
        [System.Serializable]
        public class EventData
        {
            public string id;
            public string timeEventData;
            public string currencyEventData;
            public string purchaseEventData;
            public string raceEventData;
            public string campaignEventData;
            public string playerEventData;

            public override string ToString()
            {
                string debugData = id + "\n";

                // Each field is dereferenced for Length, so a null field throws
                // NullReferenceException. This is why every caller passes string.Empty for unused
                // slots. Empty slots are skipped and id always comes first. For example, id "Login
                // To Facebook" with only the time slot "Days Played Since Install: 3" gives "Login
                // To Facebook\nDays Played Since Install: 3\n".
                if (timeEventData.Length > 0)
                {
                    debugData += timeEventData + "\n";
                }
                if (currencyEventData.Length > 0)
                {
                    debugData += currencyEventData + "\n";
                }
                if (purchaseEventData.Length > 0)
                {
                    debugData += purchaseEventData + "\n";
                }
                if (raceEventData.Length > 0)
                {
                    debugData += raceEventData + "\n";
                }
                if (campaignEventData.Length > 0)
                {
                    debugData += campaignEventData + "\n";
                }
                if (playerEventData.Length > 0)
                {
                    debugData += playerEventData + "\n";
                }


                return debugData;
            }
        }

        /// <summary>
        /// Defaults to true, so every event is logged and stored locally unless this is turned off
        /// in the Inspector or from code.
        /// </summary>
        public bool active = true;
        public List<EventData> registeredEvents = new List<EventData>();
        
        public void LogRegisteredEvent(string id, string timeEventData, string currencyEventData, string purchaseEventData, string raceEventData, string campaignEventData, string playerEventData)
        {
            EventData eData = new EventData();

            eData.id = id;
            eData.timeEventData = timeEventData;
            eData.currencyEventData = currencyEventData;
            eData.purchaseEventData = purchaseEventData;
            eData.raceEventData = raceEventData;
            eData.campaignEventData = campaignEventData;
            eData.playerEventData = playerEventData;

            Debug.Log("Registered Event: " + eData.ToString());
            // Each call appends, duplicates included, and nothing here removes entries. The
            // Debug.Log output uses the ToString format.
            registeredEvents.Add(eData);
        }


    }

    /// <summary>
    /// Created inline so it is non-null from the start; the Register methods read it without a
    /// check.
    /// </summary>
    public EventTrackingDebug eventTrackingDebug = new EventTrackingDebug();

    private bool _isSessionStart;

    private bool _isAdAvailable;

    private int _currentIndex;

    /// <summary>
    /// Indexes the list on every read, so it throws ArgumentOutOfRangeException when zones is
    /// empty. _currentIndex starts at 0, so the first zone is current until selectZoneByName picks
    /// another.
    /// </summary>
    public FuseZone currentZone { get { return zones[_currentIndex]; } }
    /// <summary>
    /// Static, so Unity does not serialize it and it cannot be set in the Inspector; only code can
    /// switch it. While it is true, every Register method keeps events local and sends nothing to
    /// FuseSDK.
    /// </summary>
    public static bool trackLocally = false;

    public void selectZoneByName( string _zoneName )
    {
        int _find = -1;
        for( int n = 0; n < zones.Count; n++ )
        {
            // The loop does not break, so when several zones share a name the last one in the list
            // is selected.
            if( zones[n].name == _zoneName )
            {
                _find = n;
            }
        }

        // An unknown name leaves the current zone untouched and still enabled.
        if( _find != -1 )
        {
            // The old zone must be disabled before the index moves, because currentZone reads
            // through _currentIndex. Selecting the zone that is already current disables it and
            // then re-enables it.
            currentZone.disable();

            _currentIndex = _find;

            currentZone.enable();
        }
    }

    public static bool IsSessionStart
    {
        get
        {
            // Reports false when no FuseManager exists, so callers need not check Singleton
            // themselves.
            return Singleton != null ? Singleton._isSessionStart : false;
        }
    }

    public static bool IsAdAvailable
    {
        get
        {
            // Reports false when no FuseManager exists.
            return Singleton != null ? Singleton._isAdAvailable : false;
        }
    }

    public static void preloadAd()
    {
        // Without a manager the request is dropped after an error is logged.
        if( Singleton != null )
        {
            Singleton.currentZone.preloadAd();
        }
        else
        {
            Debug.LogError( "FuseManager.Singleton is null!!" );
        }
    }

    public static void showAd()
    {
        // Without a manager the ad is not shown and only an error is logged.
        if( Singleton != null )
        {
            Singleton.currentZone.showAd();
        }
        else
        {
            Debug.LogError( "FuseManager.Singleton is null!!" );
        }
    }

    private void Awake()
    {
        // The last instance to run Awake becomes Singleton. Setting it in Awake lets other objects
        // call the static methods from their own Start.
        Singleton = this;
    }

    private void OnEnable()
    {
        // These handlers attach to static SDK events, so each subscription here needs a matching
        // removal in OnDisable. Without it, re-enabling would attach a second copy and each
        // callback would run twice.
        FuseSDK.SessionStartReceived += FuseSDK_SessionStartReceived;
        FuseSDK.SessionLoginError += FuseSDK_SessionLoginError;
        FuseSDK.IAPOfferAcceptedWithObject += FuseSDK_IAPOfferAcceptedWithObject;

    }

    private void OnDisable()
    {
        FuseSDK.SessionStartReceived -= FuseSDK_SessionStartReceived;
        FuseSDK.SessionLoginError -= FuseSDK_SessionLoginError;
        FuseSDK.IAPOfferAcceptedWithObject -= 
        FuseSDK_IAPOfferAcceptedWithObject;
            
    }

    /// <summary>
    /// Starts as an empty array so it is never null before getProducts runs.
    /// </summary>
    private FuseMisc.Product[] products = new FuseMisc.Product[0];

    /// <summary>
    /// Rebuilds the array from the economy products on each call, replacing the previous contents,
    /// and needs EconomyManager.Singleton to exist. Each pay amount is converted to float for
    /// Price.
    /// </summary>
    public void getProducts()
    {
        List<EconomyManager.Product> products = EconomyManager.Singleton.products.getAllProducts;

        this.products = new FuseMisc.Product[products.Count];

        for( int n = 0; n < products.Count; n++ )
        {
            this.products[n] = new FuseMisc.Product();
            this.products[n].Price = (float) products[n].payAmount;
            this.products[n].ProductId = products[n].getFullIAPProductID();

            Debug.LogError( this.products[n].ProductId );
            
        }
    }



    /// <summary>
    /// Writes the flag on Singleton rather than on this instance. That flag gates every remote send
    /// in the Register methods.
    /// </summary>
    private void FuseSDK_SessionStartReceived()
    {
        if( Singleton != null )
        {
            print("FUSE: Session Started");
            Singleton._isSessionStart = true;

        }
    }

    /// <summary>
    /// A login error clears the session flag, so events stop going to FuseSDK until the next
    /// session start. Local debug records continue meanwhile.
    /// </summary>
    void FuseSDK_SessionLoginError(FuseMisc.FuseError obj)
    {
        if( Singleton != null )
        {
            Singleton._isSessionStart = false;
        }

        print("FUSE: Session login error: " + obj);
    }

    void FuseSDK_IAPOfferAcceptedWithObject(FuseMisc.IAPOfferInfo iapOfferInfo)
    {

        print(iapOfferInfo);

        string receipt = null;

        byte[] signature = null;

        FuseMisc.IAPState state = FuseMisc.IAPState.PURCHASED;

        FuseSDK.RegisterIOSInAppPurchase(iapOfferInfo.ProductId, receipt, signature, state);

        print("FUSE: Registering IAP: " + iapOfferInfo.ProductId + ", " + receipt + ", " + signature + ", " + state);



    }

    
    /*
    Game wants to register a currency sink event.

    param:
    targetArea - the place where the player used the currency (their car, etc.)
    amount - the amount of currency used in the transaction
    */
    public static void RegisterSpendGrindEvent(string targetArea, int amount)
    {
        if( Singleton != null )
        {
            // The remote send and the local debug record are independent. An event goes to FuseSDK
            // only after a session start and while trackLocally is false. It is still recorded
            // locally whenever eventTrackingDebug.active is set, so the debug list can hold events
            // that were never sent.
            if( IsSessionStart && !trackLocally )
            {
                // This overload carries one named string parameter and one numeric variable. The
                // amount is widened to double, so 250 becomes 250.0.
                FuseSDK.RegisterEvent(
                "Spend Grind",
                "Target area",
                   targetArea,
                   "Transaction Amount(Grindy)",
                   (double)amount);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                // targetArea.ToString() throws NullReferenceException when targetArea is null, so
                // this debug record needs a non-null target area.
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Spend Grind",
                    string.Empty,
                   "Transaction Amount(Grindy): " + amount.ToString(),
                   "Target area: " + targetArea.ToString(),
                   string.Empty,
                    string.Empty,
                    string.Empty);
            }

        }
        else
        {
            // Without a manager the event is neither sent nor recorded locally.
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
     Game wants to register a premium sink event.

    param:
    targetArea - the place where the player used the premium currency (their car, etc.)
    amount - the amount of premium currency used in the transaction
    */
    public static void RegisterSpendPremiumEvent(string targetArea, int amount)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                FuseSDK.RegisterEvent(
                    "Spend Premium",
                    "Target area",
                    targetArea,
                    "Transaction Amount(Premium)",
                    (double)amount);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Spend Premium",
                    string.Empty,
                   "Transaction Amount(Premium): " + amount.ToString(),
                   "Target area: " + targetArea.ToString(),
                   string.Empty,
                    string.Empty,
                    string.Empty);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
     Game wants to register a money sink with campaign progress event.

    param:
    campaignProgress - what was the player's progress (mission count) in the main campaign.
    targetArea - the place where the player used the currency (their car, etc.)
    amount - the amount of currency used in the transaction
    */
    public static void RegisterSpendMoneyByCampaignProgressEvent(string campaignProgress, string targetArea, int amount)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                // Hashtable.Add throws ArgumentException on a duplicate key, so every key within
                // one table must stay distinct. All values are passed as strings.
                Hashtable eventData = new Hashtable();
                eventData.Add("Transaction Amount(Premium)", amount.ToString());
                eventData.Add("Campaign Progress", campaignProgress);

                FuseSDK.RegisterEvent(
                    "Spend Money By Campaign Progress",
                    "Target area",
                    targetArea,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Spend Money By Campaign Progress",
                    string.Empty,
                   "Transaction Amount(Grindy): " + amount.ToString(),
                   "Target area: " + targetArea.ToString(),
                   string.Empty,
                   "Campaign Progress: " + campaignProgress,
                    string.Empty);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register a premium sink with campaign progress event.

    param:
    campaignProgress - what was the player's progress (mission count) in the main campaign.
    targetArea - the place where the player used the premium currency (their car, etc.)
    amount - the amount of premium currency used in the transaction
    */
    public static void RegisterSpendPremiumByCampaignProgressEvent(string campaignProgress, string targetArea, int amount)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Transaction Amount(Premium)", amount.ToString());
                eventData.Add("Campaign Progress", campaignProgress);

                FuseSDK.RegisterEvent(
                    "Spend Premium by Campaign Progress",
                    "Target area",
                    targetArea,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Spend Premium by Campaign Progress",
                    string.Empty,
                   "Transaction Amount(Premium): " + amount.ToString(),
                   "Target area: " + targetArea.ToString(),
                   string.Empty,
                   "Campaign Progress: " + campaignProgress,
                    string.Empty);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register a buy new car event.

    param:
    goldAmount - the transaction amount of gold to buy the car.
    cashAmount - the transaction amount of cash to buy the car.
    carId - car ID that was purchased.
    totalPlayTimeMinutes - integer representing the total play time gameplay minutes since the installation.
    campaignMissionsSinceInstall - the amount of campaign missions the player has completed since install.
    seasonRacesSinceInstall - the amount of season races the player has completed since install.
    numberOfOwnedCars - the amount of cars the player currently owns including the one they just bought.
    */
    public static void RegisterBuyCarEvent(string carId, int cashAmount, int goldAmount, int totalPlayTimeMinutes, int campaignMissionsSinceInstall, int seasonRacesSinceInstall, int numberOfOwnedCars)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Total Play Time (mins)", totalPlayTimeMinutes.ToString());
                eventData.Add("Transaction Amount(Money)", cashAmount.ToString());
                eventData.Add("Transaction Amount(Premium)", goldAmount.ToString());
                eventData.Add("Season races since install", seasonRacesSinceInstall.ToString());
                eventData.Add("Campaign missions since install", campaignMissionsSinceInstall.ToString());
                eventData.Add("Number of Cars Currently Owned", numberOfOwnedCars.ToString());

                FuseSDK.RegisterEvent(
                    "Buy Car",
                    "Car ID",
                    carId,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                // Cash and gold share the currency slot, joined by "; ". For example: "Transaction
                // Amount(Money): 500; Transaction Amount(Premium): 0".
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Buy Car",
                    "Total Play Time (mins): " + totalPlayTimeMinutes,
                    "Transaction Amount(Money): " + cashAmount.ToString() +
                   "; Transaction Amount(Premium): " + goldAmount.ToString(),
                   "Car ID: " + carId,
                   "Season races since install: " + seasonRacesSinceInstall,
                   "Campaign missions since install: " + campaignMissionsSinceInstall,
                    "Number of Cars Currently Owned: " +numberOfOwnedCars);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register a Spend grind when upgrading car component event.

    param:
    upgradeFullId - carID_componentID_levelX
    cashAmount - the amount of cash spent in the transaction
    totalPlayTimeMinutes - integer representing the total play time gameplay minutes since the installation.
    campaignMissionsSinceInstall - the amount of campaign missions the player has completed since install.
    seasonRacesSinceInstall - the amount of season races the player has completed since install.
    cashBalance - cash balance amount at time of call   
    */
    public static void RegisterSpendGrindUpgradingCarComponentEvent(string upgradeFullId, int cashAmount, int totalPlayTimeMinutes, int campaignMissionsSinceInstall, int seasonRacesSinceInstall, int cashBalance)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Total Play Time (mins)", totalPlayTimeMinutes.ToString());
                eventData.Add("Transaction Amount(Grind)", cashAmount.ToString());
                eventData.Add("Season races since install", seasonRacesSinceInstall.ToString());
                eventData.Add("Campaign missions since install", campaignMissionsSinceInstall.ToString());
                // The balance is read from GameManager.Player.cash at call time, in both the sent
                // and the logged data. GameManager.Player must therefore exist whenever either
                // path runs.
                eventData.Add("Grind Currency Balance", GameManager.Player.cash.ToString());

                FuseSDK.RegisterEvent(
                    "Spend Grind Installing Car component",
                    "CarID_ComponentID_LevelX",
                    upgradeFullId,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Spend Grind Installing Car component",
                    "Total Play Time (mins): " + totalPlayTimeMinutes,
                    "Transaction Amount(Grind): " + cashAmount.ToString() +
                    "; Grind Currency Balance: " + GameManager.Player.cash.ToString(),
                   "CarID_ComponentID_LevelX: " + upgradeFullId,
                   "Season races since install: " + seasonRacesSinceInstall,
                   "Campaign missions since install: " + campaignMissionsSinceInstall,
                   string.Empty);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }

    }

    /*
    Game wants to register a premium sink event.

    param:
    fuelInPercent - amount of fuel at time of refuel.
    goldAmount - the amount of premium currency used in the transaction
    currentRankInSeason - the rank the players is currently at in the season.
    numberOfRacesInCurrentSession - the amount of races in the current session.
    campaignProgress - the campaign progress of the player.
    */
    public static void RegisterSpendPremiumToRefuelEvent(double fuelInPercent, int goldAmount, int currentRankInSeason, int numberOfRacesInCurrentSession, string campaignProgress)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Transaction Amount(Premium)", goldAmount.ToString());
                // The premium balance is read from GameManager.Player.gold at call time, for both
                // the sent and the logged data.
                eventData.Add("Premium Currency Balance", GameManager.Player.gold.ToString());
                // double.ToString uses the current culture, so the decimal separator depends on
                // the device locale. For example, 12.5 may be sent as "12,5".
                eventData.Add("Fuel amount at time of refuel", fuelInPercent.ToString());
                eventData.Add("Current Rank in Season", currentRankInSeason.ToString());
                eventData.Add("Campaign progress", campaignProgress);

                // numberOfRacesInCurrentSession is sent as the event's named parameter, in string
                // form. The other values go into the table.
                FuseSDK.RegisterEvent(
                "Spend Premium to refuel",
                "Number of Races in current session",
                    numberOfRacesInCurrentSession.ToString(),
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Spend Premium to refuel",
                    string.Empty,
                   "Transaction Amount(Premium): " + goldAmount.ToString() +
                    "; Premium Currency Balance: " + GameManager.Player.gold.ToString(),
                   "Fuel amount at time of refuel: " + fuelInPercent,
                   "Current Rank in Season: " + currentRankInSeason + 
                    "; Number of Races in current session: " + numberOfRacesInCurrentSession,
                   "Campaign progress: " + campaignProgress,
                    string.Empty);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register a watching ad to refuel event.

    param:
    fuelInPercent - amount of fuel at time of refuel.
    currentRankInSeason - the rank the players is currently at in the season.
    numberOfRacesInSession - the amount of races in the current session.
    campaignProgress - the campaign progress of the player.
    */
    public static void RegisterWatchAdToRefuelEvent(double fuelInPercent, int currentRankInSeason, int numberOfRacesInSession, string campaignProgress)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                // The premium balance comes from GameManager.Player.gold at the moment of the
                // call.
                eventData.Add("Premium Currency Balance", GameManager.Player.gold.ToString());
                eventData.Add("Fuel amount at time of refuel", fuelInPercent.ToString());
                eventData.Add("Current Rank in Season", currentRankInSeason.ToString());
                // campaignProgress.ToString() throws on null, so this remote send needs a non-null
                // campaignProgress. The other methods add it to the table directly, and a
                // Hashtable accepts a null value.
                eventData.Add("Campaign progress", campaignProgress.ToString());

                FuseSDK.RegisterEvent(
                "Watch an ad to refuel",
                "Number of Races in current session",
                    numberOfRacesInSession.ToString(),
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Watch an ad to refuel",
                    string.Empty,
                    "Premium Currency Balance: " + GameManager.Player.gold.ToString(),
                    string.Empty,
                   "Current Rank in Season: " + currentRankInSeason + "; Number of Races in current session: " + numberOfRacesInSession,
                   "Campaign progress: " + campaignProgress,
                    string.Empty);

            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register complete daily challenge event.

    param:
    challengesCompleted - number representing how many daily challenges complete on this day
    numberOfRaces - the number of races played on this day. 
    numberOfRefuels - the number of refuels on this day.
    numberOfSessions - the number of session on this day.
    */
    public static void RegisterCompleteDailyChallengeEvent(int challengesCompleted, int numberOfRaces, int numberOfRefuels, int numberOfSessions)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Number Of Races", numberOfRaces.ToString());
                eventData.Add("Refuels in Day", numberOfRefuels.ToString());
                eventData.Add("Sessions in Day", numberOfSessions.ToString());

                // challengesCompleted is the named parameter, as a string, and the remaining
                // counts go into the table.
                FuseSDK.RegisterEvent(
                "Complete Daily Challenge",
                "Challenges Complete on this Day",
                    challengesCompleted.ToString(),
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                // Races and the challenge count go in the race slot, and refuels and sessions in
                // the player slot. The time, currency and purchase slots are empty, so ToString
                // skips them.
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Complete Daily Challenge",
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    "Number Of Races: " + numberOfRaces + "; Challenges Complete on this Day: " + challengesCompleted,
                    string.Empty,
                    "Refuels in Day: " + numberOfRefuels + "; Sessions in Day: " + numberOfSessions);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register first time rank achieved season event.

    param:
    rankNumber - the rank number representing the rank that was cleared. 
    seasonRacesPlayed - the number of season races played this session. 
    totalSessions - integer representing the total amount of session the player has played. 
    daysSincInstall - integer representing the amount of days since the game was installed. 
    goldBalance - integer representing hte amount of premium currency available to the player.
    cashBalance - Integer representing the available amount of cash currency the player has available. 
    totalGoldEarned - Integer representing the total amount of premium earned since install. 
    totalGoldSpend - Intenger representing the total amount of premium spent since install. 
    totalCashEarned - Integer representing the total amount of casesh earned since install.
    totalCashSpend - Integer representing the total amount of cash spend since install.
    payingUser - Boolean the status of paying user, 'True' means they are paying, 'False' means they are not paying. 
    totalIAPs - integer representing how many IAP's has the palyer of purchased.
    facebookConnected - Boolean representing if the player has conencted their account to Facebook. 
    */
    public static void RegisterFirstTimeRankAchievedSeasonEvent(
        int rankNumber, 
        int seasonRacesPlayed,
        int totalSessions,
        double daysSinceInstall,
        int goldBalance,
        int cashBalance,
        int totalGoldEarned,
        int totalGoldSpend,
        int totalCashEarned,
        int totalCashSpend,
        bool payingUser,
        int totalIAP,
        bool facebookConnected)
    {

        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                // daysSinceInstall is formatted with the current culture, so a value such as 3.5
                // may be sent as "3,5" on some locales.
                eventData.Add("Days since Install", daysSinceInstall.ToString());
                eventData.Add("Premium Balance", goldBalance.ToString());
                eventData.Add("Grind Balance", cashBalance.ToString());
                eventData.Add("Lifetime Premium Earned", totalGoldEarned.ToString());
                eventData.Add("Lifetime Premium Spend", totalGoldSpend.ToString());
                eventData.Add("Lifetime Grind Earned", totalCashEarned.ToString());
                eventData.Add("Lifetime Grind Spent", totalCashSpend.ToString());
                eventData.Add("Total IAPs", totalIAP.ToString());
                eventData.Add("Total Season Races Played", seasonRacesPlayed.ToString());
                eventData.Add("Total Sessions: ", totalSessions.ToString());

                // bool.ToString sends "True" or "False" here, while Facebook Connected below is
                // sent as "1" or "0".
                eventData.Add("Paying User", payingUser.ToString());

                // true maps to "1" and false to "0".
                int isConnectedToFB = (facebookConnected == true ? 1 : 0);
                eventData.Add("Facebook Connected", isConnectedToFB.ToString());

                FuseSDK.RegisterEvent(
                    "First Time Rank Achieved Season",
                    "Rank Number",
                    rankNumber.ToString(),
                    eventData);

            }

            if( Singleton.eventTrackingDebug.active )
            {
                // All balances and lifetime totals share the currency slot, each separated by ";
                // ".
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "First Time Rank Achieved Season: ",
                    "Days since Install: " + daysSinceInstall,
                    "Premium Balance: " + goldBalance + "; Grind Balance: " + cashBalance + 
                    "; Lifetime Premium Earned: " + totalGoldEarned + "; Lifetime Premium Spend: " + totalGoldSpend +
                    "; Lifetime Grind Earned: " + totalCashEarned + "; Lifetime Grind Spent: " + totalCashSpend,
                   "Total IAPs: " + totalIAP,
                   "Total Season Races Played: " + seasonRacesPlayed + "; Rank Number: " + rankNumber,
                   string.Empty,
                   "Total Sessions: " + totalSessions + "; Paying User: " + payingUser + "; Facebook Connected: " + facebookConnected);

            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register chose multiplayer mode event.

    param:
    multiplayerMode - string representing selected multiplayer mode. 
    totalSeasonsEntered - integer representing the total amount of season the user entered. 
    totalRacesPlayed - integer representing the total amount of races since install. 
    totalSessions - integer representing the total amount of session the player has played. 
    daysSincInstall - integer representing the amount of days since the game was installed. 
    goldBalance - integer representing hte amount of premium currency available to the player.
    cashBalance - Integer representing the available amount of cash currency the player has available. 
    totalGoldEarned - Integer representing the total amount of premium earned since install. 
    totalGoldSpend - Intenger representing the total amount of premium spent since install. 
    totalCashEarned - Integer representing the total amount of casesh earned since install.
    totalCashSpend - Integer representing the total amount of cash spend since install.
    payingUser - Boolean the status of paying user, 'True' means they are paying, 'False' means they are not paying. 
    totalIAPs - integer representing how many IAP's has the palyer of purchased.
    facebookConnected - Boolean representing if the player has conencted their account to Facebook. 
    */
    public static void RegisterChooseMultiplayerModeEvent(
        string multiplayerMode,
        int totalSeasonsEntered,
        int totalRacesPlayed,
        int totalSessions,
        double daysSinceInstall,
    int goldBalance,
    int cashBalance,
    int totalGoldEarned,
    int totalGoldSpend,
    int totalCashEarned,
    int totalCashSpend,
    bool payingUser,
    int totalIAPs,
    bool facebookConnected)
    {

        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Days since Install", daysSinceInstall.ToString());
                eventData.Add("Premium Balance", goldBalance.ToString());
                eventData.Add("Grind Balance", cashBalance.ToString());
                eventData.Add("Lifetime Premium Earned", totalGoldEarned.ToString());
                eventData.Add("Lifetime Premium Spend", totalGoldSpend.ToString());
                eventData.Add("Lifetime Grind Earned", totalCashEarned.ToString());
                eventData.Add("Lifetime Grind Spent", totalCashSpend.ToString());
                eventData.Add("Total IAPs", totalIAPs.ToString());
                eventData.Add("Total Seasons Entered", totalSeasonsEntered.ToString());
                eventData.Add("Total Sessions", totalSessions.ToString());
                eventData.Add("Total Races Played", totalRacesPlayed.ToString());

                // Paying User is sent as "1" or "0" in this event.
                int isCurrentlyPayingPlayer = (payingUser == true ? 1 : 0);  
                eventData.Add("Paying User", isCurrentlyPayingPlayer.ToString());

                int isConnectedToFB = (facebookConnected == true ? 1 : 0);
                eventData.Add("Facebook Connected", isConnectedToFB.ToString());

                FuseSDK.RegisterEvent(
                    "Choose Multiplayer Mode",
                    "Multiplayer Mode",
                    multiplayerMode,
                    eventData);

            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Choose Multiplayer Mode: ",
                    "Days since Install: " + daysSinceInstall,
                    "Premium Balance: " + goldBalance + "; Grind Balance: " + cashBalance + 
                    "; Lifetime Premium Earned: " + totalGoldEarned + "; Lifetime Premium Spend: " + totalGoldSpend +
                    "; Lifetime Grind Earned: " + totalCashEarned + "; Lifetime Grind Spent: " + totalCashSpend,
                   "Total IAPs: " + totalIAPs,
                   "Multiplayer Mode: " + multiplayerMode + "; Total Seasons Entered: " + totalSeasonsEntered + "; Total Races Played: " + totalRacesPlayed,
                   string.Empty,
                   "Total Sessions: " + totalSessions + "; Paying User: " + payingUser + "; Facebook Connected: " + facebookConnected);

            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register login to Facebook event.

    param:
    daysPlayedSinceInstall - integer representing the amount of days since instalation. 
    */
    public static void RegisterLoginToFacebookEvent(int daysPlayedSinceInstall)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                // The table stays empty; the day count is the only value, passed as the named
                // parameter.
                Hashtable eventData = new Hashtable();

                FuseSDK.RegisterEvent(
                    "Login To Facebook",
                    "Days Played Since Install",
                    daysPlayedSinceInstall.ToString(),
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Login To Facebook",
                    "Days Played Since Install: " + daysPlayedSinceInstall,
                    string.Empty,
                   string.Empty,
                   string.Empty,
                   string.Empty,
                    string.Empty);

            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register tutorial event.

    param:
    tutorialStep - string representing the current name of the tutorial step. 
    totalSecondsPlayedSinceInstall - integer representing the total time played in seconds that the player has spend.
    secondsToCompleteTutorialStep - float representing time it took to play the tutorial step. 
    totalSessionsSinceInstall - integer representing the total amount of session the player has played. 
    */
    public static void RegisterTutorialEvent(string tutorailStep, double totalSecondsPlayedSinceInstall, float secondsToCompleteTutorialStep, int totalSessionsSinceInstall)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                // Both the double and the float here are formatted with the current culture, so
                // the decimal separator varies by device locale.
                eventData.Add("Total Seconds gameplay Since Install", totalSecondsPlayedSinceInstall.ToString());
                eventData.Add("Seconds to complete tutorial step", secondsToCompleteTutorialStep.ToString());
                eventData.Add("Total Sessions Since Install", totalSessionsSinceInstall.ToString());

                FuseSDK.RegisterEvent(
                    "Tutorial",
                    "Tutorial Step",
                    tutorailStep,
                    eventData);

            }

            if( Singleton.eventTrackingDebug.active )
            {
                // Unity's console renders the color tag as rich text. This line prints for every
                // tutorial event while local tracking is active.
                Debug.Log("<color=green>Unity Event</color> FTUE-Next");
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Tutorial",
                    "Total Seconds gameplay Since Install: " + totalSecondsPlayedSinceInstall + "; Seconds to complete tutorial step: " + secondsToCompleteTutorialStep,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    "Tutorial Step: " + tutorailStep,
                   "Total Sessions Since Install: " + totalSessionsSinceInstall);

            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register play campaign mission event.

    param:
    mission - string representing the mission number. 
    campaignProgress - what was the player's progress (mission count) in the main campaign.
    goldBalance - integer representing the amount of premium currency available to the player. 
    currentRankInSeason - the rank the players is currently at in the season.
    numberOfRacesInCurrentSession - the amount of races in the current session.
    */
    public static void RegisterPlayCampaignMissionEvent(string mission, string campaignProgress, int goldBalance, int currentRankInSeason, int numberOfRacesInCurrentSession)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Premium Currency Balance", goldBalance.ToString());
                eventData.Add("Current Rank in Season", currentRankInSeason.ToString());
                eventData.Add("Campaign Progress", campaignProgress);
                eventData.Add("Number Of Races in current session", numberOfRacesInCurrentSession.ToString());

                FuseSDK.RegisterEvent(
                    "Play Campaign Mission",
                    "Mission Number",
                    mission,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Play Campaign Mission",
                    string.Empty,
                    "Premium Currency Balance: " + goldBalance,
                    string.Empty,
                    "Current Rank in Season: " + currentRankInSeason,
                    "Mission Number: " + mission + "; Campaign Progress: " + campaignProgress,
                    "Number Of Races in current session: " + numberOfRacesInCurrentSession);

            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register first time play campaign mission event.

    param:
    mission - string representing the mission number. 
    goldBalance - integer representing the amount of premium currency available to the player. 
    currentRankInSeason - the rank the players is currently at in the season.
    numberOfRacesInCurrentSession - the amount of races in the current session.
    campaignProgress - the campaign progress of the player.
    */
    public static void RegisterFirstTimePlayCampaignMissionEvent(string mission, int goldBalance, int currentRankInSeason, int numberOfRacesInCurrentSession, string campaignProgress)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Premium Currency Balance", goldBalance.ToString());
                eventData.Add("Current Rank in Season", currentRankInSeason.ToString());
                eventData.Add("Campaign Progress", campaignProgress);
                eventData.Add("Number Of Races in current session", numberOfRacesInCurrentSession.ToString());

                FuseSDK.RegisterEvent(
                    "First time play campaign mission",
                    "Mission Number",
                    mission,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "First time play campaign mission",
                    string.Empty,
                    "Premium Currency Balance: " + goldBalance,
                    string.Empty,
                    "Current Rank in Season: " + currentRankInSeason,
                    "Mission Number: " + mission + "; Campaign Progress: " + campaignProgress,
                    "Number Of Races in current session: " + numberOfRacesInCurrentSession);

            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register IAP Purchase event.

    param:
    IAPId - string id of the IAP ID.
    transactionGoldAmount - the transaction amount of premium used to buy the IAP.
    goldBalance - the amount of premium the player has.
    transactionCashAmount - the transaction amount of grind used to buy the IAP.
    cashBalance - the amount of grind the player has.
    currentRankInSeason - the rank the player is currently at in the season.
    numberOfRacesInCurrentSession - the number of races in the current session.
    campaignProgress - the campaign progress of the player.
    */
    public static void RegisterIAPPurchaseEvent(string IAPId, int transactionGoldAmount, int goldBalance, int transactionCashAmount, int cashBalance, int currentRankInSeason, int numberOfRacesInCurrentSession, string campaignProgress)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Transaction Amount(Gold)", transactionGoldAmount.ToString());
                eventData.Add("Gold Balance", goldBalance.ToString());
                eventData.Add("Transaction Amount (Cash)", transactionCashAmount.ToString());
                eventData.Add("Cash Balance", cashBalance.ToString());
                eventData.Add("Current Rank in Season", currentRankInSeason.ToString());
                eventData.Add("Campaign Progress", campaignProgress);
                eventData.Add("Number Of Races in current session", numberOfRacesInCurrentSession.ToString());

                FuseSDK.RegisterEvent(
                    "IAP Purchase",
                    "IAP ID",
                    IAPId,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "IAP Purchase",
                    string.Empty,
                    "Transaction Amount(Gold): " + transactionGoldAmount + "; Gold Balance: " + goldBalance +
                    "; Transaction Amount (Cash): " + transactionCashAmount + "; Cash Balance: " + cashBalance,
                    "IAP ID: " + IAPId,
                    "Current Rank in Season: " + currentRankInSeason,
                    "Campaign Progress: " + campaignProgress,
                    "Number Of Races in current session: " + numberOfRacesInCurrentSession);

            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register a RP sink with when upgrading car component event.

    param:
    upgradeFullId - carID_componentID_levelX
    transactionAmount - the amount of RP used during the event
    totalPlayTimeMinutes - the play time gameplay minutes since the installation.
    campaignMissionsSinceInstall - the amount of campaign missions the player has completed since install.
    seasonRacesSinceInstall - the amount of season races the player has completed since install.
    researchPointsBalance - RP balance amount at time of call   
    */
    public static void RegisterResearchPointsSpentOnUpgradeEvent(string upgradeFullId, int transactionAmount, double totalPlayTimeMinutes, int campaignMissionsSinceInstall, int seasonRacesSinceInstall, int researchPointsBalance)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Transaction Amount(Research Points)", transactionAmount.ToString());
                // totalPlayTimeMinutes is a double formatted with the current culture, so its
                // decimal separator follows the device locale.
                eventData.Add("Total Play Time (mins)", totalPlayTimeMinutes.ToString());
                // The balance comes from ResearchManager.Singleton.points at call time, so
                // ResearchManager.Singleton must exist whenever either path runs.
                eventData.Add("Research Points Balance", ResearchManager.Singleton.points.ToString());
                eventData.Add("Season races since install", seasonRacesSinceInstall.ToString());
                eventData.Add("Campaign missions since install", campaignMissionsSinceInstall.ToString());

                FuseSDK.RegisterEvent(
                    "Research Points Spent Upgrading Car component",
                    "CarID_ComponentID_LevelX",
                    upgradeFullId,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Research Points Spent Upgrading Car component",
                    "Total Play Time (mins): " + totalPlayTimeMinutes,
                    "Transaction Amount(Research Points): " + transactionAmount + "; Research Points Balance: " + ResearchManager.Singleton.points,
                   "CarID_ComponentID_LevelX: " + upgradeFullId,
                   "Season races since install: " + seasonRacesSinceInstall,
                   "Campaign missions since install: " + campaignMissionsSinceInstall,
                   string.Empty);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }

    /*
    Game wants to register a Premium Sink event when buying missing amount of RP for random part upgrade through Research system 

    param:
    upgradeFullId - carID_componentID_levelX
    transactionAmount - the amount of premium used during the transaction
    totalPlayTimeMinutes - the total play time gameplay minutes since the installation.
    campaignMissionsSinceInstall - the amount of campaign missions the player has completed since install.
    seasonRacesSinceInstall - the amount of season races the player has completed since install.
    researchPointsBalance - RP balance amount at time of call   
    */
    public static void RegisterSpendGoldForMissingResearchPointsEvent(string upgradeFullId, int transactionAmount, double totalPlayTimeMinutes, int campaignMissionsSinceInstall, int seasonRacesSinceInstall, int researchPointsBalance)
    {
        if( Singleton != null )
        {
            if( IsSessionStart && !trackLocally )
            {
                Hashtable eventData = new Hashtable();
                eventData.Add("Transaction Amount(Gold)", transactionAmount.ToString());
                eventData.Add("Total Play Time (mins)", totalPlayTimeMinutes.ToString());
                // The balance is read from ResearchManager.Singleton.points at call time, in both
                // the sent and the logged data.
                eventData.Add("Research Points Balance", ResearchManager.Singleton.points.ToString());
                eventData.Add("Season races since install", seasonRacesSinceInstall.ToString());
                eventData.Add("Campaign missions since install", campaignMissionsSinceInstall.ToString());

                FuseSDK.RegisterEvent(
                "Spend Gold for missing Research Points",
                    "CarID_ComponentID_LevelX",
                    upgradeFullId,
                    eventData);
            }

            if( Singleton.eventTrackingDebug.active )
            {
                Singleton.eventTrackingDebug.LogRegisteredEvent(
                    "Spend Gold for missing Research Points",
                    "Total Play Time (mins): " + totalPlayTimeMinutes,
                    "Transaction Amount(Gold): " + transactionAmount + "; Research Points Balance: " + ResearchManager.Singleton.points,
                   "CarID_ComponentID_LevelX: " + upgradeFullId,
                   "Season races since install: " + seasonRacesSinceInstall,
                   "Campaign missions since install: " + campaignMissionsSinceInstall,
                   string.Empty);
            }

        }
        else
        {
            Debug.LogError( "FUSE Manager doesn't exist or is not initialized" );
        }
    }
}
