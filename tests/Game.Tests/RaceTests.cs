using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RaceTests : GameTest
    {
        /// <summary>A scene object: made inactive, its component added and set up, then turned on (Awake sees the fields).</summary>
        static T Make<T>(string name, System.Action<T> setup = null, GameObject on = null) where T : Component
        {
            var go = on ?? new GameObject(name);
            bool wasActive = go.activeSelf;
            go.SetActive(false);
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(wasActive || on == null);
            return c;
        }

        /// <summary>Runs frames by count (game time stands still while paused).</summary>
        static void Frames(int count) { for (int i = 0; i < count; i++) EngineDriver.Frame(); }

        static T Widget<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

        /// <summary>Counts the events of one type raised on the game's bus.</summary>
        static List<T> Listen<T>() where T : GameEvent
        {
            var seen = new List<T>();
            Events.instance.AddListener<T>(e => seen.Add(e));
            return seen;
        }

        static Player MakePlayer()
        {
            return Make<Player>("Player");
        }

        static GameManager MakeGameManager()
        {
            if (GameManager.Player == null) MakePlayer();
            return Make<GameManager>("GameManager", g =>
            {
                g._interfaceSettings = new GameManager.InterfaceSettings();
                g.fakeProfileImages = new Texture2D[0];
            });
        }


        /// <summary>The player's car as the race scene spawns it: vehicle physics, nitro, its pattern (no stored upgrades).</summary>
        static Car PlayerCar(System.Action<GameObject> extra = null)
        {
            MakeGameManager();
            var pattern = ScriptableObject.CreateInstance<PlayerCarPattern>();
            pattern.model = "Tutorial";
            pattern.carSkins = new CarSkin[0];
            var go = new GameObject("PlayerCar");
            go.SetActive(false);
            go.AddComponent<Rigidbody>();
            var vehicle = go.AddComponent<EVP.VehicleController>();
            vehicle.maxSpeed = 20f;
            vehicle.motorMax = 10f;
            var car = go.AddComponent<Car>();
            car.pattern = pattern;
            go.AddComponent<Nitro>().properties = new NitroProperties();
            go.AddComponent<NitroController>();
            extra?.Invoke(go);
            GameManager.Player.car = car;
            GameManager.Player.ignoreCarPattern = true;
            go.SetActive(true);
            return car;
        }

        /// <summary>The HUD's top panel: level label and the nitro bar.</summary>
        static TopPanel MakeTopPanel(GameObject earnXPPrefab = null)
        {
            return Make<TopPanel>("TopPanel", t =>
            {
                t.settings.ui.level = new TopPanel.UILevel
                {
                    label = Widget<UILabel>("Level"),
                    progressBar = Widget<UISprite>("NitroBar"),
                    earnXPPrefab = earnXPPrefab,
                };
            });
        }

        // RACE-1: with tap steering chosen (camera held static), the keyboard drives the car through CBController: forward and reverse
        // gears, throttle, brake, and a turn (the car's angular velocity) that builds up while the key is held.
        [Theory]
        [InlineData(1f, 0f, 1f, 0f, 0)]
        [InlineData(1f, 1f, 1f, 0f, 1)]
        [InlineData(1f, -1f, 1f, 0f, -1)]
        [InlineData(-1f, 0f, -1f, 0.5f, 0)]
        public void KeyboardDrivesTheCar(float vertical, float horizontal, float gear, float brake, int turn)
        {
            var car = PlayerCar(go => { go.AddComponent<CruiseCamera>().state = CruiseCamera.State.Static; go.AddComponent<CBController>(); });
            PlayerLocalData.JoystickControl = false;
            EngineDriver.Frame();
            try
            {
                Input.axes["DESKTOP_Vertical"] = vertical;
                Input.axes["DESKTOP_Horizontal"] = horizontal;
                EngineDriver.RunFor(1f);

                var vehicle = car.vehicleController;
                Assert.Equal(gear, vehicle.gearInput);
                Assert.Equal(1f, vehicle.motorInput);
                Assert.Equal(0f, vehicle.handbrakeInput);
                Assert.Equal(brake, vehicle.brakeInput);
                float spin = car.m_rigidbody.angularVelocity.y;
                Assert.Equal(turn, Math.Sign(Math.Round(spin, 3)));
                if (turn != 0) Assert.InRange(Math.Abs(spin), 0.5f, 3.61f);

                Input.axes.Clear();  // keys released, no finger on the screen: the car rolls out, braking
                EngineDriver.Frame();
                EngineDriver.Frame();
                Assert.Equal(0f, vehicle.motorInput);
                Assert.Equal(0.5f, vehicle.brakeInput);
            }
            finally { Input.axes.Clear(); }
        }

        // RACE-1: the car takes its top speed, motor, grip, armour, crash damage and nitro from the highest upgrade
        // installed in each group, and its mass from its model.
        [Fact]
        public void CarDrivesWithItsInstalledUpgrades()
        {
            MakeGameManager();
            CarComponent Part(bool upgraded, System.Action<CarComponent> set) { var c = new CarComponent { isUpgraded = upgraded }; set(c); return c; }
            var pattern = ScriptableObject.CreateInstance<PlayerCarPattern>();
            pattern.merk = "Nissan";
            pattern.model = "Skyline";
            pattern.mass = 1500f;
            pattern.carSkins = new CarSkin[0];
            pattern.componentList.groups = new[]
            {
                new CarComponentGroup { category = "Engine", components = new[] { Part(true, c => c.maxSpeed = 25f), Part(true, c => c.maxSpeed = 30f), Part(false, c => c.maxSpeed = 35f) } },
                new CarComponentGroup { category = "Grip", components = new[] { Part(true, c => { c.grip = 1.2f; c.friction = 2.1f; }), Part(false, c => c.grip = 1.5f) } },
                new CarComponentGroup { category = "Armor", components = new[] { Part(true, c => { c.armor = 20f; c.maxDamage = 15f; c.maxImpact = 12f; c.smashResistance = 3f; }) } },
                new CarComponentGroup { category = "Acceleration", components = new[] { Part(true, c => c.motorMax = 28f) } },
                new CarComponentGroup { category = "Nitro", components = new[] { Part(true, c => c.nitroProperties = new NitroProperties { duration = 6f, maxCapacity = 60 }) } },
            };
            var go = new GameObject("PlayerCar");
            go.SetActive(false);
            go.AddComponent<Rigidbody>();
            go.AddComponent<EVP.VehicleController>();
            go.AddComponent<CrashHandler>();
            go.AddComponent<HealthController>();
            go.AddComponent<Nitro>().properties = new NitroProperties();
            go.AddComponent<CruiseChaseController>();
            var car = go.AddComponent<Car>();
            car.pattern = pattern;
            GameManager.Player.car = car;
            go.SetActive(true);
            EngineDriver.Frame();

            var vehicle = car.vehicleController;
            Assert.Equal(30f, vehicle.maxSpeed);
            Assert.Equal(28f, vehicle.motorMax);
            Assert.Equal(1.2f, vehicle.frontSidewaysGrip);
            Assert.Equal(1.2f, vehicle.rearSidewaysGrip);
            Assert.Equal(2.1f, vehicle.sidewaysDriftFriction);
            Assert.Equal(15f, go.GetComponent<CrashHandler>().maxDamage);
            Assert.Equal(12f, go.GetComponent<CrashHandler>().ToMaxImpactForce);
            Assert.Equal(20f, go.GetComponent<HealthController>().armorPercent);
            Assert.Equal(6f, car.nitro.properties.duration);
            Assert.Equal(3f, go.GetComponent<CruiseChaseController>().DamageResistance);
            Assert.Equal(1500f, car.m_rigidbody.mass);
        }

        // RACE-1: outside the garage the camera widens its view with the car's speed, up to 3 degrees at 10 m/s.
        [Fact]
        public void CameraWidensItsViewWithSpeed()
        {
            var car = PlayerCar();
            var cam = MainCamera();
            Make<LevelManager>("LevelManager");
            Make<CameraManager>("CameraManager");
            EngineDriver.RunFor(1f);
            Assert.Equal(27f, cam.fieldOfView, 2);

            car.m_rigidbody.velocity = new Vector3(0f, 0f, 20f);
            EngineDriver.RunFor(4f);
            Assert.Equal(30f, cam.fieldOfView, 1);

            car.m_rigidbody.velocity = new Vector3(0f, 0f, 5f);
            EngineDriver.RunFor(4f);
            Assert.Equal(28.5f, cam.fieldOfView, 1);
        }

        // DRAG-1: a drag race record that fails to upload (no connection) is kept in MGData RDP_Table.rdp and sent
        // again by ServerReplicator, frame after frame and after a restart, until the server answers.
        [Fact]
        public void RaceRecordThatFailsToUploadIsKeptAndResent()
        {
            string server = "http://127.0.0.1:" + FreePort() + "/unityws/";
            int sent = 0;
            Application.LogCallback count = (message, stack, type) => { if (message.Contains("/raceData/add/new/")) sent++; };
            Application.logMessageReceived += count;
            try
            {
                RaceServerHandler Handler() => Make<RaceServerHandler>("RaceServerHandler", h =>
                {
                    h.serverType = ServerBehaviour.ServerType.Localhost;
                    h.localhost = server;
                    h.logQueries = true;
                });
                var handler = Handler();
                Make<ServerReplicator>("ServerReplicator");
                bool failed = false;
                handler.RaceResultLoaded += (data, error) => failed = error;
                EngineDriver.Frame();

                var record = new ServerRaceDataPackage
                {
                    raceData = new RaceDataSummary { userTime = 12.5f, opponentId = 7 },
                    userRaceData = new ServerRaceData { carName = "Nissan_Skyline" },
                    opponentId = 7,
                };
                handler.RecordRace(record);
                EngineDriver.RunUntil(() => failed, 100);
                Assert.True(failed);
                string kept = MGData.getCell("RDP_Table", 0, "rdp", string.Empty).value;
                var stored = LitJson.JsonMapper.ToObject<ServerRaceDataPackage>(kept);
                Assert.Equal("Nissan_Skyline", stored.userRaceData.carName);
                Assert.Equal(7, stored.opponentId);
                Assert.Equal(1, stored.raceData.type);
                Assert.Equal(-1f, stored.raceData.userTime);

                int before = sent;
                EngineDriver.RunFor(0.5f);
                Assert.True(sent - before >= 2, "resent " + (sent - before) + " times");
                Assert.Equal(kept, MGData.getCell("RDP_Table", 0, "rdp", string.Empty).value);

                Restart();
                handler = Handler();
                Make<ServerReplicator>("ServerReplicator");
                before = sent;
                EngineDriver.RunFor(0.5f);
                Assert.True(sent > before);
                Assert.Equal(kept, MGData.getCell("RDP_Table", 0, "rdp", string.Empty).value);

                // an error answer with a body (404 at a wrong path) fails too: kept and resent until the right path clears it
                var stand = StartServer();
                handler.localhost = stand.ApiBaseUrl + "/missing/";
                failed = false;
                handler.RaceResultLoaded += (data, error) => failed = error;
                handler.RecordRace(record);
                EngineDriver.RunUntil(() => failed, 100);
                Assert.True(failed);
                before = sent;
                EngineDriver.RunFor(0.5f);
                Assert.Equal(kept, MGData.getCell("RDP_Table", 0, "rdp", string.Empty).value);
                Assert.True(sent - before >= 2, "resent " + (sent - before) + " times");
                handler.localhost = stand.ApiBaseUrl + "/unityws/";
                Assert.True(EngineDriver.RunUntil(() => MGData.getCell("RDP_Table", 0, "rdp", string.Empty).value == string.Empty));
                Assert.Equal("Nissan_Skyline", (string)Assert.Single(stand.DragRaces)["carName"]);
            }
            finally { Application.logMessageReceived -= count; }
        }

        // RACE-2
        static UIButton NitroButton()
        {
            var go = new GameObject("NitroButton");
            go.SetActive(false);
            var button = go.AddComponent<UIButton>();
            go.AddComponent<UISprite>();
            var start = go.AddComponent<StartNitroAction>();
            go.AddComponent<NGUIButtonAction>().onReleaseActions = new global::Action[] { start };
            go.SetActive(true);
            return button;
        }

        // RACE-2: with a full tank, the nitro button boosts top speed and motor for the tank's duration, the gauge
        // empties meanwhile and "SUPER NITRO!" shows; a half tank boosts less; below half the button stays off.
        [Theory]
        [InlineData(50, true, 30f, 14f, "SUPER NITRO!")]
        [InlineData(25, true, 25f, 12f, "")]
        [InlineData(20, false, 20f, 10f, "")]
        public void NitroButtonBoostsTheCarByTheTanksFill(int fill, bool starts, float boostedMaxSpeed, float boostedMotorMax, string message)
        {
            var car = PlayerCar();
            car.nitro.nitroPerSecond = 0f;
            Make<LevelManager>("LevelManager");
            Make<CameraManager>("CameraManager");
            var powerups = Make<XpPowerups>("XpPowerups", x => { x.label = Widget<UILabel>("Message"); x.scaling = Widget<UIPanel>("Scaling"); });
            MakeTopPanel();
            var gauge = Make<NitroRadialProgressbarAction>("NitroGauge", null, Widget<UISprite>("NitroGauge").gameObject);
            var button = NitroButton();
            var starts_ = Listen<NitroStartEvent>();
            var stops = Listen<NitroStopEvent>();
            EngineDriver.Frame();
            EngineDriver.Frame();

            Events.instance.Raise(new PlayerAddNitroEvent(fill));
            EngineDriver.Frame();
            Assert.Equal(starts, button.isEnabled);
            UICamera.Click(button.gameObject);
            EngineDriver.Frame();

            var vehicle = car.vehicleController;
            Assert.Equal(starts ? 1 : 0, starts_.Count);
            Assert.Equal(boostedMaxSpeed, vehicle.maxSpeed, 3);
            Assert.Equal(boostedMotorMax, vehicle.motorMax, 3);
            Assert.Equal(message, powerups.label.text ?? "");
            if (!starts) return;

            float duration = 4f * fill / 50f;
            EngineDriver.RunFor(duration / 2f);
            Assert.Equal(fill / 100f, gauge.sprite.fillAmount, 1);  // the time left over a full tank's duration
            Assert.Empty(stops);

            EngineDriver.RunFor(duration / 2f + 0.2f);
            Assert.Single(stops);
            Assert.Equal(20f, vehicle.maxSpeed, 3);
            Assert.Equal(10f, vehicle.motorMax, 3);
        }

        // RACE-3: spinning the car round is a donut (20 XP), half round a drift (5 XP), a short turn nothing; the
        // stunt message shows it, and the XP flies to the level bar: Player.xp up, the nitro tank and bar filled.
        [Theory]
        [InlineData(30, 20, "DONUT!", "+20 XP")]
        [InlineData(15, 5, "DRIFT!", "+5 XP")]
        [InlineData(6, 0, "", "")]
        public void TurningTheCarRoundEarnsStuntXp(int framesTurning, int xp, string message, string xpText)
        {
            var car = PlayerCar();
            car.nitro.nitroPerSecond = 0f;
            var earnXP = new GameObject("EarnXP");
            earnXP.SetActive(false);
            var flyer = earnXP.AddComponent<UIEarnXP>();
            flyer.pointType = UIEarnXP.PointType.Boost;
            flyer.sprite = Widget<UISprite>("Sprite");
            flyer.sprite.transform.parent = earnXP.transform;
            var top = MakeTopPanel(earnXP);
            var stunt = Make<StuntXp>("StuntXp", x => { x.label = Widget<UILabel>("Stunt"); x.xpLabel = Widget<UILabel>("StuntXp"); });
            Make<PlayerActionManager>("PlayerActionManager", m => m.donutDriftAction = new PlayerActionManager.DonutDriftAction
            {
                donut = new PlayerActionManager.DonutDriftAction.Donut(),
                drift = new PlayerActionManager.DonutDriftAction.Drift(),
            });
            EngineDriver.Frame();

            for (int i = 1; i <= framesTurning; i++)
            {
                car.transform.rotation = Quaternion.Euler(0f, i * 10f, 0f);
                EngineDriver.Frame();
            }
            EngineDriver.Frame();
            Assert.Equal(message, stunt.label.text);
            Assert.Equal(xpText, stunt.xpLabel.text);

            EngineDriver.RunFor(1.5f);
            Assert.Equal(xp, GameManager.Player.xp);
            Assert.Equal(xp, PlayerLocalData.XP);
            Assert.Equal(xp, (int)car.nitro.capacity);
            Assert.Equal(xp / 50f, top.settings.ui.level.progressBar.fillAmount, 3);
        }

        // RACE-3: the level-up popup shows the player's level, fades in, then out, and closes itself.
        [Fact]
        public void LevelUpPopupShowsThePlayersLevelThenCloses()
        {
            MakePlayer();
            PlayerLocalData.Level = 4;
            var popup = Make<UILevelUP>("LevelUp", u => { u.level = Widget<UILabel>("Level"); u.panel = u.gameObject.AddComponent<UIPanel>(); });
            EngineDriver.Frame();
            Assert.False(popup.gameObject.activeSelf);

            popup.gameObject.SetActive(true);
            Assert.Equal("4", popup.level.text);
            EngineDriver.RunFor(0.9f);
            Assert.True(popup.panel.alpha > 0.8f);
            EngineDriver.RunUntil(() => !popup.gameObject.activeSelf, 200);
            Assert.False(popup.gameObject.activeSelf);
            Assert.True(popup.panel.alpha < 0.05f);
        }

        // RACE-7: the health bar prefab (Resources "UIHealth_Bar") as the art sets it up: the bar image with its
        // colours from green (full) to red (empty), the name and power texts, the profile picture.
        internal static UIHealthBar HealthBarPrefab()
        {
            var prefab = (GameObject)Resources.Load("UIHealth_Bar");  // as TimerBarController loads it
            GameObject Part(string name) { var g = new GameObject(name); g.transform.parent = prefab.transform; return g; }
            var bar = prefab.AddComponent<UIHealthBar>();
            bar.panel = Part("Panel");
            bar.FG = Part("FG").AddComponent<UnityEngine.UI.Image>();
            bar.profileImage = Part("Profile").AddComponent<UnityEngine.UI.Image>();
            bar.powerPanel = Part("Power");
            bar.lb_name = Part("Name").AddComponent<TextMesh>();
            bar.lb_power = bar.powerPanel.AddComponent<TextMesh>();
            bar.colors = new[]
            {
                new UIHealthBar.HealthColor { color = Color.green, curve = AnimationCurve.Linear(0, 0, 1, 1) },
                new UIHealthBar.HealthColor { color = Color.red, curve = AnimationCurve.Linear(0, 0, 1, 1) },
            };
            new GameObject("Canvas").AddComponent<Canvas>();
            return bar;
        }

        /// <summary>The player's car with its health, crash handler and health bar, and an opponent that hits hard.</summary>
        static (Car car, HealthController health, CrashHandler opponent) CarsThatCrash(float armor)
        {
            HealthBarPrefab();
            var car = PlayerCar(go =>
            {
                go.AddComponent<CrashHandler>();
                go.AddComponent<HealthController>().armorPercent = armor;
                go.AddComponent<TimerBarController>();
            });
            var opponent = Make<CrashHandler>("Opponent", c => { c.maxDamage = 40f; c.ToMinImpactForce = 1f; c.ToMaxImpactForce = 10f; });
            opponent.gameObject.AddComponent<BoxCollider>();
            EngineDriver.Frame();
            return (car, car.GetComponent<HealthController>(), opponent);
        }

        /// <summary>What the physics engine reports to the player car's scripts when the opponent hits it.</summary>
        static void Crash(Car car, CrashHandler opponent, float relativeSpeed)
        {
            var collision = new Collision { collider = opponent.GetComponent<Collider>(), relativeVelocity = new Vector3(0f, 0f, relativeSpeed) };
            car.gameObject.SendMessage("OnCollisionEnter", collision);
            EngineDriver.Frame();
        }

        // RACE-7: a hit costs the opponent's damage for its speed, less the car's armour; the bar above the car
        // shrinks and turns from green to red, Player.health follows.
        [Theory]
        [InlineData(10f, 0f, 60f)]
        [InlineData(10f, 50f, 80f)]
        [InlineData(5.5f, 50f, 90f)]
        [InlineData(1f, 0f, 100f)]
        public void CrashCostsHealthShownOnTheBar(float relativeSpeed, float armor, float healthLeft)
        {
            var (car, health, opponent) = CarsThatCrash(armor);
            var bar = UnityEngine.Object.FindObjectOfType<UIHealthBar>();
            Assert.Equal(1f, bar.FG.fillAmount);

            Crash(car, opponent, relativeSpeed);

            Assert.Equal(healthLeft, health.currentHealth, 3);
            Assert.Equal(healthLeft / 100f, bar.FG.fillAmount, 3);
            Assert.Equal(1f - healthLeft / 100f, bar.FG.color.r, 3);
            Assert.Equal((int)healthLeft, GameManager.Player.health);
        }

        // RACE-7: enough hits wreck the car: CarDestroyedEvent names the car and the one who hit it.
        [Fact]
        public void HitsUntilNoHealthIsLeftWreckTheCar()
        {
            var (car, health, opponent) = CarsThatCrash(50f);
            var wrecks = Listen<CarDestroyedEvent>();
            for (int i = 0; i < 4; i++) Crash(car, opponent, 10f);
            Assert.Empty(wrecks);
            Assert.Equal(20f, health.currentHealth, 3);

            Crash(car, opponent, 10f);
            var wreck = Assert.Single(wrecks);
            Assert.Same(car.gameObject, wreck.destroyedObject);
            Assert.Same(opponent.gameObject, wreck.destroyedByObject);
        }

        // RACE-7: a full destruction bar starts hyper mode: 5 s of full armour (hits cost nothing) and harder hits;
        // then the bar is emptied and the car is as before.
        [Fact]
        public void FullDestructionBarGivesFiveSecondsOfHyperMode()
        {
            var (car, health, opponent) = CarsThatCrash(50f);
            car.gameObject.AddComponent<FlashController>().flashObjectsl = new FlashController.FlashRenderer[0];
            var hyper = car.gameObject.AddComponent<HyperMode>();
            hyper.renderers = new MeshRenderer[0];
            hyper.particleSystem = new ParticleSystem[0];
            var crash = car.GetComponent<CrashHandler>();
            float ownDamage = crash.maxDamage;
            var destruction = Make<DestructionBar>("DestructionBar", d => { d.bar = Widget<UISprite>("Bar"); d.hyper = Widget<UISprite>("Hyper"); });
            var top = MakeTopPanel();
            EngineDriver.Frame();

            top.DestructionPointsDisplay = 150;
            EngineDriver.Frame();
            Assert.False(hyper.isActive);
            Assert.Equal(0.75f, destruction.bar.fillAmount, 3);

            top.DestructionPointsDisplay = 200;
            EngineDriver.Frame();
            Assert.True(hyper.isActive);
            Assert.True(destruction.hyper.gameObject.activeSelf);
            Assert.Equal(ownDamage + 10f, crash.maxDamage, 3);
            Crash(car, opponent, 10f);
            Assert.Equal(100f, health.currentHealth, 3);

            EngineDriver.RunFor(5f);
            Assert.False(hyper.isActive);
            Assert.Equal(0, destruction.Value);
            Assert.False(destruction.isHyper);
            Assert.Equal(50f, health.armorPercent);
            Assert.Equal(ownDamage, crash.maxDamage, 3);
            Crash(car, opponent, 10f);
            Assert.Equal(80f, health.currentHealth, 3);
        }

        // RACE-5: driving round the track counts the laps (a lap is counted on passing the track's last waypoint) and
        // the distance driven, shown on the lap label; the best lap time is the fastest lap, a slower lap after it leaves it.
        [Fact]
        public void DrivingRoundTheTrackCountsLapsDistanceAndTheBestLap()
        {
            var car = PlayerCar();
            var lapInfo = Make<LapInfo>("LapInfo", l => l.label = Child<UILabel>(l, "Label"));
            var corners = new[] { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 0, 100), new Vector3(0, 0, 100) };
            var path = Make<RaceProgressIndicatorPath>("RacePath", r =>
            {
                foreach (var c in corners) { var wp = new GameObject("WP"); wp.transform.position = c; r.waypoints.Add(wp.transform); }
                r.pathLength = 400f;
            });
            Events.instance.Raise(new SetLapCountEvent { lapCount = 3 });
            EngineDriver.Frame();

            void Drive(int fromSide, int sides, float step)
            {
                for (int side = fromSide; side < fromSide + sides; side++)
                    for (float d = step; d <= 100f + 0.01f; d += step)
                    {
                        Vector3 a = corners[side % 4], b = corners[(side + 1) % 4];
                        car.transform.position = Vector3.Lerp(a, b, d / 100f);
                        EngineDriver.Frame();
                    }
            }

            Drive(0, 1, 2f);
            Drive(1, 1, 2f);  // half way round, just past the second corner
            Assert.Equal(0, path.currentLap);
            Assert.Equal(200f / 1200f, path.distanceInPercent, 2);

            Drive(2, 2, 2f);
            Assert.Equal(1, path.currentLap);
            Assert.Equal("Lap: 1/3", lapInfo.label.text);
            float firstLap = RaceProgressIndicatorPath.BestLapTime;

            Drive(0, 4, 10f);
            Assert.Equal(2, path.currentLap);
            float fastLap = RaceProgressIndicatorPath.BestLapTime;
            Assert.True(fastLap < firstLap - 2f, fastLap + " vs " + firstLap);

            Drive(0, 4, 2f);
            Assert.Equal(3, path.currentLap);
            Assert.Equal("Lap: 3/3", lapInfo.label.text);
            Assert.Equal(fastLap, RaceProgressIndicatorPath.BestLapTime);
        }

        static Camera MainCamera()
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            return cam;
        }

        // RACE-5: a route target shows an arrow at the screen edge pointing to it once the mission turns it on; only
        // the player's car reaches it (TargetPointReachedEvent), and then the target and its arrow go.
        [Fact]
        public void RouteTargetShowsAnArrowAndIsReachedByThePlayerOnly()
        {
            var car = PlayerCar();
            car.gameObject.tag = "Player";
            car.gameObject.AddComponent<BoxCollider>();
            MainCamera();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var arrowPrefab = new GameObject("TrackingTarget");
            arrowPrefab.transform.parent = prefabs.transform;
            var tracking = arrowPrefab.AddComponent<TrackingTarget>();
            tracking.arrow = Widget<UISprite>("Arrow").gameObject;
            tracking.arrow.transform.parent = arrowPrefab.transform;
            tracking.texture = new GameObject("Texture").transform;
            tracking.texture.parent = arrowPrefab.transform;
            tracking.texture.gameObject.AddComponent<UIPanel>();
            tracking.texture.gameObject.AddComponent<UISprite>();

            var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            uiCamera.enabled = false;
            var targetGo = new GameObject("Target");
            targetGo.transform.position = new Vector3(100f, 0f, 10f);
            var marker = new GameObject("Marker");
            marker.transform.parent = targetGo.transform;
            var target = Make<TargetPoint>("Target", t =>
            {
                t._UICamera = uiCamera;
                t.trackingTargetPrefab = arrowPrefab;
                t.hideArrow = TrackingTarget.HideType.InRadius;
                t.trackingTargetColor = Color.yellow;
            }, targetGo);
            var trigger = targetGo.AddComponent<SphereCollider>();
            var reached = Listen<TargetPointReachedEvent>();
            EngineDriver.Frame();
            Assert.False(trigger.enabled);
            Assert.False(marker.activeSelf);
            Assert.False(target.showArrow);

            Events.instance.Raise(new TargetPointEvent { target = target, enable = true, hideByOnTrigger = true });
            EngineDriver.Frame();
            Assert.True(trigger.enabled);
            Assert.True(marker.activeSelf);
            Assert.True(target.showArrow);
            Assert.Equal(Color.yellow, target.trackingTarget.arrow.GetComponent<UISprite>().color);
            Assert.True((target.trackingTarget.arrow.transform.localRotation * Vector3.up).x > 0.9f);  // points right

            var cop = new GameObject("Cop").AddComponent<BoxCollider>();
            targetGo.SendMessage("OnTriggerEnter", cop);
            Assert.Empty(reached);

            targetGo.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
            Assert.Same(target, Assert.Single(reached).target);
            Assert.False(trigger.enabled);
            Assert.False(marker.activeSelf);
            Assert.False(target.showArrow);
        }

        // RACE-5: at the race's end the finish flares light up and the screen blurs for a moment; when a result screen
        // shows, the main camera goes off.
        [Fact]
        public void FinishLightsUpAndBlursThenTheResultScreenTurnsTheCameraOff()
        {
            var cam = MainCamera();
            var blur = cam.gameObject.AddComponent<CC_RadialBlur>();
            blur.enabled = false;
            var flare = new GameObject("Flare").AddComponent<LensFlare>();
            var confetti = new GameObject("Confetti");
            Make<RaceFinishFXTrigger>("Finish", f =>
            {
                f.lensFlares = new[] { flare };
                f.Objects = new[] { confetti };
                f.particleSystems = new ParticleSystem[0];
            });
            Make<DisableCameraOnRaceEnd>("CameraSwitch");
            EngineDriver.Frame();
            Assert.False(flare.enabled);
            Assert.False(confetti.activeSelf);

            Events.instance.Raise(new OnRaceEndEvent(OnRaceEndEvent.State.OnWin));
            Assert.True(flare.enabled);
            Assert.True(blur.enabled);
            Assert.True(confetti.activeSelf);

            EngineDriver.RunFor(1.6f);
            Assert.False(flare.enabled);
            Assert.False(blur.enabled);
            Assert.True(cam.enabled);

            Events.instance.Raise(new MissionResultUIShownEvent(true));
            Assert.False(cam.enabled);
        }

        // RACE-4: a mission timer counts down; in its last 5 s the 3-2-1 sprites play, then it times out.
        [Fact]
        public void ClockCountsDownPlaysThreeTwoOneAndTimesOut()
        {
            var countDown = CountDown();
            var timer = Timer();
            var shown = Listen<UICountDownEvent>();
            var ends = Listen<UICountDownEndEvent>();
            var timeouts = Listen<TimerTimeoutEvent>();

            Events.instance.Raise(new TimerStartEvent { time = 8f, countDown = true, criticalThreshold = 20f });
            EngineDriver.RunFor(1.5f);
            Assert.Equal("00:00:06", timer.time.text);
            Assert.False(countDown.panel.gameObject.activeSelf);
            Assert.Empty(shown);

            EngineDriver.RunFor(2f);
            Assert.Equal(UICountDownEvent.Action.Show, Assert.Single(shown).action);
            Assert.True(countDown.panel.gameObject.activeSelf);
            Assert.Equal(0f, timer.time.alpha);

            EngineDriver.RunFor(3f);
            Assert.Single(ends);
            Assert.False(countDown.panel.gameObject.activeSelf);
            Assert.Empty(timeouts);

            EngineDriver.RunFor(2f);
            Assert.Equal("00:00:00", timer.time.text);
            Assert.NotEmpty(timeouts);
        }

        /// <summary>The HUD's 3-2-1 countdown, a second a number.</summary>
        internal static UICountDown CountDown()
        {
            UICountDown.CountDownSprite Count(string name) => new UICountDown.CountDownSprite
            {
                panel = Widget<UIPanel>(name),
                scale = new UICountDown.ScaleAnimator { curve = AnimationCurve.Linear(0, 0, 1, 1) },
                move = new UICountDown.MoveAnimator { curve = AnimationCurve.Linear(0, 0, 1, 1) },
                alpha = new UICountDown.AlphaAnimator { curve = AnimationCurve.Linear(0, 0, 1, 1) },
            };
            return Make<UICountDown>("CountDown", c =>
            {
                c.panel = Widget<UIPanel>("CountDownPanel");
                c.counts = new[] { Count("3"), Count("2"), Count("1") };
            });
        }

        /// <summary>The race HUD's clock.</summary>
        static TimerUI Timer()
        {
            return Make<TimerUI>("Timer", t =>
            {
                t.uiPanel = t.gameObject.AddComponent<UIPanel>();
                t.time = Widget<UILabel>("Time");
                t.fullScreenTime = Widget<UILabel>("FullScreenTime");
                t.timeBg = Widget<UISprite>("TimeBg");
                t.timeIcon = Widget<UISprite>("TimeIcon");
            });
        }

        // RACE-4: a race against the clock counts up from 0 and never times out; TimerStopEvent freezes and hides it.
        [Fact]
        public void ClockCountsUpUntilStopped()
        {
            var timer = Timer();
            var timeouts = Listen<TimerTimeoutEvent>();

            Events.instance.Raise(new TimerStartEvent { time = 30f, countDown = false, criticalThreshold = 100f });
            EngineDriver.RunFor(3.5f);
            Assert.Equal("00:00:03", timer.time.text);

            Events.instance.Raise(new TimerStopEvent { hide = true });
            EngineDriver.RunFor(2f);
            Assert.Equal("00:00:03", timer.time.text);
            Assert.False(timer.isActive);
            Assert.Empty(timeouts);
        }

        // RACE-6: the pause button ramps the game's time down to a stop and hides the HUD; a second tap brings both back.
        [Fact]
        public void PauseButtonStopsTimeAndHidesTheHudThenResumes()
        {
            MakeGameManager();
            var hud = new GameObject("Joystick");
            var fader = Make<UIFader>("Fader", f => f.panel = f.gameObject.AddComponent<UIPanel>());
            Make<SceneFadeInOut>("SceneFadeInOut", s =>
            {
                s.state = SceneFadeInOut.State.None;
                s.uiFader = fader;
                s.UILoadScenePrefabs = new GameObject[0];
                s.UIHideOnPause = new[] { hud };
            });
            var button = Make<PauseButton>("PauseButton");
            EngineDriver.Frame();

            UICamera.Click(button.gameObject);
            EngineDriver.Frame();
            Assert.True(Time.timeScale > 0f && Time.timeScale < 1f);
            Assert.False(hud.activeSelf);
            EngineDriver.RunUntil(() => Time.timeScale == 0f, 100);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameManager.Pause.getState());

            UICamera.Click(button.gameObject);
            EngineDriver.RunUntil(() => Time.timeScale == 1f, 100);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(hud.activeSelf);
            Assert.False(GameManager.Pause.getState());
        }

        // RACE-6: while a tutorial holds the pause button off, a tap leaves the game running.
        [Fact]
        public void PauseButtonDoesNothingWhileATutorialHoldsItOff()
        {
            MakeGameManager();
            PauseButton.dontEnable = true;
            try
            {
                var button = Make<PauseButton>("PauseButton");
                EngineDriver.Frame();
                UICamera.Click(button.gameObject);
                Frames(30);
                Assert.Equal(1f, Time.timeScale);
                Assert.False(GameManager.Pause.getState());
            }
            finally { PauseButton.dontEnable = false; }
        }
    }
}
