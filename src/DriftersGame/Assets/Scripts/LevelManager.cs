/*
 * Keeps the inspector list of LevelData and a static Singleton set in Awake, and stores per-level
 * progress in ObscuredPrefs under keys made of the level ID plus a suffix. Marking a level
 * completed also records it as the last completed ID and, on the first completion of a non-PVP
 * level, registers spend tracking. getRandomNextPVPLevel draws PVP levels without repeats from a
 * persisted JSON list of IDs, filtered by the speed of the player's car, and refills the list once
 * it is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class LevelManager : MonoBehaviour {
	public static LevelManager Singleton { get; private set; }

	public List<LevelData> levels = new List<LevelData>();

	public string mainScene = "garage";
	public static LevelData CurrentLevelData;

	void Awake() {
		Singleton = this;
	}

    /// <summary>
    /// Any stored value other than -1 counts as completed, and a level never written reads the
    /// default -1, so SetLevelCompleted(id, false) is the same as never completing it.
    /// </summary>
    public static bool isLevelCompleted(string levelID) {
        if (ObscuredPrefs.GetInt(levelID + "_Completed", -1) == -1)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Reads the old value before overwriting it, so the tracking calls fire only on a change from
    /// not completed to completed. LastCompletedLevelID is updated on every call, even when value
    /// is false.
    /// </summary>
    public static void SetLevelCompleted(string levelID, bool value)
    {
        int intValue = (value) ? 1 : -1;
        var lastValue = ObscuredPrefs.GetInt(levelID + "_Completed", -1);
        var levelData = Singleton.getLevelDataByID(levelID);

        ObscuredPrefs.SetInt(levelID + "_Completed", intValue);
        LevelManager.LastCompletedLevelID = levelID;        

        if (lastValue == -1 && intValue == 1 && !levelData.isPVP)
        {
            EventTrackingManager.FuseEventTracking.RegisterSpendGrindByCampaignProgress();
            EventTrackingManager.FuseEventTracking.RegisterSpendPremiumByCampaignProgress();            
        }
    }
    public static string LastCompletedLevelID
    {
        get
        {
            return ObscuredPrefs.GetString("Last_Completed_LevelID", string.Empty);
        }
        set
        {
            ObscuredPrefs.SetString("Last_Completed_LevelID", value);
        }
    }

    public static bool isLevelPlayed(string levelID) {
        if (ObscuredPrefs.GetInt(levelID + "_Played", -1) == -1)
            return false;
        else
            return true;
    }

    /// <summary>
    /// The _TimesPlayed counter grows by one on every call, including calls with value false.
    /// </summary>
    public static void SetLevelPlayed(string levelID, bool value) {
        int intValue = (value) ? 1 : -1;
        ObscuredPrefs.SetInt(levelID + "_Played", intValue);
        ObscuredPrefs.SetInt(levelID + "_TimesPlayed", ObscuredPrefs.GetInt(levelID + "_TimesPlayed",0) + 1);
    }

    /// <summary>
    /// Linear search that returns the first level with a matching ID, or null.
    /// </summary>
    public LevelData getLevelDataByID(string levelID) {
		for (int i = 0; i < levels.Count; i++) {
			if (levels[i].ID == levelID)
				return levels[i];
		}

		return null;
	}

    private static List<string> _randomPVPLevelIds = new List<string>();
    /// <summary>
    /// Each get parses a new list from the stored JSON, defaulting to an empty array, and each set
    /// writes and saves immediately, so the remaining draw pool survives restarts.
    /// </summary>
    public static  List<string> randomPVPLevelIds
    {
        get
        {
            string serializedString = ObscuredPrefs.GetString("RANDOM_PVP_LEVEL_IDS", "[]");
            return LitJson.JsonMapper.ToObject<List<string>>(serializedString);
        }
        set
        {
            ObscuredPrefs.SetString("RANDOM_PVP_LEVEL_IDS", LitJson.JsonMapper.ToJson(value));
            ObscuredPrefs.Save();
        }
    }
    public static LevelData lastRandomPVPLevelData = null;
    /// <summary>
    /// An empty pool is refilled with every PVP level whose speed range contains the car's
    /// getEngineDefaultMaxSpeed(10). With more than one ID left, the previous pick is removed so
    /// the same race does not come twice in a row; then one ID is drawn at random, removed and
    /// saved. For example, pool A,B,C with last pick A leaves B,C, draws one of them and stores the
    /// other.
    /// </summary>
    public LevelData getRandomNextPVPLevel()
    {
        _randomPVPLevelIds = randomPVPLevelIds;
        if (_randomPVPLevelIds.Count == 0)
        {
            for (int i = 0; i < Singleton.levels.Count; i++)
            {
                if (Singleton.levels[i].isPVP)
                {
                    float _maxSpeed = GameManager.Player.car.pattern.getEngineDefaultMaxSpeed(10);
                    if (_maxSpeed >= Singleton.levels[i].pvpMinSpeed && _maxSpeed <= Singleton.levels[i].pvpMaxSpeed)
                    {
                        _randomPVPLevelIds.Add(Singleton.levels[i].ID);
                        randomPVPLevelIds = _randomPVPLevelIds;
                    }
                }
            }
        }
        if (_randomPVPLevelIds.Count > 1)
        {
            //remove lastrace level to avoid same race
            if (lastRandomPVPLevelData != null)
            {
                for (int i = 0; i < _randomPVPLevelIds.Count; i++)
                {
                    if (lastRandomPVPLevelData.ID == randomPVPLevelIds[i])
                    {
                        _randomPVPLevelIds.RemoveAt(i);
                        randomPVPLevelIds = _randomPVPLevelIds;
                        break;
                    }
                }
            }
        }
        if (_randomPVPLevelIds.Count > 0)
        {
            // Random.Range with int bounds excludes the maximum, so rnd is always a valid index.
            int rnd = UnityEngine.Random.Range(0, _randomPVPLevelIds.Count);
            lastRandomPVPLevelData = Singleton.getLevelDataByID(_randomPVPLevelIds[rnd]);
            _randomPVPLevelIds.RemoveAt(rnd);
            randomPVPLevelIds = _randomPVPLevelIds;
            return lastRandomPVPLevelData;
        }
        else
        {
            Debug.Log("Mission doesn't exist or is in the slider.");
            return null;
        }
    }
    /// <summary>
    /// Collects the PVP levels in list order, ignoring their speed ranges.
    /// </summary>
    public LevelData[] getPVPLevels() {
        List<LevelData> levelDataList = new List<LevelData>();
		for (int i = 0; i < Singleton.levels.Count; i++) {
			if (Singleton.levels[i].isPVP)
				levelDataList.Add(Singleton.levels[i]);
		}
		
		return levelDataList.ToArray();
	}
}
