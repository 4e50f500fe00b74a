using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The city: pick-ups (CITY-3), mines (CITY-4).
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

        // CITY-4: a mine driven over turns red, explodes after its delay and disappears; the field of mines comes back
        // only once every mine has gone off, after the respawn time; a mine gone off does not trigger again.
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
    }
}
