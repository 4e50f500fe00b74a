using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The mission levels: the scripted flows (MISSION-1..4) and their result screen (MISSION-5).
    public class MissionTests : GameTest
    {
        const string Id = "BankRobbery_default";

        static void ShowResult(MissionScene s, MissionResultUI.Result result)
        {
            s.result.result = result;
            NGUITools.SetActive(s.result.gameObject, true);
            s.result.RefreshUI();
        }

        // MISSION-5: a won mission with full health inside the gold time gives 4 stars: star cash, 1000 per new star,
        // +20% from the full cash pool, star gold, a rank-up with its gold; Continue goes on to TheRival.
        [Fact]
        public void WonMissionPaysTheRewardRanksUpAndContinuesToTheRival()
        {
            var s = MissionScene.Build("BankRobbery", "Bank Robbery");
            EngineDriver.RunFor(30f);
            ShowResult(s, MissionResultUI.Result.Success);

            Assert.True(s.result.ui.successTime.container.activeSelf);
            Assert.Equal("00:00:30", s.result.ui.successTime.timeLabel.text);
            Assert.Equal("100%", s.result.ui.successTime.damageLabel.text);
            Assert.Equal(4, ObscuredPrefs.GetInt("Player_Mission_Stars_" + Id));
            Assert.Equal(5280, GameManager.Player.cash);
            Assert.Equal(4 + 1, GameManager.Player.gold);
            Assert.Equal(10000 - 5280, ObscuredPrefs.GetInt(Id + "_Cash_Pool"));
            Assert.Equal(30f, ObscuredPrefs.GetFloat(Id + "_Mission_Time"), 1);
            Assert.Equal(1, ObscuredPrefs.GetInt(Id + "_Completed"));
            Assert.Equal(1, ObscuredPrefs.GetInt(Id + "_TimesPlayed"));
            Assert.Equal(Id, ObscuredPrefs.GetString("Last_Completed_LevelID"));
            Assert.True(s.rankUp.panel.gameObject.activeSelf);
            Assert.Equal("STREET RACER", s.rankUp.uiTitle.text);
            Assert.Equal("[+][G]1", s.rankUp.uiReward.text);

            Assert.True(EngineDriver.RunUntil(() => s.result.ui.confirmButton.activeSelf));
            Assert.Equal("5280", s.result.ui.payoutCash.text);
            Assert.Equal("+20%", s.result.ui.cashPoollabel.text);
            Assert.True(s.result.ui.bonusStars[3].gameObject.activeSelf);
            Assert.Empty(s.exceptions);

            UICamera.Click(s.result.ui.confirmButton);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "TheRival"));
        }

        // MISSION-5: the destruction points the smash score reads are those the HUD's pop-ups land on its counter.
        [Fact]
        public void DestructionPointsOfThePopUpsEqualTheHudsCount()
        {
            var s = MissionScene.Build("City", "Free Ride");
            var counter = Traffic.DestructionFlyers(s);
            EngineDriver.Frame();
            foreach (int xp in new[] { 5, 10, 12 })
                s.topPanel.settings.ui.level.addXP(xp);
            EngineDriver.RunFor(2f);

            Assert.Equal("270", counter.text);
            Assert.Equal(27, s.topPanel.DestructionPointsDisplay);
            Assert.Equal(27, s.topPanel.DestructionPoints);
            Assert.Empty(s.exceptions);
        }

        // MISSION-5: gold only while below 5 stars, 1000 cash only per new star, the cash-pool bonus only while the pool is over half full.
        [Theory]
        [InlineData(5, 10000, 480, 0)]
        [InlineData(2, 10000, 2880, 4 + 1)]
        [InlineData(5, 3000, 400, 0)]
        public void ReplayPaysOnlyWhatIsStillToEarn(int starsBefore, int poolLeft, int cash, int gold)
        {
            ObscuredPrefs.SetInt("Player_Mission_Stars_" + Id, starsBefore);
            ObscuredPrefs.SetInt(Id + "_Cash_Pool", poolLeft);
            var s = MissionScene.Build("BankRobbery", "Bank Robbery");
            EngineDriver.RunFor(30f);
            ShowResult(s, MissionResultUI.Result.Success);

            Assert.Equal(cash, GameManager.Player.cash);
            Assert.Equal(gold, GameManager.Player.gold);
            Assert.Equal(System.Math.Max(starsBefore, 4), ObscuredPrefs.GetInt("Player_Mission_Stars_" + Id));
            Assert.Empty(s.exceptions);
        }

        // MISSION-5: a lost mission pays nothing, shows the failure screen, and Restart loads the same scene again.
        [Fact]
        public void LostMissionPaysNothingAndRestartReloadsTheScene()
        {
            LevelManager.LastCompletedLevelID = "Tutorial_default";
            var s = MissionScene.Build("BankRobbery", "Bank Robbery");
            EngineDriver.RunFor(5f);
            ShowResult(s, MissionResultUI.Result.FailByTime);

            Assert.True(s.result.ui.failTime.container.activeSelf);
            Assert.False(s.result.ui.successTime.container.activeSelf);
            Assert.Equal(0, GameManager.Player.cash);
            Assert.Equal(0, ObscuredPrefs.GetInt("Player_Mission_Stars_" + Id));
            Assert.Equal(-1, ObscuredPrefs.GetInt(Id + "_Completed", -1));

            Assert.True(EngineDriver.RunUntil(() => s.result.ui.restartButton.activeSelf));
            UICamera.Click(s.result.ui.restartButton);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "switcher"));
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "BankRobbery"));
            Assert.Empty(s.exceptions);
        }

        // MISSION-3: drive the route to the bank, pick up the cash (slow motion), escape: chasers stopped, success screen.
        [Fact]
        public void BankRobberyGoesFromTheRouteToThePickupsToTheEscapeAndSucceeds()
        {
            var s = MissionScene.Build("BankRobbery", "Bank Robbery");
            var flow = MissionScene.Make<BankRobberyFlow>("BankRobberyFlow", f =>
            {
                f.bankRoute = MissionScene.Route("Bank", 2);
                f.cashPickups = MissionScene.Route("Cash", 2);
                f.escapeRoute = MissionScene.Route("Escape", 1);
                f.skipPickups = false;
            });
            EngineDriver.Frame();
            Assert.Equal(BankRobberyFlow.State.Started, flow.state);
            Assert.True(flow.bankRoute[0].gameObject.activeSelf);
            Assert.False(flow.bankRoute[1].gameObject.activeSelf);
            Assert.False(s.chase.switchSceneOnCrash);

            MissionScene.Enter(flow.bankRoute[0], s.CarCollider);
            Assert.True(flow.bankRoute[1].gameObject.activeSelf);
            MissionScene.Enter(flow.bankRoute[1], s.CarCollider);
            Assert.Equal(BankRobberyFlow.State.BankSmashed, flow.state);
            Assert.True(flow.cashPickups.TrueForAll(p => p.gameObject.activeSelf));
            Assert.Equal("Pickup all the money", s.missionText.label.text);
            Assert.Equal(0.6f, Time.timeScale);
            EngineDriver.RunFor(2f);
            Assert.Equal(1f, Time.timeScale);

            MissionScene.Enter(flow.cashPickups[0], s.CarCollider);
            Assert.Equal(BankRobberyFlow.State.PickupStart, flow.state);
            Assert.True(s.chaseSpawn.forceSpawn);
            MissionScene.Enter(flow.cashPickups[1], s.CarCollider);
            Assert.Equal(BankRobberyFlow.State.PickupDone, flow.state);
            Assert.True(flow.escapeRoute[0].gameObject.activeSelf);
            Assert.Equal("Escape form the cops", s.missionText.label.text);

            MissionScene.Enter(flow.escapeRoute[0], s.CarCollider);
            Assert.False(s.chaseSpawn.forceSpawn);
            Assert.True(EngineDriver.RunUntil(() => s.result.gameObject.activeSelf));
            Assert.NotEqual(MissionResultUI.Result.FailByTime, s.result.result);
            Assert.True(GameManager.Player.cash > 0);
            Assert.Empty(s.exceptions);
        }

        // MISSION-3: the route timer running out, the pickups timer running out with the bank smashed and no cash taken,
        // or the car wrecked, ends the robbery with the matching failure screen.
        [Theory]
        [InlineData(false, false, MissionResultUI.Result.FailByTime)]
        [InlineData(false, true, MissionResultUI.Result.FailByTime)]
        [InlineData(true, false, MissionResultUI.Result.FailByDamage)]
        public void BankRobberyFailsByTimeOrByWreck(bool wreck, bool smashBank, MissionResultUI.Result expected)
        {
            LevelManager.LastCompletedLevelID = "Tutorial_default";
            var s = MissionScene.Build("BankRobbery", "Bank Robbery");
            var flow = MissionScene.Make<BankRobberyFlow>("BankRobberyFlow", f =>
            {
                f.bankRoute = MissionScene.Route("Bank", 1);
                f.cashPickups = MissionScene.Route("Cash", 1);
                f.escapeRoute = MissionScene.Route("Escape", 1);
                f.skipPickups = false;
            });
            EngineDriver.RunFor(10f);
            Assert.False(s.result.gameObject.activeSelf);
            if (wreck) s.health.onHitByBlast(1000f);
            if (smashBank) MissionScene.Enter(flow.bankRoute[0], s.CarCollider);

            Assert.True(EngineDriver.RunUntil(() => s.result.gameObject.activeSelf, 40 * 30));
            Assert.Equal(expected, s.result.result);
            Assert.True((expected == MissionResultUI.Result.FailByTime ? s.result.ui.failTime : s.result.ui.failDamage).container.activeSelf);
            Assert.True(GameManager.levelFailed);
            Assert.Equal(0, GameManager.Player.cash);
            Assert.Empty(s.exceptions);
        }

        // MISSION-4: the prison route counts only its waypoints in order, the gate, then the escape; the first play shows the
        // tutorial, marks the scene completed, and Continue goes on to TheRival.
        [Fact]
        public void PrisonEscapeCompletesTheSceneAndContinuesToTheRival()
        {
            var s = MissionScene.Build("PrisonEscape", "Prison Escape");
            var flow = MissionScene.Make<PrisonEscapeFlow>("PrisonEscapeFlow", f =>
            {
                f.tutorialUI = s.tutorialUI;
                f.parkingRoute = MissionScene.Route("Parking", 2);
                f.gate = MissionScene.Route("Gate", 1);
                f.escapeRoute = MissionScene.Route("Escape", 1);
            });
            EngineDriver.Frame();
            Assert.True(s.tutorialUI.activeSelf);
            Assert.Equal(PrisonEscapeFlow.State.Started, flow.state);

            MissionScene.Enter(flow.parkingRoute[1], s.CarCollider);
            Assert.False(flow.parkingRoute[1].gameObject.activeSelf);
            MissionScene.Enter(flow.parkingRoute[0], s.CarCollider);
            Assert.False(flow.parkingRoute[0].gameObject.activeSelf);
            MissionScene.Enter(flow.parkingRoute[1], s.CarCollider);
            Assert.Equal(PrisonEscapeFlow.State.ParkingPassed, flow.state);
            Assert.Equal("Smash the gate", s.missionText.label.text);

            MissionScene.Enter(flow.gate[0], s.CarCollider);
            Assert.Equal(PrisonEscapeFlow.State.GateSmashed, flow.state);
            MissionScene.Enter(flow.escapeRoute[0], s.CarCollider);
            Assert.Equal(PrisonEscapeFlow.State.Escaped, flow.state);
            Assert.Equal(1, ObscuredPrefs.GetInt("PrisonEscape_Completed"));

            Assert.True(EngineDriver.RunUntil(() => s.result.ui.confirmButton.activeSelf));
            Assert.True(GameManager.Player.cash > 0);
            UICamera.Click(s.result.ui.confirmButton);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "TheRival"));
            Assert.Empty(s.exceptions);
        }

        static MissionPreviewUI PreviewPanel()
        {
            var go = new GameObject("MissionPreviewUI");
            go.SetActive(false);
            var p = go.AddComponent<MissionPreviewUI>();
            Transform panel = new GameObject("Panel").transform;
            panel.parent = go.transform;
            panel.gameObject.AddComponent<UIPanel>();
            UILabel Label(string n) { var l = new GameObject(n).AddComponent<UILabel>(); l.transform.parent = panel; return l; }
            p.ui = new MissionPreviewUI.UI
            {
                missionName = Label("Name"), description = Label("Description"), personalTime = Label("PersonalTime"),
                timeToBeat = Label("TimeToBeat"), prize = Label("Prize"), cashPoolLavel = Label("CashPool"), starsCompleted = Label("StarsCompleted"),
                preview = new GameObject("Preview").AddComponent<UISprite>(), raceButton = new GameObject("RaceButton"),
                stars = new System.Collections.Generic.List<UISprite>(),
            };
            p.ui.raceButton.transform.parent = panel;
            for (int i = 0; i < 5; i++) p.ui.stars.Add(new GameObject("Star" + i).AddComponent<UISprite>());
            p.missions = new System.Collections.Generic.List<MissionPreviewUI.MissionInfo>();
            return p;
        }

        // MISSION-1: the level's event player shows the intro panel (stars, best time, prize, cash-pool bonus) and pauses,
        // starts the timer with the time from the game config, waits for the player's car at the finish trigger, then shows the result.
        [Fact]
        public void ScriptedMissionShowsTheIntroStartsTheConfiguredTimerAndEndsAtTheFinish()
        {
            ObscuredPrefs.SetInt("Player_Mission_Stars_" + Id, 2);
            ObscuredPrefs.SetFloat(Id + "_Mission_Time", 75f);
            var s = MissionScene.Build("BankRobbery", "Bank Robbery");
            MissionScene.Make<ConfigDataManager>("ConfigDataManager", c => c.configXML = new TextAsset(
                "<config><EventPlayerManager><" + Id + "><TimerStartEvent><time>45.5</time><criticalThreshold>10</criticalThreshold></TimerStartEvent></" + Id + "></EventPlayerManager></config>"));
            var preview = PreviewPanel();
            var finish = MissionScene.Make<OnTriggerEnterSender>("Finish");
            var intro = new EventPlayer { jumpTo = 2 };
            var showPreview = new TriggerEvents { triggerOn = TriggerEvents.TriggerOn.Start, TriggerEventType = "MissionPreviewUIEvent" };
            showPreview.missionPreviewUIEvent.missionPreviewUI = preview;
            showPreview.missionPreviewUIEvent.payout = 2500;
            showPreview.missionPreviewUIEvent.missionInfo.sceneName = "BankRobbery";
            showPreview.missionPreviewUIEvent.missionInfo.name = "The Bank Job";
            intro.triggerEvents.Add(showPreview);
            intro.triggerEvents.Add(new TriggerEvents { triggerOn = TriggerEvents.TriggerOn.Start, TriggerEventType = "TimerStartEvent" });
            var reachFinish = new CheckEvents { CheckEventType = "CheckOnTriggerEnterEvent" };
            reachFinish.checkOnTriggerEnterEvent.type = CheckOnTriggerEnterEvent.Type.Player;
            reachFinish.checkOnTriggerEnterEvent.targetTrigger = finish.gameObject;
            intro.checkEvents.Add(reachFinish);
            var end = new EventPlayer();
            var showResult = new TriggerEvents { triggerOn = TriggerEvents.TriggerOn.Start, TriggerEventType = "MissionResultUIEvent" };
            end.triggerEvents.Add(showResult);
            MissionScene.Make<EventPlayerManager>("EventPlayerManager", m => { m.players.Add(intro); m.players.Add(end); });

            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // the config is read alike on a comma-decimal phone
            for (int i = 0; i < 60; i++) EngineDriver.Frame();
            CultureInfo.CurrentCulture = culture;
            Assert.True(preview.gameObject.activeSelf);
            Assert.Equal("The Bank Job", preview.ui.missionName.text);
            Assert.Equal("00:01:15", preview.ui.personalTime.text);
            Assert.Equal("[$] 2500", preview.ui.prize.text);
            Assert.Equal("+20% REWARD", preview.ui.cashPoolLavel.text);
            Assert.True(preview.ui.stars[1].gameObject.activeSelf);
            Assert.False(preview.ui.stars[2].gameObject.activeSelf);
            Assert.True(GameManager.Pause.getState());
            Assert.Equal(0f, Time.timeScale);

            UICamera.Click(preview.ui.raceButton);
            for (int i = 0; i < 60; i++) EngineDriver.Frame();
            Assert.False(GameManager.Pause.getState());
            Assert.InRange(TimerUI.CurrentTime, 40.5f, 45.5f);

            MissionScene.Enter(finish, new GameObject("Civilian").AddComponent<BoxCollider>());
            Assert.True(finish.gameObject.activeSelf);
            MissionScene.Enter(finish, s.CarCollider);
            Assert.False(finish.gameObject.activeSelf);
            Assert.True(EngineDriver.RunUntil(() => s.result.gameObject.activeSelf && GameManager.levelEnding));
            Assert.False(GameManager.Player.isControleOn);
            Assert.True(GameManager.Player.cash > 0);
            Assert.Empty(s.exceptions);
        }
    }
}
