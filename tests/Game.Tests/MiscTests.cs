using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // BOOT-1 (restart after a long pause), SERVER-3, CHEAT-1, NOTIFY-1, NOTIFY-2, TRACK-1, DEV-1.
    public class MiscTests : SceneTest
    {
        // ---- BOOT-1: restart after a long pause ----

        [Theory]
        [InlineData(0f, true)]
        [InlineData(300f, false)]
        public void ComingBackAfterTheSuspendTimeRestartsFromTheFirstScene(float triggerDelay, bool restarted)
        {
            Application.LoadLevel("garage");
            EngineDriver.Frame();
            Make<ReloadAfterSuspend>("ReloadAfterSuspend", r => r.triggerDelay = triggerDelay);
            EngineDriver.Frame();

            EngineDriver.ApplicationPause(true);
            EngineDriver.ApplicationPause(false);
            EngineDriver.Frame();

            Assert.Equal(restarted, Application.loadedLevel == 0);
            Assert.Equal(!restarted, Application.loadedLevelName == "garage");
        }

        // ---- SERVER-3: offline and server errors ----

        static BadConnectionWarning Warning()
        {
            return Make<BadConnectionWarning>("BadConnectionWarning", w => w.warning = new GameObject("Warning"));
        }

        [Fact]
        public void WarningShowsOnceAnAnswerIsLaterThanAllowedAndGoesWhenItComes()
        {
            var warning = Warning();
            Events.instance.Raise(new BadConnectionWarningEvent(2f, "leaderboard"));
            EngineDriver.RunFor(1f);
            Assert.False(warning.warning.activeSelf);
            EngineDriver.RunFor(1.5f);
            Assert.True(warning.warning.activeSelf);

            Events.instance.Raise(new BadConnectionWarningEvent(0f, "leaderboard") { responceReceived = true });
            EngineDriver.Frame();
            Assert.False(warning.warning.activeSelf);
        }

        [Fact]
        public void ConnectionButtonTellsWhetherTheDeviceOrTheServerIsOffline()
        {
            Session();
            Dialogs("internet_reachability");
            var warning = Warning();
            var button = Make<BadConnectionShowDialogButton>("ConnectionButton", b => b.warning = warning);
            EngineDriver.Frame();

            Application.internetReachability = NetworkReachability.NotReachable;
            UICamera.Click(button.gameObject);
            var dialog = DialogOf("internet_reachability");
            Assert.Equal("YOU ARE NOT CONNECTED TO THE INTERNET.", dialog.text.text);
            Assert.True(warning.Active);
            UICamera.Click(dialog.buttonGo);

            // back online: the game still counts itself offline until the player retries
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            UICamera.Click(button.gameObject);
            Assert.Equal("SERVER ERROR", dialog.title.text);
            Assert.True(dialog.buttonCancel.activeSelf);
            UICamera.Click(dialog.buttonGo);

            UICamera.Click(button.gameObject);
            Assert.Equal("CONNECTING", dialog.title.text);
            Assert.Equal("RESTORING CONNECTION TO DATABASE.", dialog.text.text);
        }

        [Fact]
        public void DisconnectPanelShowsAndItsButtonFadesOutTowardsTheGarage()
        {
            Session();
            var fader = Fader();
            var ui = Make<DisconnectUI>("DisconnectUI", d =>
            {
                d.panel = new GameObject("Panel");
                d.panel.SetActive(false);
                d.button = new GameObject("ToGarage");
            });
            EngineDriver.Frame();
            Assert.True(ui.panel.activeSelf);

            UICamera.Click(ui.button);
            Assert.Equal("garage", fader.toScene);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "switcher"));
        }

        [Fact]
        public void LegacyPingShowsConnectionErrorPausesAndLeavesForTheNoConnectionScene()
        {
            Session();
            var fader = Fader();
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var prefab = Make<NotificationUI>("NotificationUI", n =>
            {
                n.bigNoty = Child<UISprite>(n, "Big");
                n.smallNoty = Child<UISprite>(n, "Small");
                n.bigNotyText = Child<UILabel>(n, "BigText");
                n.smallNotyText = Child<UILabel>(n, "SmallText");
                n.notificationUITypes = new[] { new NotificationUI.NotificationUIType { name = "error", bigNotyTextColor = Color.red } };
            }, holder.transform);
            var camera = Make<Camera>("UICamera");
            Make<ServerPing>("ServerPing", p => { p._UICamera = camera; p.notificationUIPrefab = prefab.gameObject; });
            EngineDriver.Frame();

            Application.internetReachability = NetworkReachability.NotReachable;
            NotificationUI shown = null;
            Assert.True(EngineDriver.RunUntil(() => (shown = Object.FindObjectOfType<NotificationUI>()) != null));
            Assert.Equal("Connection Error", shown.bigNotyText.text);
            Assert.Equal(Color.red, shown.bigNotyText.color);
            Assert.True(GameManager.Pause.getState());

            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "switcher"));
            Assert.Equal("No_Connection", fader.toScene);
        }

        // ---- CHEAT-1: ban a cheater ----

        static AntiCheatManager AntiCheat()
        {
            return Make<AntiCheatManager>("AntiCheatManager", a =>
                a.speedHackDialog = new UIShowDialogEvent("hack_detected", "ACCOUNT SUSPENDED", string.Empty, string.Empty, string.Empty, true, "OK"));
        }

        [Fact]
        public void DetectedCheaterIsBlockedForAWeekAndTheBanDialogComesBackAfterARestart()
        {
            var server = StartServer();
            Api(server);
            Session();
            Dialogs(d =>
            {
                var hack = d.gameObject.AddComponent<HackDetectionDialog>();
                hack.dialog = d;
                hack.txtUserID = Child<UILabel>(d, "UserId");
                hack.txtNickname = Child<UILabel>(d, "Nickname");
                hack.txtDescription = Child<UILabel>(d, "Description");
                hack.txtDuration = Child<UILabel>(d, "Duration");
            }, "hack_detected");
            var antiCheat = AntiCheat();
            EngineDriver.Frame();

            antiCheat.OnSpeedHackDetected(); // the speed-hack detector's callback, as the scene wires it
            Assert.True(PlayerLocalData.isPlayerBlocked);
            var ban = DialogOf("hack_detected").GetComponent<HackDetectionDialog>();
            Assert.Equal(PlayerLocalData.UniqueIdentifier, ban.txtUserID.text);
            Assert.Equal(PlayerLocalData.Name, ban.txtNickname.text);
            Assert.StartsWith("Contact customer support.", ban.txtDescription.text);
            EngineDriver.Frame();
            Assert.StartsWith("06:23:59:", ban.txtDuration.text);
            Assert.True(EngineDriver.RunUntil(() => server.requests.Contains("GET /api/user/block/" + PlayerLocalData.UniqueIdentifier)));

            Restart();
            ForgetStatic(typeof(AntiCheatManager), "_timer");
            Session();
            var shown = Heard<UIShowDialogEvent>();
            AntiCheat();
            EngineDriver.Frame();
            Assert.Contains(shown, e => e.ID == "hack_detected");
            Assert.True(AntiCheatManager.timer.isActive);
        }

        // ---- NOTIFY-1: reminders while away ----

        [Theory]
        [InlineData(false, false, null)]
        [InlineData(true, false, "Fueled up and ready to go!")]
        [InlineData(false, true, "New challenge received!")]
        public void LeavingTheAppSchedulesRemindersAndComingBackCancelsThem(bool fuelUsed, bool challengeWaiting, string reminder)
        {
            Session();
            if (fuelUsed) FuelManager.Singleton.useFuel();
            if (challengeWaiting) UnbiasedTimerManager.Singleton.getTimerByKey("daily_challenge_timer").start();
            EngineDriver.Frame();
            AndroidJavaClass.calls.Clear();

            EngineDriver.ApplicationPause(true);
            var scheduled = log.Where(l => l.StartsWith("Notifications - ScheduleNotification")).ToList();
            Assert.Contains(scheduled, l => l.Contains("Ready to hit the road again ?, 2222, Week"));
            Assert.Equal(reminder == null ? 1 : 2, scheduled.Count);
            if (reminder != null) Assert.Contains(scheduled, l => l.Contains(reminder));
            Assert.Equal(scheduled.Count, AndroidJavaClass.calls.Count(c => c.EndsWith("Notification")));

            AndroidJavaClass.calls.Clear();
            EngineDriver.ApplicationPause(false);
            Assert.Equal(scheduled.Count, AndroidJavaClass.calls.Count(c => c.EndsWith(".CancelNotification")));
        }

        // ---- NOTIFY-2: in-game news ----

        static NotificationUI Banner()
        {
            return Make<NotificationUI>("NotificationUI", n =>
            {
                n.bigNoty = Child<UISprite>(n, "Big");
                n.smallNoty = Child<UISprite>(n, "Small");
                n.bigNotyText = Child<UILabel>(n, "BigText");
                n.smallNotyText = Child<UILabel>(n, "SmallText");
                n.notificationUITypes = new NotificationUI.NotificationUIType[0];
            });
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BannerFadesInStaysItsTimeThenFadesOutUnlessItMustStay(bool fadesOut)
        {
            Session();
            var banner = Banner();
            EngineDriver.Frame();
            banner.show("NEW CAR", "The Tier 2 cars are in the dealer", "alert", fadesOut);
            Assert.Equal("NEW CAR", banner.bigNotyText.text);

            EngineDriver.RunFor(0.5f);
            Assert.Equal(NotificationUI.State.FadeIn, banner.state);
            Assert.InRange(banner.bigNotyText.alpha, 0.3f, 0.7f);
            EngineDriver.RunFor(1f);
            Assert.Equal(NotificationUI.State.Display, banner.state);
            Assert.Equal(1f, banner.bigNotyText.alpha);

            EngineDriver.RunFor(4f);
            Assert.Equal(!fadesOut, banner.isActive);
            if (!fadesOut) Assert.Equal(NotificationUI.State.Display, banner.state);
        }

        [Fact]
        public void OnlineActivityIsAnnouncedAfterTheStartDelayThenEveryTenToTwentySeconds()
        {
            var times = new List<float>();
            var notifications = Heard<ShowOnlineActivityEvent>(_ => times.Add(Time.time));
            Make<OnlineActivityManager>("OnlineActivityManager", m =>
            {
                m.onlineActivitys.Add(new OnlineActivity { name = "Rex" });
                m.onlineActivityEvents.Add(new OnlineActivityEvent { description = "{0} started a race{1}in {2} minutes" });
            });
            EngineDriver.RunFor(60f, 0.1f);

            Assert.InRange(times[0], 1f, 1.2f);
            for (int i = 1; i < times.Count; i++) Assert.InRange(times[i] - times[i - 1], 10f, 20.2f);
            Assert.InRange(times.Count, 3, 6);
            Assert.StartsWith("Rex started a race", notifications[0].activityNotification.getFormatedDescription());
        }

        // ---- TRACK-1: play and economy tracking ----

        static EventTrackingManager Tracking(bool registering = true)
        {
            return Make<EventTrackingManager>("EventTrackingManager", t =>
            {
                t.fuseEventTracking.eventRegisteringEnabled = registering;
                t.fuseEventTracking.debugMode = false; // the debug dump reads the car collection, which these scenes do not hold
            });
        }

        [Fact]
        public void WinsAndLossesAreCountedInARowAndAWonLevelIsCompleted()
        {
            Session();
            var tracking = Tracking();
            EngineDriver.Frame();

            Events.instance.Raise(new WinEvent("TheRival", "default"));
            Events.instance.Raise(new WinEvent("TheRival", "default"));
            Assert.Equal(2, tracking.inGameTotalWinInARowCount);
            Assert.Equal(1, ObscuredPrefs.GetInt("TheRival_default_Completed"));
            Assert.Equal(2, ObscuredPrefs.GetInt("TheRival_default_TimesPlayed"));

            Events.instance.Raise(new LoseEvent("PrisonEscape", "default"));
            Assert.Equal(2, ObscuredPrefs.GetInt("inGameTotalWinCount"));
            Assert.Equal(1, ObscuredPrefs.GetInt("inGameTotalLoseCount"));
            Assert.Equal(0, tracking.inGameTotalWinInARowCount);
            Assert.Equal(0, tracking.inGamePreviousWinLoseResult);
        }

        [Fact]
        public void LosingTheSameLevelAgainCountsTheRepeatedLossesUntilAWin()
        {
            Session();
            LevelManager.Singleton.levels.Add(new LevelData { name = "PrisonEscape", toScene = "PrisonEscape" });
            var tracking = Tracking();
            EngineDriver.Frame();

            var counts = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                Events.instance.Raise(new LoseEvent("PrisonEscape", "default"));
                counts.Add(tracking.inSameLevelLoseInARowCount);
            }
            Events.instance.Raise(new WinEvent("PrisonEscape", "default"));

            Assert.Equal(new[] { 0, 2, 3 }, counts);
            Assert.Equal(0, tracking.inSameLevelLoseInARowCount);
            Assert.Equal(0, tracking.inGameTotalLoseInARowCount);
        }

        [Fact]
        public void EachReturnToTheGarageIsCounted()
        {
            void Enter(string scene)
            {
                Application.LoadLevel(scene);
                EngineDriver.Frame();
                Session();
                Tracking();
            }
            Enter("garage");
            Enter("TheRival");
            Enter("garage");

            Assert.Equal(2, ObscuredPrefs.GetInt("returnHubCount"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SpendingIsReportedToFuseOnlyWhileEventRegisteringIsOn(bool registering)
        {
            Make<FuseManager>("FuseManager");
            Make<FuseSDK>("FuseSDK");
            Session();
            Tracking(registering);
            EngineDriver.Frame();
            FuseSDK.RegisteredEvents.Clear();

            EventTrackingManager.FuseEventTracking.RegisterSpendGrind(500);
            EventTrackingManager.FuseEventTracking.RegisterSpendPremium(20, EventTrackingManager.FuseEventTracking.SpendPremiumTarget.Fuel);

            var expected = new[] { "Spend Grind: Target area=Upgrade_Car, Transaction Amount(Grindy)=500", "Spend Premium: Target area=Fuel, Transaction Amount(Premium)=20" };
            Assert.Equal(registering ? expected : new string[0], FuseSDK.RegisteredEvents);
            Assert.Equal(registering ? 2 : 0, FuseManager.Singleton.eventTrackingDebug.registeredEvents.Count);
        }

        // ---- DEV-1: developer shortcuts ----

        [Fact]
        public void DeveloperButtonsGiveCashAndResearchPointsAndStartingResourcesAreSetOnce()
        {
            Session();
            Make<ResearchManager>("ResearchManager");
            var starting = Make<StartingResources>("StartingResources", s => { s.cash = 25000; s.gold = 300; });
            var giveMoney = Make<GiveMoneyAction>("GiveMoneyButton");
            var addPoints = Make<UIAddResearchPoints>("AddResearchPointsButton");
            EngineDriver.Frame();
            Assert.Equal(25000, PlayerLocalData.Cash);
            Assert.Equal(300, PlayerLocalData.Gold);

            UICamera.Click(giveMoney.gameObject);
            UICamera.Click(addPoints.gameObject);
            EngineDriver.Frame();
            Assert.Equal(35000, PlayerLocalData.Cash);
            Assert.Equal(1000, ObscuredPrefs.GetInt("Research_Manager_Points"));
        }

        // The web API test panel, pointed at the server stand-in, signs a player in and logs the server's answer.
        [Fact]
        public void ApiTestPanelSignsInAtTheServerItIsPointedAt()
        {
            var server = StartServer();
            var panel = Make<AzureWebAppApiTester>("ApiTester", t =>
            {
                Host.FirstScene.SetField(t, "apiBaseUrl", server.ApiBaseUrl + "/api/");
                t.idInput = Child<UnityEngine.UI.InputField>(t, "Id");
                t.uName = Child<UnityEngine.UI.InputField>(t, "Name");
                t.uCash = Child<UnityEngine.UI.InputField>(t, "Cash");
                t.uGold = Child<UnityEngine.UI.InputField>(t, "Gold");
                t.uFuel = Child<UnityEngine.UI.InputField>(t, "Fuel");
                t.uProfileImg = Child<UnityEngine.UI.InputField>(t, "ProfileImage");
                t.uFb = Child<UnityEngine.UI.InputField>(t, "Facebook");
            });
            panel.idInput.text = "dev-device";
            panel.uName.text = "Tester";
            panel.uCash.text = "750";
            EngineDriver.Frame();

            panel.Authenticate();
            Assert.True(EngineDriver.RunUntil(() => log.Any(l => l.StartsWith("Error: LeaderoardMyPos: {")), 200));
            var answer = Newtonsoft.Json.Linq.JObject.Parse(log.First(l => l.StartsWith("Error: LeaderoardMyPos: {")).Substring(24));
            Assert.Equal("Tester", (string)answer["name"]);
            Assert.Equal(750, (int)answer["cash"]);
            Assert.Contains("POST /api/user/auth", server.requests);
        }

        // The profile generator posts its fake players (no id yet) to user/; the web API stores each by its unique identifier.
        [Fact]
        public void ProfileGeneratorStoresItsFakePlayersOnTheServer()
        {
            var server = StartServer();
            Api(server);
            Session().fakeProfileImages = new[] { new Texture2D(1, 1) { name = "racer_1" } };
            Make<ProfileGenerator>("ProfileGenerator", g => g.profileCount = 2);

            Assert.True(EngineDriver.RunUntil(() => server.PlayerOf("GEN_1") != null, 200));
            Assert.Equal("Abner", (string)server.PlayerOf("GEN_0")["name"]);
            Assert.Equal("Alistair", (string)server.PlayerOf("GEN_1")["name"]);
            Assert.Equal("racer_1", (string)server.PlayerOf("GEN_1")["profileImage"]);
        }

        [Theory]
        [InlineData(false, "TheRival_test")]
        [InlineData(true, "PrisonEscape_default")]
        public void TestLevelIsUsedOnlyWhenNoLevelWasChosen(bool chosen, string level)
        {
            LevelManager.CurrentLevelData = chosen ? new LevelData { name = "PrisonEscape", toScene = "PrisonEscape" } : null;
            Make<LevelTestManager>("LevelTestManager", t => t.selectedLevelData = new LevelData { sceneOption = "test" });

            Assert.Equal(level, LevelManager.CurrentLevelData.ID);
        }
    }
}
