using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // BOOT-2, BOOT-3, SET-1..SET-5, PROFILE-1, PROFILE-2: the session a scene sets up, the remote config, the
    // settings screen and the player's profile.
    public class SettingsTests : SceneTest
    {
        // ---- BOOT-2: each scene's session ----

        [Theory]
        [InlineData(Player.Tutorials.PurchaseAndResearch, true)]
        [InlineData(Player.Tutorials.Completed, false)]
        public void SessionRunsAt30FpsWithStrongGravityAndSkipsDeliveryTimesOnTheFirstGarageVisit(Player.Tutorials tutorial, bool skipsDelays)
        {
            Physics.gravity = new Vector3(0, -9.81f, 0);
            PlayerLocalData.CurrentTutorial = tutorial;
            Session();
            var delays = Make<DelayManager>("DelayManager");
            EngineDriver.Frame();

            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(new Vector3(0, -20, 0), Physics.gravity);
            Assert.Equal(skipsDelays, (bool)delays.ignoreAllDelays);
        }

        [Fact]
        public void NitroButtonTakesItsSavedPlaceWhenTheSceneStarts()
        {
            ObscuredPrefs.SetInt("Nitro_Selected_Index", 2);
            var nitro = Make<NitroButton>("NitroButton");
            Session();
            EngineDriver.Frame();

            Assert.Equal(new Vector3(80, 610, 0), nitro.transform.localPosition);
        }

        [Fact]
        public void ManagersAreMadeOnceAndKeptWhenTheNextSceneLoads()
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var managersPrefab = new GameObject("Managers");
            managersPrefab.transform.SetParent(holder.transform, false);
            DontDestroyObjectsOnLoad Keeper() => Make<DontDestroyObjectsOnLoad>("DontDestroyObjectsOnLoad", k =>
            {
                k.prefabs = new[] { managersPrefab };
                k.buffer = new List<GameObject>();
            });

            var first = Keeper();
            var managers = first.buffer.Single();
            Application.LoadLevel("garage");
            EngineDriver.Frame();
            Keeper(); // the garage holds its own copy
            EngineDriver.Frame();

            Assert.Equal("garage", Application.loadedLevelName);
            Assert.Same(first, Object.FindObjectsOfType<DontDestroyObjectsOnLoad>().Single());
            Assert.True(managers);
            Assert.Same(first.transform, managers.transform.parent);
        }

        [Theory]
        [InlineData(false, "0")]
        [InlineData(true, "700")]
        public void PlayerRowGetsItsDefaultsOnlyWhenItIsNew(bool saved, string gold)
        {
            if (saved)
                foreach (var cell in new[] { "player_name", "player_cash", "player_level", "player_xp", "player_gold" })
                    MGData.setCell("player", 0, cell, cell == "player_gold" ? "700" : "1");
            Make<PlayerDataLoader>("PlayerDataLoader");
            EngineDriver.Frame();

            MGRow row = MGData.db.getTable("player").getRow(0);
            Assert.Equal(gold, row.getCell("player_gold").value);
            Assert.Equal(!saved, row.cells.ContainsKey("player_wanted_timer"));
        }

        [Theory]
        [InlineData(1280, 720, true)]
        [InlineData(1024, 768, false)]
        public void WidgetTakesItsPlaceOnlyOnTheAspectRatioItWasSetFor(int width, int height, bool moved)
        {
            Screen.width = width; Screen.height = height;
            var widget = new GameObject("Widget").transform;
            Make<UIResolutionController>("ResolutionController", c =>
            {
                c.resolution = UIResolutionController.Resolutions.RE_178;
                c.uiItems = new[] { new UIResolutionController.UIResolutionItem { transform = widget, position = new Vector3(40, -25, 0), size = new Vector3(0.8f, 0.8f, 1) } };
            });

            Assert.Equal(moved ? new Vector3(40, -25, 0) : Vector3.zero, widget.localPosition);
            Assert.Equal(moved ? new Vector3(0.8f, 0.8f, 1) : Vector3.one, widget.localScale);
        }

        [Theory]
        [InlineData(1024, 768, 1300)]
        [InlineData(1280, 720, 1100)]
        [InlineData(1440, 960, 1200)]
        public void UiHeightFollowsTheScreenShape(int width, int height, int uiHeight)
        {
            Screen.width = width; Screen.height = height;
            var scaling = Make<UIScalingManager>("UIScalingManager", s =>
            {
                s.First = Child<UIRoot>(s, "UI Root");
                s.Second = Child<UIRoot>(s, "UI Root (2D)");
                s.Aspect3i2_height = 1200;
            });
            EngineDriver.Frame();

            Assert.Equal(uiHeight, scaling.First.manualHeight);
            Assert.Equal(uiHeight, scaling.Second.manualHeight);
        }

        // ---- BOOT-3: the remote game config ----

        const string ConfigKey = "ConfigDataManager_LocalXMLDATA";

        static string ConfigXml(string pack, int profilePrice)
        {
            return "<config><economy><products><cashProducts><product><name>" + pack + "</name><spriteName>cash_1</spriteName>"
                + "<buyCash>5000</buyCash><buyGold>0</buyGold><freeFuelTime>0</freeFuelTime><carName></carName>"
                + "<carSkin car_name=\"\" skin_id=\"\" /><bestValue>1</bestValue><mostPopular>0</mostPopular>"
                + "<AndroidProductId>cash_pack_1</AndroidProductId><IOSProductId>ios_cash_pack_1</IOSProductId></product></cashProducts>"
                + "</products><IOSBundleId>com.example.racing</IOSBundleId></economy>"
                + "<EditProfile><price>" + profilePrice + "</price></EditProfile></config>";
        }

        [Theory]
        [InlineData(false, "Bundled pack", 100)]
        [InlineData(true, "Downloaded pack", 250)]
        public void ShopPacksAndProfilePriceComeFromTheDownloadedConfigElseFromTheBundledOne(bool downloaded, string pack, int price)
        {
            if (downloaded) ObscuredPrefs.SetString(ConfigKey, ConfigXml("Downloaded pack", 250));
            Make<ConfigDataManager>("ConfigDataManager", c => c.configXML = new TextAsset(ConfigXml("Bundled pack", 100)));
            Make<Player>("Player");
            var economy = Make<EconomyManager>("EconomyManager", e => e.products = new EconomyManager.Products());
            Make<EditProfile>("EditProfile", e =>
            {
                e.canvas = Child<Canvas>(e, "Canvas");
                e.nicknameInputField = Child<UnityEngine.UI.InputField>(e, "Nickname");
            });

            var product = economy.products.cashProducts.Single();
            Assert.Equal(pack, (string)product.name);
            Assert.Equal(5000, (int)product.buyInGameCurrency.cash);
            Assert.Equal(Currency.Cash, product.buyInGameCurrency.currency);
            Assert.Empty(economy.products.goldProducts);
            Assert.Equal(price, EditProfile.price);
        }

        [Fact]
        public void OfflineSceneLoadKeepsTheLastDownloadedConfig()
        {
            ObscuredPrefs.SetString(ConfigKey, ConfigXml("Downloaded pack", 250));
            Application.internetReachability = NetworkReachability.NotReachable;
            var config = Make<ConfigDataManager>("ConfigDataManager", c => c.configXML = new TextAsset(ConfigXml("Bundled pack", 100)));
            Object.DontDestroyOnLoad(config.gameObject);
            Application.LoadLevel(1);
            EngineDriver.Frame();

            Assert.Equal(1, Application.loadedLevel);
            Assert.Contains("No Network Connection!!", log);
            Assert.Contains("Downloaded pack", config.LocalXMLDATA);
        }

        // ---- SET-1: sound and music ----

        static ButtonToggle Switch<T>(string name, System.Action<T> set = null) where T : Component
        {
            return Make<ButtonToggle>(name, t =>
            {
                t.settings = new ButtonToggle.Settings
                {
                    label = Child<UILabel>(t, "Label"),
                    onBackground = Child<UISprite>(t, "OnBackground"),
                    offBackground = Child<UISprite>(t, "OffBackground")
                };
                var script = t.gameObject.AddComponent<T>();
                set?.Invoke(script);
            });
        }

        static AudioSource SoundScene()
        {
            Session();
            Make<Camera>("Main Camera", c => c.gameObject.tag = "MainCamera");
            Make<FMODManager>("FMODManager");
            AudioSource music = null;
            Make<MusicManager>("MusicManager", m => music = m.gameObject.AddComponent<AudioSource>());
            return music;
        }

        [Theory]
        [InlineData(VolumeToggle.Category.Sound, "SoundEnabled", 0, "SFX")]
        [InlineData(VolumeToggle.Category.Music, "MusicEnabled", -1, "Music")]
        public void SwitchingSoundOrMusicOffShowsOffAndStaysOffAfterARestart(VolumeToggle.Category category, string key, int off, string analyticsName)
        {
            bool sound = category == VolumeToggle.Category.Sound;
            var music = SoundScene();
            var toggle = Switch<VolumeToggle>("VolumeToggle", v => v.category = category);
            EngineDriver.Frame();
            Assert.Equal("ON", toggle.settings.label.text);

            UICamera.Click(toggle.gameObject);
            Assert.Equal("OFF", toggle.settings.label.text);
            Assert.False(toggle.settings.onBackground.gameObject.activeSelf);
            Assert.Equal(off, ObscuredPrefs.GetInt(key));
            Assert.Equal(sound, AudioListener.pause);
            Assert.Equal(!sound, music.mute);
            Assert.Contains(log, l => l.StartsWith("RGAnalytics.SendEvent: Settings, " + analyticsName + ", Off"));

            Restart();
            AudioListener.pause = false;
            music = SoundScene();
            toggle = Switch<VolumeToggle>("VolumeToggle", v => v.category = category);
            EngineDriver.Frame();
            Assert.Equal("OFF", toggle.settings.label.text);
            Assert.Equal(sound, AudioListener.pause);
            Assert.Equal(!sound, music.mute);
        }

        // ---- SET-2: controls ----

        static Joystick SteeringJoystick()
        {
            GameObject Part(Component parent, string name)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent.transform, false);
                return go;
            }
            return Make<Joystick>("Joystick", j =>
            {
                j.gameObject.AddComponent<UIPanel>();
                j.stickSettings.area = Part(j, "StickArea");
                j.stickSettings.handle = Part(j, "StickHandle");
                j.sliderSettings.area = Part(j, "SliderArea");
                j.sliderSettings.handle = Part(j, "SliderHandle");
            });
        }

        [Fact]
        public void SteeringSwitchShowsTheStickInsteadOfTheSliderAndIsKept()
        {
            Session();
            var joystick = SteeringJoystick();
            var toggle = Switch<PlayerControlToggle>("ControlsToggle");
            EngineDriver.Frame();
            Assert.Equal("OFF", toggle.settings.label.text);
            Assert.True(joystick.sliderSettings.area.activeSelf);

            UICamera.Click(toggle.gameObject);
            Assert.Equal("ON", toggle.settings.label.text);
            Assert.Equal((int)Joystick.InputMethod.Stick, ObscuredPrefs.GetInt("controlInputMethod"));
            Assert.True(joystick.stickSettings.area.activeSelf);
            Assert.False(joystick.sliderSettings.area.activeSelf);
            Assert.Contains(log, l => l.StartsWith("RGAnalytics.SendEvent: Settings, Controls, Up"));

            Restart();
            Session();
            joystick = SteeringJoystick();
            Assert.True(joystick.stickSettings.area.activeSelf);
            Assert.False(joystick.sliderSettings.handle.activeSelf);
        }

        [Theory]
        [InlineData(InterfacePositionChanger.Type.Nitro, InterfacePositionChanger.Action.Next, 2, 0)]
        [InlineData(InterfacePositionChanger.Type.Nitro, InterfacePositionChanger.Action.Back, 0, 2)]
        [InlineData(InterfacePositionChanger.Type.Joystick, InterfacePositionChanger.Action.Next, 1, 2)]
        public void PlaceButtonMovesTheControlToItsNextPlaceAndWrapsAround(InterfacePositionChanger.Type type, InterfacePositionChanger.Action action, int from, int to)
        {
            bool nitro = type == InterfacePositionChanger.Type.Nitro;
            string key = nitro ? "Nitro_Selected_Index" : "Joystick_Selected_Index";
            ObscuredPrefs.SetInt(key, from);
            var settings = Session()._interfaceSettings;
            settings.joystickPositionsTablet = new[] { new Vector3(500, 0, 0), new Vector3(500, 1, 0), new Vector3(500, 2, 0) };
            Transform control = nitro ? Make<NitroButton>("NitroButton").transform : SteeringJoystick().transform;
            var button = Make<InterfacePositionChanger>("PlaceButton", b => { b.type = type; b.action = action; });
            var moved = Heard<CarUIControllPositionsChangedEvent>();
            EngineDriver.Frame();

            UICamera.Click(button.gameObject);
            Assert.Equal(to, ObscuredPrefs.GetInt(key));
            // a 1280x720 screen at 320 dpi is a phone
            Assert.Equal((nitro ? settings.nitroPositions : settings.joystickPositionsPhone)[to], control.localPosition);
            Assert.NotEmpty(moved);
        }

        [Fact]
        public void GamepadScreenSavesTheAxesAndButtonsMovedAtEachStepAndThePadsName()
        {
            var setup = Make<GamepadSetupUI>("GamepadSetup", g =>
            {
                g.panel = Child<UIPanel>(g, "Panel");
                g.infoLabel = Child<UILabel>(g.panel, "Info");
                g.steps = Enumerable.Range(0, 11).Select(i => new GamepadSetupUI.Step { info = "Step " + i, feedbackSprite = Child<UISprite>(g.panel, "Feedback" + i) }).ToArray();
                g.feedbacks = g.steps.Select(s => s.feedbackSprite).ToArray();
            });
            EngineDriver.Frame();
            Assert.False(setup.panel.gameObject.activeSelf);

            Input.joystickNames.Add("Generic USB Gamepad");
            try
            {
                EngineDriver.Frame();
                Assert.True(setup.panel.gameObject.activeSelf);
                Assert.Equal("Step 0", setup.infoLabel.text);
                void Move(string name, float value) { Input.axes[name] = value; EngineDriver.Frame(); Input.axes.Clear(); EngineDriver.Frame(); }
                void Press(int button) { Input.buttonsDown.Add("GAMEPAD_Joystick_Button_" + button); EngineDriver.Frame(); Input.buttonsDown.Clear(); }
                Move("GAMEPAD_Joystick_Axis_7", 1);   // d-pad up
                Move("GAMEPAD_Joystick_Axis_8", -1);  // d-pad right
                Move("GAMEPAD_Joystick_Axis_3", -1);  // stick right
                Move("GAMEPAD_Joystick_Axis_4", 1);   // stick up
                foreach (int button in new[] { 1, 2, 3, 0, 4, 5, 7 }) Press(button);

                Assert.Equal("GAMEPAD_Joystick_Axis_7", ObscuredPrefs.GetString("Gamepad_Map_Data_DPadVertical"));
                Assert.Equal(-1, InputManager.gamepad.DPadVAxisDirection);
                Assert.Equal("GAMEPAD_Joystick_Axis_8", ObscuredPrefs.GetString("Gamepad_Map_Data_DPadHorizontal"));
                Assert.Equal("GAMEPAD_Joystick_Axis_3", ObscuredPrefs.GetString("Gamepad_Map_Data_Horizontal"));
                Assert.Equal(-1, InputManager.gamepad.LSHAxisDirection);
                Assert.Equal("GAMEPAD_Joystick_Axis_4", ObscuredPrefs.GetString("Gamepad_Map_Data_Vertical"));
                Assert.Equal("GAMEPAD_Joystick_Button_1", ObscuredPrefs.GetString("Gamepad_Map_Data_Button_0"));
                Assert.Equal("GAMEPAD_Joystick_Button_0", ObscuredPrefs.GetString("Gamepad_Map_Data_Button_3"));
                Assert.Equal("GAMEPAD_Joystick_Button_5", ObscuredPrefs.GetString("Gamepad_Map_Data_Button_7"));
                Assert.Equal("GAMEPAD_Joystick_Button_7", ObscuredPrefs.GetString("Gamepad_Map_Data_Button_9"));
                Assert.Equal("Generic USB Gamepad", ObscuredPrefs.GetString("Gamepad_Name"));
                EngineDriver.Frame();
                Assert.False(setup.panel.gameObject.activeSelf);
            }
            finally { Input.joystickNames.Clear(); }
        }

        // ---- SET-3: language ----

        [Fact]
        public void ChosenLanguageBecomesCurrentAndTheLabelsAreToldToTranslate()
        {
            try
            {
                Session();
                var popup = Make<UIPopupList>("LanguagePopup", p =>
                {
                    p.items.AddRange(new[] { "EN", "DE", "FR" });
                    p.gameObject.AddComponent<UILanguageSelector>();
                });
                var changed = Heard<ChangeLanguageEvent>();
                EngineDriver.Frame();
                Assert.Equal("EN", popup.selection);

                popup.selection = "DE";
                Assert.Equal("DE", Language.CurrentLanguage());
                Assert.Equal(2, changed.Count);
                Assert.Contains(log, l => l.StartsWith("RGAnalytics.SendEvent: Settings, Language, DE"));
            }
            finally { Language.SwitchLanguage("EN"); }
        }

        // ---- SET-4: legal pages and support ----

        [Theory]
        [InlineData(UIButtonOpenURL.LINK.urlForEULA, "https://legal.studio.example/legalapp/EULA.html")]
        [InlineData(UIButtonOpenURL.LINK.urlForPrivacyPolicy, "https://legal.studio.example/legalapp/privacy_and_cookie_policy.html")]
        [InlineData(UIButtonOpenURL.LINK.urlForTOS, "https://legal.studio.example/legalapp/terms_of_service.html")]
        [InlineData(UIButtonOpenURL.LINK.urlMailToSupport, "mailto:support@studio.example?subject={id}&body=Please%20clearly")]
        public void LinkButtonOpensItsPageOrASupportMailWithThePlayersId(UIButtonOpenURL.LINK link, string opened)
        {
            Session();
            var button = Make<UIButtonOpenURL>("LinkButton", b => b.link = link);
            UICamera.Click(button.gameObject);

            Assert.StartsWith(opened.Replace("{id}", PlayerLocalData.UniqueIdentifier), Application.openedUrls.Last());
        }

        // ---- SET-5: reset local data ----

        [Fact]
        public void ResetEmptiesTheLocalDatabaseForGood()
        {
            PlayerLocalData.Gold = 40;
            PlayerLocalData.Level = 3;
            Make<ResetDataAction>("ResetData").Enter();
            Assert.Null(MGData.db.getTable("player"));

            Restart();
            Assert.Equal(0, PlayerLocalData.Gold);
            Assert.Equal(0, PlayerLocalData.Level);
        }

        // ---- PROFILE-1: nickname and picture ----

        class ProfileScreen
        {
            public EditProfileButton button;
            public EditProfile editor;
            public UIProfilePictureItem picture;
        }

        ProfileScreen BuildProfileScreen()
        {
            EditProfile.price = 100; // as the config sets it (BOOT-3)
            Session();
            Dialogs("edit_profile", "game_settings");
            Make<DialogStackManager>("DialogStackManager");
            Fader();
            var s = new ProfileScreen();
            s.editor = Make<EditProfile>("EditProfile", e =>
            {
                e.canvas = Child<Canvas>(e, "Canvas");
                e.anchor = Child<UIAnchor>(e, "Anchor");
                e.uitProfileImage = Child<UITexture>(e, "ProfileImage");
                e.nicknameInputField = Child<UnityEngine.UI.InputField>(e.canvas, "Nickname");
                e.nicknameInputField.onValueChanged.AddListener(_ => e.ValidateNickname());
                e.nicknameInputField.onEndEdit.AddListener(_ => e.SetNickname());
            });
            s.button = Make<EditProfileButton>("EditProfileButton", b => b.priceLabel = Child<UILabel>(b, "Price"));
            s.picture = Make<UIProfilePictureItem>("Picture3", p =>
            {
                p.index = 3;
                p.profileImage = "avatar_3";
                // back from the picture list to the profile dialog
                p.gameObject.AddComponent<UIShowDialogButton>().dialog = new UIShowDialogEvent("edit_profile", "Choose profile picture", "Enter nickname", "character_girl_2", string.Empty, true, "CONFIRM", true, "Cancel", string.Empty);
            }, s.editor.canvas.transform);
            EngineDriver.Frame();
            return s;
        }

        [Theory]
        [InlineData(false, 500)]
        [InlineData(true, 400)]
        public void ConfirmedProfileKeepsNicknameAndPictureAndReachesTheServerFreeOnlyTheFirstTime(bool created, int goldAfter)
        {
            var server = StartServer();
            Api(server);
            var auth = Make<AzureUserAuthentication>("AzureUserAuthentication");
            auth.Authenticate();
            Assert.True(EngineDriver.RunUntil(() => auth.isAuthenticationSucceed));
            PlayerLocalData.ProfileIsCreated = created;
            PlayerLocalData.Gold = 500;

            var screen = BuildProfileScreen();
            Assert.Equal("[G] 100", screen.button.priceLabel.text);
            UICamera.Click(screen.button.gameObject);
            Assert.True(EngineDriver.RunUntil(() => Shown("edit_profile") != null));
            Assert.True(screen.editor.canvas.gameObject.activeSelf);

            var input = screen.editor.nicknameInputField;
            input.text = "";
            foreach (char c in "Speedy!") input.text += c; // the '!' is refused as it is typed
            input.DeactivateInputField();
            UICamera.Click(screen.picture.gameObject);
            UICamera.Click(Shown("edit_profile").buttonGo);

            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            Assert.True(PlayerLocalData.ProfileIsCreated);
            Assert.Equal(3, ObscuredPrefs.GetInt("PLAYER_PROFILE_IMAGE_LOCAL_INDEX"));
            Assert.Equal("Speedy", PlayerLocalData.Name);
            Assert.False(screen.editor.canvas.gameObject.activeSelf);
            Assert.True(EngineDriver.RunUntil(() => PlayerLocalData.PlayerData.name == "Speedy"));
            Assert.Equal("avatar_3", PlayerLocalData.PlayerData.profileImage);
            Assert.Contains("POST /api/user", server.requests);
        }

        [Fact]
        public void EditProfileWithoutEnoughGoldAsksForGoldInstead()
        {
            PlayerLocalData.Gold = 40;
            var screen = BuildProfileScreen();
            var outOf = Heard<OutOfResourceEvent>();
            var shown = Heard<UIShowDialogEvent>();
            UICamera.Click(screen.button.gameObject);

            Assert.Equal(Currency.Gold, outOf.Single().currency);
            Assert.Empty(shown);
            Assert.Equal(40, PlayerLocalData.Gold);
        }

        [Theory]
        [InlineData("1234567890", Player.Tutorials.Completed, true)]
        [InlineData("", Player.Tutorials.Completed, false)]
        [InlineData("1234567890", Player.Tutorials.PurchaseAndResearch, false)]
        public void GarageAsksAFacebookPlayerWithoutProfileToCreateOne(string facebookId, Player.Tutorials tutorial, bool asked)
        {
            PlayerLocalData.FacebookID = facebookId;
            PlayerLocalData.CurrentTutorial = tutorial;
            Make<Player>("Player");
            Dialogs("create_profile");
            var stack = Make<DialogStackManager>("DialogStackManager");
            Object.DontDestroyOnLoad(stack.gameObject);
            Object.DontDestroyOnLoad(DialogManager.Singleton.gameObject);
            Object.DontDestroyOnLoad(GameManager.Player.gameObject);
            Application.LoadLevel("garage_Zenroza_Test");
            EngineDriver.Frame();
            Session(); // the garage's own objects

            Assert.Equal(asked, EngineDriver.RunUntil(() => Shown("create_profile") != null, 30));
        }

        // ---- PROFILE-2: Facebook ----

        [Theory]
        [InlineData(12, false)]
        [InlineData(13, true)]
        public void FacebookButtonsShowOnlyFromThirteen(int age, bool shown)
        {
            Terms.FacebookEnabled = age >= 13; // as the age gate saves it (BOOT-1)
            var ui = new GameObject("FacebookLogin");
            ui.SetActive(!shown);
            Make<UIFacebookButtonVisibility>("FacebookVisibility", v => v.ui = ui);

            Assert.Equal(shown, ui.activeSelf);
        }

        [Fact]
        public void FacebookLoginFailsWithoutAccountElseGivesGoldOnceAndLinksItAndAStaleSessionIsForgottenAtStart()
        {
            var server = StartServer();
            PlayerLocalData.FacebookID = "1234567890";
            PlayerLocalData.FacebookName = "Old Name";
            PlayerLocalData.Gold = 5;
            Session();
            Dialogs("login_info_dialog", "logout_info_dialog");
            Api(server);
            Make<AzureUserAuthentication>("AzureUserAuthentication");
            Make<FBHelper>("FBHelper", f => f.pictureUrlFormat = server.ApiBaseUrl + "/storage/facebook/{0}.png");
            Make<DialogStackManager>("DialogStackManager");
            Make<FacebookDialogManager>("FacebookDialogManager", f =>
            {
                f.loginInfoDialog = new UIShowDialogEvent("login_info_dialog", "FACEBOOK", "Log in to play with your friends", string.Empty, string.Empty, true, "LOG IN", true);
                f.logoutInfoDialog = new UIShowDialogEvent("logout_info_dialog", "FACEBOOK", "Log out?", string.Empty, string.Empty);
                f.freeGoldDialog = new UIShowDialogEvent("facebook_free_gold", "FREE GOLD", "+10 gold", string.Empty, string.Empty);
            });
            Make<AndroidFacebookUserAuthentication>("FacebookAuthentication");
            var button = Make<UIButtonFacebookLogin>("FacebookLoginButton");
            EngineDriver.Frame();
            Assert.Equal("", PlayerLocalData.FacebookID);
            Assert.Equal("", PlayerLocalData.FacebookName);

            UICamera.Click(button.gameObject);
            Assert.True(EngineDriver.RunUntil(() => Shown("login_info_dialog") != null));
            Assert.Equal("Log in to play with your friends", Shown("login_info_dialog").text.text);
            UICamera.Click(Shown("login_info_dialog").buttonGo);
            EngineDriver.RunFor(0.5f);

            Assert.Equal(5, PlayerLocalData.Gold);
            Assert.Equal(1, PlayerPrefs.GetInt("Facebook_User_Can_Earn_Free_Gold", 1));
            Assert.Contains(log, l => l.Contains("Facebook login failed"));

            void Confirm(string dialog)
            {
                UICamera.Click(button.gameObject);
                Assert.True(EngineDriver.RunUntil(() => Shown(dialog) != null));
                UICamera.Click(Shown(dialog).buttonGo);
            }
            Prime31.FacebookAndroid.SetTestUser("1234567890", "Ace Racer", "111", "222");
            try
            {
                Confirm("login_info_dialog");
                Assert.Equal(15, PlayerLocalData.Gold);
                Assert.Equal("facebook_free_gold", DialogStackManager.Singleton.stackList.Single().ID);
                Assert.True(EngineDriver.RunUntil(() => (string)server.PlayerOf(PlayerLocalData.UniqueIdentifier)?["facebookId"] == "1234567890"));
                Assert.Equal("Ace Racer", PlayerLocalData.FacebookName);
                Assert.Equal(server.ApiBaseUrl + "/storage/facebook/1234567890.png", PlayerLocalData.FacebookProfileImageURL);
                Assert.Equal(new[] { "111", "222", "1234567890" }, PlayerLocalData.FacebookFriendsIDs); // the friends and the player
                Assert.Equal("Ace Racer", (string)server.PlayerOf(PlayerLocalData.UniqueIdentifier)["name"]);

                Confirm("logout_info_dialog");
                Assert.Equal("", PlayerLocalData.FacebookID);
                Confirm("login_info_dialog");
                EngineDriver.RunFor(0.5f);
                Assert.Equal(15, PlayerLocalData.Gold);
                Assert.Equal("1234567890", PlayerLocalData.FacebookID);
            }
            finally { Prime31.FacebookAndroid.SetTestUser(null, null); }
        }
    }

    /// <summary>GameTest with the objects most scenes hold (player, levels, game manager, dialogs) and a record of
    /// the game's log and of the events it raises.</summary>
    public abstract class SceneTest : GameTest, IDisposable
    {
        readonly List<System.Action> cleanup = new List<System.Action>();
        /// <summary>Every line the game logged during the test.</summary>
        protected readonly List<string> log = new List<string>();

        protected SceneTest()
        {
            Application.LogCallback onLog = (message, stack, type) => log.Add(type == LogType.Log ? message : type + ": " + message);
            Application.logMessageReceived += onLog;
            cleanup.Add(() => Application.logMessageReceived -= onLog);
            Screen.width = 1280; Screen.height = 720;
            AudioListener.pause = false;
            PlayerLocalData.PlayerData = null;
            // timers the game caches for the life of the process: a fresh start of the app
            ForgetStatic(typeof(DailyChallengeManager), "_timer");
            ForgetStatic(typeof(AntiCheatManager), "_timer");
        }

        void IDisposable.Dispose()
        {
            foreach (var c in cleanup) c();
            Screen.width = 1280; Screen.height = 720;
            Dispose();
        }

        /// <summary>The events of type T the game raises from now on.</summary>
        protected List<T> Heard<T>(System.Action<T> onEach = null) where T : GameEvent
        {
            var heard = new List<T>();
            Events.EventDelegate<T> listener = e => { heard.Add(e); onEach?.Invoke(e); };
            Events.instance.AddListener(listener);
            cleanup.Add(() => Events.instance.RemoveListener(listener));
            return heard;
        }

        /// <summary>Clears a static field the game caches for the life of the process (a fresh start of the app).</summary>
        protected static void ForgetStatic(Type type, string field)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
        }

        /// <summary>The player (its fields set by the caller, if any), the level list (with the last completed level the
        /// analytics name), fuel, the timers and the game manager.</summary>
        protected static GameManager Session(System.Action<Player> player = null)
        {
            Make<Player>("Player", player);
            Make<FuelManager>("FuelManager");
            Make<UnbiasedTimerManager>("UnbiasedTimerManager", m =>
            {
                m.timers.Add(new UnbiasedTimer("daily_challenge_timer", 86400));
                m.timers.Add(new UnbiasedTimer("block_player_duration", 7 * 86400));
            });
            Make<LevelManager>("LevelManager", l => l.levels.Add(new LevelData()));
            LevelManager.LastCompletedLevelID = new LevelData().ID;
            return Make<GameManager>("GameManager", g =>
            {
                g._interfaceSettings = new GameManager.InterfaceSettings();
                g.fakeProfileImages = new Texture2D[0];
            });
        }

        /// <summary>The dialog manager with one dialog template per id, as the UI root of a scene holds it.</summary>
        protected static DialogManager Dialogs(params string[] ids) { return Dialogs(null, ids); }

        /// <summary>Dialogs whose prefab also carries what decorate adds (a dialog's own script).</summary>
        protected static DialogManager Dialogs(System.Action<Dialog> decorate, params string[] ids)
        {
            return Make<DialogManager>("DialogManager", m =>
            {
                m.parent = m.transform;
                foreach (var id in ids) m.templates.Add(new DialogTemplateHolder { dialogID = id, dialogPrefab = DialogPrefab(decorate) });
            });
        }

        /// <summary>The dialog of that id, shown or not.</summary>
        protected static Dialog DialogOf(string id)
        {
            foreach (var d in Object.FindObjectsOfType<Dialog>())
                if (d.ID == id) return d;
            return null;
        }

        /// <summary>The scene's fader, resting (no fade running).</summary>
        protected static SceneFadeInOut Fader()
        {
            return Make<SceneFadeInOut>("SceneFadeInOut", f =>
            {
                f.state = SceneFadeInOut.State.None;
                f.uiFader = Child<UIFader>(f, "Fader");
                f.uiFader.panel = f.uiFader.gameObject.AddComponent<UIPanel>();
                f.uiFader.fadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
                f.uiFader.fadeOutCurve = AnimationCurve.Linear(0, 1, 1, 0);
                f.UILoadScenePrefabs = new GameObject[0];
                f.UIHideOnPause = new GameObject[0];
                f.UIShowOnTransition = new GameObject[0];
            });
        }

        /// <summary>The web API manager, pointed at the server stand-in as the scene sets it.</summary>
        protected static AzureWebAppApiManager Api(GameServer.Server server)
        {
            var go = new GameObject("AzureWebAppApiManager");
            go.SetActive(false);
            var api = go.AddComponent<AzureWebAppApiManager>();
            Host.FirstScene.SetField(api, "apiBaseUrl", server.ApiBaseUrl);
            go.SetActive(true);
            return api;
        }

        /// <summary>The dialog of that id as it shows now (null when it is hidden).</summary>
        protected static Dialog Shown(string id)
        {
            foreach (var d in DialogManager.Singleton.getDialogs())
                if (d && d.ID == id && !d.IsHidden()) return d;
            return null;
        }
    }
}
