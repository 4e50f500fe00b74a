/*
 * Daily challenge that counts matches finished in the top three. Every win counts, and a loss
 * counts when its position is 0 to 2. Progress is stored and reported like the other challenges,
 * and crossing the target pays gold once and restarts the daily challenge timer.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class FinishTop3PvpMatches : Challenge {

    public int finishCount = 3;

    public override string fullName {
        get {
            return "FinishTop3PvpMatches_" + base.fullName;
        }
    }

    public override Dictionary<string, object> data {
        get {
            description = string.Format("{0} / {1}", currentFinishCount, finishCount);
            return base.data;
        }
    }

    /// <summary>
    /// Stored under fullName, so each challenge keeps its own counter and reset zeroes only this
    /// one.
    /// </summary>
    private int currentFinishCount {
        get{
            return ObscuredPrefs.GetInt(fullName, 0);
        }
        set{
            ObscuredPrefs.SetInt(fullName, value);
            ObscuredPrefs.Save();
        }
    }

    public override bool isDone {
        get{
            return currentFinishCount >= finishCount;
        }
    }

    void OnEnable() {
        Events.instance.AddListener<WinEvent>(OnWin);
        Events.instance.AddListener<LoseEvent>(OnLose);
    }
    
    void OnDisable() {
        Events.instance.RemoveListener<WinEvent>(OnWin);
        Events.instance.RemoveListener<LoseEvent>(OnLose);
    }

    private void OnWin(WinEvent e) {
        if(!AsyncManager.isActive) return;
        if (!isDone) {
            currentFinishCount+=1;
            if (isDone) {
                GameManager.Player.gold += reward.gold;
                DailyChallengeManager.setWaitDateTimeToCurrentDataTime();
            }
        }
    }

    private void OnLose(LoseEvent e) {
        if(!AsyncManager.isActive) return;
        if (!isDone) {
            // The position is checked as 0 to 2 inclusive, so a LoseEvent with position 3 or a
            // negative position leaves the count unchanged.
            if(e.position >= 0 && e.position <= 2) currentFinishCount+=1;
            // With a target of 3, the count moving from 2 to 3 pays reward.gold; later events are
            // skipped because isDone is already true.
            if (isDone) {
                GameManager.Player.gold += reward.gold;
                DailyChallengeManager.setWaitDateTimeToCurrentDataTime();
            }
        }
    }

    public override void reset() {
        currentFinishCount = 0;
    }
}
