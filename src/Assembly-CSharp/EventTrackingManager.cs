/*
 * Keeps the game's play statistics and sends analytics events through FuseManager. Values that
 * must survive restarts are stored in ObscuredPrefs under fixed string keys. Win, lose, destroy,
 * donut, drift and free-refuel events from Events.instance update these values and a few per-run
 * counters. The nested FuseEventTracking class exposes each statistic as a static property and
 * builds the Register* event calls from them. When debugMode is on, every read or write of a
 * property is also copied into a matching instance field so the current value can be inspected.
 * Timing statistics only advance when UpdatePlayTime runs (through the play-time getters) or when
 * the PlaySessionStartTime setter starts a session.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Text;

using System.Globalization;

/// <summary>
/// Scene component that owns the statistics. The persisted counters are properties whose getters
/// and setters go straight to ObscuredPrefs, so every read hits storage and `x += 1` is a read
/// followed by a write. The plain int fields are kept in memory only and start from zero on each
/// load of the component.
/// </summary>
public class EventTrackingManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. The last instance to wake wins, and every static member of
    /// FuseEventTracking reaches instance state through this reference.
    /// </summary>
    public static EventTrackingManager Singleton { get; private set; }

    /// <summary>
    /// Total losses across all play. With no stored key it defaults to 0, and OnLose adds one per
    /// LoseEvent.
    /// </summary>
    public int inGameTotalLoseCount
    {
        set
        {
            ObscuredPrefs.SetInt("inGameTotalLoseCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGameTotalLoseCount", 0);
        }
    }
    /// <summary>
    /// Current losing streak. OnLose adds one and OnWin resets it to 0.
    /// </summary>
    public int inGameTotalLoseInARowCount
    {
        set
        {
            ObscuredPrefs.SetInt("inGameTotalLoseInARowCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGameTotalLoseInARowCount", 0);
        }
    }

    /// <summary>
    /// Total wins, incremented by OnWin and never reset in this component.
    /// </summary>
    public int inGameTotalWinCount
    {
        set
        {
            ObscuredPrefs.SetInt("inGameTotalWinCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGameTotalWinCount", 0);
        }
    }
    /// <summary>
    /// Current winning streak. OnWin adds one and OnLose resets it to 0.
    /// </summary>
    public int inGameTotalWinInARowCount
    {
        set
        {
            ObscuredPrefs.SetInt("inGameTotalWinInARowCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGameTotalWinInARowCount", 0);
        }
    }

    /// <summary>
    /// Winning streak that only moves while a PVP season is active and its manager is enabled. It
    /// is incremented in OnWin and zeroed in OnLose under that same condition.
    /// </summary>
    public int inGameTotalPVPSeasonWinInARowCount
    {
        set
        {
            ObscuredPrefs.SetInt("inGameTotalPVPSeasonWinInARowCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGameTotalPVPSeasonWinInARowCount", 0);
        }
    }

    /// <summary>
    /// Result of the most recent match: -1 when nothing is stored yet, 1 after OnWin, 0 after
    /// OnLose. OnLose reads it before overwriting it, to decide whether a loss continues a
    /// same-level streak.
    /// </summary>
    public int inGamePreviousWinLoseResult
    {
        set
        {
            ObscuredPrefs.SetInt("inGamePreviousWinLoseResult", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGamePreviousWinLoseResult", -1);
        }
    }
    
    /// <summary>
    /// Stored under the key "isGameCompleted" with a default of -1 when absent. Nothing in this
    /// component reads or writes it.
    /// </summary>
    public int gameCompletedState
    {
        set
        {
            ObscuredPrefs.SetInt("isGameCompleted", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("isGameCompleted", -1);
        }
    }
    /// <summary>
    /// Number of consecutive losses in which the player's own car was the last car destroyed. It is
    /// maintained in OnLose from _player_destroyed and zeroed by OnWin.
    /// </summary>
    public int inGameTotalPlayerSmashedInARow
    {
        set
        {
            ObscuredPrefs.SetInt("inGameTotalPlayerSmashedInARow", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGameTotalPlayerSmashedInARow", 0);
        }
    }
    /// <summary>
    /// Same-level losing streak computed in OnLose. A first repeat jumps from 0 straight to 2 so
    /// that both losses are counted.
    /// </summary>
    public int inSameLevelLoseInARowCount
    {
        set
        {
            ObscuredPrefs.SetInt("inSameLevelLoseInARowCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inSameLevelLoseInARowCount", 0);
        }
    }
    /// <summary>
    /// ID of the level from the last WinEvent or LoseEvent. An empty string means none is stored
    /// yet.
    /// </summary>
    public string lastPlayedLevel
    {
        set
        {
            ObscuredPrefs.SetString("lastPlayedLevel", value);
        }
        get
        {
            return ObscuredPrefs.GetString("lastPlayedLevel", string.Empty);
        }
    }

    /// <summary>
    /// Losses on the level named "RaceTrack". Only OnLose increments it.
    /// </summary>
    public int inGameMPLoseCount
    {
        set
        {
            ObscuredPrefs.SetInt("inGameMPLoseCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGameMPLoseCount", 0);
        }
    }
    /// <summary>
    /// Wins on the level named "RaceTrack". Only OnWin increments it.
    /// </summary>
    public int inGameMPWinCount
    {
        set
        {
            ObscuredPrefs.SetInt("inGameMPWinCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("inGameMPWinCount", 0);
        }
    }
    /// <summary>
    /// Incremented in Awake each time this component wakes while the main scene is loaded.
    /// </summary>
    public int returnHubCount
    {
        set
        {
            ObscuredPrefs.SetInt("returnHubCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("returnHubCount", 0);
        }
    }
    
	/// <summary>
	/// Per-run destruction counters filled by OnCarDestroyedEvent. They are not persisted, so a new
	/// instance starts them at zero.
	/// </summary>
	public int totalCarDestroyed;
	public int totalCarDestroyedByPlayer;

	/// <summary>
	/// A destroyed car is classified by the AI components it carries. A car with several of
	/// AICivilian, AIChase and AIEscape is counted in each matching bucket.
	/// </summary>
	public int totalCivCarDestroyed;
	public int totalCivCarDestroyedByPlayer;

	public int totalChaserCarDestroyed;
	public int totalChaserCarDestroyedByPlayer;

	public int totalEscaperCarDestroyed;
	public int totalEscaperCarDestroyedByPlayer;

	/// <summary>
	/// Counts cars carrying a BreakableCar component. The crony pair below is a subset of this one,
	/// selected by BreakableCar.carType.
	/// </summary>
	public int totalParkedCarDestroyed;
	public int totalParkedCarDestroyedByPlayer;

	public int totalParkedCronyCarDestroyed;
	public int totalParkedCronyCarDestroyedByPlayer;

	/// <summary>
	/// Per-run counts of DonutEvent and DriftEvent, each incremented once per event.
	/// </summary>
	public int totalDonut;
	public int totalDrift;
	
	/// <summary>
	/// Runs before Start, so Singleton is already set when FuseEventTracking's static members are
	/// first used from Start.
	/// </summary>
	void Awake()
    {

        Singleton = this;

        // Reads LevelManager.Singleton directly, so a LevelManager must already exist when this
        // component wakes or this line throws. Example: waking in a scene whose name equals
        // mainScene raises returnHubCount from 3 to 4.
        if (Application.loadedLevelName == LevelManager.Singleton.mainScene)
        {
            returnHubCount++;
        }
    }	
	/// <summary>
	/// Serializable so that Unity shows its public fields on the owning component. The statics do
	/// the real work, and the instance fields act only as a readout that is refreshed while
	/// debugMode is true.
	/// </summary>
	[Serializable]
	public class FuseEventTracking
	{
		/// <summary>
		/// Checked by every Register* method and by Start. When false, no FuseManager call is made
		/// and the campaign-progress spend accumulators are not reset.
		/// </summary>
		public bool eventRegisteringEnabled = true;
		/// <summary>
		/// When true, each static property also writes its latest value into the matching instance
		/// field of Singleton.fuseEventTracking. Start also logs every statistic once through
		/// RefreshData.
		/// </summary>
		public bool debugMode = true;

		/// <summary>
		/// Shows the pattern most properties below follow. The getter optionally mirrors the stored
		/// value into the debug field and then returns ObscuredPrefs.GetInt with a default of 0.
		/// The setter mirrors the new value and then stores it. Both checks tolerate a missing
		/// Singleton, in which case only storage is touched.
		/// </summary>
		public static int TotalIAPs
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalIAPs = ObscuredPrefs.GetInt("totalIAPs", 0);
				}

				return ObscuredPrefs.GetInt("totalIAPs", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalIAPs = value;
				}

				ObscuredPrefs.SetInt("totalIAPs", value);
			}
		}
		/// <summary>
		/// Debug mirror of TotalIAPs. Holding it does nothing by itself; the stored key is the real
		/// value.
		/// </summary>
		public int totalIAPs;

		/// <summary>
		/// Returns the campaign mission index of LevelManager.LastCompletedLevelID as a string. If
		/// the level isn't found it returns "0". If the level is "Tutorial_default" or is missing
		/// from missionIndexes it returns the index left at 0. Example: with indexes
		/// {Tutorial_default:0, A:1, C:2} and C last completed, it returns "2".
		/// </summary>
		public static string CampaignProgress
		{
			get
			{
				LevelData levelData = null;
				int mission_index = 0;
				if (LevelManager.Singleton != null)
                {
					levelData = LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID);
					if (levelData != null && levelData.ID != "Tutorial_default")
                    {
						// Builds the index table lazily, in case this getter runs before Start has
						// called CollectMissionIndexes.
						if (missionIndexes.Count == 0)
						{
							CollectMissionIndexes();
						}
						if (missionIndexes.TryGetValue(levelData.ID, out mission_index))
						{

						}
					}
				}
                else
                {
					Debug.LogError("Failed to get last unlocked level data. Level Manager doesn't exist on scene.");
				}

				// A null levelData covers both a missing LevelManager and an unknown level ID, and
				// both yield "0".
				string lastUnlockedMissionIndex = levelData == null ? "0" : mission_index.ToString();

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.campaignProgress = lastUnlockedMissionIndex;
				}

				return lastUnlockedMissionIndex;
			}
		}
		/// <summary>
		/// Stored counter of campaign missions played. The Register* methods send it as the
		/// required_campaign_progress value.
		/// </summary>
		public static int CampaignMissionsPlayedSinceInstall
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.campaignPlayedMissionsSinceInstall = ObscuredPrefs.GetInt("campaignMissionsPlayedSinceInstall", 0);
				}

				return ObscuredPrefs.GetInt("campaignMissionsPlayedSinceInstall", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.campaignPlayedMissionsSinceInstall = value;
				}

				ObscuredPrefs.SetInt("campaignMissionsPlayedSinceInstall", value);
			}
		}
		/// <summary>
		/// Incremented once for each PlaySessionStartTime assignment, so it counts started
		/// sessions.
		/// </summary>
		public static int TotalSessionsSinceInstall
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalSessionsSinceInstall = ObscuredPrefs.GetInt("totalSessionsSinceInstall", 0);
				}

				return ObscuredPrefs.GetInt("totalSessionsSinceInstall", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalSessionsSinceInstall = value;
				}

				ObscuredPrefs.SetInt("totalSessionsSinceInstall", value);
			}
		}
		/// <summary>
		/// Stored count of season races. It is sent alongside spend and upgrade events.
		/// </summary>
		public static int SeasonRacesSinceInstall
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.seasonRacesSinceInstall = ObscuredPrefs.GetInt("seasonRacesSinceInstall", 0);
				}

				return ObscuredPrefs.GetInt("seasonRacesSinceInstall", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.seasonRacesSinceInstall = value;
				}

				ObscuredPrefs.SetInt("seasonRacesSinceInstall", value);
			}
		}
		/// <summary>
		/// Stored count of seasons entered, reported by RegisterPlayMultiplayerModeEvent.
		/// </summary>
		public static int TotalSeasonsEntered
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalSeasonsEntered = ObscuredPrefs.GetInt("totalSeasonsEntered", 0);
				}

				return ObscuredPrefs.GetInt("totalSeasonsEntered", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalSeasonsEntered = value;
				}

				ObscuredPrefs.SetInt("totalSeasonsEntered", value);
			}
		}
		/// <summary>
		/// Races played in the current session. The PlaySessionStartTime setter resets it to 0.
		/// </summary>
		public static int NumberOfRacesInSession
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.numberOfRacesInSession = ObscuredPrefs.GetInt("numberOfRacesInSession", 0);
				}

				return ObscuredPrefs.GetInt("numberOfRacesInSession", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.numberOfRacesInSession = value;
				}

				ObscuredPrefs.SetInt("numberOfRacesInSession", value);
			}
		}
		/// <summary>
		/// Position of the current rank while a PVP season is active, otherwise 0. It has no stored
		/// key and no debug mirror.
		/// </summary>
		public static int CurrentRankInSeason
		{
			get
			{
				return (PVPSeasonManager.Singleton != null && PVPSeasonManager.Singleton.isSeasonActive) ? PVPSeasonManager.Singleton.seasonRanks.currentRank.position : 0;
			}
		}
		/// <summary>
		/// Daily counter. The PlaySessionStartTime setter zeroes it when a session starts on a new
		/// calendar day.
		/// </summary>
		public static int ChallengesCompletedOnThisDay
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.challengesCompletedOnThisDay = ObscuredPrefs.GetInt("challengesCompletedOnThisDay", 0);
				}

				return ObscuredPrefs.GetInt("challengesCompletedOnThisDay", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.challengesCompletedOnThisDay = value;
				}

				ObscuredPrefs.SetInt("challengesCompletedOnThisDay", value);
			}
		}
		/// <summary>
		/// Total races. OnWin and OnLose each add one only while an AsyncManager exists.
		/// </summary>
		public static int TotalNumberOfRaces
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalNumberOfRaces = ObscuredPrefs.GetInt("totalNumberOfRaces", 0);
				}

				return ObscuredPrefs.GetInt("totalNumberOfRaces", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalNumberOfRaces = value;
				}

				ObscuredPrefs.SetInt("totalNumberOfRaces", value);
			}
		}
		/// <summary>
		/// Stored count of season races, reported by RegisterFirstTimeRankAchievedInSeason.
		/// </summary>
		public static int TotalNumberOfSeasonRaces
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalNumberOfSeasonRaces = ObscuredPrefs.GetInt("totalNumberOfSeasonRaces", 0);
				}

				return ObscuredPrefs.GetInt("totalNumberOfSeasonRaces", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalNumberOfSeasonRaces = value;
				}

				ObscuredPrefs.SetInt("totalNumberOfSeasonRaces", value);
			}
		}
		/// <summary>
		/// Daily refuel counter. OnFreeFuelRefill adds one, and it is zeroed on the first session
		/// of a new day.
		/// </summary>
		public static int NumberOfRefuelsOnThisDay
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.numberOfRefuelsOnThisDay = ObscuredPrefs.GetInt("numberOfRefuelsOnThisDay", 0);
				}

				return ObscuredPrefs.GetInt("numberOfRefuelsOnThisDay", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.numberOfRefuelsOnThisDay = value;
				}

				ObscuredPrefs.SetInt("numberOfRefuelsOnThisDay", value);
			}
		}
		/// <summary>
		/// Sessions started today. On a new day the PlaySessionStartTime setter zeroes it first and
		/// then adds one, so the first session of a day leaves it at 1.
		/// </summary>
		public static int NumberOfSessionsOnThisDay
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.numberOfSessionsOnThisDay = ObscuredPrefs.GetInt("numberOfSessionsOnThisDay", 0);
				}

				return ObscuredPrefs.GetInt("numberOfSessionsOnThisDay", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.numberOfSessionsOnThisDay = value;
				}

				ObscuredPrefs.SetInt("numberOfSessionsOnThisDay", value);
			}
		}
		/// <summary>
		/// Computed from the player's purchased car holders rather than stored. GameManager.Player
		/// and its car collection must exist when this is read.
		/// </summary>
		public static int NumberOfOwnedCars
		{
			get
			{
				int value = GameManager.Player.carCollectionInstance.getPurchasedHolders.Count;

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.numberOfOwnedCars = value;
				}

				return value;
			}
		}
		/// <summary>
		/// The getter returns 0 until a rank is recorded. The setter writes only while the stored
		/// value is still 0, so the first non-zero rank assigned sticks and later assignments are
		/// ignored.
		/// </summary>
		public static int FirstTimeAchievedRank
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.firstTimeRankAchieved = ObscuredPrefs.GetInt("firstTimeAchievedRank", 0);
				}

				return ObscuredPrefs.GetInt("firstTimeAchievedRank", 0);
			}
			set
			{
				int oldValue = ObscuredPrefs.GetInt("firstTimeAchievedRank", 0);

				if (oldValue == 0)
				{
					ObscuredPrefs.SetInt("firstTimeAchievedRank", value);
				}
			}
		}
		/// <summary>
		/// Calls UpdatePlayTime first, so reading this value also advances the stored play-time
		/// totals and the last-checked time.
		/// </summary>
		public static double TotalSecondsPlayedSinceInstall
		{
			get
			{
				UpdatePlayTime();

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalSecondsPlayedSinceInstall = TimePlayedSinceInstall.TotalSeconds;
				}

				return TimePlayedSinceInstall.TotalSeconds;
			}
		}
		/// <summary>
		/// Despite the name, this reads TimePlayed, which UpdatePlayTime advances together with
		/// TimePlayedSinceInstall. Reading it also updates both totals.
		/// </summary>
		public static double TotalMinutesPlayed
		{
			get
			{
				UpdatePlayTime();

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalMinutesPlayed = TimePlayed.TotalMinutes;
				}

				return TimePlayed.TotalMinutes;
			}
		}
		/// <summary>
		/// Wall-clock time since the stored session start, computed on each read. If no session
		/// start is stored, the start defaults to now and the result is about zero.
		/// </summary>
		public static TimeSpan SessionTime
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.sessionTime = CurrentDateTime.Subtract(PlaySessionStartTime).ToString();
				}

				return CurrentDateTime.Subtract(PlaySessionStartTime);
			}
		}
		/// <summary>
		/// Stored as TimeSpan.ToString() text and read back with TimeSpan.Parse. With nothing
		/// stored, the default is the text of an empty TimeSpan, which parses back to zero.
		/// </summary>
		public static TimeSpan TimePlayedSinceInstall
		{
			get
			{
				string key = "timePlayedSinceInstall";
				TimeSpan defaultValue = new TimeSpan();
				TimeSpan timePlayedSinceInstall = TimeSpan.Parse(ObscuredPrefs.GetString(key, defaultValue.ToString()));

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalTimeSinceInstall = timePlayedSinceInstall.ToString();
				}

				return timePlayedSinceInstall;
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalTimeSinceInstall = value.ToString();
				}

				ObscuredPrefs.SetString("timePlayedSinceInstall", value.ToString());
			}
		}
		/// <summary>
		/// Same text round-trip as TimePlayedSinceInstall under its own key. UpdatePlayTime adds
		/// the same elapsed span to both.
		/// </summary>
		public static TimeSpan TimePlayed
		{
			get
			{
				string key = "timePlayed";
				TimeSpan defaultValue = new TimeSpan();
				TimeSpan timePlayed = TimeSpan.Parse(ObscuredPrefs.GetString(key, defaultValue.ToString()));

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalTimePlayed = timePlayed.ToString();
				}

				return timePlayed;
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalTimePlayed = value.ToString();
				}

				ObscuredPrefs.SetString("timePlayed", value.ToString());
			}
		}
		/// <summary>
		/// Fractional days between InstallTime and now. Example: installed 36 hours ago gives 1.5.
		/// </summary>
		public static double DaysSinceInstall
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.daysSinceInstall = CurrentDateTime.Subtract(InstallTime).TotalDays;
				}

				return CurrentDateTime.Subtract(InstallTime).TotalDays;
			}
		}
		/// <summary>
		/// The moment play time was last accumulated. If nothing is stored it defaults to now, so
		/// the first UpdatePlayTime adds almost nothing.
		/// </summary>
		public static DateTime LastCheckedPlayDateTime
		{
			get
			{
				DateTime dateTime = CurrentDateTime;
				// All stored dates use "yyyy-MM-dd H:mm:ss", which has one-second precision.
				// Sub-second parts are dropped on every write.
				string defaultVal = dateTime.ToString("yyyy-MM-dd H:mm:ss");
				string lastCheckedPlayDateTime = ObscuredPrefs.GetString("lastCheckedPlayDateTime", defaultVal);

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.lastCheckedPlayDateTime = lastCheckedPlayDateTime;
				}

				// Parsed with the same pattern used to write it. A stored string in any other
				// shape makes ParseExact throw a FormatException.
				return DateTime.ParseExact(lastCheckedPlayDateTime, "yyyy-MM-dd H:mm:ss", CultureInfo.CurrentCulture);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.lastCheckedPlayDateTime = value.ToString("yyyy-MM-dd H:mm:ss");
				}

				ObscuredPrefs.SetString("lastCheckedPlayDateTime", value.ToString("yyyy-MM-dd H:mm:ss"));
			}
		}
		/// <summary>
		/// Local time from DateTime.Now. Every date and elapsed-time statistic here is measured
		/// against it.
		/// </summary>
		public static DateTime CurrentDateTime
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.currentDateTime = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
				}

				return DateTime.Now;
			}
		}
		/// <summary>
		/// The first read on a device stores the current time, and later reads return that stored
		/// value. The equality test only detects "nothing stored" because the default string is the
		/// current second.
		/// </summary>
		public static DateTime GameStartTime
		{
			get
			{
				DateTime dateTime = CurrentDateTime;
				string defaultVal = dateTime.ToString("yyyy-MM-dd H:mm:ss");
				string gameStartTime = ObscuredPrefs.GetString("gameStartTime", defaultVal);

				if (defaultVal == gameStartTime)
				{
					ObscuredPrefs.SetString("gameStartTime", gameStartTime);
				}

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.gameStartTime = gameStartTime;
				}

				return DateTime.ParseExact(gameStartTime, "yyyy-MM-dd H:mm:ss", CultureInfo.CurrentCulture);
			}
		}
		/// <summary>
		/// Same first-read-stores behaviour as GameStartTime. Unlike GameStartTime it also has a
		/// setter, so the install moment can be overwritten explicitly.
		/// </summary>
		public static DateTime InstallTime
		{
			get
			{
				DateTime dateTime = CurrentDateTime;
				string defaultVal = dateTime.ToString("yyyy-MM-dd H:mm:ss");
				string installTime = ObscuredPrefs.GetString("installTime", defaultVal);

				if (defaultVal == installTime)
				{
					ObscuredPrefs.SetString("installTime", installTime);
				}

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.installTime = installTime;
				}

				return DateTime.ParseExact(installTime, "yyyy-MM-dd H:mm:ss", CultureInfo.CurrentCulture);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.installTime = value.ToString("yyyy-MM-dd H:mm:ss");
				}
				ObscuredPrefs.SetString("installTime", value.ToString("yyyy-MM-dd H:mm:ss"));
			}
		}
		/// <summary>
		/// The getter falls back to now without storing anything. Only the setter persists a
		/// session start.
		/// </summary>
		public static DateTime PlaySessionStartTime
		{
			get
			{
				DateTime dateTime = CurrentDateTime;
				string playSessionStart = ObscuredPrefs.GetString("playSessionStart", dateTime.ToString("yyyy-MM-dd H:mm:ss"));

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.sessionStartTime = playSessionStart;
				}

				return DateTime.ParseExact(playSessionStart, "yyyy-MM-dd H:mm:ss", CultureInfo.CurrentCulture);
			}
			// Assigning this starts a new session. It stores the start, resets the daily counters
			// if the day changed, resets the per-session race count, counts the session and moves
			// the play-time checkpoint to the new start.
			set
			{
				string val = value.ToString("yyyy-MM-dd H:mm:ss");
				// This must run before FirstPlayInDayStartTime is read. That getter defaults to
				// the stored session start, so on a fresh install it sees the new value, finds the
				// same day and skips the reset.
				ObscuredPrefs.SetString("playSessionStart", val);
				DateTime firstPlayInDayTime = FirstPlayInDayStartTime;
				// The comparison uses calendar date only. Example: a previous first-play time of
				// 23:50 and a new start at 00:10 the next day trigger the reset, while 08:00 and
				// 22:00 on one day do not.
				if (firstPlayInDayTime.Year != value.Year || firstPlayInDayTime.Month != value.Month || firstPlayInDayTime.Day != value.Day)
				{
					Debug.LogError("DAILY COUNTERS SHOULD RESET");
					FirstPlayInDayStartTime = value;
					NumberOfSessionsOnThisDay = 0;
					NumberOfRefuelsOnThisDay = 0;
					ChallengesCompletedOnThisDay = 0;
				}
				// The per-session race count restarts on every session, whether or not the day
				// changed.
				NumberOfRacesInSession = 0;
				TotalSessionsSinceInstall++;
				NumberOfSessionsOnThisDay++;
				// Moving the checkpoint to the session start means the time between sessions is
				// not added to play time by the next UpdatePlayTime.
				LastCheckedPlayDateTime = value;
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.sessionStartTime = val;
				}
			}
		}
		/// <summary>
		/// Start of the first session of the current day. With nothing stored it falls back to
		/// PlaySessionStartTime.
		/// </summary>
		public static DateTime FirstPlayInDayStartTime
		{
			get
			{
				DateTime dt = PlaySessionStartTime;
				string firstPlayInDayTime = ObscuredPrefs.GetString("firstPlayInDayStartTime", dt.ToString("yyyy-MM-dd H:mm:ss"));

				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.firstPlayInDayStartTime = firstPlayInDayTime;
				}

				return DateTime.ParseExact(firstPlayInDayTime, "yyyy-MM-dd H:mm:ss", CultureInfo.CurrentCulture);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.firstPlayInDayStartTime = value.ToString("yyyy-MM-dd H:mm:ss");
				}

				ObscuredPrefs.SetString("firstPlayInDayStartTime", value.ToString("yyyy-MM-dd H:mm:ss"));
			}
		}
		/// <summary>
		/// Lifetime currency totals. They are sent with the rank and multiplayer-mode events, and
		/// nothing here resets them.
		/// </summary>
		public static int TotalCashEarned
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalCashEarned = ObscuredPrefs.GetInt("totalCashEarned", 0);
				}

				return ObscuredPrefs.GetInt("totalCashEarned", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalCashEarned = value;
				}

				ObscuredPrefs.SetInt("totalCashEarned", value);
			}
		}
		public static int TotalCashSpent
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalCashSpent = ObscuredPrefs.GetInt("totalCashSpent", 0);
				}

				return ObscuredPrefs.GetInt("totalCashSpent", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalCashSpent = value;
				}

				ObscuredPrefs.SetInt("totalCashSpent", value);
			}
		}
		public static int TotalGoldSpent
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalGoldSpent = ObscuredPrefs.GetInt("totalGoldSpent", 0);
				}

				return ObscuredPrefs.GetInt("totalGoldSpent", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalGoldSpent = value;
				}

				ObscuredPrefs.SetInt("totalGoldSpent", value);
			}
		}
		public static int TotalGoldEarned
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalGoldEarned = ObscuredPrefs.GetInt("totalGoldEarned", 0);
				}

				return ObscuredPrefs.GetInt("totalGoldEarned", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.totalGoldEarned = value;
				}

				ObscuredPrefs.SetInt("totalGoldEarned", value);
			}
		}
		/// <summary>
		/// Spend accumulators grouped by campaign progress. RegisterSpendGrindByCampaignProgress
		/// and RegisterSpendPremiumByCampaignProgress report them and then set them back to 0, so
		/// each report covers only the spend since the previous one.
		/// </summary>
		public static int CashSpentOnCarPurchaseByCampaignProgress
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.cashSpentOnCarPurchaseByCampaignProgress = ObscuredPrefs.GetInt("cashSpentOnCarPurchaseByCampaignProgress", 0);
				}

				return ObscuredPrefs.GetInt("cashSpentOnCarPurchaseByCampaignProgress", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.cashSpentOnCarPurchaseByCampaignProgress = value;
				}

				ObscuredPrefs.SetInt("cashSpentOnCarPurchaseByCampaignProgress", value);
			}
		}
		public static int CashSpentOnCustomizeByCampaignProgress
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.cashSpentOnCustomizeByCampaignProgress = ObscuredPrefs.GetInt("cashSpentOnCustomizeByCampaignProgress", 0);
				}

				return ObscuredPrefs.GetInt("cashSpentOnCustomizeByCampaignProgress", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.cashSpentOnCustomizeByCampaignProgress = value;
				}

				ObscuredPrefs.SetInt("cashSpentOnCustomizeByCampaignProgress", value);
			}
		}
		public static int CashSpentOnUpgradeByCampaignProgress
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.cashSpentOnUpgradeByCampaignProgress = ObscuredPrefs.GetInt("cashSpentOnUpgradeByCampaignProgress", 0);
				}

				return ObscuredPrefs.GetInt("cashSpentOnUpgradeByCampaignProgress", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.cashSpentOnUpgradeByCampaignProgress = value;
				}

				ObscuredPrefs.SetInt("cashSpentOnUpgradeByCampaignProgress", value);
			}
		}
		public static int GoldSpentOnCarPurchaseByCampaignProgress
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnCarPurchaseByCampaignProgress = ObscuredPrefs.GetInt("goldSpentOnCarPurchaseByCampaignProgress", 0);
				}

				return ObscuredPrefs.GetInt("goldSpentOnCarPurchaseByCampaignProgress", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnCarPurchaseByCampaignProgress = value;
				}

				ObscuredPrefs.SetInt("goldSpentOnCarPurchaseByCampaignProgress", value);
			}
		}
		public static int GoldSpentOnCustomizeByCampaignProgress
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnCustomizeByCampaignProgress = ObscuredPrefs.GetInt("goldSpentOnCustomizeByCampaignProgress", 0);
				}

				return ObscuredPrefs.GetInt("goldSpentOnCustomizeByCampaignProgress", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnCustomizeByCampaignProgress = value;
				}

				ObscuredPrefs.SetInt("goldSpentOnCustomizeByCampaignProgress", value);
			}
		}
		public static int GoldSpentOnFuelByCampaignProgress
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnFuelByCampaignProgress = ObscuredPrefs.GetInt("goldSpentOnFuelByCampaignProgress", 0);
				}

				return ObscuredPrefs.GetInt("goldSpentOnFuelByCampaignProgress", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnFuelByCampaignProgress = value;
				}

				ObscuredPrefs.SetInt("goldSpentOnFuelByCampaignProgress", value);
			}
		}
		public static int GoldSpentOnResearchPointsByCampaignProgress
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnResearchPointsByCampaignProgress = ObscuredPrefs.GetInt("goldSpentOnResearchPointsByCampaignProgress", 0);
				}

				return ObscuredPrefs.GetInt("goldSpentOnResearchPointsByCampaignProgress", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnResearchPointsByCampaignProgress = value;
				}

				ObscuredPrefs.SetInt("goldSpentOnResearchPointsByCampaignProgress", value);
			}
		}
		public static int GoldSpentOnSkipDelayByCampaignProgress
		{
			get
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnSkipDelayByCampaignProgress = ObscuredPrefs.GetInt("goldSpentOnSkipDelayByCampaignProgress", 0);
				}

				return ObscuredPrefs.GetInt("goldSpentOnSkipDelayByCampaignProgress", 0);
			}
			set
			{
				if (EventTrackingManager.Singleton != null && EventTrackingManager.Singleton.fuseEventTracking.debugMode)
                {
					EventTrackingManager.Singleton.fuseEventTracking.goldSpentOnSkipDelayByCampaignProgress = value;
				}

				ObscuredPrefs.SetInt("goldSpentOnSkipDelayByCampaignProgress", value);
			}
		}

		/// <summary>
		/// Member names are sent as event strings through ToString, so renaming a member changes
		/// the reported label.
		/// </summary>
		public enum SpendGrindTarget
		{
			Buy_Car,
			Upgrade_Car,
			Customize_Car
		}
		public enum SpendPremiumTarget
		{
			Buy_Car,
			Customize_Car,
			Fuel,
			Research_Points,
			Skip_Delay
		}

		/// <summary>
		/// Debug mirrors written by the static properties while debugMode is on. Dates and time
		/// spans are held as their formatted strings.
		/// </summary>
		public int totalCashEarned, totalCashSpent, totalGoldEarned, totalGoldSpent;
		public int cashSpentOnCarPurchaseByCampaignProgress, cashSpentOnCustomizeByCampaignProgress, cashSpentOnUpgradeByCampaignProgress;
		public int goldSpentOnCarPurchaseByCampaignProgress, goldSpentOnCustomizeByCampaignProgress, goldSpentOnFuelByCampaignProgress, goldSpentOnResearchPointsByCampaignProgress, goldSpentOnSkipDelayByCampaignProgress;
		public string currentDateTime, gameStartTime, installTime, sessionStartTime, firstPlayInDayStartTime, lastCheckedPlayDateTime;
		public double totalSecondsPlayedSinceInstall, totalMinutesPlayed, daysSinceInstall;
		public string sessionTime, totalTimePlayed, totalTimeSinceInstall;
		public int challengesCompletedOnThisDay, totalNumberOfRaces, totalNumberOfSeasonRaces, numberOfRefuelsOnThisDay, numberOfSessionsOnThisDay, totalSessionsSinceInstall, campaignPlayedMissionsSinceInstall, seasonRacesSinceInstall, totalSeasonsEntered, numberOfRacesInSession, numberOfOwnedCars;
		public string campaignProgress;
		public int firstTimeRankAchieved;

		/// <summary>
		/// Builds one log line from every static statistic. Each getter fires along the way, so all
		/// debug mirrors are refreshed. It also has side effects: the two play-time getters run
		/// UpdatePlayTime, and the GameStartTime and InstallTime getters may store their first
		/// value.
		/// </summary>
		public void RefreshData()
		{
			Debug.Log(CampaignProgress + "\n" +
				CampaignMissionsPlayedSinceInstall + "\n" +
				TotalSessionsSinceInstall + "\n" +
				SeasonRacesSinceInstall + "\n" +
				NumberOfRacesInSession + "\n" +
				CurrentRankInSeason + "\n" +
				ChallengesCompletedOnThisDay + "\n" +
				TotalNumberOfRaces + "\n" +
				NumberOfRefuelsOnThisDay + "\n" +
				NumberOfSessionsOnThisDay + "\n" +
				NumberOfOwnedCars + "\n" +
				FirstTimeAchievedRank + "\n" +
				TotalCashEarned + "\n" +
				TotalCashSpent + "\n" +
				TotalGoldEarned + "\n" +
				TotalGoldSpent + "\n" +
				CashSpentOnCarPurchaseByCampaignProgress + "\n" +
				CashSpentOnCustomizeByCampaignProgress + "\n" +
				CashSpentOnUpgradeByCampaignProgress + "\n" +
				GoldSpentOnCarPurchaseByCampaignProgress + "\n" +
				GoldSpentOnCustomizeByCampaignProgress + "\n" +
				GoldSpentOnFuelByCampaignProgress + "\n" +
				GoldSpentOnResearchPointsByCampaignProgress + "\n" +
				GoldSpentOnSkipDelayByCampaignProgress + "\n" +
				CurrentDateTime + "\n" +
				GameStartTime + "\n" +
				InstallTime + "\n" +
				PlaySessionStartTime + "\n" +
				FirstPlayInDayStartTime + "\n" +
				LastCheckedPlayDateTime + "\n" +
				TotalSecondsPlayedSinceInstall + "\n" +
				TotalMinutesPlayed + "\n" +
				DaysSinceInstall + "\n" +
				SessionTime + "\n" +
				TimePlayed + "\n" +
				TimePlayedSinceInstall + "\n");
		}

		/// <summary>
		/// Static cache from level ID to mission index. It is shared by all instances and filled
		/// once per run by CollectMissionIndexes.
		/// </summary>
		private static Dictionary<string, int> missionIndexes = new Dictionary<string, int>();
		/// <summary>
		/// Numbers enabled, non-PVP levels in LevelManager order, starting at 1. "Tutorial_default"
		/// takes the current counter without advancing it. Example: [Tutorial_default, A, B(PVP),
		/// C(disabled), D] gives Tutorial_default→0, A→1, D→2.
		/// </summary>
		public static void CollectMissionIndexes()
		{
			if(LevelManager.Singleton == null)
            {
				Debug.LogError("Tried to collect mission indexes while LevelManager doesn't exist");
				return;
			}

			// Returns early once the table has entries, so later changes to LevelManager.levels
			// are not picked up in this run.
			if (missionIndexes.Count > 0)
				return;

			int levelIndex = 0;
			for (int i = 0; i < LevelManager.Singleton.levels.Count; i++)
			{
				LevelData data = LevelManager.Singleton.levels[i];
				if (data.enabled && !data.isPVP)
				{
					if (data.ID != "Tutorial_default")
					{
						levelIndex++;
					}
					// Dictionary.Add throws an ArgumentException if two qualifying levels share an
					// ID.
					missionIndexes.Add(data.ID, levelIndex);
				}
			}
		}

		/// <summary>
		/// Adds the wall-clock time since the last checkpoint to both play-time totals and then
		/// moves the checkpoint to now. Example: checkpoint 10:00:00, now 10:05:30, both totals
		/// grow by 5 minutes 30 seconds.
		/// </summary>
		public static void UpdatePlayTime()
		{
			TimeSpan timeForTodaySession = CurrentDateTime.Subtract(LastCheckedPlayDateTime);
			TimePlayed += timeForTodaySession;
			TimePlayedSinceInstall += timeForTodaySession;
			// Without moving the checkpoint, the next call would add the same interval again.
			LastCheckedPlayDateTime = CurrentDateTime;
		}

		/// <summary>
		/// Sends a single soft-currency spend with its target name, Upgrade_Car by default. Logs an
		/// error and returns when no EventTrackingManager exists.
		/// </summary>
		public static void RegisterSpendGrind(int cashAmount, FuseEventTracking.SpendGrindTarget target = FuseEventTracking.SpendGrindTarget.Upgrade_Car)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				FuseManager.RegisterSpendGrindEvent(target.ToString(), cashAmount);
			}
		}
		/// <summary>
		/// Premium-currency counterpart of RegisterSpendGrind, with Fuel as the default target.
		/// </summary>
		public static void RegisterSpendPremium(int goldAmount, FuseEventTracking.SpendPremiumTarget target = FuseEventTracking.SpendPremiumTarget.Fuel)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				FuseManager.RegisterSpendPremiumEvent(target.ToString(), goldAmount);
			}
		}
		/// <summary>
		/// Sends one event for each of the three soft-currency accumulators, all tagged with the
		/// current CampaignProgress string. The accumulators are zeroed only after all three are
		/// sent.
		/// </summary>
		public static void RegisterSpendGrindByCampaignProgress()
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				string currentLevel = FuseEventTracking.CampaignProgress;

				FuseManager.RegisterSpendMoneyByCampaignProgressEvent(currentLevel, FuseEventTracking.SpendGrindTarget.Buy_Car.ToString(), FuseEventTracking.CashSpentOnCarPurchaseByCampaignProgress);
				FuseManager.RegisterSpendMoneyByCampaignProgressEvent(currentLevel, FuseEventTracking.SpendGrindTarget.Upgrade_Car.ToString(), FuseEventTracking.CashSpentOnUpgradeByCampaignProgress);
				FuseManager.RegisterSpendMoneyByCampaignProgressEvent(currentLevel, FuseEventTracking.SpendGrindTarget.Customize_Car.ToString(), FuseEventTracking.CashSpentOnCustomizeByCampaignProgress);
				Debug.Log("<color=green>Unity Event</color> Customize");
				FuseEventTracking.CashSpentOnCarPurchaseByCampaignProgress = 0;
				FuseEventTracking.CashSpentOnUpgradeByCampaignProgress = 0;
				FuseEventTracking.CashSpentOnCustomizeByCampaignProgress = 0;
			}
		}
		/// <summary>
		/// Same flow for the five premium-currency accumulators. Each one is sent with its
		/// SpendPremiumTarget name and then reset to 0.
		/// </summary>
		public static void RegisterSpendPremiumByCampaignProgress()
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				string currentLevel = FuseEventTracking.CampaignProgress;

				FuseManager.RegisterSpendPremiumByCampaignProgressEvent(currentLevel, FuseEventTracking.SpendPremiumTarget.Buy_Car.ToString(), FuseEventTracking.GoldSpentOnCarPurchaseByCampaignProgress);
				FuseManager.RegisterSpendPremiumByCampaignProgressEvent(currentLevel, FuseEventTracking.SpendPremiumTarget.Customize_Car.ToString(), FuseEventTracking.GoldSpentOnCustomizeByCampaignProgress);
				FuseManager.RegisterSpendPremiumByCampaignProgressEvent(currentLevel, FuseEventTracking.SpendPremiumTarget.Fuel.ToString(), FuseEventTracking.GoldSpentOnFuelByCampaignProgress);
				FuseManager.RegisterSpendPremiumByCampaignProgressEvent(currentLevel, FuseEventTracking.SpendPremiumTarget.Research_Points.ToString(), FuseEventTracking.GoldSpentOnResearchPointsByCampaignProgress);
				FuseManager.RegisterSpendPremiumByCampaignProgressEvent(currentLevel, FuseEventTracking.SpendPremiumTarget.Skip_Delay.ToString(), FuseEventTracking.GoldSpentOnSkipDelayByCampaignProgress);
				FuseEventTracking.GoldSpentOnCarPurchaseByCampaignProgress = 0;
				FuseEventTracking.GoldSpentOnCustomizeByCampaignProgress = 0;
				FuseEventTracking.GoldSpentOnFuelByCampaignProgress = 0;
				FuseEventTracking.GoldSpentOnResearchPointsByCampaignProgress = 0;
				FuseEventTracking.GoldSpentOnSkipDelayByCampaignProgress = 0;
			}
		}

		/// <summary>
		/// The car ID joins type, tier and display name with underscores. Example: type Muscle,
		/// tier 2, name Racer gives "Muscle_2_Racer".
		/// </summary>
		public static void RegisterBuyCarEvent(Car car, int cashAmount, int goldAmount)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				string ID = car.type + "_" +
					car.tier + "_" +
					car.displayName;

				// Reading TotalMinutesPlayed runs UpdatePlayTime. The (int) cast below truncates,
				// so 12.9 minutes is sent as 12.
				double totalMinutesPlayedSinceInstall = FuseEventTracking.TotalMinutesPlayed;
				int required_campaign_progress = FuseEventTracking.CampaignMissionsPlayedSinceInstall;
				int season_races_since_install = FuseEventTracking.SeasonRacesSinceInstall;
				int number_of_cars_owned = FuseEventTracking.NumberOfOwnedCars;
				FuseManager.RegisterBuyCarEvent(ID, cashAmount, goldAmount, (int)totalMinutesPlayedSinceInstall, required_campaign_progress, season_races_since_install, number_of_cars_owned);
			}
		}
		/// <summary>
		/// Uses the player's current car rather than a parameter. Example: category "Engine", level
		/// 3 gives "Muscle_2_Racer_Engine_LVL_3".
		/// </summary>
		public static void RegisterSpendGrindOnUpgradeEvent(string category, int level, int cashAmount)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				Car _car = GameManager.Player.car;
				string ID = _car.type + "_" + _car.tier + "_" + _car.displayName + "_" + category + "_LVL_" + level;

				double totalMinutesPlayedSinceInstall = FuseEventTracking.TotalMinutesPlayed;
				int required_campaign_progress = FuseEventTracking.CampaignMissionsPlayedSinceInstall;
				int season_races_since_install = FuseEventTracking.SeasonRacesSinceInstall;
				FuseManager.RegisterSpendGrindUpgradingCarComponentEvent(ID, cashAmount, (int)totalMinutesPlayedSinceInstall, required_campaign_progress, season_races_since_install, GameManager.Player.cash);
			}
		}
		/// <summary>
		/// Reports the fuel held before a paid refuel together with season rank, session race count
		/// and campaign progress.
		/// </summary>
		public static void RegisterSpendPremiumToRefuel(float fuelAmountBefore, int goldAmount)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				int rank = FuseEventTracking.CurrentRankInSeason;
				int numberOfRacesInSession = FuseEventTracking.NumberOfRacesInSession;
				string lastCompletedMissionIndex = FuseEventTracking.CampaignProgress;
				FuseManager.RegisterSpendPremiumToRefuelEvent(fuelAmountBefore, goldAmount, rank, numberOfRacesInSession, lastCompletedMissionIndex);
			}
		}
		/// <summary>
		/// Ad-based refuel counterpart of RegisterSpendPremiumToRefuel, with no currency amount.
		/// </summary>
		public static void RegisterWatchAnAdToRefuel(float fuelAmountBefore)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				string campaignProgress = FuseEventTracking.CampaignProgress;
				int rank = FuseEventTracking.CurrentRankInSeason;
				int numberOfRacesInSession = FuseEventTracking.NumberOfRacesInSession;
				FuseManager.RegisterWatchAdToRefuelEvent(fuelAmountBefore, rank, numberOfRacesInSession, campaignProgress);
			}
		}
		/// <summary>
		/// Sends the daily counters as they are at call time. Any increment for this challenge must
		/// happen before the call to be included.
		/// </summary>
		public static void RegisterCompleteDailyChallengeEvent()
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				int numberOfChallengesCompletedOnThisDay = FuseEventTracking.ChallengesCompletedOnThisDay;
				int totalNumberOfRaces = FuseEventTracking.TotalNumberOfRaces;
				int numberOfRefuelsOnThisDay = FuseEventTracking.NumberOfRefuelsOnThisDay;
				int numberOfSessionsOnThisDay = FuseEventTracking.NumberOfSessionsOnThisDay;
				FuseManager.RegisterCompleteDailyChallengeEvent(numberOfChallengesCompletedOnThisDay, totalNumberOfRaces, numberOfRefuelsOnThisDay, numberOfSessionsOnThisDay);
			}
		}
		/// <summary>
		/// Sends the rank together with a snapshot of the player's wallet, lifetime currency totals
		/// and paying status.
		/// </summary>
		public static void RegisterFirstTimeRankAchievedInSeason(int rankNumber)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				int totalSeasonRaces = FuseEventTracking.TotalNumberOfSeasonRaces;
				int totalSessionsSinceInstall = FuseEventTracking.TotalSessionsSinceInstall;
				double daysSinceInstall = FuseEventTracking.DaysSinceInstall;
				int gold = GameManager.Player.gold;
				int cash = GameManager.Player.cash;
				int totalGoldEarned = FuseEventTracking.TotalGoldEarned;
				int totalGoldSpent = FuseEventTracking.TotalGoldSpent;
				int totalCashEarned = FuseEventTracking.TotalCashEarned;
				int totalCashSpent = FuseEventTracking.TotalCashSpent;
				// Any stored IAP count above 0 marks the player as paying.
				bool isPaying = FuseEventTracking.TotalIAPs > 0;
				int totalIAP = FuseEventTracking.TotalIAPs;
				// True only when the stored Facebook ID is neither null nor empty.
				bool pvp_auth_created = PlayerLocalData.FacebookID != null && PlayerLocalData.FacebookID != string.Empty;

				FuseManager.RegisterFirstTimeRankAchievedSeasonEvent(rankNumber, totalSeasonRaces, totalSessionsSinceInstall, daysSinceInstall, gold, cash, totalGoldEarned, totalGoldSpent, totalCashEarned, totalCashSpent, isPaying, totalIAP, pvp_auth_created);
			}
		}
		/// <summary>
		/// Same snapshot as the rank event, plus the selected PVP mode name and the season and race
		/// totals.
		/// </summary>
		public static void RegisterPlayMultiplayerModeEvent()
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				string mode = PVPLocalData.PVPSelectedMode.ToString();
				int totalSeasonEntered = FuseEventTracking.TotalSeasonsEntered;
				int totalRaceEnterd = FuseEventTracking.TotalNumberOfRaces;
				int totalSessionsSinceInstall = FuseEventTracking.TotalSessionsSinceInstall;
				double daysSinceInstall = FuseEventTracking.DaysSinceInstall;
				int gold = GameManager.Player.gold;
				int cash = GameManager.Player.cash;
				int totalGoldEarned = FuseEventTracking.TotalGoldEarned;
				int totalGoldSpent = FuseEventTracking.TotalGoldSpent;
				int totalCashEarned = FuseEventTracking.TotalCashEarned;
				int totalCashSpent = FuseEventTracking.TotalCashSpent;
				bool isPaying = FuseEventTracking.TotalIAPs > 0;
				int totalIAP = FuseEventTracking.TotalIAPs;
				bool pvp_auth_created = PlayerLocalData.FacebookID != null && PlayerLocalData.FacebookID != string.Empty;

				FuseManager.RegisterChooseMultiplayerModeEvent(mode, totalSeasonEntered, totalRaceEnterd, totalSessionsSinceInstall, daysSinceInstall, gold, cash, totalGoldEarned, totalGoldSpent, totalCashEarned, totalCashSpent, isPaying, totalIAP, pvp_auth_created);
			}
		}
		public static void RegisterLoginToFacebookEvent()
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				// The day count comes from accumulated play time, not from InstallTime. Example:
				// 38.4 hours played is 1.6 days, which rounds to 2.
				int daysSinceInstall = Mathf.RoundToInt((float)FuseEventTracking.TimePlayedSinceInstall.TotalDays);
				FuseManager.RegisterLoginToFacebookEvent(daysSinceInstall);
			}
		}

		public static void RegisterTutorialEvent(Player.Tutorials tutorial, int stepIndex, float timeSpent)
	    {
	        if (EventTrackingManager.Singleton == null)
	        {
	            Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
	            return;
	        }

	        if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
	        {
	            // The prefix digit encodes the tutorial: MovementIntro "0", PrisonEscape "1",
	            // PurchaseAndResearch "2", any other "r". The step index and the tutorial name
	            // follow. Example: MovementIntro step 3 gives "03_MovementIntro".
	            string id = ((tutorial == Player.Tutorials.MovementIntro) ? "0" : ((tutorial == Player.Tutorials.PrisonEscape) ? "1" : ((tutorial == Player.Tutorials.PurchaseAndResearch) ? "2" : "r")))
	                    + stepIndex.ToString() + "_" +
	                    tutorial.ToString();
	            // Reading this property also runs UpdatePlayTime.
	            double totalSecondsPlayedSinceInstall = FuseEventTracking.TotalSecondsPlayedSinceInstall;
	            int totalSessionsSinceInstall = FuseEventTracking.TotalSessionsSinceInstall;
	            FuseManager.RegisterTutorialEvent(id, totalSecondsPlayedSinceInstall, timeSpent, totalSessionsSinceInstall);
	        }
	    }

		public static void RegisterPlayCampaignMissionEvent(LevelData missionData)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				int mission_index = 0;
				if (LevelManager.Singleton != null)
				{
					// Looks the mission up in missionIndexes, which must already be filled by
					// Start or CampaignProgress. An unknown ID sends nothing. Example: index 4 and
					// ID "Docks" give "M4_Docks".
					if (FuseEventTracking.missionIndexes.TryGetValue(missionData.ID, out mission_index))
					{
						string levelData = "M" + mission_index + "_" + missionData.ID;
						string campaignProgress = FuseEventTracking.CampaignProgress;
						int rank = FuseEventTracking.CurrentRankInSeason;
						int numberOfRacesInSession = FuseEventTracking.NumberOfRacesInSession;

						FuseManager.RegisterPlayCampaignMissionEvent(levelData, campaignProgress, GameManager.Player.gold, rank, numberOfRacesInSession);
					}
				}
			}
		}
		/// <summary>
		/// Same lookup and naming as RegisterPlayCampaignMissionEvent, but sent as the first-time
		/// variant.
		/// </summary>
		public static void RegisterFirstTimePlayCampaignMissionEvent(LevelData missionData)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				int mission_index = 0;
				if (LevelManager.Singleton != null)
				{
					if (FuseEventTracking.missionIndexes.TryGetValue(missionData.ID, out mission_index))
					{
						string levelData = "M" + mission_index + "_" + missionData.ID;
						string campaignProgress = FuseEventTracking.CampaignProgress;
						int numberOfRacesInSession = FuseEventTracking.NumberOfRacesInSession;
						int rank = FuseEventTracking.CurrentRankInSeason;

						FuseManager.RegisterFirstTimePlayCampaignMissionEvent(levelData, GameManager.Player.gold, rank, numberOfRacesInSession, campaignProgress);
					}
				}
			}
			// This log line runs whenever a Singleton exists, even if registering is disabled or
			// the mission was not found.
			Debug.Log("<color=green>Unity Event</color> FTUE- FTUE Start");

		}


		/// <summary>
		/// Reports the purchase amounts alongside the player's balances as read at call time, plus
		/// rank, session race count and campaign progress.
		/// </summary>
		public static void RegisterIAPPurchase(int goldAmount, int cashAmount, string IAPId)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				string campaignProgress = FuseEventTracking.CampaignProgress;
				int rank = FuseEventTracking.CurrentRankInSeason;
				int numberOfRacesInSession = FuseEventTracking.NumberOfRacesInSession;

				FuseManager.RegisterIAPPurchaseEvent(IAPId, goldAmount, GameManager.Player.gold, cashAmount, GameManager.Player.cash, rank, numberOfRacesInSession, campaignProgress);
			}

		}



		/// <summary>
		/// The level text has spaces replaced by underscores. Example: car "Muscle_2_Racer",
		/// category "Brakes", level "Stage 2" give "Muscle_2_Racer_Brakes_Stage_2".
		/// ResearchManager.Singleton must exist.
		/// </summary>
		public static void RegisterSpentRPOnUpgradeEvent(string category, string level, int researchPointsAmount)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				double totalMinutesPlayedSinceInstall = FuseEventTracking.TotalMinutesPlayed;
				int required_campaign_progress = FuseEventTracking.CampaignMissionsPlayedSinceInstall;
				int season_races_since_install = FuseEventTracking.SeasonRacesSinceInstall;
				Car _car = GameManager.Player.car;
				string carData = _car.type + "_" + _car.tier + "_" + _car.displayName;
				string ID = carData + "_" + category + "_" + level.Replace(" ", "_");
				FuseManager.RegisterResearchPointsSpentOnUpgradeEvent(ID, researchPointsAmount, totalMinutesPlayedSinceInstall, required_campaign_progress, season_races_since_install, ResearchManager.Singleton.points);
			}
		}
		/// <summary>
		/// Builds the same ID as the research-point upgrade event but reports gold spent to cover
		/// missing points.
		/// </summary>
		public static void RegisterSpendGoldForMissingResearchPointsEvent(string category, string level, int goldAmount)
		{
			if (EventTrackingManager.Singleton == null)
			{
				Debug.LogError("Tried to Register Event while EventTrackingManager doesn't exist.");
				return;
			}

			if (EventTrackingManager.Singleton.fuseEventTracking.eventRegisteringEnabled)
			{
				double totalMinutesPlayedSinceInstall = FuseEventTracking.TotalMinutesPlayed;
				int required_campaign_progress = FuseEventTracking.CampaignMissionsPlayedSinceInstall;
				int season_races_since_install = FuseEventTracking.SeasonRacesSinceInstall;
				Car _car = GameManager.Player.car;
				string carData = _car.type + "_" + _car.tier + "_" + _car.displayName;
				string ID = carData + "_" + category + "_" + level.Replace(" ", "_");
				FuseManager.RegisterSpendGoldForMissingResearchPointsEvent(ID, goldAmount, totalMinutesPlayedSinceInstall, required_campaign_progress, season_races_since_install, ResearchManager.Singleton.points);
			}
		}
	}

	/// <summary>
	/// The instance whose flags and debug mirrors the static members reach through Singleton.
	/// </summary>
	public FuseEventTracking fuseEventTracking = new FuseEventTracking();

	/// <summary>
	/// Builds the mission index table at startup when registering is enabled, so that the mission
	/// events can find their indexes. In debug mode it first logs every statistic once.
	/// </summary>
	private void Start()
	{
		if (fuseEventTracking.eventRegisteringEnabled)
        {
			if (fuseEventTracking.debugMode)
            {
				fuseEventTracking.RefreshData();
			}
			EventTrackingManager.FuseEventTracking.CollectMissionIndexes();
		}
    }

	/// <summary>
	/// Subscribes on enable. The statistics only update while this component is enabled.
	/// </summary>
	private void OnEnable()
	{
		Events.instance.AddListener<CarDestroyedEvent>(OnCarDestroyedEvent);
		Events.instance.AddListener<WinEvent>(OnWin);
		Events.instance.AddListener<LoseEvent>(OnLose);

		Events.instance.AddListener<DonutEvent>(OnDonut);
		Events.instance.AddListener<DriftEvent>(OnDrift);

		Events.instance.AddListener<RefillFreeFuelEvent>(OnFreeFuelRefill);

		Events.instance.AddListener<TutorialStepCompletedEvent>(OnTutorialStepCompleted);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<CarDestroyedEvent>(OnCarDestroyedEvent);
		Events.instance.RemoveListener<WinEvent>(OnWin);
		Events.instance.RemoveListener<LoseEvent>(OnLose);

		Events.instance.RemoveListener<DonutEvent>(OnDonut);
		Events.instance.RemoveListener<DriftEvent>(OnDrift);

		Events.instance.RemoveListener<RefillFreeFuelEvent>(OnFreeFuelRefill);
	}
	
	/// <summary>
	/// Counts each DonutEvent; the event's contents are not used.
	/// </summary>
	private void OnDonut(DonutEvent e)
	{
		totalDonut += 1;
	}
	/// <summary>
	/// Counts each DriftEvent; the event's contents are not used.
	/// </summary>
	private void OnDrift(DriftEvent e)
	{
		totalDrift += 1;
	}
	/// <summary>
	/// Whether the most recent destroyed car was the player's. OnLose reads it, so its value
	/// reflects the last destruction before the loss.
	/// </summary>
	private bool _player_destroyed;
	private void OnCarDestroyedEvent(CarDestroyedEvent e)
     {
		totalCarDestroyed += 1;

		// A car counts as destroyed by the player only when the destroying object is the player's
		// car GameObject. A null destroyer counts as not by the player.
		bool _destroyed_by_player = e.destroyedByObject != null && e.destroyedByObject == GameManager.Player.car.gameObject;

		bool _destroyed_is_chaser = e.destroyedObject.GetComponent<AIChase>() != null;
		bool _destroyed_is_civ = e.destroyedObject.GetComponent<AICivilian>() != null;
		bool _destroyed_is_escaper = e.destroyedObject.GetComponent<AIEscape>() != null;
		_player_destroyed = e.destroyedObject == GameManager.Player.car.gameObject;

		// Parked cars are recognised by the BreakableCar component. Its carType string picks the
		// sub-bucket below.
		BreakableCar _destroyed_parked_car = e.destroyedObject.GetComponent<BreakableCar>();

		if(_destroyed_by_player)
        {
			totalCarDestroyedByPlayer += 1;
        }

		if (_destroyed_is_civ)
        {
			totalCivCarDestroyed += 1;
        }

        if (_destroyed_is_civ)
        {
			if (_destroyed_by_player)
            {
				totalCivCarDestroyedByPlayer += 1;
            }
        }

		if(_destroyed_is_chaser)
        {
			totalChaserCarDestroyed += 1;
		}
		if (_destroyed_is_chaser)
		{
			if (_destroyed_by_player)
			{
				totalChaserCarDestroyedByPlayer += 1;
			}
		}

		if (_destroyed_is_escaper)
		{
			totalEscaperCarDestroyed += 1;
		}
		if (_destroyed_is_escaper)
		{
			if (_destroyed_by_player)
			{
				totalEscaperCarDestroyedByPlayer += 1;
			}
		}

		if(_destroyed_parked_car != null)
        {
			totalParkedCarDestroyed += 1;
			if (_destroyed_by_player)
			{
				totalParkedCarDestroyedByPlayer += 1;
			}
            // Only the "crony" type has its own counters. Other parked types count only in the
            // general parked totals.
            switch (_destroyed_parked_car.carType)
            {
				case "crony":
					totalParkedCronyCarDestroyed += 1;
					if (_destroyed_by_player)
					{
						totalParkedCronyCarDestroyedByPlayer += 1;
					}
					break;
            }
		}
		
	}

	/// <summary>
	/// Updates the persisted win statistics, breaks the losing and smash streaks, and marks the
	/// level completed and played.
	/// </summary>
	private void OnWin(WinEvent e)
	{
		inGameTotalWinCount += 1;
		inGameTotalWinInARowCount += 1;

		// The PVP streak moves only while a season is active and its manager is enabled, matching
		// the reset condition in OnLose.
		if (PVPSeasonManager.Singleton != null && PVPSeasonManager.Singleton.isSeasonActive && PVPSeasonManager.Singleton.enabled)
		{
			inGameTotalPVPSeasonWinInARowCount += 1;
		}

		// Races are counted only while an AsyncManager exists. Without one, wins and losses leave
		// TotalNumberOfRaces unchanged.
		if (AsyncManager.Singleton != null)
		{
			FuseEventTracking.TotalNumberOfRaces++;
		}

        inGameTotalLoseInARowCount = 0;
        inSameLevelLoseInARowCount = 0;
        inGameTotalPlayerSmashedInARow = 0;
        // Set before OnLose compares against it, so a loss right after this win does not continue
        // a same-level streak.
        inGamePreviousWinLoseResult = 1;
        if (e.levelName == "RaceTrack") { inGameMPWinCount += 1; }
        // The level key is the name and the option joined by an underscore. Example: "Harbor" with
        // option 2 gives "Harbor_2".
        LevelManager.SetLevelCompleted(e.levelName + "_" + e.levelOption, true);
        LevelManager.SetLevelPlayed(e.levelName + "_" + e.levelOption, true);
        lastPlayedLevel = e.levelName;
    }
	/// <summary>
	/// Updates the loss counts and streaks, decides whether this loss continues a same-level
	/// streak, and breaks the win streaks.
	/// </summary>
	private void OnLose(LoseEvent e)
	{
		inGameTotalLoseCount += 1;
		inGameTotalLoseInARowCount += 1;

		// A streak continues when the same level is lost again right after a loss on it.
		if (e.levelName == lastPlayedLevel && inGamePreviousWinLoseResult == 0)
		{
			// The first repeat jumps from 0 to 2, counting both losses, and later repeats add one.
			// Example: 0 becomes 2, then 3, then 4.
			inSameLevelLoseInARowCount = inSameLevelLoseInARowCount == 0 ? inSameLevelLoseInARowCount = 2 : inSameLevelLoseInARowCount + 1;
		}
		else
		{
			LevelData _currentLevelData = LevelManager.Singleton.getLevelDataByID(e.levelName);
			LevelData _previousLevelData = LevelManager.Singleton.getLevelDataByID(lastPlayedLevel);

			// Two PVP levels in a row also continue the streak even when their IDs differ.
			// Anything else resets it to 0.
			if (_currentLevelData != null && _currentLevelData.isPVP && _previousLevelData != null && _previousLevelData.isPVP)
			{
				inSameLevelLoseInARowCount = inSameLevelLoseInARowCount == 0 ? inSameLevelLoseInARowCount = 2 : inSameLevelLoseInARowCount + 1;
			}
			else
			{
				inSameLevelLoseInARowCount = 0;
			}
		}
		lastPlayedLevel = e.levelName;

		// Uses the flag from the last OnCarDestroyedEvent, so the smash streak grows only when the
		// player's own car was the last one destroyed.
		if (_player_destroyed)
		{
			inGameTotalPlayerSmashedInARow += 1;
		}
		else
		{
			inGameTotalPlayerSmashedInARow = 0;
		}
		inGameTotalWinInARowCount = 0;

		if (PVPSeasonManager.Singleton != null && PVPSeasonManager.Singleton.isSeasonActive && PVPSeasonManager.Singleton.enabled)
		{
			inGameTotalPVPSeasonWinInARowCount = 0;
		}

		if (AsyncManager.Singleton != null)
		{
			FuseEventTracking.TotalNumberOfRaces++;
		}

		// Written after the streak check above, which needs the previous result.
		inGamePreviousWinLoseResult = 0;
		if (e.levelName == "RaceTrack") { inGameMPLoseCount += 1; }
		LevelManager.SetLevelPlayed(e.levelName + "_" + e.levelOption, true);
	}
	
	/// <summary>
	/// Free refills count toward the daily refuel total that RegisterCompleteDailyChallengeEvent
	/// reports.
	/// </summary>
	private void OnFreeFuelRefill(RefillFreeFuelEvent e)
	{
		FuseEventTracking.NumberOfRefuelsOnThisDay++;
	}

	private void OnTutorialStepCompleted(TutorialStepCompletedEvent e)
	{
		
	}

}
