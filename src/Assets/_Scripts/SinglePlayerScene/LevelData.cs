/*
 * Defines a level's settings and its saved progress, plus medal thresholds that turn a run's xp,
 * time and health into a score. Progress values live in ObscuredPrefs under keys prefixed with the
 * level's ID, so two entries sharing toScene and sceneOption share all saved state. Unlock checks
 * combine the stored unlocked flag, the star total from StarManager and the completion records of
 * other levels, which uncompletedLevelName turns into display names through LevelManager's level
 * list.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class MissionGoal
{
    [Serializable]
    public class Goal
    {
        public float bronze = 0;
        public float silver = 0;
        public float gold = 0;

        /// <summary>
        /// Thresholds are checked best first; direction true means higher is better and false means
        /// lower is better. Example with bronze 10, silver 20, gold 30 and value 25: it is not at
        /// least 30 but is at least 20, so the score is 500. A value past every threshold scores 0.
        /// </summary>
        public int getScore(float value, bool direction = true)
        {
            Vector3 scores = new Vector3(100, 500, 1000);
            if (direction)
            {
                return (int)(value >= gold ? scores.z : (value >= silver ? scores.y : (value >= bronze ? scores.x : 0)));
            }
            else
            {
                return (int)(value <= gold ? scores.z : (value <= silver ? scores.y : (value <= bronze ? scores.x : 0)));
            }
        }
    }
    public Goal xpGoal = new Goal();
    public Goal timeGoal = new Goal();
    public Goal healthGoal = new Goal();

    /// <summary>
    /// Time uses the lower-is-better direction, so for time the gold threshold must be the
    /// smallest; three golds total 3000.
    /// </summary>
    public int getTotalScore(float xp, float time, float health)
    {
        int total = xpGoal.getScore(xp);
        total += timeGoal.getScore(time, false);
        total += healthGoal.getScore(health);

    	return total;

    }
}

/// <summary>
/// This class represents the settings of each level. The levels can be played in map or arena, the PVP levels are the levels
/// played 1v1 against other player.
/// </summary>
[Serializable]
public class LevelData
{
    public string name = "TheRival";
	public string toScene = "TheRival";
	public string description = String.Empty;
	public string sceneOption = "default";

    public int minStars = 0;
    public bool hasStars = true;
    public bool hasTime = true;
    public string overallTime = "01:00:00";
    public int cashPool = 10000;

    public List<Price> PVPRewards;
    public List<string> completeLevelsToUnlock = new List<string>();
    public int collectStarsToUnlock = 0;

    public bool isMultiplayer = false;
    public bool unlocked = false;
    public bool enabled = true;
    public bool isFoldOut = false;

    public string characterSpriteName = "character_3";
    public string characterText = "[Character text...]";

    public Vector3 markerPosition = Vector3.zero;

    public MissionGoal missionGoal;

    public bool isPVP;

    public float pvpMinSpeed = 20;
    public float pvpMaxSpeed = 35;

    public UIAtlas characterAtlas;

    public enum MoneyType
    {
        Cash,
        Gold
    }

    /// <summary>
    /// Key prefix for all saved data of this level, for example "TheRival_default".
    /// </summary>
    public string ID
    {
        get
        {
            return toScene + "_" + sceneOption;
        }
    }

    public float missionTime
    {
        get
        {
            return ObscuredPrefs.GetFloat(ID + ("_Mission_Time"), 0);
        }
        set
        {
            ObscuredPrefs.SetFloat(ID + ("_Mission_Time"), value);
        }
    }

    /// <summary>
    /// Before anything is saved it reads as the full cashPool; writes are clamped to the range 0
    /// through cashPool.
    /// </summary>
    public int currentCashPool
    {
        get
        {
            return ObscuredPrefs.GetInt(ID + ("_Cash_Pool"), cashPool);
        }
        set
        {
            ObscuredPrefs.SetInt(ID + ("_Cash_Pool"), Mathf.Clamp(value, 0, cashPool));
        }
    }

    public int currentCashPoolInPercent
    {
        get
        {
            // Integer percent of the pool left, before DryOutManager maps it; for example 2500 of
            // 10000 gives 25.
            int per = currentCashPool * 100 / cashPool;
            return DryOutManager.Singleton.getRewardPercent(per);
        }
    }

    public int getCashPoolRward(int payoutCash)
    {
        // Integer division truncates; for example 350 cash at 25 percent pays 87.
        return payoutCash * currentCashPoolInPercent / 100;
    }

    public bool isStarsUnlocked
    {
        get
        {
            return StarManager.Singleton.getTotalAchievedStars() >= collectStarsToUnlock;
        }
    }

    public int completedStars
    {
        get
        {
            return StarManager.Singleton.getMissionStars(ID);
        }
    }

    /// <summary>
    /// A missing "_Completed" key reads as -1, so any other stored value counts as completed; an
    /// empty list yields true.
    /// </summary>
    public bool isCompleteLevelsUnlocked
    {
        get
        {
            int completedLevelsCount = 0;
            foreach (string levelName in completeLevelsToUnlock)
            {
                if (ObscuredPrefs.GetInt(levelName + "_Completed", -1) != -1)
                {
                    completedLevelsCount++;
                }
            }
            return completeLevelsToUnlock.Count == completedLevelsCount;
        }
    }

    /// <summary>
    /// Returns the first listed level without a completion record, as the name of the level whose
    /// ID matches it, or the raw entry if none matches; empty when all are complete.
    /// </summary>
    public string uncompletedLevelName
    {
        get
        {
            foreach (string levelName in completeLevelsToUnlock)
            {
                if (ObscuredPrefs.GetInt(levelName + "_Completed", -1) == -1)
                {
                    LevelData level = LevelManager.Singleton.levels.Where<LevelData>(a => (a.toScene + "_" + a.sceneOption == levelName )).FirstOrDefault();
                    if (level == null)
                        return levelName;
                    return level.name;
                }
            }
            return string.Empty;
        }
    }

    public bool isPlayed
    {
        get
        {
            return LevelManager.isLevelPlayed(ID);
        }
    }

    public int timesPlayed
    {
        get
        {
            return ObscuredPrefs.GetInt(ID + "_TimesPlayed", 0);
        }
    }

    /// <summary>
    /// True when the unlocked flag is set, or when both the star and completed-level requirements
    /// are met.
    /// </summary>
    public bool isAllUnlocked
    {
        get
        {
            if (!unlocked && isStarsUnlocked && isCompleteLevelsUnlocked)
                return true;
            else
                return unlocked;
        }
    }
}
