/*
 * Picks and keeps up to three daily challenges from a configured pool, storing the chosen pool
 * indexes in ObscuredPrefs and pacing new picks with a shared timer. On Awake,
 * InitMultipleChallenges retires finished challenges, compacts the slots and fills empty slots as
 * far as the timer allows. It then clones each chosen challenge under this object and publishes
 * the clones in the static currentChallenges list. Challenges restart the timer through
 * setWaitDateTimeToCurrentDataTime when one is completed, and UI code pulls progress through
 * SendDataToChallenges. Start queues the announcement dialog when initialization asked for it, so
 * Awake must run first.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class DailyChallengeManager : MonoBehaviour {

    /// <summary>
    /// Inspector-only overrides: restarting the timer on load, and forcing the three slot indexes,
    /// where each index must be -1 or a valid pool index.
    /// </summary>
    [System.Serializable]
    public class Test {
        public bool active;
        public bool setWaitDateTime;
        
        public bool setChallenges;
        public int[] challengeIndexes = new int[]{-1, -1, -1};
    }

    public List<DailyChallenge> dailyChallenges = new List<DailyChallenge>();
    /// <summary>
    /// Static, so UI code can reach the clones from the latest initialization without a reference;
    /// it is cleared at the start of each initialization.
    /// </summary>
    public static List<DailyChallenge> currentChallenges = new List<DailyChallenge>();
    /// <summary>
    /// Fetched from the timer manager by its key on first use and cached for the rest of the
    /// session.
    /// </summary>
    private static UnbiasedTimer _timer = null;
    public static UnbiasedTimer timer {
        get {
            if(_timer == null) {
                _timer = UnbiasedTimerManager.Singleton.getTimerByKey("daily_challenge_timer");
            }
            return _timer;
        }
        
    }

    public Test test = new Test();
    private int[] _currentChallenges;
    private bool showDialog;

    /// <summary>
    /// Restarting the timer starts a new wait before more challenges can be handed out.
    /// </summary>
    public static void setWaitDateTimeToCurrentDataTime () {
        timer.start();
    }

    /// <summary>
    /// Each read builds a new array from the three stored keys, where -1 means an empty slot. The
    /// setter ignores arrays that are not exactly three long.
    /// </summary>
    private int[] currentChallengeIndexes {
        get{
            return new int[] {
                ObscuredPrefs.GetInt("DailyChallengeManager_currentChallengeIndex", -1),
                ObscuredPrefs.GetInt("DailyChallengeManager_currentChallengeIndex_1", -1),
                ObscuredPrefs.GetInt("DailyChallengeManager_currentChallengeIndex_2", -1),
            };
        }
        set{
            if(value.Length != 3) return;
            ObscuredPrefs.SetInt("DailyChallengeManager_currentChallengeIndex", value[0]);
            ObscuredPrefs.SetInt("DailyChallengeManager_currentChallengeIndex_1", value[1]);
            ObscuredPrefs.SetInt("DailyChallengeManager_currentChallengeIndex_2", value[2]);
        }
    }

    /// <summary>
    /// Reads and writes the same key as slot 0 of currentChallengeIndexes.
    /// </summary>
    private int currentChallengeIndex {
        get{
            return ObscuredPrefs.GetInt("DailyChallengeManager_currentChallengeIndex", -1);
        }
        set{
            ObscuredPrefs.SetInt("DailyChallengeManager_currentChallengeIndex", value);
        }
    }

    void Awake () {
        InitMultipleChallenges();
    }

    void Start () {
        if(showDialog) {
            // showDialog is only set during initialization and is cleared here, so the dialog is
            // queued at most once per component.
            DialogStackManager.Singleton.AddDialogToStack(new UIShowDialogEvent("daily_challenges", "Daily Challenges!" , string.Empty, "character_girl_2", "[]", true, "OK", true, string.Empty, string.Empty, 0, true), false);
            showDialog = false;
        }
    }

    // all active challenges
    private void InitMultipleChallenges() {
        currentChallenges.Clear();

        // With an empty pool nothing is picked and currentChallenges stays empty.
        if(dailyChallenges.Count == 0) return;
        if(test.active && test.setWaitDateTime) timer.start(); // test

        int activeChallengesCount = 0;
        bool scheduleNotification = false;

        // When the timer is not active, one challenge is allowed for the first day plus one per
        // further whole day, capped at 3: 1.5 days elapsed gives 1 + 1 = 2. While the timer is
        // active the allowance stays 0 and no slot is filled.
        if(!timer.isActive) {
            activeChallengesCount = (int)timer.elapsedTime.TotalDays + 1;
            if(activeChallengesCount > 3) activeChallengesCount = 3;
            // Notification 3 is replaced by one due 60 seconds after the timer's remaining time,
            // and the limit notification below is marked as possibly needed.
            if(activeChallengesCount > 1 && Notifications.active) {
                Notifications.CancelNotification(3);
                DateTime now = DateTime.Now;
                DateTime fireDate = now.Add(timer.remaining);
                Notifications.ScheduleNotification(fireDate.AddSeconds(60), "New challenge received!", 3, string.Empty, string.Empty);
                scheduleNotification = true;
            }
        }

        // Working copy of the slot indexes. Everything below edits it, and it is written back to
        // storage at the end.
        _currentChallenges = currentChallengeIndexes;

        if(test.active && test.setChallenges) {
            if(test.challengeIndexes.Length != 3) {
                Debug.LogError("3 Challenges should be set for testing");
            }
            else {
                bool allOk = true;
                for(int i = 0; i < 3; i++) {
                    // Each forced index must be -1 or inside the pool; a single bad value discards
                    // the whole override.
                    if(test.challengeIndexes[i] < -1 || test.challengeIndexes[i] > dailyChallenges.Count-1) {
                        allOk = false;
                        Debug.LogError("Wrong challenge indexes are set for testing");
                        break;
                    }
                }
                if(allOk) {
                    _currentChallenges = test.challengeIndexes;
                }
            }
        }

        for(int i = 0; i < 3; i++) {
            // A finished challenge has its progress cleared and its slot emptied so it can be
            // refilled, and it counts toward the completions tracked for the day.
            if(_currentChallenges[i] != -1 && dailyChallenges[_currentChallenges[i]].isDone) {
                dailyChallenges[_currentChallenges[i]].reset();
                _currentChallenges[i] = -1;
                EventTrackingManager.FuseEventTracking.ChallengesCompletedOnThisDay++;
                EventTrackingManager.FuseEventTracking.RegisterCompleteDailyChallengeEvent();
            }
        }

        // Moves filled slots to the front in their order and empty ones to the back.
        SortChallenges();

        for(int i=0;i<3;i++) {
            bool isNew = false;
            // Empty slots are filled only while the allowance lasts, and each new pick restarts
            // the timer.
            if(_currentChallenges[i] == -1 && activeChallengesCount > 0) {
                    int newIndex = GetRandomChallenge();
                    _currentChallenges[i] = newIndex;
                    activeChallengesCount--;
                    setWaitDateTimeToCurrentDataTime();
                    isNew = true;
            }
            if(_currentChallenges[i] != -1) {
                // The pool entry is cloned so the live challenge runs as a child of this object;
                // isNew lets the UI play its new-challenge feedback.
                GameObject dailyChallenge = (GameObject)Instantiate(dailyChallenges[_currentChallenges[i]].gameObject);
                DailyChallenge dailyChallengeInstance = dailyChallenge.GetComponent<DailyChallenge>();
                dailyChallenge.name = dailyChallenges[_currentChallenges[i]].gameObject.name + "(" + dailyChallengeInstance.name + ")";
                dailyChallenge.transform.parent = transform;
                dailyChallengeInstance.isNew = isNew;
                currentChallenges.Add(dailyChallengeInstance);
            }
        }

        // The slot indexes are persisted so the next start sees the same challenges.
        currentChallengeIndexes = _currentChallenges;

        // if the SendDailyChallengeDataEvent is called after the scene is already loaded then sendData it.
        // DailyChallengesDialogUI Awake function is used to set the challenge ui but only after scene (mainmenu) is loaded
        // challenges that are added later must also sendData again to SendDataToChallenges 
        if(
            currentChallenges.Count > 0 
            && LevelManager.Singleton.mainScene == Application.loadedLevelName 
            && GameManager.previewSceneData.SceneName == string.Empty
        ) {
            // Data is sent only on the main scene, with no preview scene set, and only once the
            // tutorial is completed or disabled; the dialog is then flagged for Start.
            if(GameManager.Player.CurrentTutorial == Player.Tutorials.Completed || GameManager.Player.CurrentTutorial == Player.Tutorials.Disabled) {
                SendDataToChallenges();
                if(GameManager.previewSceneData.SceneName == string.Empty) showDialog = true;
            }
        }

        if(Notifications.active) {
            // Notification 4 is scheduled for the same time as notification 3 only when exactly
            // two challenges are held and notification 3 was scheduled in this run; otherwise it
            // is cancelled.
            if(currentChallenges.Count == 2 && scheduleNotification != false) {
                DateTime now = DateTime.Now;
                Notifications.ScheduleNotification(now.Add(timer.remaining).AddSeconds(60), "The 3 challenge limit has been reached!", 4, string.Empty, string.Empty);                
            }
            else {
                Notifications.CancelNotification(4);
            }
        }
    }

    /// <summary>
    /// Draws pool indexes until one is not already in a slot; containsValue is true when the draw
    /// is free. After 20 draws it keeps the last draw even if that index repeats. The chosen
    /// challenge's progress is cleared before it is returned.
    /// </summary>
    private int GetRandomChallenge() {
        bool containsValue;
        int attempts = 0;
        int rnd = -1;
        do{
            attempts++;
            containsValue = true;
            rnd = UnityEngine.Random.Range(0, dailyChallenges.Count);
            for(int i=0; i<3; i++) {
                if(_currentChallenges[i] == rnd) {
                    containsValue = false;
                    break;
                }
            }
        }while(!containsValue && attempts < 20);
        dailyChallenges[rnd].reset();
        return rnd;
    }


    // in the menu sort from right to left instead of left to right
    // this results in the challenges are active for a longer time
    private void SortChallenges () {
        // Example: [5, -1, 7] becomes [5, 7, -1]. The first pass places one -1 per empty slot from
        // the right end, and the second copies the filled indexes from the left in their order.
        int[] tmpCur = new int[]{-1, -1, -1};

        int ii = 2;
        int _i = 2;
        for(; ii >= 0; ii--) {
            if(_currentChallenges[ii] == -1) {
                tmpCur[_i] = _currentChallenges[ii];
                _i--;
            }
        }

        int _ii = 0;
        int __i = 0;
        for(; _ii < 3; _ii++) {
            if(_currentChallenges[_ii] != -1) {
                tmpCur[__i] = _currentChallenges[_ii];
                __i++;
            }
        }

        _currentChallenges = tmpCur;   
    }

    /// <summary>
    /// Asks each current clone to send its data; nothing happens while the list is empty.
    /// </summary>
    public static void SendDataToChallenges() {
        for(int i = 0; i < currentChallenges.Count; i++) {
            currentChallenges[i].sendData();
        }
    }

}
