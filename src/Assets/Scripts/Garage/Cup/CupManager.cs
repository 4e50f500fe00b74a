/*
 * Fetches the local player's leaderboard position from the web API and hands it to subscribers of
 * PlayerPositionRequestEvent, retrying on timeout or error. playerPositionRequest checks the
 * network and the in-flight flag, then LeaderoardPlayerPos calls the API manager with
 * OutputLeaderoardPos as the callback. While a request is in flight, Update counts unscaled time.
 * After six seconds, or after an error response, Update calls Retry_Request, which gives up after
 * twenty retries and calls Fail. The callback only stores the data and sets a flag, so subscribers
 * are notified from the next Update, and a later redirect to certain pages restarts a failed
 * fetch.
 */
using System;
using UnityEngine;
using ZalreLia.Utilities;
using UnityEngine.Events;

[Serializable]
public class CupManager : MonoBehaviour
{
    [Serializable]
    public class APIPlayerPositionRequest
    {
        public string uniqueIdentifier;

        public APIPlayerPositionRequest(string uniqueIdentifier)
        {
            this.uniqueIdentifier = uniqueIdentifier;
        }
    }

    /// <summary>
    /// Invoked from Update once per response, including failed ones, so subscribers can receive
    /// null data.
    /// </summary>
    public static PlayerPositionRequestDelegate PlayerPositionRequestEvent;

    public static CupManager Singleton { get; private set; }

    public delegate void PlayerPositionRequestDelegate(WALeaderboardDisplayData playerData);

    public CupPositionData data;

    WALeaderboardDisplayData _playerData;
    public WALeaderboardDisplayData playerData { get { return _playerData; } }

    /// <summary>
    /// Set by the callback and cleared by Update when it invokes the delegate.
    /// </summary>
    bool isPlayerPositionRequested = false;


    bool _retry = false;
    bool _requestIsSent = false;
    float _wait_for_response_time = 6.0f;
    float _time_spent = 0;
    /// <summary>
    /// Starts at 1, and only that first attempt raises the timed connection warning; Retry_Request
    /// stops at 21, so 21 requests are sent at most.
    /// </summary>
    int _retry_attemts = 1;

    public bool requestSuccesfull = false;

    public bool requestFailed = false;


    void Awake()
    {
        Singleton = this;
    }

    void Start()
    {
        playerPositionRequest();
    }

    void OnEnable()
    {
        Events.instance.AddListener<AfterRedirectEvent>(OnAfterRedirect);

            
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<AfterRedirectEvent>(OnAfterRedirect);
    }


    void OnAfterRedirect(AfterRedirectEvent e)
    {
        if (requestFailed)
        {
            // Restarts only after a failed fetch and only for these pages; resetting the counter
            // and the in-flight flag lets playerPositionRequest send again.
            if (e.page == "multiplayer" || e.page == "main" || e.page == string.Empty)
            {
                _retry_attemts = 1;
                _requestIsSent = false;
                requestFailed = false;
                playerPositionRequest();
            }
        }
    }

    void Update()
    {
        if (_requestIsSent)
        {
            if (_time_spent < _wait_for_response_time)
            {
                _time_spent += Time.unscaledDeltaTime;
            }
            else
            {
                _requestIsSent = false;
                _time_spent = 0;
                _retry = true;
                Debug.Log("CupManager: TIMEOUT");
            }
        }
        else
        {
            // Outside a request the timer stays at zero, so each new request gets the full six
            // seconds.
            _time_spent = 0;
        }

        if (_retry)
        {
            Retry_Request();
            _retry = false;
        }

        if (isPlayerPositionRequested)
        {
            isPlayerPositionRequested = false;

            if (PlayerPositionRequestEvent != null)
            {
                PlayerPositionRequestEvent(playerData);
            }
        }
            
        
        
    }

    public void playerPositionRequest()
    {
        // Without a network the fetch fails at once, with no retries and no timer.
        if (!Util.IsNetworkAvailable())
        {
            Debug.Log("CupManager: NO NETWORK!!!");
            requestFailed = true;
            Fail();
            Events.instance.Raise(new BadConnectionWarningEvent("RankingData"));
            return;
        }

        // While a request is still in flight this does nothing, so a second call cannot start a
        // parallel request.
        if (_requestIsSent == false)
        {
            Debug.Log("REQUESTED RANKING DATA");

            if (_retry_attemts == 1)
            {
                Events.instance.Raise(new BadConnectionWarningEvent(_wait_for_response_time, "RankingData", string.Empty));
            }

            _requestIsSent = true;

            LeaderoardPlayerPos();
        }
        
    }



    public void LeaderoardPlayerPos()
    {

        AzureWebAppApiManager.Singleton.LeaderboardPlayerPosition(PlayerLocalData.UniqueIdentifier, OutputLeaderoardPos);
    }

    void OutputLeaderoardPos(WALeaderboardDisplayData data, string error)
    {
        _requestIsSent = false;
        isPlayerPositionRequested = true;
        _playerData = data;

        // Success needs non-null data and an exactly empty error string; anything else only sets
        // _retry, and Update retries on its next frame.
        if (data != null && error == string.Empty)
        {

            Events.instance.Raise(new BadConnectionWarningEvent("RankingData"));

            requestSuccesfull = true;

            Debug.Log("CupManager: SUCCESS (" + (_time_spent) + ")");
        }
        else
        {
            _retry = true;
        }
    }

    void Retry_Request()
    {
        if (_retry_attemts < 21)
        {
            Debug.Log("RETRY TO GET RANKING DATA - " + _retry_attemts);
            _retry_attemts++;
            playerPositionRequest();
        }
        else
        {
            requestFailed = true;
            
            Fail();
        }
    }

    void Fail()
    {

        // When an AsyncManager exists, a failure also returns to the garage; otherwise offline
        // feedback appears only if the leaderboard database request has failed too.
        if (AsyncManager.Singleton != null)
        {
            BadConnectionWarning.Singleton.ShowOfflineFeedback();

            AsyncManager.Singleton.ReturnToGarage();
        }else if (LeaderboardDatabaseManager.Singleton.requestFailed)
        {
            BadConnectionWarning.Singleton.ShowOfflineFeedback();
        }
    
    }
}
