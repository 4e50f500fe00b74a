/*
 * Daily challenge that counts opponents destroyed by the player's car. The count lives in
 * ObscuredPrefs under fullName and is saved on every change. data rewrites the description as
 * "count / target" before returning the base data. The kill that reaches the target pays the
 * reward gold and restarts the daily challenge timer.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class DestroyOpponentsInAMatch : Challenge {

    public int destroyedOpponents = 3;

    public override string fullName {
        get {
            return "DestroyOpponentsInAMatch_" + base.fullName;
        }
    }

    /// <summary>
    /// For example, 2 of 3 opponents destroyed shows "2 / 3".
    /// </summary>
    public override Dictionary<string, object> data {
        get {
            description = string.Format("{0} / {1}", currentDestroyedOpponents, destroyedOpponents);
            return base.data;
        }
    }

    private int currentDestroyedOpponents {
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
            return currentDestroyedOpponents >= destroyedOpponents;
        }
    }

    void OnEnable() {
        Events.instance.AddListener<CarDestroyedEvent>(OnCarDestroyed);
    }
    
    void OnDisable() {
        Events.instance.RemoveListener<CarDestroyedEvent>(OnCarDestroyed);
    }

    private void OnCarDestroyed(CarDestroyedEvent e) {
        // Kills are counted only while AsyncManager is active.
        if(!AsyncManager.isActive) return;
        // Only the player's car destroying something other than itself counts, and only opponents
        // with AIBoss that have not finished and can still drive.
        if(e.destroyedObject != GameManager.Player.car.gameObject && e.destroyedByObject == GameManager.Player.car.gameObject) {
            if (!isDone) {
                AIBoss ai = e.destroyedObject.GetComponent<AIBoss>();
                if(ai == null) return;
                if (ai.finishTime > 0) return;
                if (!ai.canDrive) return;
                currentDestroyedOpponents+=1;
                // Because of the !isDone guard above, this pays once: only the increment that
                // crosses the target reaches here with isDone true.
                if (isDone) {
                    GameManager.Player.gold += reward.gold;
                    DailyChallengeManager.setWaitDateTimeToCurrentDataTime();
                }
            }
        }
    }

    public override void reset() {
        currentDestroyedOpponents = 0;
    }
}
