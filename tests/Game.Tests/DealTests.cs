using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Trafficking deals: offered at a deal point, shown, started, closed (MISSION-6); their objectives (MISSION-7);
    // the street challenge of a city drive (CHASE-2).
    public class DealTests : GameTest, IDisposable
    {
        /// <summary>A city scene with deals: the mission scene's objects, the deal screens, the trafficking manager with its
        /// three objective controllers, and a deal point 50 m ahead of the player's car.</summary>
        class City
        {
            public MissionScene s;
            public TraffickingManager manager;
            public DealUI offer;
            public MissionCompleteUI complete;
            public MissionFailedUI failed;
            public DealSpawnPoint point;
            public GameObject Player => s.carObject;
        }

        public DealTests()
        {
            // the deal and its state outlive a scene (the garage reads them): a fresh start of the app has none
            TraffickingManager.Deal = null;
            TraffickingManager.state = TraffickingManager.State.NoDeal;
        }

        void IDisposable.Dispose()
        {
            TraffickingManager.Deal = null;
            TraffickingManager.state = TraffickingManager.State.NoDeal;
            Dispose();
        }

        static GameObject Child(Component parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.SetActive(active);
            return go;
        }

        static UILabel Label(Component parent, string name) { return Child(parent, name).AddComponent<UILabel>(); }

        /// <summary>A screen of the scene's UI, hidden until the game shows it.</summary>
        static T Screen<T>(string name, Action<T> set) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            Child(c, "Panel").AddComponent<UIPanel>();
            set(c);
            return c;
        }

        /// <summary>A deal paying 1200 for an investment of 300, with a minute on the clock.</summary>
        static TraffickingDeal Deal(Action<TraffickingDeal> set = null)
        {
            var d = new TraffickingDeal { investment = 300, payout = 1200, withTime = true, time = 60f };
            d.offer.title = "Pick up the goods"; d.offer.description = "Two parcels wait in the city.";
            d.completed.title = "Goods delivered"; d.completed.description = "The buyer paid."; d.completed.picture = "buyer";
            d.failed.title = "Too late"; d.failed.description = "The buyer left.";
            set?.Invoke(d);
            return d;
        }

        /// <summary>The arrow prefab that points at a deal's target: its arrow sprite and its panel.</summary>
        static GameObject ArrowPrefab()
        {
            var go = Traffic.Asset("TrackingArrow");
            var arrow = new GameObject("Arrow"); arrow.transform.parent = go.transform; arrow.AddComponent<UISprite>();
            var texture = new GameObject("Texture"); texture.transform.parent = go.transform; texture.AddComponent<UIPanel>();
            var t = go.AddComponent<TrackingTarget>();
            t.arrow = arrow; t.texture = texture.transform;
            return go;
        }

        /// <summary>The city: `parts` adds what the deals need under the manager (pick-ups) before the scene starts.</summary>
        static City Build(TraffickingDeal deal, Action<MissionScene> before = null, Action<TraffickingManager> parts = null)
        {
            var c = new City();
            c.s = MissionScene.Build("City", "Free Ride", before);
            c.s.topPanel.settings.ui.trackingTargetParent = new GameObject("TrackingTargets");
            MissionScene.Make<UICamera>("UICamera");
            c.offer = Screen<DealUI>("DealUI", d =>
            {
                d.btnDeal = Child(d, "Deal"); d.btnDecline = Child(d, "Decline"); d.canDecline = true;
                d.title = Label(d, "Title"); d.payout = Label(d, "Payout"); d.investment = Label(d, "Investment");
                d.description = Label(d, "Description");
            });
            c.complete = Screen<MissionCompleteUI>("MissionCompleteUI", m =>
            {
                m.btnDeal = Child(m, "Continue"); m.payout = Label(m, "Payout"); m.title = Label(m, "Title");
                m.description = Label(m, "Description"); m.picture = Child(m, "Picture").AddComponent<UISprite>();
            });
            c.failed = Screen<MissionFailedUI>("MissionFailedUI", m =>
            {
                m.btnDeal = Child(m, "ToGarage"); m.btnRestart = Child(m, "Restart"); m.title = Label(m, "Title");
                m.description = Label(m, "Description"); m.picture = Child(m, "Picture").AddComponent<UISprite>();
                m.defaultTitle = "Deal failed"; m.defaultDescription = "The goods are gone.";
            });

            var go = new GameObject("TraffickingManager");
            go.SetActive(false);
            // the objective controllers sit beside the manager (their order on the object is the scene's, not fixed)
            go.AddComponent<MissionPickUpController>();
            go.AddComponent<MissionChaseController>();
            go.AddComponent<MissionObjectiveController>();
            c.manager = go.AddComponent<TraffickingManager>();
            c.manager.dealUI = c.offer;
            c.manager.missionCompleteUI = c.complete;
            c.manager.missionFailedUI = c.failed;
            c.manager.trackingDropoffPointPrefab = ArrowPrefab();
            parts?.Invoke(c.manager);
            go.SetActive(true);

            c.point = MissionScene.Make<DealSpawnPoint>("DealPoint", p =>
            {
                p.transform.position = new Vector3(0f, 0f, 50f);
                p.triggerRadius = 5f;
                p.deals.Add(deal);
            });
            EngineDriver.Frame();
            return c;
        }

        /// <summary>Goods to pick up, under the manager as the scene holds them.</summary>
        static MissionPickUpTrigger[] PickUps(TraffickingManager manager, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var go = new GameObject("PickUp" + i);
                go.transform.parent = manager.transform;
                go.transform.position = new Vector3(20f * i, 0f, 150f);
                go.AddComponent<SphereCollider>();
                return go.AddComponent<MissionPickUpTrigger>();
            }).ToArray();
        }

        /// <summary>The player drives to the deal point until the offer shows.</summary>
        static void DriveToThePoint(City c)
        {
            Traffic.Drive(c.s, 45f);
            Assert.True(c.offer.gameObject.activeSelf);
            EngineDriver.Frame();   // the screen's first frame: its buttons listen from then on
        }

        static void Accept(City c)
        {
            UICamera.Click(c.offer.btnDeal);
            Assert.Equal(TraffickingManager.State.ChaseInProgress, TraffickingManager.state);
        }

        // ---------- MISSION-6: take a deal and close it ----------

        // MISSION-6: nothing is offered on the way; inside the point's radius the deal screen shows the deal's terms and the
        // game slows to a pause; taking the deal resumes the game and starts the pick-ups with the clock; picking up the goods
        // pays out on the completion screen; closing it lets the next deal be offered.
        [Fact]
        public void DealOfferedAtItsPointIsTakenAndClosedWithThePayout()
        {
            MissionPickUpTrigger[] goods = null;
            var c = Build(Deal(d => d.pickUp.count = 2), parts: m => goods = PickUps(m, 2));
            c.point.deals[0].pickUp.pickUpTriggers = goods;
            Assert.All(goods, g => Assert.False(g.gameObject.activeSelf));

            Traffic.Drive(c.s, 40f);
            Assert.False(c.offer.gameObject.activeSelf);
            Traffic.Drive(c.s, 5f);
            Assert.True(c.offer.gameObject.activeSelf);
            Assert.Equal(TraffickingManager.State.DealOffered, TraffickingManager.state);
            Assert.Equal(("PICK UP THE GOODS", "Two parcels wait in the city."), (c.offer.title.text, c.offer.description.text));
            Assert.Equal(("$300,-", "$1200,-"), (c.offer.investment.text, c.offer.payout.text));
            Assert.True(GameManager.Pause.getState());
            EngineDriver.RunFor(2f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Null(TraffickingManager.Deal);

            Accept(c);
            Assert.False(GameManager.Pause.getState());
            Assert.Same(c.point.deals[0], TraffickingManager.Deal);
            Assert.All(goods, g => Assert.True(g.gameObject.activeSelf));
            Assert.True(c.s.timer.isActive);
            Assert.True(EngineDriver.RunUntil(() => !c.offer.gameObject.activeSelf && Time.timeScale == 1f));

            MissionScene.Enter(goods[0], c.s.CarCollider);
            Assert.False(goods[0].gameObject.activeSelf);
            Assert.False(c.complete.gameObject.activeSelf);
            MissionScene.Enter(goods[1], c.s.CarCollider);
            Assert.True(c.complete.gameObject.activeSelf);
            Assert.Equal("$1200,-", c.complete.payout.text);
            Assert.Equal("GOODS DELIVERED", c.complete.title.text);
            Assert.Equal("buyer", c.complete.picture.spriteName);
            Assert.Equal(1200, GameManager.Player.cash);
            Assert.True(GameManager.Pause.getState());
            Assert.False(c.s.timer.isActive);
            Assert.Equal(TraffickingManager.State.DealCompleted, TraffickingManager.state);
            EngineDriver.RunFor(1f);
            Assert.False(c.offer.gameObject.activeSelf);

            UICamera.Click(c.complete.btnDeal);
            Assert.False(c.complete.gameObject.activeSelf);
            Assert.False(GameManager.Pause.getState());
            Assert.Equal(TraffickingManager.State.NoDeal, TraffickingManager.state);
            Assert.Empty(c.s.exceptions);
        }

        // MISSION-6: a declined deal resumes the game and starts nothing; it is not offered again while the car stays at the
        // point, only once the car has left and comes back, and then it opens visible and can be taken.
        [Fact]
        public void DeclinedDealComesBackOnlyAfterThePlayerLeftThePoint()
        {
            var c = Build(Deal(d => d.pickUp.count = 1), parts: m => PickUps(m, 1));
            DriveToThePoint(c);

            UICamera.Click(c.offer.btnDecline);
            Assert.False(GameManager.Pause.getState());
            Assert.Equal(TraffickingManager.State.NoDeal, TraffickingManager.state);
            Assert.Null(TraffickingManager.Deal);
            Assert.True(EngineDriver.RunUntil(() => !c.offer.gameObject.activeSelf));
            EngineDriver.RunFor(2f);
            Assert.False(c.offer.gameObject.activeSelf);

            c.Player.transform.position = new Vector3(0f, 0f, 60f);
            EngineDriver.Frame();
            c.Player.transform.position = new Vector3(0f, 0f, 48f);
            EngineDriver.Frame();
            Assert.True(c.offer.gameObject.activeSelf);
            Assert.Equal(TraffickingManager.State.DealOffered, TraffickingManager.state);
            EngineDriver.RunFor(1f);
            Assert.Equal(1f, c.offer.GetComponentInChildren<UIPanel>().alpha);
            Accept(c);
            Assert.False(GameManager.Pause.getState());
            Assert.Empty(c.s.exceptions);
        }

        // MISSION-6: a deal left on offer (the player leaves the city with its screen open) is offered again in the next city.
        [Fact]
        public void DealLeftOnOfferIsOfferedAgainWhenTheCityIsEnteredAgain()
        {
            DriveToThePoint(Build(Deal(d => d.pickUp.count = 1), parts: m => PickUps(m, 1)));
            Application.LoadLevel("garage");
            EngineDriver.Frame();

            var c = Build(Deal(d => d.pickUp.count = 1), parts: m => PickUps(m, 1));
            Traffic.Drive(c.s, 45f);
            Assert.True(c.offer.gameObject.activeSelf);
            Assert.Equal(TraffickingManager.State.DealOffered, TraffickingManager.state);
            Assert.Empty(c.s.exceptions);
        }

        // MISSION-6: the auto-start deal screen counts down from the manager's start time and takes the deal by itself.
        [Fact]
        public void AutoDealScreenCountsDownAndStartsTheDeal()
        {
            City c = null;
            c = Build(Deal(d => d.pickUp.count = 1), parts: m =>
            {
                PickUps(m, 1);
                m.RaceStartTime = 3f;
                var auto = Screen<DealUIAuto>("DealUIAuto", d =>
                {
                    d.btnDeal = Child(d, "Deal"); d.btnDecline = Child(d, "Decline");
                    d.timerLabel = Label(d, "Timer");
                    d.title = Label(d, "Title"); d.description = Label(d, "Description");
                    d.payout = Label(d, "Payout"); d.investment = Label(d, "Investment");
                });
                m.dealUI = auto;
            });
            var screen = (DealUIAuto)c.manager.dealUI;
            Traffic.Drive(c.s, 45f);
            Assert.True(screen.gameObject.activeSelf);
            EngineDriver.Frame();
            Assert.Equal("STARTS IN 0:2", screen.timerLabel.text);
            Assert.Equal(TraffickingManager.State.DealOffered, TraffickingManager.state);

            Assert.True(EngineDriver.RunUntil(() => !screen.gameObject.activeSelf, 200));
            Assert.Equal(TraffickingManager.State.ChaseInProgress, TraffickingManager.state);
            Assert.NotNull(TraffickingManager.Deal);
            Assert.Empty(c.s.exceptions);
        }

        // MISSION-6: a deal that failed (here: its clock ran out) shows the deal's own failure texts and takes the fine;
        // its screen leads to the garage, or restarts the same scene.
        [Theory]
        [InlineData(false, "garage")]
        [InlineData(true, "City")]
        public void FailedDealScreenLeadsToTheGarageOrRestarts(bool restart, string scene)
        {
            MissionPickUpTrigger[] goods = null;
            var c = Build(Deal(d => { d.pickUp.count = 1; d.time = 10f; }), parts: m => goods = PickUps(m, 1));
            c.point.deals[0].pickUp.pickUpTriggers = goods;
            GameManager.Player.cash = 1000;
            DriveToThePoint(c);
            Accept(c);
            EngineDriver.RunFor(5f);
            Assert.False(c.failed.gameObject.activeSelf);

            Assert.True(EngineDriver.RunUntil(() => c.failed.gameObject.activeSelf, 10 * 30));
            Assert.Equal("TOO LATE", c.failed.title.text);
            Assert.Equal("The buyer left.", c.failed.description.text);
            Assert.Equal(700, GameManager.Player.cash);
            Assert.False(goods[0].gameObject.activeSelf);
            Assert.Null(TraffickingManager.Deal);
            Assert.Equal(TraffickingManager.State.NoDeal, TraffickingManager.state);
            EngineDriver.Frame();

            UICamera.Click(restart ? c.failed.btnRestart : c.failed.btnDeal);
            // through the fader's loading scene; the failure screen, a scene object, is gone
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == scene && !c.failed), Application.loadedLevelName);
            Assert.Empty(c.s.exceptions);
        }

        /// <summary>The notification banner prefab: a big and a small line, each on its own bar.</summary>
        static GameObject BannerPrefab()
        {
            var go = Traffic.Asset("NotificationUI");
            UISprite Bar(string n) { var b = new GameObject(n); b.transform.parent = go.transform; return b.AddComponent<UISprite>(); }
            UILabel Line(string n) { var l = new GameObject(n); l.transform.parent = go.transform; return l.AddComponent<UILabel>(); }
            var ui = go.AddComponent<NotificationUI>();
            ui.bigNoty = Bar("Big"); ui.smallNoty = Bar("Small"); ui.bigNotyText = Line("BigText"); ui.smallNotyText = Line("SmallText");
            ui.notificationUITypes = new[] { new NotificationUI.NotificationUIType { name = "error", bigNotyTextColor = Color.red } };
            return go;
        }

        // MISSION-6: a deal still running when the player leaves the city (the car wrecked: the chase fades to the garage)
        // is failed in the garage: the "DEAL FAILED!" banner with the fine, and the cash is the server's less the investment.
        [Fact]
        public void DealLeftRunningIsFinedInTheGarageFromTheServersCash()
        {
            var server = StartServer();
            ObscuredPrefs.SetString("ServerUserKey", "me");
            var c = Build(Deal(d => d.pickUp.count = 1), parts: m => PickUps(m, 1));
            DriveToThePoint(c);
            Accept(c);
            c.s.health.onHitByBlast(1000f);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "garage"));
            Assert.NotNull(TraffickingManager.Deal);

            var users = MissionScene.Make<UserServerHandler>("UserServerHandler", h =>
            {
                h.serverType = ServerBehaviour.ServerType.Localhost;
                h.localhost = server.ApiBaseUrl + "/unityws/";
            });
            users.SetPlayerCash(5000);
            EngineDriver.RunFor(0.2f);
            var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            MissionScene.Make<GarageDealNotificationController>("GarageDealNotification", g =>
            {
                g._UICamera = uiCamera; g.notificationUIPrefab = BannerPrefab(); g.userServerHandler = users;
            });
            EngineDriver.Frame();
            var banner = uiCamera.GetComponentInChildren<NotificationUI>();
            Assert.True(banner.gameObject.activeSelf);
            Assert.Equal("DEAL FAILED!", banner.bigNotyText.text);
            Assert.Equal("300,- fine", banner.smallNotyText.text);
            Assert.Equal(Color.red, banner.bigNotyText.color);

            users.GetPlayerData();   // the garage's handlers ask for the player's data (messages, chat)
            Assert.True(EngineDriver.RunUntil(() => TraffickingManager.Deal == null));
            Assert.Equal(4700, GameManager.Player.cash);
            Assert.Equal(TraffickingManager.State.NoDeal, TraffickingManager.state);
        }

        // ---------- MISSION-7: the deal's objective ----------

        // MISSION-7: a drop-off deal (no goods, no chase): the drop-off point and its arrow show; another car driving in
        // does nothing, the player's car closes the deal and the point goes.
        [Fact]
        public void DropOffDealIsClosedWhenThePlayerReachesThePoint()
        {
            DealDropoffPoint dropoff = null;
            var c = Build(Deal(d => d.trackingTargetIcon = "icon_dropoff"), before: s =>
            {
                dropoff = MissionScene.Make<DealDropoffPoint>("Dropoff", p =>
                {
                    p.transform.position = new Vector3(0f, 0f, 300f);
                    p.visualModel = Child(p, "Marker", active: false);
                });
            });
            c.point.deals[0].dropoffPoint = dropoff;
            DriveToThePoint(c);
            Accept(c);
            Assert.True(dropoff.visualModel.activeSelf);
            var arrow = Object.FindObjectsOfType<TrackingTarget>().Single();
            Assert.True(arrow.isActive);
            Assert.Same(dropoff.transform, arrow.target);

            MissionScene.Enter(dropoff, new GameObject("Civilian").AddComponent<BoxCollider>());
            Assert.Equal(TraffickingManager.State.ChaseInProgress, TraffickingManager.state);
            c.Player.transform.position = dropoff.transform.position;
            MissionScene.Enter(dropoff, c.s.CarCollider);
            Assert.True(c.complete.gameObject.activeSelf);
            Assert.Equal(1200, GameManager.Player.cash);
            Assert.False(dropoff.visualModel.activeSelf);
            Assert.False(arrow.isActive);
            Assert.Empty(c.s.exceptions);
        }

        // MISSION-7: a smash deal: the target car shows when the deal starts; once its damage smokes it out it explodes,
        // goes, and the deal pays.
        [Fact]
        public void SmashDealIsClosedWhenTheTargetIsWrecked()
        {
            MissionCarSmashTrigger target = null;
            var c = Build(Deal(d => d.smash.count = 1), before: s => target = Object.Instantiate(Traffic.CarPrefab("Target", car =>
            {
                Traffic.Smoke(car);
                car.AddComponent<MissionCarSmashTrigger>();
            }), new Vector3(10f, 0f, 200f), Quaternion.identity).GetComponent<MissionCarSmashTrigger>());
            c.point.deals[0].smash.smashTriggers = new SmashTrigger[] { target };
            Assert.False(target.gameObject.activeSelf);
            DriveToThePoint(c);
            Accept(c);
            Assert.True(target.gameObject.activeSelf);

            target.healthController.currentHealth = 40f;
            EngineDriver.Frame();
            Assert.True(target.gameObject.activeSelf);
            Assert.False(c.complete.gameObject.activeSelf);
            target.healthController.currentHealth = 0f;
            EngineDriver.Frame();
            Assert.False(target.gameObject.activeSelf);
            Assert.True(c.complete.gameObject.activeSelf);
            Assert.Equal(1200, GameManager.Player.cash);
            Assert.Empty(c.s.exceptions);
        }

        /// <summary>A city car that a chase deal turns into an escaper: its escape AI stays off until the switcher's second
        /// set of components is switched on.</summary>
        static GameObject EscaperPrefab()
        {
            return Traffic.CarPrefab("CityCar", car =>
            {
                var ai = car.AddComponent<AIEscape>();
                ai.followTraceController = new FollowTraceController();
                ai.speedBasedOnDistance = new AIEscape.SpeedBasedOnDistance();
                ai.carDoors = new List<CarDoorLock>();
                ai.enabled = false;
                car.AddComponent<MissionCarChaseTrigger>().enabled = false;
                Traffic.Smoke(car);
                var feedback = car.AddComponent<DamageFeedbackController>();
                feedback.carPartsFeedback = new CarPartFeedback[0];
                feedback.wreckPrefab = Traffic.Prefab("CityCarWreck");
                car.AddComponent<ComponentSwitcher>().componentCollections = new[]
                {
                    new ComponentSwitcher.componentCollection { name = "Traffic", components = new MonoBehaviour[0] },
                    new ComponentSwitcher.componentCollection { name = "Escaper", components = new MonoBehaviour[] { ai } },
                };
            });
        }

        // MISSION-7: a chase deal: escapers come in on the player's trace, behind the car; each one wrecked counts down with
        // its destruction points, and the last one closes the deal.
        [Fact]
        public void ChaseDealIsClosedWhenEveryEscaperIsWrecked()
        {
            UILabel points = null;
            var c = Build(Deal(d => { d.chase.smashAmount = 2; d.chase.earnXP = 5; }), before: s =>
            {
                points = Traffic.DestructionFlyers(s);
                s.carObject.AddComponent<CarTrace>();
                var road = Traffic.Road("Road", Vector3.zero, Vector3.forward, 400f);
                MissionScene.Make<SpawnPointManager>("SpawnPointManager", m => { m.spawnPoints = new List<SpawnPointManager.SpawnPoint>(); m.wayPoints = new List<WayPoints> { road }; });
            });
            c.point.deals[0].chase.chasePrefab = EscaperPrefab();
            Traffic.TopDownCamera(Vector3.zero);
            DriveToThePoint(c);
            Accept(c);
            Traffic.Drive(c.s, 150f);
            List<AIEscape> Escapers() => Object.FindObjectsOfType<AIEscape>().ToList();
            Assert.True(EngineDriver.RunUntil(() => Escapers().Count == 2, 300));
            var escapers = Escapers();
            var trace = c.Player.GetComponent<CarTrace>().traces;
            Assert.All(escapers, e => Assert.Contains(e.transform.position, trace));
            Assert.All(escapers, e => Assert.True(e.enabled && e.transform.position.z < c.Player.transform.position.z));
            Assert.Equal(2, TraffickingManager.Deal.chase.count);

            escapers[0].healthController.currentHealth = 0f;
            Assert.True(EngineDriver.RunUntil(() => !escapers[0].gameObject.activeSelf, 10));
            Assert.Equal(1, TraffickingManager.Deal.chase.count);
            Assert.True(EngineDriver.RunUntil(() => points.text == "50", 150));   // the game slows down at a wreck
            Assert.False(c.complete.gameObject.activeSelf);

            escapers[1].healthController.currentHealth = 0f;
            Assert.True(EngineDriver.RunUntil(() => c.complete.gameObject.activeSelf, 10));
            Assert.Equal(1200, GameManager.Player.cash);
            Assert.Null(TraffickingManager.Deal);
            Assert.Empty(c.s.exceptions);
        }

        // MISSION-7: in a multiplayer deal the objective panel reads "Pickup x2"; taking the last goods pays only while the
        // player, not a rival, holds the objective; else the deal fails with the screen's own texts and the fine.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MultiplayerPickUpDealPaysOnlyWhenThePlayerHoldsTheObjective(bool playerHolds)
        {
            MissionPickUpTrigger[] goods = null;
            MultiplayerUI panel = null;
            var c = Build(Deal(d => d.pickUp.count = 2), before: s =>
                panel = MissionScene.Make<MultiplayerUI>("MultiplayerUI", m => m.objectiveLabel = Label(m, "Objective")),
                parts: m => goods = PickUps(m, 2));
            c.point.deals[0].pickUp.pickUpTriggers = goods;
            GameManager.Player.cash = 1000;
            DriveToThePoint(c);
            Accept(c);
            Assert.Equal("Pickup x2", panel.objectiveLabel.text);

            panel.ObjectiveWin = playerHolds;
            foreach (var g in goods) MissionScene.Enter(g, c.s.CarCollider);
            Assert.Equal(playerHolds, c.complete.gameObject.activeSelf);
            Assert.Equal(!playerHolds, c.failed.gameObject.activeSelf);
            Assert.Equal(playerHolds ? 2200 : 700, GameManager.Player.cash);
            if (!playerHolds) Assert.Equal("Deal failed", c.failed.title.text);
            Assert.False(panel.objectiveLabel.gameObject.activeSelf);
            Assert.Null(TraffickingManager.Deal);
            Assert.Empty(c.s.exceptions);
        }

        // ---------- CHASE-2: street challenge ----------

        /// <summary>Another player's drag race on the server (recorded by the game's race handler), in a gang of theirs.</summary>
        static void RivalRace(GameServer.Server server, string gang, int symbol)
        {
            ObscuredPrefs.SetString("ServerUserKey", "rival");
            var phone = new GameObject("rival's phone");
            phone.SetActive(false);
            var gangs = phone.AddComponent<ClanServerHandler>();
            var races = phone.AddComponent<RaceServerHandler>();
            foreach (var h in new ServerBehaviour[] { gangs, races }) { h.serverType = ServerBehaviour.ServerType.Localhost; h.localhost = server.ApiBaseUrl + "/unityws/"; }
            phone.SetActive(true);
            EngineDriver.RunFor(0.2f);
            gangs.createClan(new SrvClan { name = gang, description = "", symbolId = symbol });
            EngineDriver.RunFor(0.2f);
            ServerRaceData result = null;
            races.RaceResultLoaded += (data, error) => result = data;
            races.RecordRace(new ServerRaceDataPackage
            {
                raceData = new RaceDataSummary { userTime = 12.5f },
                userRaceData = new ServerRaceData { carName = "Nissan_Skyline", gears = new List<ServerIntKeyValue>() },
            });
            Assert.True(EngineDriver.RunUntil(() => result != null));
            Object.Destroy(phone);
            ObscuredPrefs.SetString("ServerUserKey", "me");
        }

        /// <summary>The street racer's car: a city car whose escape AI the switcher turns on, with its gang decal and the
        /// trigger that raises the challenge once it is wrecked.</summary>
        static GameObject StreetRacerPrefab()
        {
            return Traffic.CarPrefab("Nissan_Skyline", car =>
            {
                var ai = car.AddComponent<AIEscape>();
                ai.followTraceController = new FollowTraceController();
                ai.speedBasedOnDistance = new AIEscape.SpeedBasedOnDistance();
                ai.carDoors = new List<CarDoorLock>();
                ai.enabled = false;
                car.AddComponent<TransitionTrigger>();
                var decal = new GameObject("Decal");
                decal.transform.parent = car.transform;
                decal.AddComponent<Edelweiss.DecalSystem.DS_Decals>();
                decal.AddComponent<DecalSelector>();
                car.AddComponent<ComponentSwitcher>().componentCollections = new[]
                {
                    new ComponentSwitcher.componentCollection { name = "Traffic", components = new MonoBehaviour[0] },
                    new ComponentSwitcher.componentCollection { name = "Escaper", components = new MonoBehaviour[] { ai } },
                };
            });
        }

        /// <summary>The challenge popup prefab: the opponent's name, gang and car, and its accept and decline buttons.</summary>
        static GameObject ChallengePopupPrefab()
        {
            var go = Traffic.Asset("RaceChallengeUI");
            var ui = go.AddComponent<RaceChallengeUI>();
            ui.ui.opponentName = Label(ui, "Name"); ui.ui.opponentGang = Label(ui, "Gang"); ui.ui.opponentCar = Label(ui, "Car");
            ui.ui.winCash = Label(ui, "Win"); ui.ui.loseCash = Label(ui, "Lose");
            foreach (var action in new[] { ChallengeUIAction.Actions.Accept, ChallengeUIAction.Actions.Cancel })
            {
                var button = Child(ui, action.ToString()).AddComponent<ChallengeUIAction>();
                button.action = action;
                button.challengeUI = ui;
            }
            return go;
        }

        // CHASE-2: while the player drives, a street racer matched by the server (another player's race) comes in behind the
        // car with that player's gang decal; wrecking it pauses the game on the challenge popup; accepting loads the first
        // race scene and keeps where the player was, declining clears the racer away and the drive goes on.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WreckedStreetRacerChallengesThePlayerToARace(bool accept)
        {
            var server = StartServer();
            RivalRace(server, "Night Riders", symbol: 2);
            TransitionTrigger.NextSceneIndex = 0;
            var decals = Enumerable.Range(0, 4).Select(i => new Material(Shader.Find("Decal")) { name = "Gang" + i }).ToArray();
            var s = MissionScene.Build("Cruise", "Free Ride", before: m =>
            {
                m.carObject.AddComponent<CarTrace>();
                var road = Traffic.Road("Road", Vector3.zero, Vector3.forward, 400f);
                MissionScene.Make<SpawnPointManager>("SpawnPointManager", p => { p.spawnPoints = new List<SpawnPointManager.SpawnPoint>(); p.wayPoints = new List<WayPoints> { road }; });
            });
            var model = ScriptableObject.CreateInstance<PlayerCarPattern>();
            model.model = "Nissan_Skyline"; model.carSkins = new CarSkin[0];
            GameManager.Player.carCollectionInstance.holders.Add(new PlayerCarHolder { pattern = model, lowPolyPrefab = StreetRacerPrefab() });
            foreach (var h in new ServerBehaviour[] { MissionScene.Make<ClanServerHandler>("ClanServerHandler", c => c.GangDecalMaterials = decals), MissionScene.Make<RaceServerHandler>("RaceServerHandler") })
            { h.serverType = ServerBehaviour.ServerType.Localhost; h.localhost = server.ApiBaseUrl + "/unityws/"; }
            var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            MissionScene.Make<EscapeSpawnManager>("EscapeSpawnManager", m =>
            {
                m._UICamera = uiCamera; m.challengeUIPrefab = ChallengePopupPrefab(); m.minSpawnDelay = 1f; m.maxSpawnDelay = 1f;
            });
            Traffic.TopDownCamera(Vector3.zero);
            EngineDriver.Frame();
            var popup = EscapeSpawnManager.ChallengeUI;
            Assert.False(popup.gameObject.activeSelf);

            Traffic.Drive(s, 150f);
            Assert.True(EngineDriver.RunUntil(() => Object.FindObjectOfType<AIEscape>() != null, 100));
            var racer = Object.FindObjectOfType<AIEscape>();
            EngineDriver.Frame();
            Assert.True(racer.enabled);
            Assert.Contains(racer.transform.position, s.carObject.GetComponent<CarTrace>().traces);
            Assert.True(racer.transform.position.z < s.carObject.transform.position.z);
            Assert.Same(decals[2], racer.GetComponentInChildren<Edelweiss.DecalSystem.DS_Decals>().CurrentMaterial);

            racer.healthController.currentHealth = 0f;
            Assert.True(EngineDriver.RunUntil(() => popup.gameObject.activeSelf, 10));
            Assert.True(GameManager.Pause.getState());
            Assert.Equal("Player1", popup.ui.opponentName.text);
            Assert.Equal("Night Riders", popup.ui.opponentGang.text);
            Assert.Equal("Nissan_Skyline", popup.ui.opponentCar.text);
            EngineDriver.Frame();

            UICamera.Click(popup.GetComponentsInChildren<ChallengeUIAction>().Single(a => a.action == (accept ? ChallengeUIAction.Actions.Accept : ChallengeUIAction.Actions.Cancel)).gameObject);
            Assert.False(GameManager.Pause.getState());
            if (accept)
            {
                Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "Alleys&Roadworks"), Application.loadedLevelName);
                Assert.Equal("Cruise", GameManager.previewSceneData.SceneName);
                Assert.Equal(GameManager.PreviewSceneData.Challengers.Escaper, GameManager.previewSceneData.challengers);
            }
            else
            {
                Assert.False(popup.gameObject.activeSelf);
                EngineDriver.Frame();
                Assert.False(racer);
                EngineDriver.RunFor(2f);
                Assert.Equal("Cruise", Application.loadedLevelName);
            }
            Assert.Empty(s.exceptions);
        }
    }
}
