/*
 * Tracks cooldowns for free cash, fuel and gold rewards and decides whether ads run on this
 * launch. Each cooldown is an UnbiasedTimer fetched by key from UnbiasedTimerManager on first use.
 * A CanEarn method reports true while its timer is inactive, and the reward event handlers start
 * the timer and raise a completion dialog through Events. The static launch-count methods keep a
 * count in PlayerPrefs and compare it with a threshold read from a remote variable to set
 * isAdShowLaunchSession.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class AdsManager : MonoBehaviour
{
    //PUBLIC VARIABLES
    public UIShowDialogEvent earnCashCompletedDialog;
    public UIShowDialogEvent refillFuelCompletedDialog;
    public UIShowDialogEvent buyFuelDialog;
    public UIShowDialogEvent getFreeFuelDialog;
    public UIShowDialogEvent freeCashDialog;
    public UIShowDialogEvent noAdToWatchDialog;
    public UIShowDialogEvent freeRefillFuelDialog;
    public ShowAdAction showAdAction;

    public UnbiasedTimerManager target;

    //GETTERS / SETTERS
    private UnbiasedTimer _freeCashTimer = null;
    private UnbiasedTimer _freegoldTimer = null;




    /// <summary>
    /// Fetched lazily and cached; if the lookup returns null, the field stays null and the lookup
    /// runs again on the next access.
    /// </summary>
    public UnbiasedTimer freeCashTimer { get { if (_freeCashTimer == null) _freeCashTimer = UnbiasedTimerManager.Singleton.getTimerByKey("free_cash_timer"); return _freeCashTimer; } }


    /// <summary>
    /// Set by isAdShownCheckForGameLaunchCount and read through GetisAdShowLaunchSession.
    /// </summary>
    public static bool isAdShowLaunchSession = false;
    /// <summary>
    /// Reloaded from PlayerPrefs only when the remote threshold is present; otherwise it keeps its
    /// earlier value, which starts at 0.
    /// </summary>
    public static int GameLaunchCount;



    private UnbiasedTimer _freeFuelTimer = null;
    public UnbiasedTimer freeFuelTimer { get { if (_freeFuelTimer == null) _freeFuelTimer = UnbiasedTimerManager.Singleton.getTimerByKey("free_fuel_time"); return _freeFuelTimer; } }

    public UnbiasedTimer freegoldTimer { get { if (_freegoldTimer == null) _freegoldTimer = UnbiasedTimerManager.Singleton.getTimerByKey("free_gold_timer"); return _freegoldTimer; } }

    public TimeSpan TimeLeftFreeGold()
    {
        return freegoldTimer.remaining;
    }

    static public AdsManager Singleton { get; private set; }

	//METHODS
    public void showFreeCashDialog()
    {
        Events.instance.Raise(freeCashDialog);
    }

    public void ShowNoAdFound()
    {
        Events.instance.Raise(noAdToWatchDialog);
    }


    public TimeSpan TimeLeftFreeCash()
    {
        return freeCashTimer.remaining;
    }

    public TimeSpan TimeLeftFreeFuel()
    {
        return freeFuelTimer.remaining;
    }

    /// <summary>
    /// A missing timer counts as not earnable; otherwise the reward is available whenever its
    /// cooldown timer is not running.
    /// </summary>
    public bool CanEarnFreeCash()
    {
		if(freeCashTimer == null)
			return false;

        return !freeCashTimer.isActive;
    }

    public bool CanEarnFreeFuel()
    {
		if(freeFuelTimer == null)
			return false;

        return !freeFuelTimer.isActive;
    }

	public bool CanEarnFreeGold()
	{
		if(freegoldTimer == null)
			return false;

		return !freegoldTimer.isActive;
	}

    void Awake()
    {
        // Keeps the first instance, so later instances do not replace Singleton.
        if (Singleton == null)
            Singleton = this;
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled manager receives no reward
        // events.
        Events.instance.AddListener<EarnFreeCashEvent>(OnEarnFreeCash);
        Events.instance.AddListener<RefillFreeFuelEvent>(OnRefillFreeFuel);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<EarnFreeCashEvent>(OnEarnFreeCash);
        Events.instance.RemoveListener<RefillFreeFuelEvent>(OnRefillFreeFuel);
    }


    void OnEarnFreeCash(EarnFreeCashEvent e)
    {
        // Starting the timer makes CanEarnFreeCash return false until the cooldown ends.
        freeCashTimer.start();
        Events.instance.Raise(earnCashCompletedDialog);
    }

	public void OnGoldEvent()
	{
		// Called directly rather than through Events; it starts the cooldown without raising a
		// dialog.
		freegoldTimer.start ();
	}
    

    void OnRefillFreeFuel(RefillFreeFuelEvent e)
    {
        freeFuelTimer.start();
        Events.instance.Raise(refillFuelCompletedDialog);
    }


	public static bool GetisAdShowLaunchSession()
	{
		return isAdShowLaunchSession;
	}
	public static void IncrementLaunchCount()
	{
		Debug.Log ("Inside Incrment Launch Count");
		// The first launch stores 1, and each later call adds one to the stored value.
		if (PlayerPrefs.HasKey ("LaunchCount")) 
		{
			Debug.Log ("Not first time Incrment Launch Count");
			int count = PlayerPrefs.GetInt ("LaunchCount");
			count++;
			PlayerPrefs.SetInt ("LaunchCount", count);
			Debug.Log ("Player pref is set");	
		} 
		else 
		{
			Debug.Log(" first time Incrment Launch Count");
			PlayerPrefs.SetInt ("LaunchCount", 1);
			Debug.Log ("Player pref is set first time");	
		}
	}
	public static void isAdShownCheckForGameLaunchCount()
	{
        Debug.Log("ADS Shown On Consecutive count called");
        Debug.Log("Session for ad is" + isAdShowLaunchSession);


        Debug.Log("LAunch count is " + GameLaunchCount);     

        // The count is increased before it is read, so the current launch is included.
        IncrementLaunchCount();

        // Stays 0 when the remote value is empty.
        int adsOnConsecutiveLaunch = 0; 
		
        Debug.Log ("Value from Server is " + ZalreLia.PluginsManager.GetVariableValue("AdsOnConsecutiveLaunch"));

        if (!string.IsNullOrEmpty(ZalreLia.PluginsManager.GetVariableValue("AdsOnConsecutiveLaunch")))
        {
            Debug.Log ("Not empty String");

			// A non-numeric remote value makes Convert.ToInt32 throw a FormatException, which
			// leaves isAdShowLaunchSession unchanged.
			adsOnConsecutiveLaunch=Convert.ToInt32(ZalreLia.PluginsManager.GetVariableValue("AdsOnConsecutiveLaunch"));
			Debug.Log("Adson Consecutive launch is " + adsOnConsecutiveLaunch);
            GameLaunchCount = PlayerPrefs.GetInt("LaunchCount");

            ZalreLia.Utilities.ZalreLiaLogs.Log("GameLaunchCount :- " + PlayerPrefs.GetInt("LaunchCount"));
            Debug.Log("GameLaunchCount Modular:- " + GameLaunchCount);
            ZalreLia.Utilities.ZalreLiaLogs.Log("GameLaunchCount Modular:- " + GameLaunchCount);

            Debug.Log ("Input is not null");
            Debug.Log (adsOnConsecutiveLaunch);
		} 
		else
		{
			Debug.Log ("Empty input from Dashboard");
			ZalreLia.Utilities.ZalreLiaLogs.Log("Input Is Empty from Dashboard");
		}
        // Ads run only once the launch count exceeds the threshold. With a threshold of 2,
        // launches 1 and 2 give false and launch 3 gives true. With an empty remote value the
        // threshold is 0 and GameLaunchCount is not reloaded, so the result depends on its earlier
        // value.
        if (GameLaunchCount > adsOnConsecutiveLaunch)
        {
            isAdShowLaunchSession = true;
        }
        else
        {
            isAdShowLaunchSession = false;
        }		
	}
}
