/*
 * Fetches three leaderboards (top players, the player's own position and Facebook friends) through
 * AzureWebAppApiManager and keeps the latest rows in lists for readers. Each board has its own
 * loading flag, timer, retry flag and attempt counter. loadDataFromDatabase starts any board not
 * already loading, the Output callbacks store data or flag a retry, and Update counts unscaled
 * time and turns slow requests into retries. Retries go back through loadDataFromDatabase until a
 * board's counter reaches 11; after that, failure flags are set and BadConnectionWarningEvent is
 * raised. A redirect to a leaderboard page or a LeaderoardFBEvent restarts the cycle.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalreLia.Utilities;
using Newtonsoft.Json;
using System;

public class LeaderboardDatabaseManager : MonoBehaviour
{
    [System.Serializable]
    public class APILeaderBoardRequest
    {
        public int count = 10;
    }
    [System.Serializable]
    public class APILeaderBoardMyPositionRequest
    {
        public string uniqueIdentifier;

        public APILeaderBoardMyPositionRequest(string _uniqueIdentifier)
        {
            uniqueIdentifier = _uniqueIdentifier;
        }
    }
    public static LeaderboardDatabaseManager Singleton { get; private set; }

    private bool _topPlayersIsLoading = false;
    /// <summary>
    /// Reports loading only while a request is pending and no rows have arrived, so a refresh with
    /// earlier rows still present shows as not loading.
    /// </summary>
    public bool topPlayersIsLoading
    {
        get
        {
            return (_topPlayersIsLoading && _topPlayers.Count == 0) ? true : false;
        }
    }
    private List<WALeaderboardDisplayData> _topPlayers = new List<WALeaderboardDisplayData>();
    /// <summary>
    /// Returns the live list. A successful callback replaces it with a new list rather than
    /// changing it, so a caller holding the old reference keeps the old rows.
    /// </summary>
    public List<WALeaderboardDisplayData> topPlayers
    {
        get
        {
            return _topPlayers;
        }
    }

    private bool _myPositionIsLoading = false;
    /// <summary>
    /// Same rule as topPlayersIsLoading: true only with a pending request and an empty list.
    /// </summary>
    public bool myPositionIsLoading
    {
        get
        {
            return (_myPositionIsLoading && _myPosition.Count == 0) ? true : false;
        }
    }
    private List<WALeaderboardDisplayData> _myPosition = new List<WALeaderboardDisplayData>();
    public List<WALeaderboardDisplayData> myPosition
    {
        get
        {
            return _myPosition;
        }
    }
    private bool _facebookFriendsIsLoading = false;
    public bool facebookFriendsIsLoading
    {
        get
        {
            return (_facebookFriendsIsLoading && _facebookFriends.Count == 0) ? true : false;
        }
    }
    private List<WALeaderboardDisplayData> _facebookFriends = new List<WALeaderboardDisplayData>();
    public List<WALeaderboardDisplayData> facebookFriends
    {
        get
        {
            return _facebookFriends;
        }
    }

    /// <summary>
    /// requestSuccesfull becomes true once top players and my position have both succeeded, or when
    /// friends succeeds after top players. requestFailed is set when retries run out or no network
    /// is found.
    /// </summary>
    public bool requestSuccesfull = false;
    public bool requestFailed = false;
    private bool _facebookFriends_request_succesfull = false;
    private bool _my_position_request_succesfull = false;
    private bool _top_players_request_succesfull = false;
    private bool _facebookFriends_request_failed = false;
    private bool _my_position_request_failed = false;
    private bool _top_players_request_failed = false;
    private bool _retry_facebookFriends = false;
    private bool _retry_my_position = false;
    private bool _retry_top_players = false;
    private float _facebookFriends_time_spent = 0f;
    private float _my_position_time_spent = 0f;
    private float _top_players_time_spent = 0f;
    /// <summary>
    /// Attempt counters start at 1 and retries are allowed while the counter is below 11, which
    /// gives ten retries per board before it is marked failed.
    /// </summary>
    private int _retry_attempts_facebookFriends = 1;
    private int _retry_attempts_my_position = 1;
    private int _retry_attempts_top_players = 1;
    /// <summary>
    /// Seconds of unscaled time a request may stay loading before Update forces a retry. It starts
    /// at 20, and a reset load lowers it to 5 for the rest of this object's life.
    /// </summary>
    float waitForResponseTime = 20;

    /// <summary>
    /// Starts all three requests as soon as the object wakes, before OnEnable subscribes to the
    /// events.
    /// </summary>
    private void Awake()
    {
        Singleton = this;
        loadDataFromDatabase();
    }
    void OnEnable()
    {
        Events.instance.AddListener<AfterRedirectEvent>(OnAfterRedirect);
        Events.instance.AddListener<LeaderoardFBEvent>(OnLeaderoardFB);
    }
    void OnDisable()
    {
        Events.instance.RemoveListener<AfterRedirectEvent>(OnAfterRedirect);
        Events.instance.RemoveListener<LeaderoardFBEvent>(OnLeaderoardFB);
    }
    /// <summary>
    /// A friends-board event forces a reset load, which clears every flag and counter and shortens
    /// the timeout.
    /// </summary>
    void OnLeaderoardFB(LeaderoardFBEvent e)
    {
        Debug.LogError("OnLeaderoardFB");
        loadDataFromDatabase(true);
    }
    void OnAfterRedirect(AfterRedirectEvent e)
    {
        // Retries only after an overall failure, and only when the player lands on one of the
        // three pages listed. Unlike a reset load, this keeps the success flags and
        // waitForResponseTime.
        if (requestFailed)
        {
            if (e.page == "multiplayer" || e.page == "leaderboard" || e.page == "leaderboardFB")
            {
                //retry again
                _retry_attempts_facebookFriends = 1;
                _retry_attempts_my_position = 1;
                _retry_attempts_top_players = 1;
                _topPlayersIsLoading = false;
                _myPositionIsLoading = false;
                _facebookFriendsIsLoading = false;
                _facebookFriends_request_failed = false;
                _my_position_request_failed = false;
                requestFailed = false;
                _top_players_request_failed = false;
                loadDataFromDatabase();
            }
        }
    }

    /// <summary>
    /// Each board's timer runs only while that board is loading and is zeroed otherwise. For
    /// example, with a 20 second limit, a request still pending after about 20 seconds gets its
    /// retry flag set here.
    /// </summary>
    private void Update()
    {
        if (_topPlayersIsLoading)
        {
            if (_top_players_time_spent < waitForResponseTime)
            {
                _top_players_time_spent += Time.unscaledDeltaTime;
            }
            else
            {
                _top_players_time_spent = 0;
                _retry_top_players = true;
                Debug.Log("LeaderboardDatabaseManager: topPlayers TIMEOUT");
            }
        }
        else
        {
            _top_players_time_spent = 0;
        }

        if (_myPositionIsLoading)
        {
            if (_my_position_time_spent < waitForResponseTime)
            {
                _my_position_time_spent += Time.unscaledDeltaTime;
            }
            else
            {
                _my_position_time_spent = 0;
                _retry_my_position = true;
                Debug.Log("LeaderboardDatabaseManager: myPosition TIMEOUT");
            }
        }
        else
        {
            _my_position_time_spent = 0;
        }

        if (_facebookFriendsIsLoading)
        {
            if (_facebookFriends_time_spent < waitForResponseTime)
            {
                _facebookFriends_time_spent += Time.unscaledDeltaTime;
            }
            else
            {
                _facebookFriends_time_spent = 0;
                _retry_facebookFriends = true;
                Debug.Log("LeaderboardDatabaseManager: LeaderoardFB TIMEOUT");
            }
        }
        else
        {
            _facebookFriends_time_spent = 0;
        }


        // Retry flags set by the timers above or by a failed callback are handled in the same
        // frame. Clearing the loading flag first lets loadDataFromDatabase start that board again.
        if (_retry_my_position)
        {
            _myPositionIsLoading = false;
            RetryMyPositionRequest();
            _retry_my_position = false;
        }
        if (_retry_top_players)
        {
            _topPlayersIsLoading = false;
            RetryTopPlayersRequest();
            _retry_top_players = false;
        }
        if (_retry_facebookFriends)
        {
            _facebookFriendsIsLoading = false;
            RetryLeaderoardFBRequest();
            _retry_facebookFriends = false;
        }
    }
    /// <summary>
    /// While attempts remain, this reloads through loadDataFromDatabase, which restarts every idle
    /// board, so a board that already finished may be fetched again. After that, the board is
    /// marked failed. The overall failure and warning come only once top players has also failed,
    /// and the offline feedback additionally needs CupManager.Singleton.requestFailed.
    /// </summary>
    private void RetryMyPositionRequest()
    {
        if (_retry_attempts_my_position < 11)
        {
            loadDataFromDatabase();
            _retry_attempts_my_position++;
        }
        else
        {
            _my_position_request_failed = true;
            if (_top_players_request_failed == true)
            {
                requestFailed = true;
                Events.instance.Raise(new BadConnectionWarningEvent("LeaderBoardMyPosition"));
                if (CupManager.Singleton.requestFailed == true)
                {
                    BadConnectionWarning.Singleton.ShowOfflineFeedback();
                }
            }
        }
    }

    /// <summary>
    /// Mirror of RetryMyPositionRequest with the roles of the two boards swapped.
    /// </summary>
    private void RetryTopPlayersRequest()
    {
        if (_retry_attempts_top_players < 11)
        {
            loadDataFromDatabase();
            _retry_attempts_top_players++;
        }
        else
        {
            _top_players_request_failed = true;
            if (_my_position_request_failed == true)
            {
                requestFailed = true;
                Events.instance.Raise(new BadConnectionWarningEvent("LeaderBoardTopPlayers"));
                if (CupManager.Singleton.requestFailed == true)
                {
                    BadConnectionWarning.Singleton.ShowOfflineFeedback();
                }
            }
        }
    }

    /// <summary>
    /// Same scheme for the friends board, except that its own failure alone is enough to set
    /// requestFailed and raise the warning.
    /// </summary>
    private void RetryLeaderoardFBRequest()
    {
        if (_retry_attempts_facebookFriends < 11)
        {
            loadDataFromDatabase();
            _retry_attempts_facebookFriends++;
        }
        else
        {
            _facebookFriends_request_failed = true;
            if (_facebookFriends_request_failed == true)
            {
                requestFailed = true;
                Events.instance.Raise(new BadConnectionWarningEvent("LeaderoardFB"));
                if (CupManager.Singleton.requestFailed == true)
                {
                    BadConnectionWarning.Singleton.ShowOfflineFeedback();
                }
            }
        }
    }

    /// <summary>
    /// Starts a request for each board whose loading flag is clear, raising a
    /// BadConnectionWarningEvent with 6f for each first. Without a network, it raises the plain
    /// warning for all three, sets requestFailed and starts nothing.
    /// </summary>
    public void loadDataFromDatabase(bool reset = false)
    {
        if (!Util.IsNetworkAvailable())
        {
            Events.instance.Raise(new BadConnectionWarningEvent("LeaderBoardTopPlayers"));
            Events.instance.Raise(new BadConnectionWarningEvent("LeaderBoardMyPosition"));
            Events.instance.Raise(new BadConnectionWarningEvent("LeaderoardFB"));
            requestFailed = true;
            return;
        }
        // reset clears all per-board state, so every board is requested afresh with a fresh retry
        // budget, and the timeout drops to 5 seconds.
        if (reset == true)
        {
            _facebookFriends_request_succesfull = false;
            _my_position_request_succesfull = false;
            _top_players_request_succesfull = false;
            _facebookFriends_request_failed = false;
            _my_position_request_failed = false;
            _top_players_request_failed = false;
            _retry_facebookFriends = false;
            _retry_my_position = false;
            _retry_top_players = false;
            _retry_attempts_facebookFriends = 1;
            _retry_attempts_my_position = 1;
            _retry_attempts_top_players = 1;
            _topPlayersIsLoading = false;
            _myPositionIsLoading = false;
            _facebookFriendsIsLoading = false;
            _facebookFriends_time_spent = 0f;
            _my_position_time_spent = 0f;
            _top_players_time_spent = 0f;
            waitForResponseTime = 5;
        }

        // The loading flag is set before the call, so a callback that fires immediately can clear
        // it, and a second call while waiting does not send a duplicate request.
        if (_topPlayersIsLoading == false)
        {
            Events.instance.Raise(new BadConnectionWarningEvent(6f, "LeaderBoardTopPlayers"));
            _topPlayersIsLoading = true;
            Leaderoard();
        }
        if (_myPositionIsLoading == false)
        {
            Events.instance.Raise(new BadConnectionWarningEvent(6f, "LeaderBoardMyPosition"));
            _myPositionIsLoading = true;
            LeaderoardMyPos();
        }
        if (_facebookFriendsIsLoading == false)
        {
            Events.instance.Raise(new BadConnectionWarningEvent(6f, "LeaderoardFB"));
            _facebookFriendsIsLoading = true;
            LeaderoardFB();
        }
    }

    public void Leaderoard()
    {
        AzureWebAppApiManager.Singleton.Leaderboard(OutputLeaderoard);
    }
    public void LeaderoardMyPos()
    {
        AzureWebAppApiManager.Singleton.LeaderboardMyPostion(PlayerLocalData.UniqueIdentifier, OutputLeaderoardMyPos);
    }
    public void LeaderoardFB()
    {
        AzureWebAppApiManager.Singleton.LeaderboardFacebook(PlayerLocalData.FacebookFriendsIDs, OutputLeaderoardFB);
    }

    /// <summary>
    /// Success needs non-null data and an error exactly equal to string.Empty, so a null error
    /// counts as failure. Success stores the list and raises the plain warning event for this
    /// board; failure only sets the retry flag for Update.
    /// </summary>
    private void OutputLeaderoard(List<WALeaderboardDisplayData> data, string error)
    {
        if (data != null)
        {
            Debug.Log("OutLeaderoard " + data.Count);
        }

        if (data != null && error == string.Empty)
        {
            _topPlayersIsLoading = false;
            _top_players_request_succesfull = true;
            if (_my_position_request_succesfull == true)
            {
                requestSuccesfull = true;//all boards captured
            }
            _topPlayers = data;
            Events.instance.Raise(new BadConnectionWarningEvent("LeaderBoardTopPlayers"));
        }
        else
        {
            _retry_top_players = true;
        }
    }
    /// <summary>
    /// Same handling for the player's own position; it sets requestSuccesfull when top players has
    /// already succeeded.
    /// </summary>
    private void OutputLeaderoardMyPos(List<WALeaderboardDisplayData> data, string error)
    {
        if (data != null)
        {
            Debug.Log("OutLeaderoardMyPos " + data.Count);
        }

        if (data != null && error == string.Empty)
        {
            _myPositionIsLoading = false;
            _my_position_request_succesfull = true;
            if (_top_players_request_succesfull == true)
            {
                requestSuccesfull = true;//all boards captured
            }
            _myPosition = data;
            Events.instance.Raise(new BadConnectionWarningEvent("LeaderBoardMyPosition"));
        }
        else
        {
            _retry_my_position = true;
        }
    }
    /// <summary>
    /// Friends board callback; it sets requestSuccesfull when top players has succeeded, regardless
    /// of the my-position board.
    /// </summary>
    private void OutputLeaderoardFB(List<WALeaderboardDisplayData> data, string error)
    {
        if (data != null)
        {
            Debug.Log("OutLeaderoardFB " + data.Count);
        }

        if (data != null && error == string.Empty)
        {
            _facebookFriendsIsLoading = false;
            _facebookFriends_request_succesfull = true;
            if (_top_players_request_succesfull == true)
            {
                requestSuccesfull = true;//all boards captured
            }
            _facebookFriends = data;
            Events.instance.Raise(new BadConnectionWarningEvent("LeaderoardFB"));
        }
        else
        {
            _retry_facebookFriends = true;
        }
    }
}
