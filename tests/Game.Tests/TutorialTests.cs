using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Builds what a scene holds: an object made inactive, its component added and set, then switched on (so Awake sees the fields).</summary>
    static class Scene
    {
        public static T Add<T>(string name, Action<T> set = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.parent = parent;
            var c = go.AddComponent<T>();
            set?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.parent = parent;
            go.SetActive(active);
            return go;
        }

        /// <summary>The tutorial's speech bubble with its text label and three arrows.</summary>
        public static TutorialDialogV2 Bubble()
        {
            return Add<TutorialDialogV2>("TutorialDialog", d =>
            {
                d.content = Object("Content", d.transform);
                d.label = Add<UILabel>("Text", null, d.content.transform);
                d.modalMask = Object("Mask", d.transform);
                d.arrows = new[] { Object("Arrow0", d.transform), Object("Arrow1", d.transform), Object("Arrow2", d.transform) };
            });
        }

        public static TutorialDialogV2.Dialog[] Dialogs(params string[] texts)
        {
            return Array.ConvertAll(texts, t => new TutorialDialogV2.Dialog { text = t });
        }

        /// <summary>The player tapping the tutorial bubble.</summary>
        public static void TapBubble()
        {
            UICamera.Click(TutorialDialogV2.Singleton.gameObject);
            EngineDriver.Frame();
        }

        public static Player Player(Player.Tutorials tutorial)
        {
            var player = Add<Player>("Player");
            player.CurrentTutorial = tutorial;
            return player;
        }

        public static LevelManager Levels(params LevelData[] levels)
        {
            var manager = Add<LevelManager>("LevelManager", m => m.levels = new List<LevelData>(levels));
            Add<StarManager>("StarManager", s => s.starTitles = new List<StarManager.StarTitle> { new StarManager.StarTitle { name = "Rookie", minStars = 0 } });
            return manager;
        }
    }

    /// <summary>Records the events of one type raised on the game's bus while it is open.</summary>
    sealed class Heard<T> : IDisposable where T : GameEvent
    {
        public readonly List<T> all = new List<T>();
        readonly Events.EventDelegate<T> listener;
        public Heard() { listener = e => all.Add(e); Events.instance.AddListener(listener); }
        public void Dispose() { Events.instance.RemoveListener(listener); }
    }

    public class TutorialTests : GameTest
    {
        // TUT-2: in the campaign map the tutorial opens the campaign page, selects "Prison Escape", jumps the map
        // there and explains; after a won Prison Escape the last bubble moves the tutorial to Purchase and Research.
        [Fact]
        public void CampaignTutorialSelectsPrisonEscapeAndMovesOnAfterItIsWon()
        {
            Scene.Player(Player.Tutorials.PrisonEscape);
            Scene.Levels();
            Scene.Bubble();
            var map = Scene.Add<MGMapContainer>("Map", m =>
            {
                m.container = Scene.Add<UIPanel>("Panel", null, m.transform);
                m.content = Scene.Object("Content", m.transform).transform;
                m.contentSize.height = 4000f;
            });
            var marker = Scene.Add<MGMapMarker>("Marker", m =>
            {
                m.levelData = new LevelData { name = "Prison Escape", toScene = "PrisonEscape", unlocked = true };
                m.obj_unlocked = Scene.Object("Unlocked", m.transform);
                m.obj_selected = Scene.Object("Selected", m.transform, false);
                m.obj_latest = Scene.Add<UISprite>("Latest", null, m.transform).gameObject;
            }, map.content);
            Scene.Add<MissionTutorialManager>("MissionTutorial", t => { t.mgMapContainer = map; t.dialogs = Scene.Dialogs("Escape from prison!"); });
            var escape = Scene.Add<PrisonEscapeTutorialManager>("PrisonEscapeTutorial", t => t.dialogs = Scene.Dialogs("Now buy a car."));

            using (var redirects = new Heard<RedirectEvent>())
            {
                EngineDriver.Frame();
                EngineDriver.Frame();
                Assert.Equal("campaign", Assert.Single(redirects.all).page);
            }
            EngineDriver.Frame();
            Assert.True(marker.obj_selected.activeSelf);
            Assert.Equal(-2500f, map.content.localPosition.y, 3);
            Assert.True(map.disableScrolling);
            Assert.Equal("Escape from prison!", TutorialDialogV2.Singleton.label.text);

            Scene.TapBubble();
            Assert.False(TutorialDialogV2.Singleton.enabled);

            Events.instance.Raise(new MissionResultUIShownEvent(true));
            Events.instance.Raise(new MissionResultUIAnimationFinishedEvent());
            EngineDriver.Frame();
            Assert.Equal("Now buy a car.", TutorialDialogV2.Singleton.label.text);
            Assert.Equal(Player.Tutorials.PrisonEscape, GameManager.Player.CurrentTutorial);

            Scene.TapBubble();
            Assert.Equal(Player.Tutorials.PurchaseAndResearch, GameManager.Player.CurrentTutorial);
            Assert.Equal((int)Player.Tutorials.PurchaseAndResearch, ObscuredPrefs.GetInt("current_tutorial_state", 0));
        }

        // TUT-2: the closing bubble waits for a won Prison Escape, and only plays in that tutorial stage.
        [Theory]
        [InlineData(Player.Tutorials.PrisonEscape, false)]
        [InlineData(Player.Tutorials.Completed, true)]
        public void PrisonEscapeBubbleNeedsAWinInThePrisonEscapeStage(Player.Tutorials stage, bool won)
        {
            Scene.Player(stage);
            Scene.Bubble();
            Scene.Add<PrisonEscapeTutorialManager>("PrisonEscapeTutorial", t => t.dialogs = Scene.Dialogs("Now buy a car."));
            EngineDriver.Frame();

            Events.instance.Raise(new MissionResultUIShownEvent(won));
            Events.instance.Raise(new MissionResultUIAnimationFinishedEvent());
            EngineDriver.RunFor(1f);

            Assert.False(TutorialDialogV2.Singleton.enabled);
            Assert.Equal(stage, GameManager.Player.CurrentTutorial);
        }

        // TUT-4: on the first visit of the multiplayer page the tutorial explains street racing and cash, then the
        // season tutorial takes over after the first race and ends the tutorial.
        [Fact]
        public void MultiplayerAndSeasonIntroLeadToACompletedTutorial()
        {
            Scene.Player(Player.Tutorials.Multiplayer);
            Scene.Bubble();
            var blinking = Scene.Object("MultiplayerButtonBlink", null, false);
            Scene.Add<MultiplayerTutorialManager>("MultiplayerTutorial", t =>
            {
                t.blinking = blinking;
                t.dialogs = Scene.Dialogs("Tap multiplayer", "Ready for street racing", "Earn cash", "Start a race");
            });
            var season = Scene.Add<SeasonTutorialManager>("SeasonTutorial", t => t.dialogs = Scene.Dialogs("Improve your times", "Reach the highest rank"));
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.True(blinking.activeSelf);
            Assert.Equal("Tap multiplayer", TutorialDialogV2.Singleton.label.text);

            Events.instance.Raise(new RedirectEvent("multiplayer"));
            EngineDriver.Frame();
            Assert.Equal("Ready for street racing", TutorialDialogV2.Singleton.label.text);
            Scene.TapBubble();
            EngineDriver.Frame();
            Assert.Equal("Earn cash", TutorialDialogV2.Singleton.label.text);
            Scene.TapBubble();
            EngineDriver.Frame();
            Assert.Equal("Start a race", TutorialDialogV2.Singleton.label.text);
            Assert.Equal(Player.Tutorials.Multiplayer, GameManager.Player.CurrentTutorial);

            EventTrackingManager.FuseEventTracking.TotalNumberOfRaces = 1;
            Events.instance.Raise(new RedirectEvent("multiplayer"));
            Assert.Equal(Player.Tutorials.FirstRaceCompleted, GameManager.Player.CurrentTutorial);
            season.InitSeasonTutorial();
            Assert.Equal(Player.Tutorials.Season, GameManager.Player.CurrentTutorial);
            EngineDriver.Frame();
            Assert.Equal("Reach the highest rank", TutorialDialogV2.Singleton.label.text);
            Scene.TapBubble();
            EngineDriver.Frame();
            Assert.Equal(Player.Tutorials.Completed, GameManager.Player.CurrentTutorial);
        }

        // TUT-4: a player who already raced skips the street-racing bubbles; one who already raced a season skips the season intro.
        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void IntroBubblesAreSkippedByPlayersWhoAlreadyRaced(int seasonRaces, bool seasonIntroSkipped)
        {
            EventTrackingManager.FuseEventTracking.TotalNumberOfRaces = 3;
            EventTrackingManager.FuseEventTracking.TotalNumberOfSeasonRaces = seasonRaces;
            Scene.Player(Player.Tutorials.Multiplayer);
            Scene.Bubble();
            var multiplayer = Scene.Add<MultiplayerTutorialManager>("MultiplayerTutorial", t =>
            {
                t.blinking = Scene.Object("Blink");
                t.dialogs = Scene.Dialogs("Tap multiplayer", "Ready for street racing", "Earn cash", "Start a race");
            });
            var season = Scene.Add<SeasonTutorialManager>("SeasonTutorial", t => t.dialogs = Scene.Dialogs("Improve your times", "Reach the highest rank"));
            EngineDriver.Frame();
            Assert.False(multiplayer.active);
            Assert.False(TutorialDialogV2.Singleton.enabled);

            Events.instance.Raise(new RedirectEvent("multiplayer"));
            season.InitSeasonTutorial();
            Assert.Equal(seasonIntroSkipped ? Player.Tutorials.FirstRaceCompleted : Player.Tutorials.Season, GameManager.Player.CurrentTutorial);
        }

        // TUT-5: tapping the hint, then driving into the marker, steps the scene tutorial: objects switch, the stage is
        // saved (MGData player.player_tutorial) and the last step fades to the tutorial garage.
        [Fact]
        public void SceneTutorialStepsOnTapAndTriggerAndEndsInTheTutorialGarage()
        {
            Scene.Player(Player.Tutorials.MovementIntro);
            var tapHint = Scene.Object("TapHint", null, false);
            var driveHint = Scene.Object("DriveHint", null, false);
            var marker = Scene.Object("Marker", null, false);
            Scene.Add<TutorialManager>("Tutorial", t => t.steps = new[]
            {
                new TutorialManager.Step { name = "tap", activate = new[] { tapHint }, deactivate = new GameObject[0] },
                new TutorialManager.Step { name = "drive", activate = new[] { driveHint, marker }, deactivate = new[] { tapHint }, saveProgressCurrent = true },
                new TutorialManager.Step { name = "garage", activate = new GameObject[0], deactivate = new[] { driveHint }, saveProgressNext = true, switchToScene = "Garage2_Tutorial" },
            });
            tapHint.AddComponent<NextStepClick>();
            var trigger = marker.AddComponent<NextStepCollision>();
            EngineDriver.Frame();
            Assert.True(tapHint.activeSelf);

            UICamera.Click(tapHint);
            Assert.False(tapHint.activeSelf);
            Assert.True(driveHint.activeSelf);
            Assert.Equal(1, GameManager.Player.tutorialStage);

            var car = Scene.Add<BoxCollider>("Car");
            car.gameObject.tag = "Player";
            trigger.SendMessage("OnTriggerEnter", car);
            EngineDriver.Frame();
            Assert.Equal("Garage2_Tutorial", Application.loadedLevelName);
            Assert.Equal(3, PlayerLocalData.TutorialStage);
        }

        // TUT-5: a restarted game resumes the scene tutorial at the saved stage; a finished one (-1) is switched off.
        [Theory]
        [InlineData(1, true)]
        [InlineData(-1, false)]
        public void SceneTutorialResumesAtTheSavedStage(int savedStage, bool hintShown)
        {
            PlayerLocalData.TutorialStage = savedStage;
            Restart();
            Scene.Player(Player.Tutorials.MovementIntro);
            var hint = Scene.Object("DriveHint", null, false);
            var tutorial = Scene.Add<TutorialManager>("Tutorial", t => t.steps = new[]
            {
                new TutorialManager.Step { activate = new GameObject[0], deactivate = new GameObject[0] },
                new TutorialManager.Step { activate = new[] { hint }, deactivate = new GameObject[0] },
            });
            EngineDriver.Frame();
            Assert.Equal(hintShown, hint.activeSelf);
            Assert.Equal(hintShown, tutorial.gameObject.activeSelf);
        }

        // TUT-5: the marker only steps the tutorial for the player's car, and only while its model is shown; a tap hint counts once.
        [Theory]
        [InlineData("Player", true, 2)]
        [InlineData("Untagged", true, 1)]
        [InlineData("Player", false, 1)]
        public void MarkerStepsTheTutorialOnlyForTheShownPlayerCar(string tag, bool modelShown, int expectedStep)
        {
            Scene.Player(Player.Tutorials.MovementIntro);
            var tutorial = Scene.Add<TutorialManager>("Tutorial", t =>
            {
                t.manualStep = true;
                t.steps = new[] { new TutorialManager.Step(), new TutorialManager.Step(), new TutorialManager.Step() };
                foreach (var s in t.steps) { s.activate = new GameObject[0]; s.deactivate = new GameObject[0]; }
            });
            var tap = Scene.Add<NextStepClick>("TapHint");
            var marker = Scene.Add<NextStepCollision>("Marker", m => m.visualModel = Scene.Object("Model", null, modelShown));
            EngineDriver.Frame();
            UICamera.Click(tap.gameObject);
            UICamera.Click(tap.gameObject);
            Assert.Equal(1, tutorial.step);

            var other = Scene.Add<BoxCollider>("Other");
            other.gameObject.tag = tag;
            marker.SendMessage("OnTriggerEnter", other);
            Assert.Equal(expectedStep, tutorial.step);
        }

        // TUT-6: in the garage, after the level that unlocks a car tier, the hint check shows "<tier> Is Unlocked!"
        // and marks the tier as announced; the next hint in the list is not shown with it.
        [Fact]
        public void GarageShowsTheCarTierUnlockedHintOnce()
        {
            Application.LoadLevel("garage");
            EngineDriver.Frame();
            Scene.Player(Player.Tutorials.Completed);
            Scene.Levels(new LevelData { name = "Prison Escape", toScene = "PrisonEscape" });
            LevelManager.LastCompletedLevelID = "PrisonEscape_default";
            Scene.Add<CarTierManager>("CarTierManager", m => m.locks = new List<CarTierLock>
            {
                new CarTierLock { tier = Car.Tier.T1, isUnlocked = true },
                new CarTierLock { tier = Car.Tier.T2, completeLevelToUnlock = "PrisonEscape_default" },
            });
            HintManager.CheckHints Hint(string name) => new HintManager.CheckHints
            {
                name = name, showIn = HintType.Garage, totalLoseInARowCount = 0, totalWinInARowCount = 0,
                dialog = new UIShowDialogEvent { ID = "hint_" + name },
            };
            var tierHint = Hint("tier");
            tierHint.checkCarTierUnlocked = true;
            var levelHint = Hint("level");
            levelHint.levelId = "PrisonEscape_default";
            ObscuredPrefs.SetInt("PrisonEscape_default_Completed", 1);

            using (var dialogs = new Heard<UIShowDialogEvent>())
            using (var entered = new Heard<HintEnterEvent>())
            using (var unlocked = new Heard<CarTierUnlockedEvent>())
            {
                Scene.Add<HintManager>("HintManager", h => h.checkHints = new[] { tierHint, levelHint });
                EngineDriver.Frame();

                Assert.Equal("T2 Is Unlocked!", Assert.Single(dialogs.all).text);
                Assert.Same(tierHint, Assert.Single(entered.all).sender);
                Assert.Equal(Car.Tier.T2, Assert.Single(unlocked.all).carTierLock.tier);
                Assert.Equal(1, ObscuredPrefs.GetInt("Car_Tier_T2_Unlocked_Is_Triggerd", -1));
                Assert.Equal(0, ObscuredPrefs.GetInt("currentCheckCount_tier", -1));
                Assert.True(ObscuredPrefs.GetInt("currentcheckDelaytier", 0) > 0);

                Events.instance.Raise(new CheckHintsEvent(HintType.Garage));
                Assert.Equal(new[] { "hint_tier", "hint_level" }, dialogs.all.ConvertAll(d => d.ID));
                Assert.Single(unlocked.all);
            }
        }

        // TUT-6: hints wait for the tutorial to end, show only on their screen, and stay away during their delay.
        [Theory]
        [InlineData(Player.Tutorials.PurchaseAndResearch, HintType.Garage, 0, false)]
        [InlineData(Player.Tutorials.Completed, HintType.InGame, 0, false)]
        [InlineData(Player.Tutorials.Completed, HintType.Garage, 2, false)]
        [InlineData(Player.Tutorials.Disabled, HintType.Garage, 0, true)]
        public void HintShowsOnlyAfterTheTutorialOnItsScreenOutsideItsDelay(Player.Tutorials stage, HintType raisedFor, int delayLeft, bool shown)
        {
            Scene.Player(stage);
            Scene.Levels();
            ObscuredPrefs.SetInt("currentcheckDelaystars", delayLeft);
            var hint = new HintManager.CheckHints
            {
                name = "stars", showIn = HintType.Garage, totalLoseInARowCount = 0, totalWinInARowCount = 0,
                levelId = "TheRival_default", dialog = new UIShowDialogEvent { ID = "hint_stars" },
            };
            ObscuredPrefs.SetInt("TheRival_default_Completed", 1);
            Scene.Add<HintManager>("HintManager", h => h.checkHints = new[] { hint });

            using (var dialogs = new Heard<UIShowDialogEvent>())
            {
                Events.instance.Raise(new CheckHintsEvent(raisedFor));
                Assert.Equal(shown, dialogs.all.Count == 1);
            }
        }

        // TUT-6: a hint set to show twice with a delay of 3 checks shows at the first check, waits out its delay, shows again at
        // the fourth, and then no more.
        [Fact]
        public void HintShownTwiceComesBackAfterItsDelay()
        {
            Scene.Player(Player.Tutorials.Completed);
            Scene.Levels();
            ObscuredPrefs.SetInt("TheRival_default_Completed", 1);
            var hint = new HintManager.CheckHints
            {
                name = "again", showIn = HintType.Garage, totalLoseInARowCount = 0, totalWinInARowCount = 0, checkCount = 2, checkDelay = 3,
                levelId = "TheRival_default", dialog = new UIShowDialogEvent { ID = "hint_again" },
            };
            Scene.Add<HintManager>("HintManager", h => h.checkHints = new[] { hint });

            var shownAt = new List<int>();
            using (var dialogs = new Heard<UIShowDialogEvent>())
                for (int check = 1; check <= 7; check++)
                {
                    Events.instance.Raise(new CheckHintsEvent(HintType.Garage));
                    if (dialogs.all.Count > shownAt.Count) shownAt.Add(check);
                }
            Assert.Equal(new[] { 1, 4 }, shownAt);
        }
    }
}
