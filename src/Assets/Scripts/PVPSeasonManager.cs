/*
 * Runs a timed PVP season with three parts. A timer from UnbiasedTimerManager decides whether the
 * season is active, win and lose events move the player up or down a ladder of ranks, and once the
 * timer is inactive a one-time reward dialog is queued in the main scene. Rank index, per-rank
 * progress, the chosen car tier and the reward flag all live in PVPLocalData, so the nested rank
 * classes hold only configuration in their fields. startSeason begins a season by resetting the
 * ladder, starting the timer and re-arming the reward. Update then polls every frame, stopping the
 * season and offering the reward once the timer has ended.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PVPSeasonManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake before the mode check, so it is set even when this component then disables
    /// itself.
    /// </summary>
    public static PVPSeasonManager Singleton
    {
        get;
        private set;
    }

    /// <summary>
    /// Rank ladder and reward tables set in the inspector; their progress values are read and
    /// written through PVPLocalData.
    /// </summary>
    public PVPSeasonRanks seasonRanks;

    /// <summary>
    /// Filled with the current rank and its reward amounts, then queued by getReward.
    /// </summary>
    public UIShowDialogEvent endRewardDialog;
    /// <summary>
    /// Its data is replaced on every win or loss with the rank state as it was before the points
    /// are applied.
    /// </summary>
    public UIShowDialogEvent raceEndResultDialog;
    public UIShowDialogEvent tierSelectorDialog;

    /// <summary>
    /// Cache for the timer found by key in seasonTimer; stays null until UnbiasedTimerManager can
    /// supply it.
    /// </summary>
    private UnbiasedTimer _seasonTimer;

    void Awake()
    {
        // Runs before the mode check, so a season whose timer has ended is stopped even on scenes
        // where this component then disables itself.
        InitAfterRese();

        Singleton = this;

        // Outside season mode the manager keeps running only in the main scene; elsewhere it
        // disables itself, so Update stops and the win and lose listeners from OnEnable are not
        // active.
        if(PVPLocalData.PVPSelectedMode != PVPLocalData.PVPMode.SEASON
        && !Application.loadedLevelName.Contains(LevelManager.Singleton.mainScene))
        {
            enabled = false;
            return;
        }
    }

    /// <summary>
    /// Called from Awake and from every Update; while the timer is inactive it calls stopSeason
    /// each time, which resets Season_MaxSpeedRangePosition to -1 again.
    /// </summary>
    void InitAfterRese()
    {
        if (!seasonTimer.isActive)
        {
            stopSeason();
        }
    }

    /// <summary>
    /// Queues the end-of-season reward at most once per season. It needs the flag set by
    /// startSeason, the main scene and an inactive timer.
    /// </summary>
    void getReward()
    {
        if (canGetReward
            && Application.loadedLevelName.Contains(LevelManager.Singleton.mainScene)
            && !isSeasonActive)
        {
            // Cleared before queuing, so the next Update, which calls this again, does not add a
            // second copy of the dialog.
            canGetReward = false;

            endRewardDialog.data = new Dictionary<string, object>()
            {
                {
                    "season_rank",
                    seasonRanks.currentRank.name
                },
                {
                    "season_reward_cash",
                    seasonRanks.currentRankReward.price.cash
                },
                {
                    "season_reward_gold",
                    seasonRanks.currentRankReward.price.gold
                },
                {
                    "season_reward_research",
                    seasonRanks.currentRankReward.price.researchPoints
                }
            };
            // Currency is credited only when the dialog's action runs, and the amounts are read
            // again at that moment rather than taken from the data above.
            endRewardDialog.action = () =>
            {
                GameManager.Player.cash += seasonRanks.currentRankReward.price.cash;
                GameManager.Player.gold += seasonRanks.currentRankReward.price.gold;
                ResearchManager.Singleton.points += seasonRanks.currentRankReward.price.researchPoints;

                PVPLocalData.Season_MaxSpeedRangePosition = -1;

                // Returns the player to the page RedirectUIManager has selected, if there is one.
                if (RedirectUIManager.Singleton.selectedPageName != string.Empty)
                {
                    Events.instance.Raise(new RedirectEvent(RedirectUIManager.Singleton.selectedPageName,
                                                            false,
                                                            false));
                }
            };

            DialogStackManager.Singleton.AddDialogToStack(endRewardDialog, false);
        }
    }

    void Update()
    {
        InitAfterRese();

        getReward();
    }

    void OnEnable()
    {
        Events.instance.AddListener<WinEvent>(OnWin);
        Events.instance.AddListener<LoseEvent>(OnLose);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<WinEvent>(OnWin);
        Events.instance.RemoveListener<LoseEvent>(OnLose);
    }

    void OnWin(WinEvent e)
    {
        // With rankupSteps 1, a streak counter of 2 gives 1 point and a counter of 3 or more gives
        // 2.
        int points = (EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount <= 2)
                   ? seasonRanks.rankupSteps
                   : 2;

        // Set even when no season is active, although the points are then not applied.
        raceEndResultDialog.data = new Dictionary<string, object>()
        {
            {
                "current_index",
                seasonRanks.currentIndex
            },
            {
                "current_points",
                seasonRanks.currentRank.position
            },
            {
                "points",
                points
            }
        };

        if (isSeasonActive)
        {
            seasonRanks.addPoints(points);
        }
    }

    void OnLose(LoseEvent e)
    {
        // A loss always costs rankupSteps, whatever the streak; the dialog receives the negative
        // value.
        int points = seasonRanks.rankupSteps;

        raceEndResultDialog.data = new Dictionary<string, object>()
        {
            {
                "current_index",
                seasonRanks.currentIndex
            },
            {
                "current_points",
                seasonRanks.currentRank.position
            },
            {
                "points",
                -points
            }
        };

        if (isSeasonActive)
        {
            seasonRanks.addPoints(-points);
        }
    }

    /// <summary>
    /// Persisted in PVPLocalData; true from startSeason until getReward queues the dialog.
    /// </summary>
    bool canGetReward
    {
        get
        {
            return PVPLocalData.Season_CanGetReward;
        }
        set
        {
            PVPLocalData.Season_CanGetReward = value;
        }
    }

    /// <summary>
    /// Puts the player on the bottom rank with zero progress in every rank. It stores the tier that
    /// chooses the reward group, re-arms the reward and zeroes the streak counter read by OnWin.
    /// </summary>
    public void startSeason(Car.Tier _selectedCarTier)
    {
        PVPLocalData.Season_MaxSpeedRangePosition = -1;

        seasonTimer.start();

        // Stored in PVPLocalData, where PVPSeasonRanks.rewads reads it to pick the reward group.
        selectedCarTier = _selectedCarTier;

        seasonRanks.reset();

        Events.instance.Raise(new PVPSeasonStartEvent());
        canGetReward = true;

        EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount = 0;

        EventTrackingManager.FuseEventTracking.TotalSeasonsEntered++;
    }

    /// <summary>
    /// Also called every frame by InitAfterRese while the timer is inactive, so anything added here
    /// repeats after the season ends.
    /// </summary>
    public void stopSeason()
    {
        seasonTimer.stop();

        PVPLocalData.Season_MaxSpeedRangePosition = -1;
    }

    public bool isSeasonActive
    {
        get
        {
            return seasonTimer.isActive;
        }
    }

    Car.Tier selectedCarTier
    {
        get
        {
            return PVPLocalData.Season_SelectedCarTier;
        }
        set
        {
            PVPLocalData.Season_SelectedCarTier = value;
        }
    }

    /// <summary>
    /// Looks up the timer by key and caches it. If the manager or the timer is missing, a new
    /// UnbiasedTimer is returned without being cached, so each such call gets a different object
    /// and later calls retry the lookup.
    /// </summary>
    public UnbiasedTimer seasonTimer
    {
        get
        {
            if (_seasonTimer == null
             && UnbiasedTimerManager.Singleton != null)
            {
                _seasonTimer = UnbiasedTimerManager.Singleton.getTimerByKey("pvp_season_timer");
            }
            if (_seasonTimer == null)
            {
                return new UnbiasedTimer();
            }
            return _seasonTimer;
        }
    }

    /// <summary>
    /// Ladder where index 0 is the top rank: promotion decrements currentIndex, and reset places
    /// the player at the last index.
    /// </summary>
    [Serializable]
    public class PVPSeasonRanks
    {
        public List<PVPSeasonRank> ranks;
        /// <summary>
        /// Points that one win or loss is worth; wins on a long streak use 2 instead.
        /// </summary>
        public int rankupSteps = 1;

        public List<PVPSeasonRankRewards> rewadGroups;

        /// <summary>
        /// Returns the first group whose tier equals PVPLocalData.Season_SelectedCarTier; an
        /// unmatched tier gives an empty list.
        /// </summary>
        public List<PVPSeasonRankReward> rewads
        {
            get
            {
                for (int i = 0; i < rewadGroups.Count; i++)
                {
                    if (rewadGroups[i].tier == PVPLocalData.Season_SelectedCarTier)
                    {
                        return rewadGroups[i].rewads;
                    }
                }
                return new List<PVPSeasonRankReward>();
            }
        }

        /// <summary>
        /// First reward whose toRank to fromRank range contains currentIndex; if none matches, the
        /// last entry is used.
        /// </summary>
        public PVPSeasonRankReward currentRankReward 
        {
            get
            {
                for (int i = 0; i < rewads.Count; i++)
                {
                    if (rewads[i].isMatching(currentIndex))
                    {
                        return rewads[i];
                    }
                }
                return rewads[rewads.Count - 1];
            }
        }

        /// <summary>
        /// The setter clamps to 0 through ranks.Count - 1, so stepping past the top or bottom
        /// leaves the index where it is; for example, 0 minus 1 stays 0.
        /// </summary>
        public int currentIndex
        {
            get
            {
                return PVPLocalData.Season_Selected_PVPSeasonRank_Index;
            }
            set
            {
                value =  Mathf.Clamp(value, 0, ranks.Count - 1);

                PVPLocalData.Season_Selected_PVPSeasonRank_Index = value;
            }
        }

        public PVPSeasonRank currentRank
        {
            get
            {
                return ranks[currentIndex];
            }
        }

        /// <summary>
        /// Applies a signed change to the current rank and moves at most one rank per call,
        /// carrying any excess into the new rank by recursion. Example with a threshold of 3:
        /// progress 2 plus 2 reaches 4, so the index drops by one and the new rank is reset to 0.
        /// The old rank yields remainder 1 and is clamped to 3, and the recursive call with 1
        /// leaves the new rank at 1.
        /// </summary>
        public void addPoints(int points)
        {
            currentRank.addPoints(points);

            //For cleaning up the accumulated Rank
            PVPSeasonRank currentRankForRecord = currentRank;
            
            //Save Index
            int tempIndex = currentIndex;

            if (currentRank.canMoveToTheNextRank)
            {
                currentIndex -= 1;

                // Recorded only while the stored value is still 0; currentRank here is already the
                // rank just entered.
                if(EventTrackingManager.FuseEventTracking.FirstTimeAchievedRank == 0)
                {
                    EventTrackingManager.FuseEventTracking.FirstTimeAchievedRank = currentRank.position;
                    EventTrackingManager.FuseEventTracking.RegisterFirstTimeRankAchievedInSeason(currentRank.position);
                }

                // Resets only if the index really moved; at the top the clamp keeps the index, and
                // the progress is clamped to the threshold by cleanUp instead.
                if (tempIndex != currentIndex)
                {
                    currentRank.reset();
                }
            }
            else if (currentRank.canMoveToThePreviousRank)
            {
                // The lower rank is not reset, so it resumes from the progress it was clamped to
                // when left. For example, at progress 0 a loss of 1 drops one rank and recurses
                // with -1, taking that rank from 3 to 2.
                currentIndex += 1;
            }

            // Read before cleanUp clamps it away: the excess above the threshold on promotion, or
            // the whole negative amount on demotion.
            int remainer = currentRankForRecord.getRemainder;
            currentRankForRecord.cleanUp();

            // Recurses only when the index moved, so excess at the top or bottom is dropped; each
            // step changes the index, which bounds the depth by the number of ranks.
            if (remainer != 0
             && tempIndex != currentIndex)
            {
                addPoints(remainer);
            }
        }

        /// <summary>
        /// 0 on the bottom rank and 1 on the top; with 5 ranks, index 4 gives 0, index 2 gives 0.5
        /// and index 0 gives 1.
        /// </summary>
        public float rankPositionInPercent
        {
            get
            {
                float maxIndex = ranks.Count-1;
                return (maxIndex - currentIndex) / maxIndex;
            }
        }

        public void reset()
        {
            for (int i = 0; i < ranks.Count; i++)
            {
                ranks[i].reset();
            }
            // Written directly to PVPLocalData, bypassing the clamping setter.
            PVPLocalData.Season_Selected_PVPSeasonRank_Index = ranks.Count - 1;
        }
    }

    /// <summary>
    /// One rung of the ladder; its progress is kept in PVPLocalData under the rank name, not in a
    /// field.
    /// </summary>
    [Serializable]
    public class PVPSeasonRank
    {
        public string name = "[rank name]";

        /// <summary>
        /// Threshold: progress at or above this value promotes the player.
        /// </summary>
        public int points = 3;

        public int position
        {
            get
            {
                return PVPLocalData.Get_Season_PVPSeasonRank_Position(name);
            }
            set
            {
                PVPLocalData.Set_Season_PVPSeasonRank_Position(name, value);
            }
        }

        public void addPoints(int points)
        {
            position += points;
        }

        /// <summary>
        /// Gives progress minus the threshold when promoting, the full negative progress when
        /// demoting, and 0 otherwise; with threshold 3, progress 5 gives 2 and progress -1 gives
        /// -1.
        /// </summary>
        public int getRemainder
        {
            get
            {
                if(canMoveToTheNextRank)
                {
                    return (position - points);
                }
                if(canMoveToThePreviousRank)
                {
                    return position;
                }
                return 0;
            }
        }

        public void cleanUp()
        {
            position = Mathf.Clamp(position, 0, points);
        }

        public void reset()
        {
            position = 0;
        }

        public bool canMoveToTheNextRank
        {
            get
            {
                return (position >= points);
            }
        }

        public bool canMoveToThePreviousRank
        {
            get
            {
                return (position < 0);
            }
        }
    }

    [Serializable]
    public class PVPSeasonRankRewards
    {
        public Car.Tier tier;
        public List<PVPSeasonRankReward> rewads;
    }

    [Serializable]
    public class PVPSeasonRankReward
    {
        public string name = "[rank name]";

        /// <summary>
        /// Inclusive range of rank indices, larger number first; the defaults cover indices 16
        /// through 30.
        /// </summary>
        public int fromRank = 30;
        public int toRank = 16;

        public Price price;

        /// <summary>
        /// Label for the range, such as 30-16; a range of 1 to 1 shows just 1, and 0 to 0 shows
        /// nothing.
        /// </summary>
        public string description
        {
            get
            {
                string description = fromRank + "-" + toRank;

                if (fromRank == toRank && toRank == 1)
                {
                    description = "1";
                }
                if (fromRank == toRank && toRank == 0)
                {
                    description = string.Empty;
                }

                return description;
            }
        }

        /// <summary>
        /// True when toRank &lt;= index &lt;= fromRank; with the defaults, 16 and 30 match but 15
        /// and 31 do not.
        /// </summary>
        public bool isMatching(int currentRankIndex)
        {
            return (currentRankIndex <= fromRank && !(currentRankIndex < toRank));
        }
    }
}
