using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SkipDeliveryTests : UpgradeTest
    {
        // DELAY-2: an ordered part announces its delivery; while it runs the upgrade button offers to skip it for gold
        // (120 s a gold, at least 1): the gold is taken, the delivery completes and the part is installed at once.
        [Theory]
        [InlineData(660, "[G] 5", 7, 2)]
        [InlineData(100, "[G] 1", 7, 6)]
        public void ARunningDeliveryIsSkippedForGoldByTheTimeLeft(int deliverySeconds, string skipLabel, int gold, int goldAfter)
        {
            BuildUpgradeScreen();
            var skipDialog = Make<ShowSkipUpgradeDelayDialog>("ShowSkipUpgradeDelayDialog", d => d.dialog = new UIShowDialogEvent { ID = "skip_upgrade_delay" });
            delays.componentUpgradeDelays = Enumerable.Repeat((ObscuredInt)deliverySeconds, 4).ToList();
            player.cash = 1000;
            player.gold = gold;
            Record<UIShowDialogEvent>();
            Record<RealTimeDelayComplitedEvent>();
            Record<RefreshUpgradeUIEvent>();

            UICamera.Click(upgradeButton.gameObject);
            EngineDriver.Frame();
            var announced = raised.OfType<UIShowDialogEvent>().Single(e => e.ID == "skip_upgrade_delay");
            Assert.Equal("ENGINE engine_2 PARTS DELIVERY IN PROGRESS", announced.text);
            Assert.Equal(skipLabel, upgradeButton.skipDelayPrice.text);
            Assert.Equal("SKIP DELIVERY COST", upgradeButton.buttonText.text);
            Assert.Empty(raised.OfType<RealTimeDelayComplitedEvent>());

            raised.Clear();
            UICamera.Click(upgradeButton.gameObject);

            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            Assert.Equal("engine_2", Assert.Single(raised.OfType<RealTimeDelayComplitedEvent>()).sender.ID);
            Assert.NotEmpty(raised.OfType<RefreshUpgradeUIEvent>());
            Assert.True(player.car.componentList.groups[0].components[1].isUpgraded);
            Assert.DoesNotContain("engine_2", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", ""));
            Assert.False(upgradeButton.deliveryInProgress);
        }
    }

    public class FirstCarTutorialTests : GarageTest
    {
        const string TopSpeed = "11692_Tier_1_Max_Speed_001";
        ResearchTopicTree carTree, upgradeTree;

        static string Bubble { get { return TutorialDialogV2.Singleton.label.text; } }

        /// <summary>Frames until the tutorial shows its next bubble.</summary>
        static void NextBubble() { Assert.True(EngineDriver.RunUntil(() => TutorialDialogV2.Singleton.enabled, 10)); }

        ResearchTopic TopSpeedTopic { get { return upgradeTree.windows[0].researchTopic; } }

        /// <summary>The tutorial's first car to buy: its top-speed part waits on the tutorial's research topic.</summary>
        PlayerCarPattern Cruiser()
        {
            var carTopic = Topic("car_cruiser", 0, ResearchTopic.TopicType.Car);
            var speedTopic = Topic(TopSpeed, 30, category: "Engine");
            carTree = ScriptableObject.CreateInstance<ResearchTopicTree>();
            upgradeTree = ScriptableObject.CreateInstance<ResearchTopicTree>();
            carTree.windows.Add(new ResearchTopicNode(carTree) { ID = 1, researchTopic = carTopic, subTree = upgradeTree, parents = { -1 } });
            upgradeTree.windows.Add(new ResearchTopicNode(upgradeTree) { ID = 1, researchTopic = speedTopic, parents = { -1 } });
            carTopic.parentTree = carTree; carTopic.parentResearchTopicNodeID = 1;
            speedTopic.parentTree = upgradeTree; speedTopic.parentResearchTopicNodeID = 0;
            var stock = Part(0, 20f, upgraded: true);
            stock.isDefault = true;
            return Pattern("", "Cruiser", Car.Tier.T1, cash: 4500, topic: carTopic, engine: new[] { stock, Part(1000, 30f, speedTopic) });
        }

        /// <summary>The dialogs the scene keeps (made before the garage loads, kept across scenes): the upgrade-research
        /// result, whose Go button ("button_go") is a tutorial step.</summary>
        static void DialogTemplates()
        {
            var prefab = DialogPrefab(d =>
            {
                d.gameObject.name = "Anchor_Dialog_Upgrade_Research_Complete";
                d.buttonGo.name = "button_go";
                d.buttonGo.tag = "TutorialStep";
                d.buttonGo.AddComponent<TutorialClickButtonUiStep>().enabled = false;
            });
            Make<DialogManager>("DialogManager", m =>
            {
                m.parent = m.transform;
                m.templates.Add(new DialogTemplateHolder { dialogID = "upgrade_research_complete", dialogPrefab = prefab });
            });
        }

        /// <summary>The upgrade screen's mini research tree, made from its "Tree_Item" prefab.</summary>
        static MiniUIResearchTreeView MiniTree()
        {
            var prefabs = new GameObject("TreePrefabs");
            prefabs.SetActive(false);
            var item = new GameObject("Tree_Item");
            item.transform.SetParent(prefabs.transform, false);
            var t = item.AddComponent<MiniUITopicItem>();
            UISprite Sprite(string n) { var s = new GameObject(n).AddComponent<UISprite>(); s.transform.SetParent(item.transform, false); return s; }
            UIButton Button(string n) { var b = new GameObject(n).AddComponent<UIButton>(); b.transform.SetParent(item.transform, false); return b; }
            UILabel Text(string n) { var l = new GameObject(n).AddComponent<UILabel>(); l.transform.SetParent(item.transform, false); return l; }
            t.BG_Car = Sprite("BG_Car"); t.BG_Upgrade = Sprite("BG_Upgrade"); t.BG_Active = Sprite("BG_Active"); t.border = Sprite("Border");
            t.lockButton = Button("Lock"); t.useButton = Button("Use"); t.upgradesButton = Button("Upgrades"); t.checkButton = Button("Check");
            t.checkMarkIcon = Sprite("CheckMark"); t.icon_sprite = Sprite("Icon"); t.pointsProgresBar = Sprite("Progress");
            t.pointsProgressBarBaground = Sprite("ProgressBg");
            t.lbName = Text("Name"); t.lbTier = Text("Tier"); t.lbPoints = Text("Points");
            t.iconAtlases = new UIAtlas[0];
            t.outputs = new System.Collections.Generic.List<MiniUITopicItem>();
            var arrow = new GameObject("Arrow");
            arrow.transform.SetParent(prefabs.transform, false);
            arrow.AddComponent<UITopicItemArrow>();
            return Make<MiniUIResearchTreeView>("MiniTree", v =>
            {
                v.panel = new GameObject("Panel");
                v.container = new GameObject("Container");
                v.topicItemPrefab = item;
                v.topicItemArrowPrefab = arrow;
            });
        }

        // TUT-3: in the garage the tutorial gives 10000 cash, opens the dealer at the Cruiser, takes the "Tutorial"
        // car back, points at the top-speed research; once it is researched and its result confirmed, the tutorial
        // moves on to Multiplayer and queues the "create profile" dialog.
        [Fact]
        public void FirstCarTutorialBuysTheCruiserResearchesTopSpeedAndMovesToMultiplayer()
        {
            PlayerLocalData.CurrentTutorial = Player.Tutorials.PurchaseAndResearch;
            DialogTemplates();
            BuildGarage(CarDealerManager.Show.Dealer, Pattern("", "Tutorial", Car.Tier.T1), Cruiser());
            Make<ResearchManager>("ResearchManager", r =>
            {
                r.trees = new System.Collections.Generic.List<ResearchTopicTree> { carTree };
                r.carUpgradeResearchCompletedDialog = new UIShowDialogEvent { ID = "upgrade_research_complete", buttonGoEnabled = true };
                r.carResearchCompletedDialog = new UIShowDialogEvent { ID = "car_research_complete" };
            });
            PlayerLocalData.ResearchPoints = 100;
            Scene.Bubble();
            var map = Scene.Add<MGMapContainer>("Map", m =>
            {
                m.container = Scene.Add<UIPanel>("Panel", null, m.transform);
                m.content = Scene.Object("Content", m.transform).transform;
            });
            var multiplayer = Scene.Add<MultiplayerTutorialManager>("MultiplayerTutorial", t =>
            {
                t.blinking = Scene.Object("Blink");
                t.dialogs = Scene.Dialogs("Tap multiplayer", "Ready for street racing", "Earn cash", "Start a race");
            });
            var dealerButton = Make<TutorialClickButtonUiStep>("DealerButton", b => b.uiWidgets.Add(new TutorialClickButtonUiStep.TargetWidget { widget = Label("DealerLabel") }));
            dealerButton.enabled = false;
            var dialogs = Scene.Dialogs(Enumerable.Range(0, 18).Select(i => "bubble " + i).ToArray());
            dialogs[1].targetButton.button = dealerButton;
            var tutorial = Make<PurchaseResearchTutorialManager>("PurchaseResearchTutorial", t =>
            {
                t.mgMapContainer = map;
                t.multiplayerTutorial = multiplayer;
                t.dialogs = dialogs;
            });
            var tree = MiniTree();
            Record<UIShowDialogEvent>();
            NextBubble();
            Assert.Equal("bubble 0", Bubble);
            Assert.True(map.disableScrolling);

            Scene.TapBubble();
            NextBubble();
            Assert.Equal(10000, PlayerLocalData.Cash);
            Assert.Equal("bubble 1", Bubble);
            Assert.Equal(Color.white, dealerButton.uiWidgets[0].widget.color);

            // The dealer button, not the bubble, moves on: the dealer shows the Cruiser.
            Scene.TapBubble();
            Assert.True(TutorialDialogV2.Singleton.enabled);
            UICamera.Click(dealerButton.gameObject);
            NextBubble();
            Assert.Equal("bubble 2", Bubble);
            Assert.Equal("CRUISER", carNameLabel.text);
            Assert.False(SwipeSelector.active);

            Scene.TapBubble();
            NextBubble();
            Assert.Equal("bubble 3", Bubble);
            Assert.DoesNotContain("Tutorial", SavedCell(PlayerCarCollection.PURCHASED_CARS_TABLE_NAME, PlayerCarCollection.PURCHASED_CARS_TABLE_FIELD_NAME));
            Assert.Null(dealer.getCarByName("Tutorial"));

            // Bubbles 4 to 7, then "hold to research" (bubble 10).
            foreach (var text in new[] { "bubble 4", "bubble 5", "bubble 6", "bubble 7", "bubble 10" })
            {
                Scene.TapBubble();
                NextBubble();
                Assert.Equal(text, Bubble);
            }

            // The upgrade screen shows the mini tree: its top-speed tile becomes the step the next bubble points at.
            tree.show(carTree, "Engine"); // a tree shown before: its tile is taken again for the top speed
            tree.show(upgradeTree, "Engine");
            EngineDriver.Frame();
            var tile = GameObject.Find("Tree_Item(Clone)").GetComponent<MiniUITopicItem>();
            Scene.TapBubble();
            NextBubble();
            Assert.Equal("bubble 11", Bubble);
            Assert.True(tile.GetComponent<TutorialClickButtonUiStep>().enabled);

            // Holding "use" researches it; the result dialog's Go button is the next step.
            UICamera.Press(tile.useButton.gameObject, true);
            Assert.True(EngineDriver.RunUntil(() => TopSpeedTopic.isResearched, 300));
            UICamera.Press(tile.useButton.gameObject, false);
            NextBubble();
            Assert.Equal("bubble 12", Bubble);
            Assert.Contains(raised.OfType<UIShowDialogEvent>(), e => e.ID == "upgrade_research_complete");

            UICamera.Click(GameObject.Find("button_go"));
            foreach (var text in new[] { "bubble 13", "bubble 14", "bubble 15", "bubble 16", "bubble 17" })
            {
                NextBubble();
                Assert.Equal(text, Bubble);
                Scene.TapBubble();
            }
            EngineDriver.Frame();

            Assert.Equal(Player.Tutorials.Multiplayer, GameManager.Player.CurrentTutorial);
            Assert.Equal((int)Player.Tutorials.Multiplayer, ObscuredPrefs.GetInt("current_tutorial_state", 0));
            Assert.False(map.disableScrolling);
            Assert.True(multiplayer.active);
            Assert.Equal("create_profile", DialogStackManager.Singleton.stackList[0].ID);
        }
    }

    /// <summary>The first race's scene: the player's car, the HUD (nitro bar and button, stunt text, fader, joystick),
    /// the tutorial bubble, the red-arrow waypoint, the steering tutorials behind their switch and the opponent tutorial.</summary>
    public class FirstRaceTutorialTests : GameTest
    {
        Car car;
        TopPanel top;
        TargetPoint waypoint;
        Transform arrowSpot, nextArrowSpot;
        UIPanel nitroButton;
        GameObject nitroBar, breakables, destruction;
        SteeringJoystickTutorialManager steering;
        OpponentTutorialManager opponents;
        AITutorial opponent;
        readonly System.Collections.Generic.List<string> missionTexts = new System.Collections.Generic.List<string>();

        static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
        static T Widget<T>(string name, Transform parent = null) where T : Component { return Scene.Object(name, parent).AddComponent<T>(); }
        static Transform Spot(string name, Vector3 position) { var t = Scene.Object(name).transform; t.position = position; return t; }

        void BuildFirstRace()
        {
            Scene.Player(Player.Tutorials.OpponentTakedown);
            Scene.Add<GameManager>("GameManager", g => { g._interfaceSettings = new GameManager.InterfaceSettings(); g.fakeProfileImages = new Texture2D[0]; });
            Scene.Add<LevelManager>("LevelManager");
            Scene.Add<CameraManager>("CameraManager");
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

            var go = new GameObject("PlayerCar") { tag = "Player" };
            go.SetActive(false);
            Add<Rigidbody>(go);
            Add<BoxCollider>(go);
            var vehicle = Add<EVP.VehicleController>(go);
            vehicle.maxSpeed = 20f; vehicle.motorMax = 10f;
            car = Add<Car>(go);
            car.pattern = ScriptableObject.CreateInstance<PlayerCarPattern>();
            car.pattern.model = "Tutorial";
            car.pattern.carSkins = new CarSkin[0];
            Add<Nitro>(go).properties = new NitroProperties();
            Add<CruiseCamera>(go);
            Add<CBController>(go);
            Add<CruiseChaseController>(go);
            Add<DamageFeedbackController>(go).carPartsFeedback = new CarPartFeedback[0];
            var hyper = Add<HyperMode>(go);
            hyper.renderers = new MeshRenderer[0];
            hyper.particleSystem = new ParticleSystem[0];
            GameManager.Player.car = car;
            GameManager.Player.ignoreCarPattern = true;
            go.SetActive(true);

            Scene.Bubble();
            Scene.Add<UIFader>("Fader", f =>
            {
                f.panel = Add<UIPanel>(f.gameObject);
                f.fadeInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                f.fadeOutCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            });
            top = Scene.Add<TopPanel>("TopPanel", t =>
            {
                t.settings.ui.level = new TopPanel.UILevel { label = Widget<UILabel>("Level"), progressBar = Widget<UISprite>("NitroBar") };
                t.settings.ui.trackingTargetParent = Scene.Object("TrackingTargets");
            });
            Scene.Add<StuntXp>("StuntXp", x => { x.label = Widget<UILabel>("Stunt"); x.xpLabel = Widget<UILabel>("StuntXpLabel"); });
            Scene.Add<XpPowerups>("XpPowerups", x => { x.label = Widget<UILabel>("Message"); x.scaling = Widget<UIPanel>("Scaling"); });
            destruction = Scene.Add<DestructionBar>("DestructionBar", d => { d.bar = Widget<UISprite>("Bar"); d.hyper = Widget<UISprite>("Hyper"); }).gameObject;
            Scene.Add<Joystick>("Joystick", j =>
            {
                Add<UIPanel>(j.gameObject);
                j.sliderSettings.area = Scene.Object("SliderArea", j.transform);
                j.sliderSettings.handle = Scene.Object("SliderHandle", j.transform);
                j.stickSettings.area = Scene.Object("StickArea", j.transform);
                j.stickSettings.handle = Scene.Object("StickHandle", j.transform);
            });

            // The nitro button: pressing it fires the car's nitro.
            var button = Scene.Object("NitroButton");
            button.SetActive(false);
            nitroButton = Add<UIPanel>(button);
            Add<UIButton>(button);
            Add<UISprite>(button);
            Add<NGUIButtonAction>(button).onReleaseActions = new global::Action[] { Add<StartNitroAction>(button) };
            button.SetActive(true);
            nitroBar = Scene.Object("NitroProgressBar");
            var gauge = Widget<UISprite>("NitroGauge").gameObject;
            gauge.SetActive(false);
            Add<NitroRadialProgressbarAction>(gauge);
            gauge.SetActive(true);
            var arrowForNitro = Scene.Object("NitroArrow", Scene.Object("NitroArrowHolder").transform, false);

            // The red arrow: a route target with its screen-edge arrow, telling the tutorials when the car drives in.
            var prefabs = Scene.Object("Prefabs", null, false);
            var arrowPrefab = Scene.Object("TrackingTarget", prefabs.transform);
            var tracking = Add<TrackingTarget>(arrowPrefab);
            tracking.arrow = Widget<UISprite>("Arrow", arrowPrefab.transform).gameObject;
            tracking.texture = Scene.Object("Texture", arrowPrefab.transform).transform;
            Add<UIPanel>(tracking.texture.gameObject);
            Add<UISprite>(tracking.texture.gameObject);
            var uiCamera = Scene.Object("UICamera").AddComponent<Camera>();
            uiCamera.enabled = false;
            var target = Scene.Object("Waypoint");
            target.SetActive(false);
            waypoint = Add<TargetPoint>(target);
            waypoint._UICamera = uiCamera;
            waypoint.hideArrow = TrackingTarget.HideType.InRadius;
            waypoint.trackingTargetPrefab = arrowPrefab;
            Add<SphereCollider>(target);
            Add<OnTriggerEnterSender>(target);
            target.SetActive(true);
            arrowSpot = Spot("ArrowAfterSteering", new Vector3(0f, 0f, 200f));
            nextArrowSpot = Spot("NextArrow", new Vector3(0f, 0f, 600f));

            // The steering tutorials: joystick or tap steering, as the player chose.
            var steerRight = Widget<UISprite>("SteerRight");
            steerRight.transform.rotation = Quaternion.Euler(0f, 0f, -90f) * Quaternion.Euler(0f, 90f, 0f);
            var dialogs = Scene.Dialogs("Hold the stick", "Steer right", "Head to the arrow", "", "", "", "Become a street racer");
            steering = Scene.Add<SteeringJoystickTutorialManager>("SteeringJoystickTutorial", t =>
            {
                t.steerRight = steerRight; t.steerRight2 = Widget<UISprite>("SteerRight2"); t.steerLeft = Widget<UISprite>("SteerLeft");
                t.waypoint = waypoint;
                t.waypointSpawnPoints = new[] { nextArrowSpot };
                t.waypointSpawnPointAfterSteering = arrowSpot;
                t.nitroButton = nitroButton;
                t.arrowForNitro = arrowForNitro;
                t.nitroprogressbar = nitroBar;
                t.dialogs = dialogs;
            });
            steering.gameObject.SetActive(false);
            var tap = Scene.Add<SteeringTutorialManager>("SteeringTutorial");
            tap.gameObject.SetActive(false);
            Scene.Add<InputJoystickCBSwitcher>("InputSwitcher", s => { s.steeringJoystickTutorialManager = steering; s.steeringTutorialManager = tap; });

            // The opponent tutorial and what it brings in: breakables, the destruction bar, the opponent, the chasers.
            breakables = Scene.Object("Breakables");
            var rival = new GameObject("Opponent");
            rival.SetActive(false);
            Add<Rigidbody>(rival);
            Add<EVP.VehicleController>(rival);
            Add<HealthController>(rival);
            Add<DamageFeedbackController>(rival).carPartsFeedback = new CarPartFeedback[0];
            opponent = Add<AITutorial>(rival);
            opponent.carDoors = new System.Collections.Generic.List<CarDoorLock>();
            opponent.lossOfControl = new AITutorial.LossOfControl();
            opponent.brake = new AITutorial.BrakeControl();
            opponent.speedBasedOnDistance = new AITutorial.SpeedBasedOnDistance();
            opponents = Scene.Add<OpponentTutorialManager>("OpponentTutorial", o =>
            {
                o.destructionbar = destruction;
                o.opponent = opponent;
                o.breakables = breakables;
                o.start = Scene.Object("StartHint").transform;
                o.waypoint = waypoint;
                o.waypointSpawnPoints = new[] { nextArrowSpot };
                o.dialogs = Scene.Dialogs("Smash things", "", "Take down the opponent", "Heads up: cops", "Well done");
            });
            var road = Scene.Add<StraightPoints>("Road", w => w.points = new System.Collections.Generic.List<Vector3> { new Vector3(0f, 0f, 100f), new Vector3(0f, 0f, 300f) });
            Scene.Add<SpawnPointManager>("SpawnPoints", m => m.spawnPoints = new System.Collections.Generic.List<SpawnPointManager.SpawnPoint>
            {
                new SpawnPointManager.SpawnPoint { position = new Vector3(0f, 0f, 100f), direction = Vector3.forward, parent = road },
            });
            Scene.Add<ChaseSpawnManager>("ChaseSpawnManager", c => c.prefabs = new System.Collections.Generic.List<GameObject>());
            Events.instance.AddListener<MissionTextEvent>(e => missionTexts.Add(e.text));
        }

        void DriveTo(Vector3 position, float yaw)
        {
            car.transform.position = position;
            car.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            EngineDriver.Frame();
        }

        // TUT-1: the welcome bubble, then the joystick lesson: drive off, steer right, left and straight, drive into the
        // red arrow, fill the nitro, reach the next arrow in slow motion, fire the nitro; then the screen fades and the
        // opponent tutorial takes over.
        [Fact]
        public void FirstRaceTeachesSteeringTheArrowAndNitro()
        {
            BuildFirstRace();
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.True(steering.gameObject.activeSelf);
            Assert.False(nitroButton.enabled);
            Assert.False(nitroBar.activeSelf);
            Assert.Equal("Become a street racer", TutorialDialogV2.Singleton.label.text);

            Scene.TapBubble();
            EngineDriver.Frame();
            Assert.Equal("Hold the stick", TutorialDialogV2.Singleton.label.text);
            DriveTo(new Vector3(0f, 0f, 70f), 0f);
            EngineDriver.Frame();
            Assert.Equal("Steer right", TutorialDialogV2.Singleton.label.text);
            DriveTo(car.transform.position, 85f);
            DriveTo(car.transform.position, 265f);
            DriveTo(car.transform.position, 0f);
            EngineDriver.Frame();
            Assert.Equal("Head towards the red arrow.", missionTexts.Last());
            Assert.True(waypoint.gameObject.activeSelf);
            Assert.Equal(arrowSpot.position, waypoint.transform.position);

            waypoint.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
            EngineDriver.RunFor(0.5f);
            Assert.True(nitroBar.activeSelf);
            Assert.Equal(1f, top.nitroProgressBar);
            Assert.Equal("Get to the next red arrow.", missionTexts.Last());
            Assert.Equal(nextArrowSpot.position, waypoint.transform.position);

            DriveTo(nextArrowSpot.position - new Vector3(0f, 0f, 50f), 0f);
            EngineDriver.RunFor(0.3f);
            Assert.Equal("Press the nitro button", missionTexts.Last());
            Assert.True(nitroButton.enabled);
            Assert.True(Time.timeScale < 1f);

            UICamera.Click(nitroButton.gameObject);
            Assert.True(car.nitro.isOn);
            Assert.True(EngineDriver.RunUntil(() => Time.timeScale == 1f, 100));
            Assert.True(EngineDriver.RunUntil(() => opponents.stepIndex == 13, 2000));
            Assert.Equal(Vector3.zero, car.transform.position);
            Assert.False(GameManager.Player.isControleOn);
        }

        // TUT-1: after the steering lesson the screen fades back in on the streets: smash things to fill the
        // destruction bar (hyper mode held), an opponent appears ahead; once it is wrecked the cops are let loose,
        // and the mission result's last bubble moves the tutorial on to Prison Escape.
        [Fact]
        public void AfterTheLessonAnOpponentIsTakenDownAndTheTutorialMovesToPrisonEscape()
        {
            BuildFirstRace();
            EngineDriver.Frame();
            steering.gameObject.SetActive(false);  // the lesson is over: it hands over at step 13
            opponents.stepIndex = 13;
            Assert.True(EngineDriver.RunUntil(() => TutorialDialogV2.Singleton.enabled, 300));
            Assert.Equal("Smash things", TutorialDialogV2.Singleton.label.text);
            Assert.True(breakables.activeSelf);
            Assert.True(destruction.activeSelf);
            Assert.True(GameManager.Player.isControleOn);

            Scene.TapBubble();
            Joystick.Singleton._tapDown = true;  // a finger on the stick: the car drives
            EngineDriver.Frame();
            Joystick.Singleton._tapDown = false;
            top.DestructionPointsDisplay = 100;
            EngineDriver.Frame();
            Assert.True(car.hyperMode.holdTimer);
            Assert.False(opponent.gameObject.activeSelf);

            EngineDriver.RunFor(3.2f);
            Assert.Equal("Take down the opponent", TutorialDialogV2.Singleton.label.text);
            Assert.True(opponent.gameObject.activeSelf);
            Assert.Equal(new Vector3(0f, 0f, 100f), opponent.transform.position);
            Assert.Same(opponent.transform, waypoint.trackingTarget.target);
            Assert.False(ChaseSpawnManager.Singleton.forceSpawn);

            Scene.TapBubble();
            opponent.GetComponent<DamageFeedbackController>().OnDeath();  // the opponent is wrecked
            Assert.False(car.hyperMode.holdTimer);
            EngineDriver.RunFor(3.2f);
            Assert.Equal("Heads up: cops", TutorialDialogV2.Singleton.label.text);
            Assert.True(ChaseSpawnManager.Singleton.forceSpawn);

            Scene.TapBubble();
            Events.instance.Raise(new MissionResultUIShownEvent(true));
            Events.instance.Raise(new MissionResultUIAnimationFinishedEvent());
            EngineDriver.Frame();
            Assert.Equal("Well done", TutorialDialogV2.Singleton.label.text);
            Assert.Equal(Player.Tutorials.OpponentTakedown, GameManager.Player.CurrentTutorial);
            Scene.TapBubble();
            EngineDriver.Frame();
            Assert.Equal((int)Player.Tutorials.PrisonEscape, ObscuredPrefs.GetInt("current_tutorial_state", 0));
        }
    }
}
