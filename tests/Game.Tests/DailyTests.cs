using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // DAILY-1, DAILY-2: daily challenges received one a day (at most 3) and completed in multiplayer races.
    public class DailyTests : PvpTest
    {
        const string TimerKey = "UnbiasedTimer_daily_challenge_timer";

        /// <summary>The daily challenge manager of the garage with its challenge prefabs: "win N multiplayer races".</summary>
        static DailyChallengeManager Challenges(params int[] winCounts)
        {
            var prefabs = new GameObject("ChallengePrefabs");
            prefabs.SetActive(false);
            var list = winCounts.Select((wins, i) =>
            {
                var go = new GameObject("WinPVP" + wins);
                go.transform.SetParent(prefabs.transform, false);
                var daily = go.AddComponent<DailyChallenge>();
                var challenge = go.AddComponent<WinPVPMatches>();
                challenge.ID = i + 1; challenge.name = "Win " + wins + " races"; challenge.winCount = wins;
                challenge.reward = new Price { gold = 15 };
                daily.challenge = challenge;
                return daily;
            }).ToList();
            return Make<DailyChallengeManager>("DailyChallengeManager", d => d.dailyChallenges = list);
        }

        static void TimerStarted(double daysAgo)
        {
            ObscuredPrefs.SetString(TimerKey, DateTime.UtcNow.AddDays(-daysAgo).Ticks.ToString());
        }

        // DAILY-1: one new challenge for each day since the last one (the first ever at once), never more than 3 held;
        // in the garage a completed tutorial gets the "daily_challenges" dialog queued.
        [Theory]
        [InlineData(-1, 1)]     // never started: the first challenge
        [InlineData(0.1, 0)]    // the day is not over yet
        [InlineData(1.5, 2)]
        [InlineData(6, 3)]
        public void ANewChallengeArrivesForEachDayUpToThree(double lastChallengeDaysAgo, int received)
        {
            if (lastChallengeDaysAgo >= 0) TimerStarted(lastChallengeDaysAgo);
            PlayerLocalData.CurrentTutorial = Player.Tutorials.Completed;
            GameManager.previewSceneData = new GameManager.PreviewSceneData();
            Application.LoadLevel("garage");
            EngineDriver.Frame();
            Session();
            Make<DialogStackManager>("DialogStackManager");
            var sent = Heard<SendDailyChallengeDataEvent>();

            Challenges(2, 3, 4, 5);
            EngineDriver.Frame();

            Assert.Equal(received, DailyChallengeManager.currentChallenges.Count);
            var saved = new[] { "", "_1", "_2" }.Select(k => ObscuredPrefs.GetInt("DailyChallengeManager_currentChallengeIndex" + k, -1)).ToArray();
            Assert.Equal(received, saved.Count(i => i != -1));
            Assert.Equal(received, saved.Where(i => i != -1).Distinct().Count());
            Assert.Equal(received, sent.Count(e => e.isNew));
            Assert.Equal(received > 0, DialogStackManager.Singleton.stackList.Any(d => d.ID == "daily_challenges"));
            Assert.Equal(received > 0 || lastChallengeDaysAgo == 0.1, DailyChallengeManager.timer.isActive);
        }

        // DAILY-2: wins count only in multiplayer races; the last one needed pays the reward and restarts the
        // challenge timer, and the next start replaces the completed challenge.
        [Fact]
        public void WinningTheMultiplayerRacesOfAChallengePaysItsGold()
        {
            Session();
            Challenges(2);
            var challenge = (WinPVPMatches)DailyChallengeManager.currentChallenges.Single().challenge;
            DailyChallengeManager.timer.stop();
            PlayerLocalData.Gold = 100;
            void Win() => Events.instance.Raise(new WinEvent("pvp_1", string.Empty));

            Win(); // a campaign race: not counted
            Assert.Equal(0, ObscuredPrefs.GetInt(challenge.fullName, 0));

            AsyncManager.isActive = true; // the multiplayer race scene's manager is on
            try
            {
                Win();
                Assert.Equal("1 / 2", challenge.data["description"]);
                Assert.Equal(100, GameManager.Player.gold);
                Win();
                Assert.True(challenge.isDone);
                Assert.Equal(115, GameManager.Player.gold);
                Assert.True(DailyChallengeManager.timer.isActive);
                Win();
                Assert.Equal(115, GameManager.Player.gold);
                Assert.Equal(2, ObscuredPrefs.GetInt(challenge.fullName, 0));
            }
            finally { AsyncManager.isActive = false; }

            Restart();
            ForgetStatic(typeof(DailyChallengeManager), "_timer");
            Session();
            Challenges(2);
            Assert.Empty(DailyChallengeManager.currentChallenges);     // completed, and the next one comes tomorrow
            Assert.Equal(0, ObscuredPrefs.GetInt(challenge.fullName, 0));
            Assert.Equal(-1, ObscuredPrefs.GetInt("DailyChallengeManager_currentChallengeIndex", -1));
        }
    }
}
