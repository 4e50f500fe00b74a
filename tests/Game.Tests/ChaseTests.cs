using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Cars of the city that drive themselves (police, rival, civilians) and what the player's car does to them.</summary>
    public static class Traffic
    {
        /// <summary>The game's top-down camera, 40 m above the given point (the scene's CameraManager sets its field of view).</summary>
        public static Camera TopDownCamera(Vector3 over)
        {
            var go = new GameObject("MainCamera");
            go.tag = "MainCamera";
            var cam = go.AddComponent<Camera>();
            go.transform.position = over + Vector3.up * 40f;
            go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            return cam;
        }

        static GameObject assets;

        /// <summary>A prefab: an active object kept under an inactive root, so that it stays dormant as an asset does, and its clones
        /// (made without a parent) are live.</summary>
        public static GameObject Asset(string name)
        {
            if (assets == null) { assets = new GameObject("Assets"); assets.SetActive(false); }
            var go = new GameObject(name);
            go.transform.parent = assets.transform;
            return go;
        }

        /// <summary>A car prefab: body, vehicle, health, crash handler, then the given parts.</summary>
        public static GameObject CarPrefab(string name, Action<GameObject> parts)
        {
            var go = Asset(name);
            go.AddComponent<Rigidbody>();
            go.AddComponent<EVP.VehicleController>();
            go.AddComponent<BoxCollider>();
            go.AddComponent<HealthController>();
            go.AddComponent<CrashHandler>();
            parts(go);
            return go;
        }

        /// <summary>Damage smoke with its three particle levels and an explosion.</summary>
        public static SmokeController Smoke(GameObject car)
        {
            GameObject Particles(string n) { var p = Asset(n); p.AddComponent<ParticleSystem>(); return p; }
            var smoke = car.AddComponent<SmokeController>();
            smoke.particlesPrefabs = new[] { Particles("SmokeLight"), Particles("SmokeMedium"), Particles("SmokeHeavy") };
            return smoke;
        }

        public static GameObject Prefab(string name) { var go = Asset(name); go.AddComponent<Rigidbody>(); return go; }

        /// <summary>A straight road of the AI paths, from a point along a direction.</summary>
        public static StraightPoints Road(string name, Vector3 from, Vector3 direction, float length = 200f)
        {
            return MissionScene.Make<StraightPoints>(name, r =>
            {
                r.transform.position = from;
                r.points = Enumerable.Range(0, 5).Select(i => from + direction.normalized * (length * i / 4f)).ToList();
            });
        }

        /// <summary>The player's car gets the crash handler every car has: a hit at 10 m/s or more deals `damage`, a touch nothing.</summary>
        public static CrashHandler Bumper(MissionScene s, float damage)
        {
            var crash = s.carObject.GetComponent<CrashHandler>() ?? s.carObject.AddComponent<CrashHandler>();
            crash.maxDamage = damage;
            crash.minDamage = 0f;
            return crash;
        }

        /// <summary>Two bodies meet: the engine sends OnCollisionEnter to the scripts of both, each told about the other.</summary>
        public static void Crash(GameObject a, GameObject b, float speed)
        {
            Send(a, b, speed);
            Send(b, a, speed);
        }

        static void Send(GameObject self, GameObject other, float speed)
        {
            var collider = other.GetComponent<Collider>() ?? other.AddComponent<BoxCollider>();
            var hit = new Collision
            {
                collider = collider,
                relativeVelocity = Vector3.forward * speed,
                contacts = new[] { new ContactPoint { point = self.transform.position, normal = Vector3.back } },
            };
            foreach (var m in self.GetComponents<MonoBehaviour>().ToList())
            {
                var cb = m.GetType().GetMethod("OnCollisionEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                cb?.Invoke(m, new object[] { hit });
            }
        }

        /// <summary>The HUD's destruction points: each XP gain flies to the counter (a DP flyer, one second) and lands there, shown
        /// ×10 on the returned label (TopPanel.DestructionPointsDisplay).</summary>
        public static UILabel DestructionFlyers(MissionScene s)
        {
            var counter = new GameObject("Destruction").AddComponent<UILabel>();
            s.topPanel.settings.ui.destructionLabel = counter;
            var level = s.topPanel.settings.ui.level;
            level.label = new GameObject("Level").AddComponent<UILabel>();
            level.label.transform.parent = s.topPanel.transform;
            var flyer = new GameObject("EarnDP");
            flyer.SetActive(false);
            var earn = flyer.AddComponent<UIEarnXP>();
            earn.pointType = UIEarnXP.PointType.Destruction;
            earn.sprite = new GameObject("Sprite").AddComponent<UISprite>();
            earn.sprite.transform.parent = flyer.transform;
            level.earnDPPrefab = flyer;
            return counter;
        }

        /// <summary>The player's car drives along +z, one engine frame per `step` metres.</summary>
        public static void Drive(MissionScene s, float metres, float step = 5f)
        {
            for (float d = 0; d < metres; d += step)
            {
                s.carObject.transform.position += Vector3.forward * step;
                EngineDriver.Frame();
            }
        }
    }

    // The rival (MISSION-2) and the police chase (CHASE-1).
    public class ChaseTests : GameTest
    {
        // ---------- MISSION-2: The Rival ----------

        static AIEscaperManuallyPlaceable Rival(Vector3 at)
        {
            // a two-way street: the rival can always pick a lane again at the end of its path
            var road = Traffic.Road("RivalRoad", at, Vector3.forward);
            var back = Traffic.Road("RivalRoadBack", at + Vector3.forward * 200f + Vector3.right * 4f, Vector3.back);
            MissionScene.Make<SpawnPointManager>("SpawnPointManager", m => { m.spawnPoints = new List<SpawnPointManager.SpawnPoint>(); m.wayPoints = new List<WayPoints> { road, back }; });
            var go = Traffic.CarPrefab("Rival", car =>
            {
                car.transform.position = at;
                var ai = car.AddComponent<AIEscape>();
                ai.followTraceController = new FollowTraceController();
                ai.speedBasedOnDistance = new AIEscape.SpeedBasedOnDistance();
                ai.carDoors = new List<CarDoorLock>();
                car.AddComponent<MissionCarChaseTrigger>();
                Traffic.Smoke(car);
                var feedback = car.AddComponent<DamageFeedbackController>();
                feedback.carPartsFeedback = new CarPartFeedback[0];
                feedback.wreckPrefab = Traffic.Prefab("RivalWreck");
                car.AddComponent<AIEscaperManuallyPlaceable>().startPoint = road;
            });
            var rival = Object.Instantiate(go, at, Quaternion.identity);
            return rival.GetComponent<AIEscaperManuallyPlaceable>();
        }

        static (MissionScene, RivalFlow, AIEscaperManuallyPlaceable, TheRivalPlaceableTrigger) TheRival(float missionTime = 180f)
        {
            var s = MissionScene.Build("TheRival", "The Rival");
            s.chase.switchSceneOnCrash = false; // the rival's scene shows RivalFlow's own failure screen for a wreck
            var flow = MissionScene.Make<RivalFlow>("RivalFlow", f => { f.missionTime = missionTime; f.tutorialUI = s.tutorialUI; });
            var rival = Rival(new Vector3(0f, 0f, 60f));
            var trigger = MissionScene.Make<TheRivalPlaceableTrigger>("RivalTrigger", t => t.placeableEscaper = new[] { rival });
            EngineDriver.Frame();
            return (s, flow, rival, trigger);
        }

        // MISSION-2: the rival waits until the player's car drives through its trigger, then the chase is on; every full-speed hit
        // takes its toll and makes it lose control; wrecked, it blows up, the cops stop, the level is marked completed and the
        // success screen pays out.
        [Fact]
        public void WreckingTheRivalCompletesTheLevel()
        {
            var (s, flow, rival, trigger) = TheRival();
            Traffic.Bumper(s, 40f);
            var escape = rival.aiEscape;
            Assert.Equal(RivalFlow.State.Start, flow.state);
            Assert.True(TimerUI.Singleton.isActive);
            Assert.False(escape.enabled);

            MissionScene.Enter(trigger, new GameObject("Civilian").AddComponent<BoxCollider>());
            Assert.False(escape.enabled);
            MissionScene.Enter(trigger, s.CarCollider);
            Assert.Equal(RivalFlow.State.Chasing, flow.state);
            Assert.True(escape.enabled);
            Assert.False(rival.GetComponent<MissionCarChaseTrigger>().enabled);
            EngineDriver.RunFor(1f);

            s.carObject.transform.position = rival.transform.position + Vector3.back * 6f;
            Traffic.Crash(s.carObject, rival.gameObject, 20f);
            EngineDriver.Frame();
            Assert.Equal(60f, escape.currentHealth, 3);
            Assert.Equal(0f, escape.vehicleController.motorInput);
            Assert.Equal(0.2f, escape.vehicleController.handbrakeInput);
            Traffic.Crash(s.carObject, rival.gameObject, 20f);
            Traffic.Crash(s.carObject, rival.gameObject, 20f);
            EngineDriver.Frame();
            Assert.Equal(0f, escape.currentHealth);
            Assert.False(GameManager.Player.isControleOn);
            Assert.True(GameManager.stopCops);

            Assert.True(EngineDriver.RunUntil(() => s.result.gameObject.activeSelf));
            Assert.False(rival.gameObject.activeSelf);
            Assert.Equal(MissionResultUI.Result.SuccessTime, s.result.result);
            Assert.True(s.result.ui.successTime.container.activeSelf);
            Assert.Equal(1, ObscuredPrefs.GetInt("TheRival_Completed"));
            Assert.False(GameManager.levelFailed);
            Assert.True(GameManager.Player.cash > 0);
            Assert.Empty(s.exceptions);
        }

        // MISSION-2: running out of mission time, or getting the player's car wrecked, fails the level with the matching screen.
        [Theory]
        [InlineData(false, MissionResultUI.Result.FailByTime)]
        [InlineData(true, MissionResultUI.Result.FailByDamage)]
        public void TheRivalIsLostByTimeOrByWreck(bool wreck, MissionResultUI.Result expected)
        {
            LevelManager.LastCompletedLevelID = "Tutorial_default";
            var (s, flow, rival, trigger) = TheRival(missionTime: 20f);
            MissionScene.Enter(trigger, s.CarCollider);
            EngineDriver.RunFor(5f);
            Assert.False(s.result.gameObject.activeSelf);
            if (wreck) s.health.onHitByBlast(1000f);

            Assert.True(EngineDriver.RunUntil(() => s.result.gameObject.activeSelf, 40 * 30), Application.loadedLevelName);
            Assert.Equal(expected, s.result.result);
            Assert.True((expected == MissionResultUI.Result.FailByTime ? s.result.ui.failTime : s.result.ui.failDamage).container.activeSelf);
            Assert.True(GameManager.levelFailed);
            Assert.Equal(-1, ObscuredPrefs.GetInt("TheRival_Completed", -1));
            Assert.Equal(0, GameManager.Player.cash);
            Assert.Equal("TheRival", Application.loadedLevelName);
            Assert.Empty(s.exceptions);
        }

        // ---------- CHASE-1: police ----------

        static GameObject CopPrefab(string name = "Cop")
        {
            return Traffic.CarPrefab(name, car =>
            {
                var cop = car.AddComponent<AIChase>();
                cop.followTraceController = new FollowTraceController();
                Traffic.Smoke(car);
                var feedback = car.AddComponent<DamageFeedbackController>();
                feedback.carPartsFeedback = new CarPartFeedback[0];
                feedback.wreckPrefab = Traffic.Prefab("CopWreck");
            });
        }

        /// <summary>A chase scene: the player's car leaves its trace, the camera looks down on it, the spawn manager holds the cop prefab.</summary>
        static MissionScene ChaseScene(int count, Action<MissionScene> before = null)
        {
            var s = MissionScene.Build("Cruise", "Free Ride");
            s.carObject.AddComponent<CarTrace>();
            s.chaseSpawn.prefabs.Add(CopPrefab());
            s.chaseSpawn.count = count;
            before?.Invoke(s);
            EngineDriver.Frame();
            return s;
        }

        static List<AIChase> Cops() { return Object.FindObjectsOfType<AIChase>().ToList(); }

        // CHASE-1: once the chase is on (the flow's SpawnChasersEvent), pooled cops come in on the player's trace, off screen behind
        // the car, facing it and already driving at it; never more at once than the event's count, however many wait in the pool;
        // a cop wrecked by the player blows up at once,
        // pays its 10 cash and 20 XP, leaves its wreck, goes back to the pool, and the next one comes in.
        [Fact]
        public void CopsComeFromBehindOneAtATimeAndAWreckedOneIsReplaced()
        {
            var s = ChaseScene(count: 3, before: sc => Traffic.DestructionFlyers(sc));
            var car = s.carObject.transform;
            Traffic.Drive(s, 150f);
            var camera = Traffic.TopDownCamera(car.position);
            EngineDriver.RunFor(3f);
            Assert.Empty(Cops());

            Events.instance.Raise(new SpawnChasersEvent { count = 1 });
            Assert.True(EngineDriver.RunUntil(() => Cops().Count == 1, 300));
            var cop = Cops()[0];
            var trace = car.GetComponent<CarTrace>().traces;
            Assert.Contains(cop.transform.position, trace);
            var behind = car.position - cop.transform.position;
            Assert.True(behind.z > 0f);
            Assert.True(camera.WorldToViewportPoint(cop.transform.position).y < -0.2f, "spawned in sight: " + behind);
            Assert.True(Vector3.Dot(cop.transform.forward, behind.normalized) > 0.99f);
            Assert.Equal(40f, Vector3.Dot(cop.m_rigidbody.velocity, behind.normalized), 2);
            EngineDriver.Frame();
            Assert.Contains(cop, s.chase.chasers);
            Assert.Equal(1f, cop.vehicleController.motorInput);
            EngineDriver.RunFor(3f);
            Assert.Single(Cops());

            Traffic.Bumper(s, 100f);
            Traffic.Crash(s.carObject, cop.gameObject, 20f);
            Assert.False(cop.gameObject.activeSelf);
            Assert.Equal(10, GameManager.Player.cash);
            Assert.Contains(Object.FindObjectsOfType<Rigidbody>(), b => b.name.StartsWith("CopWreck"));
            Assert.Equal(1, Object.FindObjectOfType<EventTrackingManager>().totalChaserCarDestroyedByPlayer);
            EngineDriver.RunFor(2f);
            Assert.Equal(20, s.topPanel.DestructionPointsDisplay);
            Assert.True(EngineDriver.RunUntil(() => Cops().Count == 1, 300));
            Assert.Equal(100f, Cops()[0].GetComponent<HealthController>().currentHealth);
            Assert.Empty(s.exceptions);
        }

        // CHASE-1: the chase ends two ways: escaped (StopChasersEvent with explosion, as the mission flows raise it) the cops blow up
        // and no more come until the next chase, which brings its cops again; the player's car wrecked, the cops stop where
        // they are, braking, and the game fades back to the garage.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChaseEndsWithTheCopsBlownUpOrStoppingAtTheWreck(bool playerWrecked)
        {
            var s = ChaseScene(count: 2);
            Traffic.Drive(s, 150f);
            Traffic.TopDownCamera(s.carObject.transform.position);
            s.chaseSpawn.forceSpawn = true;
            Assert.True(EngineDriver.RunUntil(() => Cops().Count == 2, 600));
            var cops = Cops();

            if (playerWrecked) s.health.onHitByBlast(1000f);
            else Events.instance.Raise(new StopChasersEvent { withExplosion = true });
            EngineDriver.Frame();
            EngineDriver.Frame();

            if (playerWrecked)
            {
                Assert.All(cops, c => Assert.True(c.gameObject.activeSelf && c.isPlayerCaught));
                Assert.All(cops, c => Assert.Equal(1f, c.vehicleController.brakeInput));
                Assert.True(GameManager.stopCops);
                Assert.False(s.chaseSpawn.enabled);
                Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "garage"));
            }
            else
            {
                Assert.All(cops, c => Assert.False(c.gameObject.activeSelf));
                Assert.False(s.chaseSpawn.forceSpawn);
                EngineDriver.RunFor(5f);
                Assert.Empty(Cops());
                Assert.Equal("Cruise", Application.loadedLevelName);
                Assert.Equal(0, GameManager.Player.cash);
                Events.instance.Raise(new SpawnChasersEvent { count = 2 }); // the next chase in the same scene
                Assert.True(EngineDriver.RunUntil(() => Cops().Count == 2, 600));
            }
            Assert.Empty(s.exceptions);
        }

        // CHASE-1: a roadblock trigger keeps its cops parked at their spawn points until the player's car drives in, then sends them
        // all; a "more cops" trigger adds its cars to the pool, so more can chase at once.
        [Fact]
        public void RoadblockSendsItsParkedCopsAndMoreCopsRaiseTheCount()
        {
            var s = ChaseScene(count: 1);
            var roadblock = new GameObject("Roadblock");
            roadblock.SetActive(false);
            for (int i = 0; i < 2; i++)
            {
                var point = new GameObject("Point" + i).AddComponent<ChaserSpawnPoint>();
                point.transform.parent = roadblock.transform;
                point.transform.position = new Vector3(i * 4f, 0f, 300f);
                point.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                point.chaserPrefab = s.chaseSpawn.prefabs[0];
            }
            var block = roadblock.AddComponent<ChaseSpawnTrigger>();
            roadblock.SetActive(true);
            var more = MissionScene.Make<IncreaseChaseSpawnCountTrigger>("MoreCops", t => t.with = 2);
            EngineDriver.Frame();
            s.chaseSpawn.forceSpawn = true;
            EngineDriver.Frame();
            Assert.Empty(Cops());

            MissionScene.Enter(block, s.CarCollider);
            Assert.False(roadblock.activeSelf);
            EngineDriver.RunFor(0.5f);
            var parked = Cops();
            Assert.Equal(2, parked.Count);
            Assert.Contains(parked, c => c.transform.position == new Vector3(4f, 0f, 300f));
            Assert.All(parked, c => Assert.True(Vector3.Dot(c.transform.forward, Vector3.back) > 0.99f));

            Assert.Equal(1, s.chaseSpawn.count);
            MissionScene.Enter(more, s.CarCollider);
            Assert.Equal(3, s.chaseSpawn.count);
            Assert.False(more.gameObject.activeSelf);
            Assert.Empty(s.exceptions);
        }
    }
}
