/*
 * Daily challenge that counts wins made with a car of the highest tier the player has purchased.
 * It uses the same stored counter, description format and one-time reward as the plain win
 * challenge.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class WinWithHighestTierCar : Challenge {

    public int winCount = 3;

    public override string fullName {
        get {
            return "WinWithHighestTierCar_" + base.fullName;
        }
    }

    public override Dictionary<string, object> data {
        get {
            description = string.Format("{0} / {1}", currentWinCount, winCount);
            return base.data;
        }
    }

    private int currentWinCount {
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
            return currentWinCount >= winCount;
        }
    }

    void OnEnable() {
        Events.instance.AddListener<WinEvent>(OnWin);
    }
    
    void OnDisable() {
        Events.instance.RemoveListener<WinEvent>(OnWin);
    }

    private void OnWin(WinEvent e) {
        if(!AsyncManager.isActive) return;
        // Tiers are compared, not cars: any car the player drives that shares the highest
        // purchased tier qualifies.
        if(GameManager.Player.car.pattern.tier != GameManager.Player.carCollection.getHighestTierPurchasedHolder.pattern.tier) return;
        if (!isDone) {
            currentWinCount+=1;
            if (isDone) {
                // The reward is added once, on the win that makes the count reach winCount.
                GameManager.Player.gold += reward.gold;
                DailyChallengeManager.setWaitDateTimeToCurrentDataTime();
            }
        }
    }

    public override void reset() {
        currentWinCount = 0;
    }
}
