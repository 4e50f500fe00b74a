using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class NavigationTests : GameTest
    {
        readonly List<string> loaded = new List<string>();

        public NavigationTests()
        {
            GameManager.previewSceneData = new GameManager.PreviewSceneData();
            Dialog.currentPage = string.Empty;
            AudioListener.volume = 1f;
            RedirectUIManager.OnReturnToGarageAction = null;
            SceneManager.sceneLoaded += (s, m) => loaded.Add(s.name);
        }

        static void Load(string scene)
        {
            Application.LoadLevel(scene);
            EngineDriver.Frame();
        }

        /// <summary>The scene's fader: SceneFadeInOut with its UIFader (a full-screen panel) below it.</summary>
        static SceneFadeInOut Fader(SceneFadeInOut.State state)
        {
            return Scene.Add<SceneFadeInOut>("SceneFadeInOut", s =>
            {
                s.uiFader = Scene.Add<UIFader>("UIFader", f =>
                {
                    f.panel = f.gameObject.AddComponent<UIPanel>();
                    f.fadeInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                    f.fadeOutCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
                }, s.transform);
                s.UILoadScenePrefabs = new GameObject[0];
                s.UIHideOnFade = new GameObject[0];
                s.UIShowOnTransition = new GameObject[0];
                s.UIFadeInOnStart = new GameObject[0];
                s.UIHideOnPause = new GameObject[0];
                s.state = state;
            });
        }

        static LevelData Level(string name, string scene, params string[] completeFirst)
        {
            return new LevelData { name = name, toScene = scene, description = name + " objective", unlocked = completeFirst.Length == 0, completeLevelsToUnlock = new List<string>(completeFirst) };
        }

        /// <summary>The campaign map: a marker template, the map, and the preview panel with its race button.</summary>
        static UILevelPreview CampaignMap(out MGMapContainer map)
        {
            UILabel Label(string name, Transform parent) => Scene.Add<UILabel>(name, null, parent);
            var template = Scene.Add<MGMapMarker>("MarkerTemplate", m =>
            {
                m.obj_locked = Scene.Object("Locked", m.transform);
                m.obj_unlocked = Scene.Object("Unlocked", m.transform);
                m.obj_selected = Scene.Object("Selected", m.transform);
                m.obj_latest = Scene.Add<UISprite>("Latest", null, m.transform).gameObject;
                m.obj_number_lbl = Label("Number", m.transform);
                m.markerStars = Scene.Add<MGMapMarkerStars>("Stars", s => s.stars = new MGMapMarkerStar[0], m.transform);
                m.markerStarsToUnlock = Scene.Add<MGMapMarkerStarsToUnlock>("StarsToUnlock", s => s.lb_stars = Label("Count", s.transform), m.transform);
            });
            template.gameObject.SetActive(false);
            var mapContainer = Scene.Add<MGMapContainer>("Map", m =>
            {
                m.container = Scene.Add<UIPanel>("Panel", null, m.transform);
                m.content = Scene.Object("Content", m.transform).transform;
            });
            map = mapContainer;
            var preview = Scene.Add<UILevelPreview>("Preview", p =>
            {
                p.typingTextActive = false;
                p.title = Label("Title", p.transform);
                p.markerStars = Scene.Add<MGMapMarkerStars>("Stars", s => s.stars = new MGMapMarkerStar[0], p.transform);
                p.personalTime = Scene.Add<UILevelPreviewTime>("PersonalTime", t => t.lb_time = Label("Time", t.transform), p.transform);
                p.bestTime = Scene.Add<UILevelPreviewTime>("BestTime", t => t.lb_time = Label("Time", t.transform), p.transform);
                p.objective = Scene.Add<UILevelPreviewObjective>("Objective", o => o.lb_description = Label("Text", o.transform), p.transform);
                p.character = Scene.Add<UILevelPreviewCharacter>("Character", c => { c.lb_text = Label("Text", c.transform); c.sprite = Scene.Add<UISprite>("Face", null, c.transform); }, p.transform);
                p.raceButton = Scene.Add<UILevelPreviewRaceButton>("RaceButton", null, p.transform);
            });
            Scene.Add<UILevelSelector>("LevelSelector", s => { s.mapContainer = mapContainer; s.markerPrefab = template.gameObject; });
            return preview;
        }

        // LEVEL-1: the campaign map selects the newest playable level, the preview shows it, and RACE spends fuel
        // and fades into the level's scene.
        [Fact]
        public void CampaignMapPreviewsTheNewestLevelAndRaceStartsIt()
        {
            Load("garage");
            Scene.Player(Player.Tutorials.Completed);
            // an unlocked PVP level (not on the map) right after the newest story level does not hide it
            var arena = Level("Arena", "Arena");
            arena.isPVP = true;
            Scene.Levels(Level("Tutorial", "Tutorial"), Level("Prison Escape", "PrisonEscape", "Tutorial_default"), arena, Level("The Rival", "TheRival", "PrisonEscape_default"));
            Scene.Add<FuelManager>("FuelManager");
            ObscuredPrefs.SetInt("Tutorial_default_Completed", 1);
            ObscuredPrefs.SetFloat("PrisonEscape_default_Mission_Time", 125f);
            Fader(SceneFadeInOut.State.None);
            var preview = CampaignMap(out var map);
            EngineDriver.Frame();

            Assert.Equal("Prison Escape", preview.title.text);
            Assert.Equal("00:02:05", preview.personalTime.lb_time.text);
            Assert.Equal("01:00:00", preview.bestTime.lb_time.text);
            Assert.Equal("Prison Escape objective", preview.objective.lb_description.text);
            var markers = map.content.GetComponentsInChildren<MGMapMarker>();
            Assert.Equal(3, markers.Length);
            Assert.True(markers[2].obj_locked.activeSelf);

            UICamera.Click(preview.raceButton.gameObject);
            Assert.Equal(80f, ObscuredPrefs.GetFloat("Player_Fuel", 100f));
            EngineDriver.RunUntil(() => Application.loadedLevelName == "PrisonEscape");
            Assert.Equal(new[] { "switcher", "PrisonEscape" }, loaded.GetRange(loaded.Count - 2, 2));
            Assert.Equal("Prison Escape", LevelManager.CurrentLevelData.name);
            Assert.Equal("garage", GameManager.previewSceneData.SceneName);
        }

        // LEVEL-1: without fuel for a race the level does not start; a multiplayer level asks for the multiplayer button instead.
        [Theory]
        [InlineData(10f, false)]
        [InlineData(100f, true)]
        public void RaceButtonNeedsFuelAndSendsMultiplayerLevelsToTheMultiplayerButton(float fuel, bool multiplayer)
        {
            Load("garage");
            Scene.Player(Player.Tutorials.Completed);
            var level = Level("Tutorial Race", "Street");
            level.isMultiplayer = multiplayer;
            Scene.Levels(level);
            ObscuredPrefs.SetFloat("Player_Fuel", fuel);
            Scene.Add<FuelManager>("FuelManager");
            var button = Scene.Add<UILevelPreviewRaceButton>("RaceButton", b => b.levelData = level);

            using (var mp = new Heard<TriggerMPButtonEvent>())
            using (var modalHidden = new Heard<HideUIModalEvent>())
            {
                UICamera.Click(button.gameObject);
                EngineDriver.RunFor(2f);
                Assert.Equal(multiplayer ? 1 : 0, mp.all.Count);
                Assert.Equal(multiplayer ? 0 : 1, modalHidden.all.Count);
            }
            Assert.Equal("garage", Application.loadedLevelName);
            Assert.Equal(fuel, ObscuredPrefs.GetFloat("Player_Fuel", 100f));
        }

        // LEVEL-1: until the story levels are done, the menu's button fades to the first one not completed.
        [Theory]
        [InlineData(false, "PrisonEscape")]
        [InlineData(true, "TheRival")]
        public void MenuLeadsToTheFirstUncompletedStoryLevel(bool prisonEscapeDone, string expectedScene)
        {
            if (prisonEscapeDone) UILevelCompleted.CompletLevel("PrisonEscape");
            Fader(SceneFadeInOut.State.None);
            var start = Scene.Add<UILevelCompleted>("StartButton", b => b.loadUI = Scene.Object("Loading", null, false));
            EngineDriver.Frame();

            UICamera.Click(start.gameObject);
            Assert.True(start.loadUI.activeSelf);
            EngineDriver.RunUntil(() => Application.loadedLevelName == expectedScene);
            Assert.Equal(new[] { "switcher", expectedScene }, loaded.ToArray());
        }

        // LEVEL-2 and UI-3: the main-menu button fades the level out (screen black, sound off), passes through the
        // "switcher" scene to the garage, and the garage's fader fades back in.
        [Fact]
        public void MainMenuButtonFadesThroughTheSwitcherToTheGarageAndBackIn()
        {
            Load("PrisonEscape");
            Scene.Player(Player.Tutorials.Completed);
            Scene.Levels();
            var fader = Fader(SceneFadeInOut.State.None);
            var button = Scene.Add<MainMenuButton>("MainMenuButton");
            EngineDriver.Frame();

            using (var beforeLoad = new Heard<BeforLoadLevelEvent>())
            {
                UICamera.Click(button.gameObject);
                EngineDriver.RunUntil(() => fader.uiFader.isFadeInCompleted);
                Assert.Equal(1f, fader.alpha);
                Assert.Equal(0f, AudioListener.volume);
                EngineDriver.RunUntil(() => Application.loadedLevelName == "garage");
                Assert.Equal(new[] { "PrisonEscape", "switcher", "garage" }, loaded.ToArray());
                Assert.Equal(2, beforeLoad.all.Count);
            }
            Assert.Equal("PrisonEscape", GameManager.previewSceneData.SceneName);

            EngineDriver.Frame();
            Scene.Player(Player.Tutorials.Completed);
            Scene.Add<FuelManager>("FuelManager");
            Scene.Add<GameManager>("GameManager", g => g._interfaceSettings = new GameManager.InterfaceSettings());
            var garageFader = Fader(SceneFadeInOut.State.SceneStarting);
            Assert.Equal(1f, garageFader.alpha);
            EngineDriver.RunUntil(() => garageFader.state == SceneFadeInOut.State.None);
            Assert.Equal(0f, garageFader.alpha);
            Assert.True(AudioListener.volume > 0f);
        }

        // UI-3: in a scene with the fader but no SceneFadeInOut, the scene button fades the screen, then loads its scene.
        [Fact]
        public void SceneButtonWithOnlyTheFaderFadesThenLoadsItsScene()
        {
            Load("garage");
            var fader = Scene.Add<UIFader>("UIFader", f => { f.panel = f.gameObject.AddComponent<UIPanel>(); f.fadeInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f); });
            var button = Scene.Add<LoadSceneAction>("RaceButton", b => { b.sceneName = "PrisonEscape"; b.showAds = false; });
            EngineDriver.Frame();

            UICamera.Click(button.gameObject);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "PrisonEscape", 100));
            Assert.Equal(1f, fader.alpha);
        }

        // LEVEL-2: CONTINUE goes back to the scene the player came from; with none recorded it stays.
        [Theory]
        [InlineData("Civilian_Traffic", "Civilian_Traffic")]
        [InlineData("", "garage")]
        public void ContinueReturnsToThePreviousScene(string previousScene, string expectedScene)
        {
            Load("garage");
            GameManager.previewSceneData.SceneName = previousScene;
            var button = Scene.Add<PreviousSceneAction>("Continue", b => b.buttonTextLabel = Scene.Add<UILabel>("Label"));
            EngineDriver.Frame();

            UICamera.Click(button.gameObject);
            EngineDriver.Frame();
            Assert.Equal(expectedScene, Application.loadedLevelName);
        }

        // LEVEL-2: SKIP asks once (label 1 → label 2), the second tap leaves for the next scene and counts the race track once;
        // a skip cancelled after the first tap counts nothing.
        [Fact]
        public void SkipRaceAsksForASecondTapBeforeLeaving()
        {
            Load("RaceTrack");
            Scene.Player(Player.Tutorials.Completed);
            Scene.Add<AchievementManager>("AchievementManager", a => a.achievement = new AchievementManager.Achievement
            {
                completingAchievement = new AchievementManager.CompletingAchievement { completeScenes = new AchievementManager.CompleteScene[0] },
            });
            var skip = Scene.Add<SkipRace>("SkipPanel", s =>
            {
                s.cancel = Scene.Object("Cancel", s.transform);
                s.skip = Scene.Object("Skip", s.transform);
                s.label1 = Scene.Object("Label1", s.transform);
                s.label2 = Scene.Object("Label2", s.transform);
                s.toScene = "garage";
            });
            EngineDriver.Frame();
            Assert.True(skip.label1.activeSelf);

            UICamera.Click(skip.skip);
            EngineDriver.Frame();
            Assert.False(skip.label1.activeSelf);
            Assert.True(skip.label2.activeSelf);
            Assert.Equal("RaceTrack", Application.loadedLevelName);
            UICamera.Click(skip.cancel);
            Assert.False(skip.gameObject.activeSelf);
            Assert.Equal(0, ObscuredPrefs.GetInt("RaceTrack_Completed_Count"));

            skip.gameObject.SetActive(true);
            Assert.True(skip.label1.activeSelf);
            UICamera.Click(skip.skip);
            UICamera.Click(skip.skip);
            EngineDriver.Frame();
            Assert.Equal("garage", Application.loadedLevelName);
            Assert.Equal(1, ObscuredPrefs.GetInt("RaceTrack_Completed_Count"));
        }

        // LEVEL-2: the garage button of a level's end screen shows only once that level was completed.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GarageButtonShowsOnlyForACompletedLevel(bool completed)
        {
            Load("TheRival");
            if (completed) UILevelCompleted.CompletLevel("TheRival");
            var button = Scene.Object("GarageButton");
            Scene.Add<ShowGarageButton>("EndScreen", s => s.garageBtn = button);
            Assert.Equal(completed, button.activeSelf);
        }

        // LEVEL-3: after the last level the credits play congratulations, scroll the names, thank the player,
        // then mark the game as completed and open the garage; later visits only scroll.
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void CreditsRollThenOpenTheGarage(int completedState)
        {
            Load("Credits");
            Scene.Levels();
            var tracking = Scene.Add<EventTrackingManager>("EventTrackingManager");
            tracking.gameCompletedState = completedState;
            FadeInOutUI Panel(string name) => Scene.Add<FadeInOutUI>(name, f => f.uiPanel = f.gameObject.AddComponent<UIPanel>());
            var credits = Scene.Add<CreditsManager>("Credits", c =>
            {
                c.congratulations = Panel("Congratulations");
                c.thankYou = Panel("ThankYou");
                var view = Scene.Object("CreditsView");
                c.credit = Scene.Add<CreditsUI>("CreditsUI", ui =>
                {
                    ui.scrollSpeed = 5f;
                    ui.grid = Scene.Add<UIGrid>("Grid", null, view.transform);
                    Scene.Object("Name1", ui.grid.transform).transform.localPosition = new Vector3(0f, -2f, 0f);
                    Scene.Object("Name2", ui.grid.transform).transform.localPosition = new Vector3(0f, -4f, 0f);
                }, view.transform);
                c.congratulationsShowTime = 1f;
                c.thankYouShowTime = 1f;
            });
            EngineDriver.Frame();
            Assert.Equal(completedState != 0, credits.credit.gameObject.activeSelf);

            EngineDriver.RunUntil(() => Application.loadedLevelName == "garage");
            Assert.Equal(1, ObscuredPrefs.GetInt("isGameCompleted", -1));
        }

        static Dialog DialogTemplate()
        {
            var holder = Scene.Object("Templates", null, false);
            return Scene.Add<Dialog>("DialogPrefab", d =>
            {
                d.panel = d.gameObject.AddComponent<UIPanel>();
                d.morePanels = new UIPanel[0];
                d.moreButtons = new DialogButton[0];
                d.colliders = new BoxCollider[0];
                d.content = new DialogContentController { contents = new DialogContent[0] };
                d.bg = Scene.Add<UISprite>("Background", null, d.transform);
                d.bg.gameObject.AddComponent<BoxCollider>();
                d.title = Scene.Add<UILabel>("Title", null, d.transform);
                d.text = Scene.Add<UILabel>("Text", null, d.transform);
                d.buttonGo = Scene.Object("Go", d.transform);
                d.buttonGoLabel = Scene.Add<UILabel>("Label", null, d.buttonGo.transform);
                d.buttonCancel = Scene.Object("Cancel", d.transform);
                d.fadeInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                d.fadeOutCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
                d.speed = 4f;
            }, holder.transform);
        }

        static DialogManager Dialogs(params string[] ids)
        {
            var prefab = DialogTemplate();
            return Scene.Add<DialogManager>("DialogManager", m =>
            {
                m.templates = new List<DialogTemplateHolder>();
                foreach (var id in ids) m.templates.Add(new DialogTemplateHolder { dialogID = id, dialogPrefab = prefab.gameObject });
            });
        }

        static Dialog Shown(string id)
        {
            return System.Array.Find(Object.FindObjectsOfType<Dialog>(), d => d.ID == id && !d.IsHidden());
        }

        // UI-2: a dialog shows its title, text and buttons; GO confirms, then opens its page or its scene; CANCEL only closes it.
        [Theory]
        [InlineData("go", "upgrade", "", "upgrade", "garage_Zenroza_Test")]
        [InlineData("go", "main_menu", "Civilian_Traffic", null, "Civilian_Traffic")]
        [InlineData("cancel", "upgrade", "", null, "garage_Zenroza_Test")]
        public void DialogButtonsConfirmOrCancelAndLeadOn(string button, string page, string scene, string expectedRedirect, string expectedScene)
        {
            Load("garage_Zenroza_Test");
            Scene.Player(Player.Tutorials.Completed);
            Scene.Add<GameManager>("GameManager", g => g._interfaceSettings = new GameManager.InterfaceSettings());
            var manager = Dialogs("reward");
            EngineDriver.Frame();

            var show = new UIShowDialogEvent("reward", "WELL DONE", "You earned $500", string.Empty, string.Empty, true, "COLLECT", true, "LATER", page);
            show.goToScene = scene;
            Events.instance.Raise(show);
            EngineDriver.RunFor(0.5f);
            var dialog = Shown("reward");
            Assert.NotNull(dialog);
            Assert.Equal("WELL DONE", dialog.title.text);
            Assert.Equal("You earned $500", dialog.text.text);
            Assert.Equal("COLLECT", dialog.buttonGoLabel.text);
            Assert.True(dialog.buttonCancel.activeSelf);
            Assert.True(manager.HasActiveDialogs());

            using (var redirects = new Heard<RedirectEvent>())
            using (var actions = new Heard<UIDialogActionEvent>())
            {
                UICamera.Click(button == "go" ? dialog.buttonGo : dialog.buttonCancel);
                EngineDriver.RunFor(0.5f);
                Assert.Equal(button == "go" ? UIDialogActionEvent.Action.Confirm : UIDialogActionEvent.Action.Cancel, Assert.Single(actions.all).action);
                Assert.Equal(expectedRedirect, redirects.all.Count == 0 ? null : Assert.Single(redirects.all).page);
            }
            Assert.Equal(expectedScene, Application.loadedLevelName);
            Assert.Equal(scene != "", RedirectUIManager.OnReturnToGarageAction != null);
            Assert.False(manager.HasActiveDialogs());
            RedirectUIManager.OnReturnToGarageAction = null;
        }

        // UI-2: in the garage, queued dialogs are shown one at a time, the next 0.7 s after the previous one was answered.
        [Fact]
        public void QueuedDialogsShowOneAfterAnother()
        {
            Load("garage_Zenroza_Test");
            Scene.Player(Player.Tutorials.Completed);
            Scene.Add<GameManager>("GameManager", g => g._interfaceSettings = new GameManager.InterfaceSettings());
            Dialogs("car_delivery_complete", "create_profile");
            var stack = Scene.Add<DialogStackManager>("DialogStackManager");
            stack.AddDialogToStack(new UIShowDialogEvent("car_delivery_complete", "DELIVERED", "Your car is here", string.Empty, string.Empty), false);
            stack.AddDialogToStack(new UIShowDialogEvent("create_profile", "PROFILE", "Create a player profile", string.Empty, string.Empty), false);
            EngineDriver.RunFor(0.5f);
            var first = Shown("car_delivery_complete");
            Assert.NotNull(first);
            Assert.Null(Shown("create_profile"));

            UICamera.Click(first.buttonGo);
            EngineDriver.RunFor(0.5f);
            Assert.Null(Shown("create_profile"));
            EngineDriver.RunFor(0.6f);
            Assert.NotNull(Shown("create_profile"));
            Assert.Empty(stack.stackList);
        }

        // UI-1: buttons move between garage pages, keeping the pages left behind; a back button returns to the last one.
        [Fact]
        public void PageButtonsShowTheirPageAndBackReturns()
        {
            Load("garage_Zenroza_Test");
            Scene.Player(Player.Tutorials.Completed);
            GameManager.previewSceneData.SceneName = "PrisonEscape";
            var pages = new Dictionary<string, GameObject>();
            foreach (var name in new[] { "main_menu", "campaign", "dealer" }) pages[name] = Scene.Object(name, null, false);
            var manager = Scene.Add<RedirectUIManager>("RedirectUIManager", m =>
            {
                m.fader = Scene.Add<UIPanel>("Fader", null, m.transform);
                m.pages = System.Array.ConvertAll(new[] { "main_menu", "campaign", "dealer" }, n => new RedirectUIManager.Page { name = n, showUis = new[] { pages[n] }, hideUis = new GameObject[0] });
            });
            UIRedirectToPage Button(string to, bool back) => Scene.Add<UIRedirectToPage>("To_" + to, b => { b.toPage = to; b.goToPreviousPage = back; b.backButtonOnDevice = false; });
            var campaign = Button("campaign", false);
            var dealer = Button("dealer", false);
            var back = Button("main_menu", true);
            EngineDriver.Frame();
            Assert.True(pages["main_menu"].activeSelf);

            using (var after = new Heard<AfterRedirectEvent>())
            {
                UICamera.Click(campaign.gameObject);
                UICamera.Click(dealer.gameObject);
                Assert.True(pages["dealer"].activeSelf);
                Assert.False(pages["campaign"].activeSelf);
                Assert.Equal(new[] { "campaign", "dealer" }, after.all.ConvertAll(e => e.page));

                UICamera.Click(back.gameObject);
                Assert.Equal("campaign", manager.selectedPageName);
                Assert.True(pages["campaign"].activeSelf);
                Assert.False(pages["dealer"].activeSelf);
                UICamera.Click(back.gameObject);
                Assert.Equal("main_menu", manager.selectedPageName);
            }
        }

        // UI-1: a back button from the dealer returns to the previous page, except the first time in the multiplayer
        // tutorial, where it goes on to its own page (and PP "Upgrade_Screen" records that).
        [Theory]
        [InlineData(Player.Tutorials.Multiplayer, "upgrade", 1)]
        [InlineData(Player.Tutorials.Completed, "main_menu", 0)]
        public void BackFromTheDealerGoesOnOnlyInTheMultiplayerTutorial(Player.Tutorials stage, string expectedPage, int upgradeScreen)
        {
            Scene.Player(stage);
            var names = new[] { "main_menu", "dealer", "upgrade" };
            var manager = Scene.Add<RedirectUIManager>("RedirectUIManager", m =>
            {
                m.fader = Scene.Add<UIPanel>("Fader", null, m.transform);
                m.pages = System.Array.ConvertAll(names, n => new RedirectUIManager.Page { name = n, showUis = new[] { Scene.Object(n, null, false) }, hideUis = new GameObject[0] });
            });
            var button = Scene.Add<UIRedirectToPage>("ToUpgrade", b =>
            {
                b.toPage = "upgrade";
                b.goToPreviousPage = true;
                b.fromPagsToPage = new List<string> { "dealer" };
            });
            Events.instance.Raise(new RedirectEvent("main_menu"));
            Events.instance.Raise(new RedirectEvent("dealer"));

            UICamera.Click(button.gameObject);
            Assert.Equal(expectedPage, manager.selectedPageName);
            Assert.Equal(upgradeScreen, PlayerPrefs.GetInt("Upgrade_Screen"));
        }
    }
}
