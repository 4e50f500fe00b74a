/*
 * Awards and records per-level rewards. Star rewards pay out once for each newly reached star, and
 * completion rewards pay out when a level's completion count reaches a set value. Progress is
 * stored in ObscuredPrefs under keys built from the level name. Each check method adds gold to
 * GameManager.Player and records that award's cash and gold in lastPayout for callers to read.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class AchievementManager : MonoBehaviour
{
    //PUBLIC MEMBER VARIABLES
	public Achievement achievement = new Achievement();

    //GETTERS / SETTERS
    static public AchievementManager Singleton { get; private set; }


	//METHODS
	void Awake()
	{
		// Assigned on every Awake, so when there are several instances the last one to wake is the
		// one Singleton returns.
		Singleton = this;
	}

	/// <summary>
	/// Uses the current scene name as the level key, so star progress is kept separately for each
	/// scene.
	/// </summary>
	public void checkStars(int _totalStars)
	{
		achievement.starAchievement.check (Application.loadedLevelName, _totalStars);
	}


	//PUBLIC CLASSES
	[Serializable]
	public class Achievement
	{
		public StarAchievement starAchievement;
		public CompletingAchievement completingAchievement;
	}	

	//PAYOUT USED BY STAR ACHIEVEMENT/COMPLETING ACHIEVEMENT
	[Serializable]
	public class Payout
	{
		public int cash;
		public int gold;
	}

    [Serializable]
    public class StarAchievement
    {
        /// <summary>
        /// Entry i holds the reward for reaching star i+1, and the array length is the highest star
        /// count.
        /// </summary>
        public Payout[] list;
        private Payout _lastPayout = new Payout();

        public Payout lastPayout { get { return _lastPayout; } }


        /// <summary>
        /// Sums the cash of the stars not yet reached. With three entries and one star stored, it
        /// returns list[1].cash + list[2].cash, and it returns 0 once the stored count reaches the
        /// list length.
        /// </summary>
        public int totalCashToAchieve(string _levelName)
        {
            int totalAchieved = getTotalAchievedStarts(_levelName);
            int cash = 0;

            for (int i = totalAchieved; i < list.Length; i++)
            {
                cash += list[i].cash;
            }

            return cash;
        }


        public int getTotalAchievedStarts(string _levelName)
        {
            return ObscuredPrefs.GetInt(_levelName + "_Total_Achieved_Starts");
        }

        public void setTotalAchievedStarts(string _levelName, int value)
        {
            ObscuredPrefs.SetInt(_levelName + "_Total_Achieved_Starts", value);
        }

        /// <summary>
        /// Pays only the stars between the stored count and the new count, so replaying a level for
        /// the same or fewer stars pays nothing. For example, with three entries, one star stored
        /// and 5 reported, the count is clamped to 3, entries 1 and 2 are paid, and 3 is stored.
        /// </summary>
        public void check(string _levelName, int _totalStars)
        {
            int totalAchieved = getTotalAchievedStarts(_levelName);

            _totalStars = Mathf.Clamp(_totalStars, 0, list.Length);

            if (_totalStars > totalAchieved
                && _totalStars < list.Length + 1)
            {
                int totalToAdd = _totalStars - totalAchieved;

                // Reset before the loop so lastPayout holds just this award; when nothing is paid
                // it keeps the earlier award.
                _lastPayout = new Payout();

                for (int i = totalAchieved; i < totalAchieved + totalToAdd; i++)
                {
                    // Only gold is added to the player here; cash is recorded only in lastPayout.
                    GameManager.Player.gold += list[i].gold;
                    _lastPayout.cash += list[i].cash;
                    _lastPayout.gold += list[i].gold;
                }

                totalAchieved += totalToAdd;

                setTotalAchievedStarts(_levelName, totalAchieved);
            }
        }
    }

    [Serializable]
    public class CompletingAchievement
    {
        public CompleteScene[] completeScenes;
        private Payout _lastPayout = new Payout();

        public Payout lastPayout { get { return _lastPayout; } }


        public int getCompletedCount(string _levelName)
        {
            return ObscuredPrefs.GetInt(_levelName + "_Completed_Count");
        }

        public void setCompletedCount(string _levelName, int value)
        {
            ObscuredPrefs.SetInt(_levelName + "_Completed_Count", value);
        }

        /// <summary>
        /// True once the level has been completed at least completeByIndex times; the default of 1
        /// means completed at least once.
        /// </summary>
        public bool isCompleted(string _levelName, int completeByIndex = 1)
        {
            int completedCount = getCompletedCount(_levelName);

            if (completedCount >= completeByIndex)
                return true;

            return false;
        }

        /// <summary>
        /// Searches every scene entry with that name and returns the first payout whose
        /// completeByIndex matches, or null if none does.
        /// </summary>
        public Payout getPayout(string _levelName, int completeByIndex = 1)
        {
            foreach (CompleteScene completeScene in completeScenes)
            {
                if (completeScene.name == _levelName)
                {
					foreach (CompleteScenePayout payout in completeScene.completeScenePayouts)
                    {
						if(payout.completeByIndex == completeByIndex)
						{
							return payout;
						}
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The count is increased and saved before the payout search, so the payout granted is the
        /// one whose completeByIndex equals the new count. With payouts at 1 and 3, the first and
        /// third completions pay, while the second pays nothing and leaves lastPayout unchanged.
        /// </summary>
        public void check(string _levelName)
        {
            int completedCount = getCompletedCount(_levelName);
            completedCount++;

            setCompletedCount(_levelName, completedCount);

            foreach (CompleteScene completeScene in completeScenes)
            {
                if (completeScene.name == _levelName)
                {
					foreach (CompleteScenePayout completeScenePayout in completeScene.completeScenePayouts)
					{
						if(completeScenePayout.completeByIndex == completedCount)
						{
							_lastPayout = new Payout();
							GameManager.Player.gold += completeScenePayout.gold;
							_lastPayout.cash += completeScenePayout.cash;
							_lastPayout.gold += completeScenePayout.gold;
							return;
						}
					}

					// Only the first scene entry with a matching name is looked at.
					break;
                }
            }
        }
    }

    [Serializable]
    public class CompleteScene
    {
        public string name = string.Empty;
		public CompleteScenePayout[] completeScenePayouts;
    }

	//PAYOUT USED BY COMPLETE SCENE ACHIEVEMENT
	[Serializable]
	public class CompleteScenePayout : Payout
	{
		/// <summary>
		/// Compared for equality with the growing completion count, so each payout is granted on a
		/// single completion.
		/// </summary>
		public int completeByIndex = 1;
	}
}
