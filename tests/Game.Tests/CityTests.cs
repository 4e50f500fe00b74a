using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The city: built over frames and its traffic (CITY-1), props to smash (CITY-2), pick-ups (CITY-3), mines (CITY-4).
    public class CityTests : GameTest
    {
        static NotificationUI NotificationPrefab()
        {
            var go = new GameObject("NotificationUI");
            go.SetActive(false);
            var n = go.AddComponent<NotificationUI>();
            n.bigNoty = new GameObject("Big").AddComponent<UISprite>();
            n.smallNoty = new GameObject("Small").AddComponent<UISprite>();
            n.bigNoty.transform.parent = go.transform;
            n.smallNoty.transform.parent = go.transform;
            n.bigNotyText = n.bigNoty.gameObject.AddComponent<UILabel>();
            n.smallNotyText = n.smallNoty.gameObject.AddComponent<UILabel>();
            n.notificationUITypes = new NotificationUI.NotificationUIType[0];
            return n;
        }

        static DropsTrigger Drop(string name, float cash)
        {
            return MissionScene.Make<DropsTrigger>(name, d => d.reward = new DropsReward { cash = cash });
        }

        static MissionScene City()
        {
            var s = MissionScene.Build("Civilian_Traffic", "Free Ride");
            var prefab = NotificationPrefab();
            MissionScene.Make<DropsManager>("DropsManager", d =>
            {
                d.notificationUIPrefab = prefab.gameObject;
                d._UICamera = new GameObject("UICamera").AddComponent<Camera>();
            });
            return s;
        }

        // CITY-3: a hidden cash drop pays its reward once, says "YOU FOUND CASH!", and stays gone after a restart.
        [Fact]
        public void HiddenCashDropPaysOnceAndStaysFoundAfterARestart()
        {
            var s = City();
            var drop = Drop("Drop_Alley", 500);
            var other = Drop("Drop_Roof", 700);
            EngineDriver.Frame();

            MissionScene.Enter(drop, s.CarCollider);
            Assert.Equal(500, GameManager.Player.cash);
            Assert.False(drop.gameObject.activeSelf);
            var notification = Object.FindObjectOfType<NotificationUI>();
            Assert.True(notification.gameObject.activeSelf);
            Assert.Equal("YOU FOUND CASH!", notification.bigNotyText.text);
            Assert.Equal("500,-", notification.smallNotyText.text);
            Assert.Empty(s.exceptions);

            Restart();
            s = City();
            drop = Drop("Drop_Alley", 500);
            other = Drop("Drop_Roof", 700);
            EngineDriver.Frame();
            Assert.False(drop.gameObject.activeSelf);
            Assert.True(other.gameObject.activeSelf);
            Assert.Equal(500, GameManager.Player.cash);
        }

        // CITY-3: a cash pick-up on the road is added to the player's cash when the player's car, not another car, drives through it.
        [Fact]
        public void CashPickupGoesToThePlayerCarOnly()
        {
            var s = City();
            var pickup = MissionScene.Make<CashCollectableSP>("Cash", c => c.value = 250);
            var cop = new GameObject("Cop").AddComponent<BoxCollider>();
            EngineDriver.Frame();

            MissionScene.Enter(pickup, cop);
            Assert.True(pickup.gameObject.activeSelf);
            MissionScene.Enter(pickup, s.CarCollider);
            Assert.False(pickup.gameObject.activeSelf);
            Assert.Equal(250, GameManager.Player.cash);
            Assert.Empty(s.exceptions);
        }

        static ProximityMineObject Mine(string name, Transform container)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.parent = container;
            var mine = go.AddComponent<ProximityMineObject>();
            ParticleSystem Particles(string n) { var p = new GameObject(n).AddComponent<ParticleSystem>(); p.transform.parent = go.transform; return p; }
            mine.greenLight = Particles("Green");
            mine.redLight = Particles("Red");
            mine.explosion = Particles("Explosion");
            mine.minePlaceholder = new GameObject("Placeholder");
            mine.minePlaceholder.transform.parent = go.transform;
            mine.detonationDelay = 1f;
            mine.blastRadius = 10f;
            mine.blastDamage = 50f;
            go.SetActive(true);
            return mine;
        }

        /// <summary>A car's shield collider, on the layer given, two levels under the car as the mine looks for it.</summary>
        static void Shield(GameObject car, int layer)
        {
            var body = new GameObject("Body");
            body.transform.SetParent(car.transform, false);
            var shield = new GameObject("Shield");
            shield.layer = layer;
            shield.transform.SetParent(body.transform, false);
            shield.AddComponent<SphereCollider>();
        }

        // CITY-4: a mine driven over turns red, explodes after its delay and disappears; its blast hurts a car 4 m away by
        // the distance, not one 30 m away; the field of mines comes back only once every mine has gone off, after the
        // respawn time; a mine gone off does not trigger again.
        [Fact]
        public void MineExplodesAfterItsDelayAndTheFieldRespawnsOnceAllWentOff()
        {
            var s = City();
            var field = new GameObject("Mines");
            field.SetActive(false);
            var a = Mine("MineA", field.transform);
            var b = Mine("MineB", field.transform);
            field.AddComponent<ProximityMineContainer>().respawnTime = 3f;
            field.SetActive(true);
            a.transform.position = new Vector3(4, 0, 0);
            Shield(s.carObject, 19);
            var cop = Object.Instantiate(Traffic.CarPrefab("Cop", c => Shield(c, 11)), new Vector3(30, 0, 0), Quaternion.identity);
            EngineDriver.Frame();
            Assert.True(a.greenLight.isPlaying);

            MissionScene.Enter(a, s.CarCollider);
            Assert.True(a.activated);
            Assert.True(a.redLight.isPlaying);
            Assert.False(a.greenLight.isPlaying);
            EngineDriver.RunFor(0.5f);
            Assert.False(a.explosion.isPlaying);
            EngineDriver.RunFor(0.6f);
            Assert.True(a.explosion.isPlaying);
            Assert.False(a.minePlaceholder.activeSelf);
            Assert.Equal(100f - 50f * (1f - 4f / 10f), s.health.currentHealth, 3);
            Assert.Equal(100f, cop.GetComponent<HealthController>().currentHealth);

            MissionScene.Enter(a, s.CarCollider);
            Assert.False(a.activated);
            EngineDriver.RunFor(4f);
            Assert.False(a.minePlaceholder.activeSelf);

            MissionScene.Enter(b, s.CarCollider);
            EngineDriver.RunFor(1.1f);
            Assert.False(b.minePlaceholder.activeSelf);
            EngineDriver.RunFor(3.1f);
            Assert.True(a.minePlaceholder.activeSelf && b.minePlaceholder.activeSelf);
            Assert.True(a.greenLight.isPlaying);
            Assert.Empty(s.exceptions);
        }

        // CITY-3, CITY-4: the car its holder makes the player's (as Player.spawnCar does) has its mesh colliders on the "Player"
        // layer: driving through a money trigger plays its money visualisation, and a mine's blast 4 m away hurts it.
        [Fact]
        public void PlayerCarMadeByItsHolderSetsOffMoneyVisualisationAndIsHurtByAMine()
        {
            var s = City();
            var cash = Traffic.Asset("CashParticles").AddComponent<ParticleSystem>();
            var holder = new PlayerCarHolder { pattern = s.car.pattern, lowPolyPrefab = Traffic.CarPrefab("Audi", c =>
            {
                c.AddComponent<Car>();
                c.AddComponent<MoneyVisualizationManager>().particlePrefab = cash.gameObject;
                var body = new GameObject("Body");
                body.transform.SetParent(c.transform, false);
                new GameObject("Mesh").AddComponent<MeshCollider>().transform.SetParent(body.transform, false);
            }) };
            holder.isPlayer = true;
            var car = GameManager.Player.car = holder.getLowPolyCar;
            var mesh = car.GetComponentInChildren<MeshCollider>();
            var money = MissionScene.Make<MoneyVisualizationTrigger>("MoneyTrigger");
            var mine = Mine("Mine", null);
            mine.transform.position = new Vector3(4, 0, 0);
            EngineDriver.Frame();

            MissionScene.Enter(money, mesh);
            EngineDriver.RunFor(1.1f);
            Assert.True(car.GetComponentInChildren<ParticleSystem>().isPlaying);
            MissionScene.Enter(mine, mesh);
            EngineDriver.RunFor(1.1f);
            Assert.Equal(100f - 50f * (1f - 4f / 10f), car.GetComponent<HealthController>().currentHealth, 3);
            Assert.Empty(s.exceptions);
        }

        // ---------- CITY-1: the city and its traffic ----------

        // CITY-1: the city's blocks and objects are not made all at once but a few per frame; a block switched off is not made,
        // an object is placed where its holder says.
        [Fact]
        public void CityIsBuiltAFewBlocksPerFrame()
        {
            var city = MissionScene.Make<CityManager>("City", c => c.cityPrefabs = Enumerable.Range(0, 8).Select(i =>
            {
                var block = Traffic.Asset("Block" + i);
                block.transform.position = new Vector3(i * 50f, 0f, 0f);
                return new CityPrefabHolder { prefab = block, isActive = i != 5 };
            }).ToList());
            var lamp = Traffic.Asset("Lamp");
            var objects = MissionScene.Make<CityObjectsManager>("CityObjects", c => c.cityObjectPrefabs = Enumerable.Range(0, 6).Select(i => new CityObjectPrefabHolder
            {
                prefab = lamp, position = new Vector3(0f, 0f, i * 10f), rotation = Quaternion.Euler(0f, 90f, 0f), scale = Vector3.one * 2f,
            }).ToList());

            var built = new List<int>();
            for (int frame = 0; frame < 8; frame++)
            {
                EngineDriver.Frame();
                built.Add(city.cityPrefabs.Count(h => h.instance != null));
            }
            Assert.Equal(0, built[0]);
            Assert.True(built.Count(n => n > 0 && n < 7) >= 3, string.Join(",", built));
            Assert.Equal(7, built.Last());
            Assert.Null(city.cityPrefabs[5].instance);
            Assert.Equal(new Vector3(300f, 0f, 0f), city.cityPrefabs[6].instance.transform.position);
            Assert.True(city.cityPrefabs[6].instance.activeInHierarchy);

            var lamps = objects.cityObjectPrefabs.Select(h => h.instance).ToList();
            Assert.All(lamps, l => Assert.NotNull(l));
            Assert.Equal(new Vector3(0f, 0f, 50f), lamps[5].transform.position);
            Assert.Equal(Vector3.one * 2f, lamps[5].transform.localScale);
            Assert.Equal(90f, lamps[5].transform.eulerAngles.y, 2);
        }

        static GameObject CivilianPrefab(string name)
        {
            return Traffic.CarPrefab(name, car =>
            {
                var ai = car.AddComponent<AICivilian>();
                ai.wreckPrefab = Traffic.Prefab(name + "Wreck");
                ai.destroyXP = 20;
                Traffic.Smoke(car);
            });
        }

        /// <summary>Free ride: the player's car at the origin heading +z under the top-down camera; oncoming lanes with spawn points
        /// in sight (5 m ahead), off screen ahead (60 m) and behind (60 m back); the civilian pool.</summary>
        static (MissionScene, CivilianSpawnManager, SpawnPointManager.SpawnPoint) Traffic_(int count)
        {
            var s = MissionScene.Build("Civilian_Traffic", "Free Ride");
            Traffic.TopDownCamera(Vector3.zero);
            SpawnPointManager.SpawnPoint Point(float z)
            {
                var lane = Traffic.Road("Lane" + z, new Vector3(4f, 0f, z), Vector3.back);
                return new SpawnPointManager.SpawnPoint { position = lane.points[0], direction = Vector3.back, parent = lane };
            }
            var ahead = Point(60f);
            MissionScene.Make<SpawnPointManager>("SpawnPointManager", m =>
            {
                m.spawnPoints = new List<SpawnPointManager.SpawnPoint> { Point(5f), ahead, Point(-60f) };
                m.wayPoints = m.spawnPoints.Select(p => p.parent).ToList();
            });
            var spawner = MissionScene.Make<CivilianSpawnManager>("CivilianSpawnManager", m =>
            {
                m.prefabs = new List<GameObject> { CivilianPrefab("Taxi"), CivilianPrefab("Van") };
                m.count = count;
                m.nextCarSpawnDelay = 0.5f;
            });
            return (s, spawner, ahead);
        }

        static List<AICivilian> Civilians() { return Object.FindObjectsOfType<AICivilian>().ToList(); }

        // CITY-1: civilian cars are pooled and shown one by one only at a spawn point ahead of the player and off screen, never more
        // than the count; a trigger adds its cars to the pool and the count; cars left far behind go back to the pool.
        [Fact]
        public void CiviliansAppearAheadOffScreenUpToTheCount()
        {
            var (s, spawner, ahead) = Traffic_(count: 2);
            var more = MissionScene.Make<IncreaseCivilianSpawnCountTrigger>("MoreTraffic", t => t.with = 2);
            EngineDriver.Frame();
            Assert.Empty(Civilians());

            Assert.True(EngineDriver.RunUntil(() => Civilians().Count == 2, 600));
            EngineDriver.RunFor(3f);
            var shown = Civilians();
            Assert.Equal(2, shown.Count);
            Assert.Equal(2, spawner.showCount);
            Assert.All(shown, c => Assert.Equal(ahead.position, c.transform.position));
            Assert.All(shown, c => Assert.Equal(ahead.parent, c.startPoint));

            MissionScene.Enter(more, new GameObject("Cop").AddComponent<BoxCollider>());
            Assert.Equal(2, spawner.count);
            MissionScene.Enter(more, s.CarCollider);
            Assert.Equal(4, spawner.count);
            Assert.True(EngineDriver.RunUntil(() => Civilians().Count == 4, 600));
            Assert.All(Civilians(), c => Assert.Equal(ahead.position, c.transform.position));

            s.carObject.transform.position = new Vector3(0f, 0f, 400f);
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.Empty(Civilians());
            Assert.Equal(0, spawner.showCount);
            Assert.Empty(s.exceptions);
        }

        // CITY-1: with a count above the number of car models, the pool still fills the count.
        [Fact]
        public void CiviliansFillACountAboveTheNumberOfCarModels()
        {
            var (s, spawner, _) = Traffic_(count: 3);
            Assert.True(EngineDriver.RunUntil(() => Civilians().Count == 3, 600));
            Assert.Equal(3, spawner.showCount);
            Assert.Empty(s.exceptions);
        }

        // CITY-1: a civilian the player's car hits hard is wrecked: it leaves the road (back to the pool), leaves its wreck and gives
        // its destruction XP once; a touch only makes it stop.
        [Theory]
        [InlineData(20f, true)]
        [InlineData(1f, false)]
        public void CivilianHitHardIsWreckedForXp(float speed, bool wrecked)
        {
            var (s, spawner, ahead) = Traffic_(count: 1);
            Traffic.DestructionFlyers(s);
            Traffic.Bumper(s, 100f);
            Assert.True(EngineDriver.RunUntil(() => Civilians().Count == 1, 600));
            var civilian = Civilians()[0];
            EngineDriver.RunFor(0.5f);
            s.carObject.transform.position = ahead.position + Vector3.back * 5f;

            Traffic.Crash(s.carObject, civilian.gameObject, speed);
            EngineDriver.Frame();
            Assert.Equal(0f, civilian.vehicleController.motorInput);
            Assert.Equal(!wrecked, civilian.gameObject.activeSelf);
            EngineDriver.RunFor(2f);

            var tracking = Object.FindObjectOfType<EventTrackingManager>();
            if (!wrecked) Assert.Equal(0f, civilian.vehicleController.motorInput);
            Assert.Equal(wrecked ? 20 : 0, s.topPanel.DestructionPointsDisplay);
            Assert.Equal(wrecked ? 1 : 0, tracking.totalCivCarDestroyedByPlayer);
            Assert.Equal(wrecked, Object.FindObjectsOfType<Rigidbody>().Any(b => b.name.StartsWith("TaxiWreck") || b.name.StartsWith("VanWreck")));
            Assert.Empty(s.exceptions);
        }

        // ---------- CITY-2: props and parked cars ----------

        static BreakableObject Prop(string name, Transform container, Vector3 at, System.Action<BreakableObject> setup = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.parent = container;
            go.transform.position = at;
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>();
            var prop = go.AddComponent<BreakableObject>();
            prop.type = BreakableObject.Type.OnlyWrack;
            prop.wreckPrefab = Traffic.Prefab(name + "Pieces");
            prop.earnXP = 5;
            setup?.Invoke(prop);
            go.SetActive(true);
            return prop;
        }

        static GameObject OtherCar()
        {
            var go = new GameObject("Civilian");
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>();
            go.AddComponent<CrashHandler>();
            return go;
        }

        // CITY-2: a prop hit fast enough breaks into its wreck pieces and disappears; XP only when the player's car broke it; a
        // touch leaves it standing.
        [Theory]
        [InlineData(true, 20f, true, 5)]
        [InlineData(true, 0.5f, false, 0)]
        [InlineData(false, 20f, true, 0)]
        public void PropBreaksWhenHitHardXpForThePlayerOnly(bool byPlayer, float speed, bool broken, int xp)
        {
            var s = MissionScene.Build("Civilian_Traffic", "Free Ride");
            Traffic.DestructionFlyers(s);
            Traffic.Bumper(s, 10f);
            var hydrant = Prop("Hydrant", null, new Vector3(2f, 0f, 20f));
            EngineDriver.Frame();

            Traffic.Crash(byPlayer ? s.carObject : OtherCar(), hydrant.gameObject, speed);
            EngineDriver.RunFor(2f);

            Assert.Equal(!broken, hydrant.gameObject.activeSelf);
            var pieces = Object.FindObjectsOfType<Rigidbody>().Where(b => b.name.StartsWith("HydrantPieces")).ToList();
            Assert.Equal(broken ? 1 : 0, pieces.Count);
            if (broken) Assert.Equal(new Vector3(2f, 0f, 20f), pieces[0].transform.position);
            Assert.Equal(xp, s.topPanel.DestructionPointsDisplay);
            Assert.Empty(s.exceptions);
        }

        // CITY-2: smashing a parked car counts as a car destroyed by the player and blows it up, once; in free ride the row of parked
        // cars comes back once all of it is smashed, after the respawn time, when the player has driven away.
        [Fact]
        public void SmashedParkedCarsExplodeOnceAndComeBackWhenThePlayerIsGone()
        {
            var s = MissionScene.Build("Civilian_Traffic", "Free Ride");
            var counter = Traffic.DestructionFlyers(s);
            Traffic.Bumper(s, 10f);
            var row = new GameObject("ParkedCars");
            row.SetActive(false);
            row.transform.position = new Vector3(6f, 0f, 30f);
            var boom = Traffic.Asset("Explosion").AddComponent<ParticleSystem>();
            var cars = new[] { 25f, 35f }.Select(z => Prop("Sedan" + z, row.transform, new Vector3(6f, 0f, z), p =>
            {
                p.type = BreakableObject.Type.ExplosionAndWrack;
                p.explosionPrefab = boom.gameObject;
                p.earnXP = 10;
                p.gameObject.AddComponent<BreakableCar>().carType = "crony";
            })).ToList();
            var container = row.AddComponent<BreakableContainer>();
            container.respawnTime = 3f;
            int destroyed = 0;
            Events.EventDelegate<CarDestroyedEvent> count = e => destroyed++;
            Events.instance.AddListener(count);
            row.SetActive(true);
            EngineDriver.Frame();

            Traffic.Crash(s.carObject, cars[0].gameObject, 20f);
            Traffic.Crash(s.carObject, cars[0].gameObject, 20f);
            EngineDriver.Frame();
            Assert.False(cars[0].gameObject.activeSelf);
            Assert.Equal(1, destroyed);
            var tracking = Object.FindObjectOfType<EventTrackingManager>();
            Assert.Equal(1, tracking.totalParkedCarDestroyedByPlayer);
            Assert.Equal(1, tracking.totalParkedCronyCarDestroyedByPlayer);
            Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.isPlaying && p.transform.position == new Vector3(6f, 0f, 25f));
            EngineDriver.RunFor(1.5f);
            Assert.Equal("100", counter.text);

            Traffic.Crash(s.carObject, cars[1].gameObject, 20f);
            EngineDriver.RunFor(5f);
            Assert.False(cars[1].gameObject.activeSelf);
            Assert.False(cars[0].gameObject.activeSelf);
            Assert.Equal("200", counter.text);

            s.carObject.transform.position = new Vector3(0f, 0f, 200f);
            EngineDriver.RunFor(0.5f);
            Assert.True(cars[0].gameObject.activeSelf && cars[1].gameObject.activeSelf);
            Assert.Equal(new Vector3(6f, 0f, 35f), cars[1].transform.position);
            Events.instance.RemoveListener(count);
            Assert.Empty(s.exceptions);
        }
    }
}
