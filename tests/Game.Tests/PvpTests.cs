using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>SceneTest with the other players of the web API: their games sign in and post their races as the
    /// game does (user/auth, leaderboard/, racedata/).</summary>
    public abstract class PvpTest : SceneTest
    {
        protected static readonly HttpClient http = new HttpClient();

        protected static JObject Post(GameServer.Server server, string path, object body)
        {
            var answer = http.PostAsync(server.ApiBaseUrl + path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "text/json")).Result;
            return JObject.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A player signed in to the web API with a score on the leaderboard (a level's best race).</summary>
        protected static void Racer(GameServer.Server server, string uniqueId, string name, int score, string picture = null, string facebookId = null)
        {
            Post(server, "/api/user/auth", new WAUserAuthDetails { uniqueIdentifier = uniqueId, name = name, profileImage = picture, facebookId = facebookId });
            if (score > 0)
                Post(server, "/api/leaderboard", new WALeaderboardData { uniqueIdentifier = uniqueId, levelID = "pvp_1", score = score, carName = "Audi A1", carTier = "T1" });
        }

        protected static void OtherRacer(GameServer.Server server, string uniqueId, string name, int score, string picture = null, string facebookId = null)
        {
            Racer(server, uniqueId, name, score, picture, facebookId);
        }

        /// <summary>The web API manager pointed at an address (a port nothing listens on: no answer).</summary>
        protected static AzureWebAppApiManager Api(string baseUrl)
        {
            var go = new GameObject("AzureWebAppApiManager");
            go.SetActive(false);
            var api = go.AddComponent<AzureWebAppApiManager>();
            Host.FirstScene.SetField(api, "apiBaseUrl", baseUrl);
            go.SetActive(true);
            return api;
        }

        /// <summary>The header of a PNG image of that size (what the engine reads of a picture).</summary>
        protected static byte[] Png(int width, int height)
        {
            var png = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            png[16] = (byte)(width >> 24); png[17] = (byte)(width >> 16); png[18] = (byte)(width >> 8); png[19] = (byte)width;
            png[20] = (byte)(height >> 24); png[21] = (byte)(height >> 16); png[22] = (byte)(height >> 8); png[23] = (byte)height;
            return png;
        }

        /// <summary>The game signs the player in (user/auth) as it does at start.</summary>
        protected static void SignIn()
        {
            var auth = Object.FindObjectOfType<AzureUserAuthentication>() ?? new GameObject("AzureUserAuthentication").AddComponent<AzureUserAuthentication>();
            auth.isAuthenticationSucceed = false;
            auth.Authenticate();
            Assert.True(EngineDriver.RunUntil(() => auth.isAuthenticationSucceed));
        }
    }

    /// <summary>The multiplayer race scene: the player's cars (an Audi, a BMW bought too) with their race models, the player's
    /// car spawned on the start, the level raced, the race path, the fader, the connection warning, the cups, and the
    /// AsyncManager that loads the recorded races of the other players and runs them as AIBoss cars.</summary>
    public abstract class PvpRaceTest : PvpTest
    {
        protected LevelData level;
        protected AsyncManager async;

        /// <summary>A car whose engine has a stock part (top speed 20, the car's default) and a tuned one (30), both installed.</summary>
        protected static PlayerCarPattern RaceCar(string merk, string model, Car.Tier tier)
        {
            var stock = GarageTest.Part(0, 20f, upgraded: true);
            stock.isDefault = true;
            return GarageTest.Pattern(merk, model, tier, engine: new[] { stock, GarageTest.Part(500, 30f, upgraded: true) });
        }

        /// <summary>A car's race model (lowPolyPrefab) as the art sets it up; it sits under an inactive holder, so that
        /// the prefab stays asleep and its copies come alive.</summary>
        protected static GameObject RaceModel(PlayerCarPattern p)
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var prefab = new GameObject(p.fullName);
            prefab.transform.SetParent(holder.transform, false);
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<EVP.VehicleController>();
            prefab.AddComponent<Car>();
            prefab.AddComponent<CrashHandler>();
            prefab.AddComponent<HealthController>();
            prefab.AddComponent<TimerBarController>();
            prefab.AddComponent<CruiseChaseController>();
            var hyper = prefab.AddComponent<HyperMode>();
            hyper.renderers = new MeshRenderer[0];
            hyper.particleSystem = new ParticleSystem[0];
            prefab.AddComponent<AISensor>().enabled = false;
            prefab.AddComponent<Nitro>().properties = new NitroProperties();
            var audio = new GameObject("Audio");
            audio.transform.SetParent(prefab.transform, false);
            new GameObject("Engine").transform.SetParent(audio.transform, false);
            return prefab;
        }

        /// <summary>The player's collection: the Audi (the free car) and the BMW, both owned; the Audi is driven.</summary>
        protected static void Garage(Player p)
        {
            p.carCollection = ScriptableObject.CreateInstance<PlayerCarCollection>();
            foreach (var car in new[] { RaceCar("Audi", "A1", Car.Tier.T1), RaceCar("BMW", "M3", Car.Tier.T2) })
                p.carCollection.holders.Add(new PlayerCarHolder { pattern = car, lowPolyPrefab = RaceModel(car) });
        }

        /// <summary>The race scene up to the AsyncManager (made by Race()).</summary>
        protected void RaceScene(GameServer.Server server, string apiUrl = null)
        {
            GameManager.Pause = new Pause();
            Time.timeScale = 1f;
            Application.LoadLevel("RaceTrack");
            EngineDriver.Frame();
            if (server != null) Api(server); else Api(apiUrl);
            var bar = RaceTests.HealthBarPrefab();
            GameObject BarPart(string name) { var g = new GameObject(name); g.transform.SetParent(bar.transform, false); return g; }
            bar.agressionClean = BarPart("Clean"); bar.agressionNormal = BarPart("Normal"); bar.agressionHunting = BarPart("Hunting");
            bar.atlas = bar.gameObject.AddComponent<ProfileImageAtlas>(); // the racers' pictures, copied into places of one atlas
            bar.atlas.atlas = new Texture2D(1800, 200);
            bar.atlas.sprites = Enumerable.Range(0, 9).Select(i =>
            {
                var place = Sprite.Create(bar.atlas.atlas, new Rect(200 * i, 0, 200, 200), new Vector2(0.5f, 0.5f));
                place.name = i < 8 ? "profile_images_" + (i + 1) : "default";
                return place;
            }).ToArray();
            new GameObject("Start").AddComponent<PlayerSpawnPoint>();
            Session(Garage);
            GameManager.Player.carCollectionInstance.getFreeCar("BMW_M3");
            GameManager.Player.CurrentTutorial = Player.Tutorials.Completed;
            level = new LevelData { toScene = "RaceTrack", sceneOption = "1", isPVP = true, PVPRewards = new System.Collections.Generic.List<Price>
            {
                new Price { cash = 3000, gold = 3, researchPoints = 30, currency = Currency.All }, new Price { cash = 2000 }, new Price { cash = 1000 }, new Price { cash = 500 },
            } };
            LevelManager.Singleton.levels.Add(level);
            LevelManager.CurrentLevelData = level;
            Make<EventTrackingManager>("EventTrackingManager");
            Make<RaceProgressIndicatorPath>("RacePath", r =>
            {
                foreach (var x in new[] { 0f, 100f, 200f }) { var wp = new GameObject("WP"); wp.transform.position = new Vector3(x, 0, 0); r.waypoints.Add(wp.transform); }
                r.pathLength = 200f;
            });
            Fader();
            Make<BadConnectionWarning>("BadConnectionWarning", w => w.warning = new GameObject("Warning"));
            Make<DialogStackManager>("DialogStackManager");
            Dialogs("internet_reachability");
            Make<CupManager>("CupManager", c => c.data = RankTests.Cups());
        }

        /// <summary>The AsyncManager as the race scene holds it: a step of 0.1 on the range of 0..1, filter sheets for
        /// top speeds 20, 30 and 40, nine start places.</summary>
        protected AsyncManager Race(bool enabled = true)
        {
            async = Make<AsyncManager>("AsyncManager", a =>
            {
                a.enabled = enabled;
                a.gameObject.AddComponent<AsyncManagerHelper>();
                a.maxSpeedFilterOptions = new MaxSpeedFilterOptions { minAmplifier = 0f, maxAmplifier = 1f, steps = 0.1f, higherCarPowerThreshold = 0.5f };
                a.filterSheets = new[] { 20f, 30f, 40f }.Select(v => new FilterSheet { maxSpeed = v, maxSpeedMaxRange = 10f, MaxSpeedFilterRange = 10f }).ToArray();
                a.spawnPoints = Enumerable.Range(0, 9).Select(i =>
                {
                    var point = new GameObject("Spawn" + i);
                    point.transform.position = new Vector3(0, 0, -5 * i);
                    return new AsyncSpawnPoint { spawnPoint = point.transform };
                }).ToArray();
                a.agressionSettings = new AsyncManager.AgressionSettings
                {
                    agressionTypeMaper = new AsyncManager.AgressionTypeMaper(),
                    cleanRange = new AsyncManager.AgressionTypeRange(), normalRange = new AsyncManager.AgressionTypeRange(), huntingRange = new AsyncManager.AgressionTypeRange(),
                };
            });
            return async;
        }

        /// <summary>Another player's recorded race on the level (racedata/), as that player's game posts it.</summary>
        protected void Recorded(GameServer.Server server, string uniqueId, string name, string car = "BMW_M3", float maxSpeed = 30f, float averageSpeed = 20f, string picture = null)
        {
            Racer(server, uniqueId, name, 0, picture);
            Post(server, "/api/racedata", new WARaceRecordData
            {
                uniqueIdentifier = uniqueId, levelID = level.ID, carName = car, carTier = "T2", carPower = 150, maxSpeed = maxSpeed, averageSpeed = averageSpeed,
                finishTime = 60f, mass = 1300f, carSkinId = string.Empty, nitroJosonData = "[]",
            });
        }
    }

    // PVP-1..PVP-7: multiplayer races against recorded players, results, the prize wheel and seasons; and the server
    // parts other jobs wait for: the ban on the web API (CHEAT-1), the remote config (BOOT-3), profile pictures from
    // the image container (PROFILE-1) and the drag race upload (DRAG-1).
    public class PvpTests : PvpRaceTest
    {
        // ---- PVP-1: starting a multiplayer race ----

        /// <summary>The city with the player's car, three multiplayer levels (two for cars of 15..25 top speed, one for
        /// 40..60) and the multiplayer button.</summary>
        PVPLevelLoader CityWithMultiplayerButton()
        {
            Application.LoadLevel("City");
            EngineDriver.Frame();
            new GameObject("Start").AddComponent<PlayerSpawnPoint>();
            RaceTests.HealthBarPrefab();
            Session(Garage);
            foreach (var (option, min, max) in new[] { ("1", 15f, 25f), ("2", 15f, 25f), ("3", 40f, 60f) })
                LevelManager.Singleton.levels.Add(new LevelData { toScene = "RaceTrack", sceneOption = option, isPVP = true, pvpMinSpeed = min, pvpMaxSpeed = max });
            Make<EventTrackingManager>("EventTrackingManager");
            Fader();
            Dialogs("internet_reachability");
            return Make<PVPLevelLoader>("MultiplayerButton");
        }

        // PVP-1: the button takes the race's fuel and loads a multiplayer level made for the car's stock top speed, picked
        // at random; the next race is on another of those levels.
        [Fact]
        public void MultiplayerButtonTakesFuelAndLoadsALevelForTheCarsSpeed()
        {
            ForgetStatic(typeof(LevelManager), "lastRandomPVPLevelData"); // a fresh start of the app
            var button = CityWithMultiplayerButton();
            Assert.Equal(100f, FuelManager.Singleton.fuel);

            UICamera.Click(button.gameObject);
            Assert.Equal(80f, FuelManager.Singleton.fuel);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "RaceTrack"));
            string first = LevelManager.CurrentLevelData.ID;
            Assert.Contains(first, new[] { "RaceTrack_1", "RaceTrack_2" });
            string other = first == "RaceTrack_1" ? "RaceTrack_2" : "RaceTrack_1";
            Assert.Equal("[\"" + other + "\"]", ObscuredPrefs.GetString("RANDOM_PVP_LEVEL_IDS", ""));

            button = CityWithMultiplayerButton();
            UICamera.Click(button.gameObject);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "RaceTrack"));
            Assert.Equal(other, LevelManager.CurrentLevelData.ID);
            Assert.Equal(60f, FuelManager.Singleton.fuel);
        }

        // PVP-1: offline the button only says so; without the fuel for a race nothing starts.
        [Theory]
        [InlineData(false, 100f)]
        [InlineData(true, 10f)]
        public void MultiplayerRaceDoesNotStartOfflineOrWithoutFuel(bool online, float fuel)
        {
            var button = CityWithMultiplayerButton();
            PlayerLocalData.setFuel(fuel, 0, 100);
            var modalHidden = Heard<HideUIModalEvent>();
            if (!online) Application.internetReachability = NetworkReachability.NotReachable;

            UICamera.Click(button.gameObject);
            EngineDriver.RunFor(3f);

            Assert.Equal("City", Application.loadedLevelName);
            Assert.Equal(fuel, FuelManager.Singleton.fuel);
            Assert.Equal(online ? null : "YOU ARE NOT CONNECTED TO THE INTERNET. RECONNECT TO PLAY PVP RACES OR PLAY CAMPAIGN MISSIONS OFFLINE.", Shown("internet_reachability")?.text.text);
            Assert.Equal(online ? 1 : 0, modalHidden.Count);
        }

        // ---- PVP-2: racing recorded players ----

        // PVP-2: the recorded races of the others on this level within the car's speed range come back from racedata/pvp
        // and each starts as an AIBoss car with the racer's name and picture; the player's own race is not raced, and of
        // eight races seven are kept. A racer too fast for the player is not matched.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RecordedRacesOfOtherPlayersLineUpAsOpponents(bool mineAmongThem)
        {
            var server = StartServer();
            server.PutFile("imagecontainer", "cid.png", Png(64, 64));
            RaceScene(server);
            GameManager.Singleton.imageContainerUrl = server.StorageUrl + "imagecontainer/";
            var others = mineAmongThem ? new[] { "Ann", "Ben", "Cid" } : new[] { "Ann", "Ben", "Cid", "Dan", "Eve", "Fay", "Gus", "Hal" };
            foreach (var name in others) Recorded(server, "racer-" + name, name, picture: name == "Cid" ? "cid.png" : null);
            Recorded(server, "racer-fast", "Speedy", averageSpeed: 25f);
            if (mineAmongThem) Recorded(server, PlayerLocalData.UniqueIdentifier, PlayerLocalData.Name);
            Race();

            Assert.True(EngineDriver.RunUntil(() => AIBoss.Singleton != null && !UILoading.IsActive, 600));
            var bosses = AIBoss.Singleton.bosses;
            Assert.Equal(mineAmongThem ? 3 : 7, bosses.Count);
            Assert.DoesNotContain("Speedy", bosses.Select(b => b.playerName));
            Assert.DoesNotContain(PlayerLocalData.Name, bosses.Select(b => b.playerName));
            Assert.All(bosses, b => Assert.Equal("BMW_M3", b.playerCarName));
            Assert.All(bosses, b => Assert.Equal(30f, b.vehicleController.maxSpeed));
            EngineDriver.Frame();
            var bars = Object.FindObjectsOfType<UIHealthBar>().Where(b => b.target != null && b.target.GetComponent<AIBoss>() != null).ToList();
            Assert.Equal(bosses.Select(b => b.playerName).OrderBy(n => n), bars.Select(b => b.lb_name.text).OrderBy(n => n));
            var cid = bosses.Single(b => b.playerName == "Cid");
            Assert.True(EngineDriver.RunUntil(() => cid.profileImage != null));  // Cid's picture, from the image container
            Assert.Equal("profile_images_" + cid.profileImageIndex, bars.Single(b => b.lb_name.text == "Cid").profileImage.sprite.name);
            var search = JObject.Parse(log.First(l => l.StartsWith("WARaceDataSearchParams ")).Substring(23)); // as AsyncManager logs it
            Assert.Equal(20f, (float)search["averageSpeedMax"]); // the car's stock top speed at the bottom of the range
            Assert.Equal(30f, (float)search["maxSpeed"]);
            Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
        }
        // PVP-2: the player's car carries an object detector as the bosses do; the player's car driving into a boss's
        // detector ahead of it is the car the detector reports, the one the boss attacks.
        [Fact]
        public void BossDetectorReportsThePlayerCarThatEnteredIt()
        {
            var server = StartServer();
            RaceScene(server);
            Recorded(server, "racer-Ann", "Ann");
            Race();
            Assert.True(EngineDriver.RunUntil(() => AIBoss.Singleton != null && !UILoading.IsActive, 600));
            EngineDriver.Frame();
            var boss = AIBoss.Singleton.bosses.Single();
            var detector = boss.GetComponent<AIObjectDetector>();
            var car = GameManager.Player.car;
            car.transform.position = boss.transform.position + boss.transform.forward * 3f;

            MissionScene.Enter(detector, car.GetComponent<SphereCollider>());
            Assert.Equal(car.transform, detector.closestTransform);
        }

        // PVP-2: the lined-up opponents wait on the start with the hand brake on until the countdown ends, then drive off.
        [Fact]
        public void OpponentsDriveOffOnceTheCountdownEnds()
        {
            var server = StartServer();
            RaceScene(server);
            Recorded(server, "racer-Ann", "Ann");
            Recorded(server, "racer-Ben", "Ben");
            var countDown = RaceTests.CountDown();
            foreach (var place in Race().spawnPoints) place.pathStartPoint = Traffic.Road("Track", place.spawnPoint.position, Vector3.forward);
            Assert.True(EngineDriver.RunUntil(() => AIBoss.Singleton != null && !UILoading.IsActive, 600));
            var bosses = AIBoss.Singleton.bosses;
            EngineDriver.RunFor(1f);
            Assert.All(bosses, b => Assert.Equal(1f, b.vehicleController.handbrakeInput));

            bool ended = false;
            Events.instance.AddListener<UICountDownEndEvent>(e => ended = true);
            Events.instance.Raise(new UICountDownEvent(UICountDownEvent.Action.Show));
            Assert.True(EngineDriver.RunUntil(() => ended, 600));
            Assert.False(countDown.panel.gameObject.activeSelf);
            EngineDriver.RunFor(1f);
            Assert.Equal(2, bosses.Count);
            Assert.All(bosses, b => Assert.True(b.canDrive));
            Assert.All(bosses, b => Assert.True(b.vehicleController.handbrakeInput < 1f && b.vehicleController.motorInput > 0f));
        }

        // PVP-2: after a win the next opponents are picked higher in the speed range, by one step more for each win in a row
        // (at most five steps); after a loss one step lower.
        [Theory]
        [InlineData(true, 0, 0.4f)]
        [InlineData(true, 5, 0.7f)]
        [InlineData(false, 3, 0.1f)]
        public void MatchmakingRangeFollowsWinAndLossStreaks(bool won, int streak, float position)
        {
            var server = StartServer();
            RaceScene(server);
            Race();
            Assert.True(EngineDriver.RunUntil(() => async.requestSuccesfull && !UILoading.IsActive, 600));
            PVPLocalData.Casual_MaxSpeedRangePosition = 0.2f;
            if (won) EventTrackingManager.Singleton.inGameTotalWinInARowCount = streak;
            else EventTrackingManager.Singleton.inGameTotalLoseInARowCount = streak;

            if (won) Events.instance.Raise(new WinEvent(level.toScene, level.sceneOption));
            else Events.instance.Raise(new LoseEvent(level.toScene, level.sceneOption, 3));

            Assert.Equal(position, PVPLocalData.Casual_MaxSpeedRangePosition, 3);
        }

        // PVP-2: when the server stops answering while the opponents load, the game asks again 20 times, then says
        // "CONNECTION LOST." and goes back to the garage.
        [Fact]
        public void LostConnectionWhileOpponentsLoadTakesThePlayerBackToTheGarage()
        {
            var server = StartServer();
            RaceScene(server);
            Race();
            Assert.True(EngineDriver.RunUntil(() => CupManager.Singleton.requestSuccesfull));
            server.Dispose();

            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "garage", 3000));
            Assert.True(async.requestFailed);
            Assert.Contains("RETRY TO GET PVP QUERY TABLE - 20", log);
            Assert.DoesNotContain("RETRY TO GET PVP QUERY TABLE - 21", log);
            Assert.Equal("CONNECTION LOST.", DialogStackManager.Singleton.stackList.Single().text);
        }

        // ---- PVP-3: sharing my race ----

        // PVP-3: the race driven is recorded from its start; at its end it goes to the web API (racedata/, leaderboard/,
        // cardata/), where another player's search for opponents on that level finds it, and the car takes the score.
        [Fact]
        public void MyRaceIsSharedForOthersToRaceAgainst()
        {
            var server = StartServer();
            RaceScene(server);
            Race(enabled: false); // the scene's manager, not loading opponents
            Make<PlayerRaceRecorder>("PlayerRaceRecorder");
            var car = GameManager.Player.car;
            EngineDriver.Frame();

            Events.instance.Raise(new StartRaceEvent());
            car.m_rigidbody.velocity = new Vector3(0, 0, 12f);
            EngineDriver.RunFor(1f);
            Events.instance.Raise(new OnRaceEndEvent(OnRaceEndEvent.State.OnWin));
            Assert.True(EngineDriver.RunUntil(() => server.requests.Contains("POST /api/racedata") && server.requests.Contains("POST /api/leaderboard") && server.requests.Contains("POST /api/cardata")));
            EngineDriver.Frame();

            var search = new HttpRequestMessage(HttpMethod.Get, server.ApiBaseUrl + "/api/racedata/pvp");
            search.Headers.Add("param", JsonConvert.SerializeObject(new WARaceDataSearchParams { levelID = level.ID, minSpeed = 0, maxSpeed = 40, averageSpeedMin = 0, averageSpeedMax = 40 }));
            var found = JArray.Parse(http.SendAsync(search).Result.Content.ReadAsStringAsync().Result).Single();
            Assert.Equal(PlayerLocalData.UniqueIdentifier, (string)found["uniqueIdentifier"]);
            Assert.Equal("Audi_A1", (string)found["carName"]);
            Assert.Equal(30f, (float)found["maxSpeed"]);
            Assert.Equal(12f, (float)found["averageSpeed"], 3);
            Assert.Equal("T1", (string)server.BestCarOf(PlayerLocalData.UniqueIdentifier)["carTier"]); // the fastest car owned (first of equals)
            var rank = JObject.Parse(http.GetStringAsync(server.ApiBaseUrl + "/api/leaderboard/playerpos/" + PlayerLocalData.UniqueIdentifier).Result);
            Assert.Equal((int)rank["score"], car.racePoints);
            Assert.True(car.racePoints > 0);
        }

        // ---- PVP-4: the multiplayer result ----

        /// <summary>The result screen of the race scene: the big finish panel (a number per place, my name, time, best
        /// time, race points, rewards), the cup progress, the Next button and the standings list with its row template.</summary>
        static BossResultUI ResultScreen()
        {
            return Make<BossResultUI>("BossResultUI", r =>
            {
                GameObject Part(string name, Component parent) { var g = new GameObject(name); g.transform.SetParent(parent.transform, false); return g; }
                r.panel = r.gameObject.AddComponent<UIPanel>();
                r.finishBig = Part("FinishBig", r);
                r.finishBigNumbers = Enumerable.Range(1, 8).Select(i => Part("Place" + i, r.finishBig.transform)).ToArray();
                r.finishBigPlayerName = Child<UILabel>(r, "Name");
                r.finishBigTime = Child<UILabel>(r, "Time");
                r.finishBigBestTime = Child<UILabel>(r, "BestTime");
                r.racePointsNew = Child<UILabel>(r, "Points");
                r.racePointsBest = Child<UILabel>(r, "BestPoints");
                r.finishBigCash = Child<UILabel>(r, "Cash");
                r.finishBigGold = Child<UILabel>(r, "Gold");
                r.finishBigResearch = Child<UILabel>(r, "Research");
                r.cashPoollabel = Child<UILabel>(r, "CashPool");
                r.loadingIcon = Child<UISprite>(r, "Loading");
                r.cupInfoUI = new BossResultUI.CupInfoUI
                {
                    currentCup = Child<UISprite>(r, "CurrentCup"), nextCup = Child<UISprite>(r, "NextCup"),
                    progressBarBackground = Child<UISprite>(r, "BarBackground"), progressBarCurrent = Child<UISprite>(r, "BarCurrent"),
                    progressBarNew = Child<UISprite>(r, "BarNew"), score = Child<UILabel>(r, "CupScore"), change = Child<UILabel>(r, "CupChange"),
                };
                r.nextButton = Part("Next", r);
                r.overviewGameObject = Part("Overview", r);
                r.rankGrid = Child<UIGrid>(r.overviewGameObject.transform, "Grid");
                var row = Child<UIRaceRankListItem>(r.overviewGameObject.transform, "Row");
                row.Nr = Child<UILabel>(row, "Nr"); row.playerName = Child<UILabel>(row, "Name"); row.playerCarName = Child<UILabel>(row, "Car");
                row.playerCarPower = Child<UILabel>(row, "Power"); row.playerCarTier = Child<UILabel>(row, "Tier");
                row.finishTime = Child<UILabel>(row, "Time"); row.racePoints = Child<UILabel>(row, "Points");
                r.uiRaceRankListItemPrefab = row.gameObject;
            });
        }

        /// <summary>The race HUD's clock, counting up from the start.</summary>
        static TimerUI RaceClock()
        {
            return Make<TimerUI>("Timer", t =>
            {
                t.uiPanel = t.gameObject.AddComponent<UIPanel>();
                t.time = Child<UILabel>(t, "Time");
                t.fullScreenTime = Child<UILabel>(t, "FullScreenTime");
                t.timeBg = Child<UISprite>(t, "TimeBg");
                t.timeIcon = Child<UISprite>(t, "TimeIcon");
            });
        }

        /// <summary>The car drives the three laps of the race path (0 -> 100 -> 200 and round), 10 s to each waypoint.</summary>
        static void DriveThreeLaps(Transform car)
        {
            for (int lap = 0; lap < 3; lap++)
                foreach (var x in new[] { 0.5f, 100.5f, 199.5f })
                {
                    car.position = new Vector3(x, 0, 0);
                    EngineDriver.Frame(10f);
                }
        }

        /// <summary>The race scene with the result screen, the finish line, the clock and a recorded opponent (Ann),
        /// loaded and ready to start.</summary>
        BossResultUI RaceWithResultScreen(GameServer.Server server)
        {
            DailyChallengeManager.currentChallenges.Clear(); // a fresh start of the app: no daily challenges picked
            RaceScene(server);
            Recorded(server, "racer-ann", "Ann");
            var result = ResultScreen();
            Make<ResearchManager>("ResearchManager", r => r.trees = new System.Collections.Generic.List<ResearchTopicTree>());
            RaceClock();
            Make<BossEndRaceTrigger>("Finish");
            Race();
            Assert.True(EngineDriver.RunUntil(() => AIBoss.Singleton != null && !UILoading.IsActive, 600));
            Assert.True(EngineDriver.RunUntil(() => Time.timeScale == 1f)); // the game back to full speed after loading
            return result;
        }

        static void StartTheRace()
        {
            Events.instance.Raise(new TimerStartEvent { countDown = false, criticalThreshold = 1000f });
            Events.instance.Raise(new StartRaceEvent());
        }

        // PVP-4: crossing the finish after the last lap ends the race: the result screen shows my place, time and best
        // time and pays the reward of first place; Next lists the standings. My race reaches the leaderboard, and when
        // the ranking answers with my new score the cup bar fills past the Silver cup: "Next Cup Reached!".
        [Fact]
        public void WinningTheRaceShowsPlaceTimeRewardStandingsAndTheNextCupReached()
        {
            var server = StartServer();
            OtherRacer(server, "racer-a", "Alice", 150000);
            OtherRacer(server, "racer-b", "Bob", 60000);
            OtherRacer(server, "racer-c", "Carl", 30000);
            Racer(server, PlayerLocalData.UniqueIdentifier, PlayerLocalData.Name, 20000); // my earlier races: last, Bronze
            var result = RaceWithResultScreen(server);
            Make<PlayerRaceRecorder>("PlayerRaceRecorder");
            var bigCup = Make<UINewCupReachedDialog>("NextCupReachedDialog", d => d.cupSprite = Child<UISprite>(d, "Cup"));
            var fuse = Make<FuseManager>("FuseManager", f => { f.zones.Add(new FuseZone { name = "RACE_END" }); f.zones.Add(new FuseZone { name = "MULTIPLAYER_EXIT" }); });
            Assert.True(EngineDriver.RunUntil(() => result.cupInfoUI.score.text == "20000")); // my cup before the race
            Assert.Equal("bronze_small", result.cupInfoUI.currentCup.spriteName);
            PlayerLocalData.Cash = 100; PlayerLocalData.Gold = 1;
            int research = ResearchManager.Singleton.points;
            var won = Heard<WinEvent>();
            var dialogs = Heard<UIShowDialogEvent>();

            StartTheRace();
            DriveThreeLaps(GameManager.Player.car.transform);

            Assert.True(result.finishBig.activeSelf);
            Assert.Equal(new[] { true, false, false }, result.finishBigNumbers.Take(3).Select(n => n.activeSelf));
            Assert.Equal("00:01:30", result.finishBigTime.text);
            Assert.Equal("00:00:00", result.finishBigBestTime.text); // never raced this level before
            Assert.Equal("62500", result.racePointsNew.text);
            Assert.Equal(90f, ObscuredPrefs.GetFloat(level.ID + "_Mission_Time", 0));
            Assert.Equal(("3000", "3", "30"), (result.finishBigCash.text, result.finishBigGold.text, result.finishBigResearch.text));
            Assert.Equal((3100, 4, research + 30), (PlayerLocalData.Cash, PlayerLocalData.Gold, ResearchManager.Singleton.points));
            Assert.Single(won);

            Assert.True(EngineDriver.RunUntil(() => dialogs.Any(d => d.ID == "next_cup_reached"), 600));
            var myRacePoints = GameManager.Player.car.racePoints;
            Assert.Equal("+" + myRacePoints, result.cupInfoUI.change.text);
            Assert.Equal("silver_small", result.cupInfoUI.currentCup.spriteName);
            Assert.Equal("gold_small", result.cupInfoUI.nextCup.spriteName);
            Assert.Equal("silver_big", bigCup.cupSprite.spriteName);
            EngineDriver.Frame();
            Assert.Equal((20000 + myRacePoints).ToString(), result.cupInfoUI.score.text);

            UICamera.Click(result.nextButton);
            Assert.True(result.overviewGameObject.activeSelf);
            Assert.False(result.finishBig.activeSelf);
            var rows = result.rankGrid.GetComponentsInChildren<UIRaceRankListItem>();
            Assert.Equal(new[] { PlayerLocalData.Name, "Ann" }, rows.Select(r => r.playerName.text));
            Assert.Equal(new[] { "00:01:30", "DNF" }, rows.Select(r => r.finishTime.text));
            Assert.Equal("MULTIPLAYER_EXIT", fuse.currentZone.name);
            fuse.currentZone.disable(); // a zone listens to the SDK for the app's life: the next test starts afresh
        }

        // PVP-4: the reward is that of my place: first pays 3000 cash, 3 gold and 30 research points and counts as a
        // win; second behind a recorded racer who finished before me pays 2000 cash and is a loss. In a season the win
        // earns the rank's step of points and the loss takes it back, moving the rank up or down from "Pro"; the
        // season's race result shows after the cup bar.
        [Theory]
        [InlineData(false, 0, 3000, 3, 1, "Legend")]
        [InlineData(true, 1, 2000, 0, -1, "Rookie")]
        public void RewardAndSeasonPointsFollowMyPlace(bool opponentFinishesFirst, int place, int cash, int gold, int seasonPoints, string rank)
        {
            var server = StartServer();
            PVPLocalData.PVPSelectedMode = PVPLocalData.PVPMode.SEASON;
            PVPLocalData.Season_SelectedCarTier = Car.Tier.T2; // the season of Ann's tier
            var result = RaceWithResultScreen(server);
            var seasonTimer = new UnbiasedTimer("pvp_season_timer", 7 * 86400);
            UnbiasedTimerManager.Singleton.timers.Add(seasonTimer);
            seasonTimer.start();
            var season = Make<PVPSeasonManager>("PVPSeasonManager", m =>
            {
                m.seasonRanks = new PVPSeasonManager.PVPSeasonRanks
                {
                    ranks = new[] { "Legend", "Pro", "Rookie" }.Select(n => new PVPSeasonManager.PVPSeasonRank { name = n, points = 1 }).ToList(),
                    rankupSteps = 1,
                };
                m.raceEndResultDialog = new UIShowDialogEvent("season_race_end", "SEASON", string.Empty, string.Empty, string.Empty);
            });
            PVPLocalData.Season_Selected_PVPSeasonRank_Index = 1; // "Pro"
            PlayerLocalData.Cash = 0; PlayerLocalData.Gold = 0;
            var lost = Heard<LoseEvent>();
            var dialogs = Heard<UIShowDialogEvent>();

            StartTheRace();
            if (opponentFinishesFirst) DriveThreeLaps(AIBoss.Singleton.bosses.Single().transform);
            DriveThreeLaps(GameManager.Player.car.transform);

            Assert.True(result.finishBigNumbers[place].activeSelf);
            Assert.Equal((cash, gold), (PlayerLocalData.Cash, PlayerLocalData.Gold));
            Assert.Equal(opponentFinishesFirst ? new[] { place } : new int[0], lost.Select(l => l.position));
            Assert.True(EngineDriver.RunUntil(() => dialogs.Any(d => d.ID == "season_race_end"), 600));
            Assert.Equal(seasonPoints, season.raceEndResultDialog.data["points"]);
            Assert.Equal(rank, season.seasonRanks.currentRank.name);
        }

        // PVP-4: a race I did not finish shows DNF and leaves the level's stored best time as it was.
        [Fact]
        public void RaceIDidNotFinishKeepsTheLevelsBestTime()
        {
            var server = StartServer();
            var result = RaceWithResultScreen(server);
            level.missionTime = 75f; // my best race on this level
            var data = new BossResultUI.ResultsData();
            data.add("Ann", "racer-ann", 80f, 0f, 50000, 200f, "BMW_M3", "T2", 150, null);
            data.add(PlayerLocalData.Name, PlayerLocalData.UniqueIdentifier, -1f, 0f, 0, 120f, "Audi_A1", "T1", 100, null);

            result.show(data);
            Assert.Equal("DNF", result.finishBigTime.text);
            Assert.Equal(75f, level.missionTime);
        }

        // ---- PVP-5: the prize wheel ----

        static WheelOfFortuneUI Wheel(WheelOfFortuneUI.PrizeData prize)
        {
            var wheel = Make<WheelOfFortuneUI>("Wheel", w =>
            {
                w.transform.localRotation = Quaternion.Euler(0, 0, 10);
                w.sectorTemplate = Make<WheelSektor>("Sektor", k =>
                {
                    k.sektorSprite = Child<UISprite>(k, "Sprite");
                    k.tokenPlaceHolder = new GameObject("TokenPlace");
                    k.tokenIcon = Child<UISprite>(k, "Icon");
                    k.tokenIdLabel = Child<UILabel>(k, "Amount");
                }, w.transform);
                w.spinButton = Child<UIButton>(w, "Spin").gameObject;
                w.spinPriceLbl = Child<UILabel>(w, "SpinPrice");
                w.initialSpinPrice = new Price { gold = 10 };
                w.maxSpinPrice = new Price { gold = 30 };
                w.prizeDataList.Add(prize);
                w.startingSpeed = 360; w.deceleration = 2; w.freeRotationMaxTime = 0.5f;
            });
            EngineDriver.Frame();
            wheel.Refresh(); // as the result screen does when it starts (BossResultUI.Start)
            return wheel;
        }

        // PVP-5: the first spin is free; each prize is paid once the wheel stops; spinning again costs 10, 20, then at
        // most 30 gold; without the gold the shop is asked for instead.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WheelPaysItsPrizeAndEachSpinAgainCostsMoreUpToTheMaximum(bool goldPrize)
        {
            Session();
            Token Upgrade(string id) { var t = ScriptableObject.CreateInstance<Token>(); t.id = id; t.tokenType = Token.TokenType.Upgrade; return t; }
            // two upgrade tokens: after the first spin the wheel offers one other than the first it showed
            Make<TokenManager>("TokenManager", t => t.tokenDataList.AddRange(new[] { Upgrade("token_turbo"), Upgrade("token_tyres") }));
            var wheel = Wheel(new WheelOfFortuneUI.PrizeData { gold = goldPrize, goldAmount = 25, tokenType = Token.TokenType.Upgrade, chance = 1f });
            var completed = Heard<WheelOfFortuneSpinFinishedEvent>();
            var outOfGold = Heard<OutOfResourceEvent>();
            PlayerLocalData.Gold = 65;
            Assert.Equal("[G] 0", wheel.spinPriceLbl.text);

            void Spin(string priceAfter, bool first = false)
            {
                int spins = completed.Count;
                if (first) wheel.Spin(); // the result screen's free spin (BossResultUI.SpinWof)
                else UICamera.Click(wheel.spinButton);
                Assert.False(wheel.spinButton.activeSelf);
                Assert.True(EngineDriver.RunUntil(() => completed.Count > spins));
                Assert.True(wheel.spinButton.activeSelf);
                Assert.Equal(priceAfter, wheel.spinPriceLbl.text);
            }
            Assert.False(wheel.spinButton.activeSelf);
            Spin("[G] 10", first: true);
            Spin("[G] 20");
            Spin("[G] 30");
            Spin("[G] 30");

            int won = goldPrize ? 4 * 25 : 0;
            Assert.Equal(65 - 10 - 20 - 30 + won, PlayerLocalData.Gold);
            Assert.Equal(goldPrize ? 0 : 4, ObscuredPrefs.GetInt("token_turbo", 0) + ObscuredPrefs.GetInt("token_tyres", 0));
            Assert.Empty(outOfGold);

            PlayerLocalData.Gold = 29;
            UICamera.Click(wheel.spinButton);
            Assert.Equal(Currency.Gold, outOfGold.Single().currency);
            Assert.Equal(WheelOfFortuneUI.State.Idle, wheel.currentState);
            Assert.Equal(29, PlayerLocalData.Gold);
        }

        // PVP-5: prize chances adding up to less than 1 leave a gap on the wheel; a spin stopping in it still ends once
        // and pays the prize it last passed.
        [Fact]
        public void WheelStoppingInAGapStillEndsOnceAndPays()
        {
            Session();
            Make<TokenManager>("TokenManager");
            var wheel = Wheel(new WheelOfFortuneUI.PrizeData { gold = true, goldAmount = 25, chance = 0.5f });
            wheel.freeRotationMaxTime = 0f; // no free turn: the wheel turns 96 degrees, from 200 past the prize to 104, in the gap
            wheel.transform.localRotation = Quaternion.Euler(0, 0, 200);
            var completed = Heard<WheelOfFortuneSpinFinishedEvent>();
            PlayerLocalData.Gold = 0;

            wheel.Spin();
            Assert.True(EngineDriver.RunUntil(() => completed.Count > 0));
            EngineDriver.RunFor(1f);
            Assert.Equal(WheelOfFortuneUI.State.Idle, wheel.currentState);
            Assert.Single(completed);
            Assert.Equal(25, PlayerLocalData.Gold);
        }

        // PVP-5: with one upgrade token in the game, the wheel drawn again after a spin offers that token again.
        [Fact]
        public void WheelWithOneTokenOfItsTypeIsDrawnAgainAfterASpin()
        {
            Session();
            var turbo = ScriptableObject.CreateInstance<Token>();
            turbo.id = "token_turbo"; turbo.tokenType = Token.TokenType.Upgrade;
            Make<TokenManager>("TokenManager", t => t.tokenDataList.Add(turbo));
            var wheel = Wheel(new WheelOfFortuneUI.PrizeData { tokenType = Token.TokenType.Upgrade, chance = 1f });

            Assert.True(System.Threading.Tasks.Task.Run(() => wheel.Refresh()).Wait(5000)); // as each stop of the wheel does
            Assert.Same(turbo, wheel.prizeDataList[0].token);
        }

        // ---- PVP-7: the season-end reward ----

        // PVP-7: back in the garage after the season's time ran out, the reward of the rank reached is offered once;
        // confirming it pays cash, gold and research points and resets the matchmaking range. A running season pays nothing.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void SeasonEndRewardIsPaidOnceInTheGarage(bool seasonRunning, bool paid)
        {
            Application.LoadLevel("garage_Zenroza_Test");
            EngineDriver.Frame();
            Session();
            var timer = new UnbiasedTimer("pvp_season_timer", 7 * 86400);
            UnbiasedTimerManager.Singleton.timers.Add(timer);
            if (seasonRunning) timer.start();
            Dialogs("season_reward");
            var stack = Make<DialogStackManager>("DialogStackManager");
            Make<ResearchManager>("ResearchManager");
            Make<RedirectUIManager>("RedirectUIManager");
            PVPLocalData.Season_CanGetReward = true;
            PVPLocalData.Season_SelectedCarTier = Car.Tier.T2;
            PVPLocalData.Season_Selected_PVPSeasonRank_Index = 1;
            PVPLocalData.Season_MaxSpeedRangePosition = 0.6f;
            PlayerLocalData.Cash = 1000; PlayerLocalData.Gold = 10;
            int research = ResearchManager.Singleton.points;
            Make<PVPSeasonManager>("PVPSeasonManager", m =>
            {
                m.endRewardDialog = new UIShowDialogEvent("season_reward", "SEASON OVER", string.Empty, string.Empty, string.Empty, true, "COLLECT", false, "Cancel", string.Empty);
                m.seasonRanks = new PVPSeasonManager.PVPSeasonRanks
                {
                    ranks = new[] { "Legend", "Pro", "Rookie" }.Select(n => new PVPSeasonManager.PVPSeasonRank { name = n }).ToList(),
                    rewadGroups = new System.Collections.Generic.List<PVPSeasonManager.PVPSeasonRankRewards>
                    {
                        new PVPSeasonManager.PVPSeasonRankRewards { tier = Car.Tier.T2, rewads = new System.Collections.Generic.List<PVPSeasonManager.PVPSeasonRankReward>
                        {
                            new PVPSeasonManager.PVPSeasonRankReward { name = "Top", fromRank = 0, toRank = 0, price = new Price { cash = 9000, gold = 90, researchPoints = 900 } },
                            new PVPSeasonManager.PVPSeasonRankReward { name = "Mid", fromRank = 1, toRank = 1, price = new Price { cash = 5000, gold = 50, researchPoints = 500 } },
                            new PVPSeasonManager.PVPSeasonRankReward { name = "Low", fromRank = 2, toRank = 2, price = new Price { cash = 1000, gold = 10, researchPoints = 100 } },
                        } },
                    },
                };
            });

            Assert.Equal(paid, EngineDriver.RunUntil(() => Shown("season_reward") != null, 200));
            if (paid)
            {
                var shown = Shown("season_reward");
                Assert.Equal("Pro", shown.data["season_rank"]);
                Assert.Equal(5000, shown.data["season_reward_cash"]);
                UICamera.Click(shown.buttonGo);
            }
            EngineDriver.RunFor(2f);

            Assert.Equal(paid ? 6000 : 1000, PlayerLocalData.Cash);
            Assert.Equal(paid ? 60 : 10, PlayerLocalData.Gold);
            Assert.Equal(research + (paid ? 500 : 0), ResearchManager.Singleton.points);
            Assert.Equal(paid ? -1f : 0.6f, PVPLocalData.Season_MaxSpeedRangePosition);
            Assert.Equal(!paid, PVPLocalData.Season_CanGetReward);
            Assert.True(stack.stackList.Count(d => d.ID == "season_reward") == 0);
        }

        // ---- CHEAT-1: the ban reaches the web API ----

        [Fact]
        public void BannedPlayerStaysBannedOnTheServerAfterAProfileSaveAndTheLocalFlagCleared()
        {
            var server = StartServer();
            Api(server);
            Session();
            SignIn();
            var antiCheat = Make<AntiCheatManager>("AntiCheatManager", a => a.speedHackDialog = new UIShowDialogEvent("hack_detected", "ACCOUNT SUSPENDED", string.Empty, string.Empty, string.Empty, true, "OK"));
            EngineDriver.Frame();

            antiCheat.OnObscuredTypeCheatingDetected();
            Assert.True(EngineDriver.RunUntil(() => (bool)server.PlayerOf(PlayerLocalData.UniqueIdentifier)["blocked"]));
            Object.FindObjectOfType<AzureUserAuthentication>().UpdatePlayerInfo("Speedy", "avatar_3"); // the profile saved
            Assert.True(EngineDriver.RunUntil(() => PlayerLocalData.PlayerData.name == "Speedy"));
            Assert.True((bool)server.PlayerOf(PlayerLocalData.UniqueIdentifier)["blocked"]);
            Assert.True(PlayerLocalData.isPlayerBlocked);

            PlayerLocalData.isPlayerBlocked = false; // the saved flag wiped
            SignIn();
            Assert.True(PlayerLocalData.isPlayerBlocked);
        }

        // ---- BOOT-3: the developer uploads the config; the game downloads it on the next scene load ----

        [Fact]
        public void UploadedConfigIsDownloadedWhenTheFirstSceneLoads()
        {
            var server = StartServer();
            Api(server);
            const string uploaded = "<config><EditProfile><price>250</price></EditProfile></config>";
            var config = Make<ConfigDataManager>("ConfigDataManager", c =>
            {
                c.configXML = new TextAsset(uploaded);
                c.dataContainerUrl = server.StorageUrl + "datacontainer/";
            });
            Object.DontDestroyOnLoad(config.gameObject);
            config.uploadConfigToServer();
            Assert.True(EngineDriver.RunUntil(() => server.requests.Contains("POST /api/data/config")));
            config.configXML = new TextAsset("<config><EditProfile><price>100</price></EditProfile></config>"); // the build's own
            Assert.Contains("100", config.LocalXMLDATA);

            Application.LoadLevel(1);
            Assert.True(EngineDriver.RunUntil(() => server.requests.Contains("GET /storage/datacontainer/config.xml")));
            EngineDriver.Frame();
            Assert.Equal(uploaded, ObscuredPrefs.GetString("ConfigDataManager_LocalXMLDATA"));
            Make<EditProfile>("EditProfile", e =>
            {
                e.canvas = Child<Canvas>(e, "Canvas");
                e.nicknameInputField = Child<UnityEngine.UI.InputField>(e, "Nickname");
            });
            Assert.Equal(250, EditProfile.price);
        }

        // ---- PROFILE-1: a .png profile picture comes from the image container; a missing one falls back ----

        [Theory]
        [InlineData(true, 128)]
        [InlineData(false, 50)]
        public void PngProfilePictureIsLoadedFromTheImageContainer(bool stored, int width)
        {
            var server = StartServer();
            if (stored) server.PutFile("imagecontainer", "face_7.png", Png(128, 96));
            Session().imageContainerUrl = server.StorageUrl + "imagecontainer/";
            GameManager.Singleton.defaultProfileImage = new Texture2D(50, 50);
            var item = Make<UIProfilePictureItem>("Picture", p =>
            {
                p.index = 7;
                p.uitProfileImage = Child<UITexture>(p, "Texture");
                p.profileSprite = Child<UISprite>(p, "Sprite");
                p.gameObject.AddComponent<UIShowDialogButton>().dialog = new UIShowDialogEvent("edit_profile", "Choose profile picture", string.Empty, string.Empty, string.Empty);
            });

            item.SetTexture("face_7.png");
            Assert.True(EngineDriver.RunUntil(() => item.uitProfileImage.mainTexture != null));
            Assert.Equal(width, item.uitProfileImage.mainTexture.width);
            Assert.True(item.uitProfileImage.gameObject.activeSelf);
            Assert.False(item.profileSprite.gameObject.activeSelf);
        }

        // ---- DRAG-1: a drag race record is added and its result against the opponent's record comes back ----

        [Fact]
        public void DragRaceRecordIsAddedAndItsResultAgainstTheOpponentComesBack()
        {
            var server = StartServer();
            Session();
            var handler = Make<RaceServerHandler>("RaceServerHandler", h =>
            {
                h.serverType = ServerBehaviour.ServerType.Localhost;
                h.localhost = server.ApiBaseUrl + "/unityws/";
            });
            ServerRaceData result = null;
            handler.RaceResultLoaded += (data, error) => result = data;
            ServerRaceDataPackage Race(float time, int opponentRaceId) => new ServerRaceDataPackage
            {
                raceData = new RaceDataSummary { userTime = time },
                userRaceData = new ServerRaceData { carName = "Nissan_Skyline", carEngine = 2, gears = new System.Collections.Generic.List<ServerIntKeyValue> { new ServerIntKeyValue(1.5f, 2) } },
                opponentRaceId = opponentRaceId,
            };

            ObscuredPrefs.SetString("ServerUserKey", "rival-key");
            handler.RecordRace(Race(12.5f, 0));
            Assert.True(EngineDriver.RunUntil(() => result != null));
            int rivalRace = result.id;

            result = null;
            ObscuredPrefs.SetString("ServerUserKey", "my-key");
            handler.RecordRace(Race(11.8f, rivalRace));
            Assert.True(EngineDriver.RunUntil(() => result != null));
            Assert.Equal(11.8f, result.userTime);
            Assert.Equal(12.5f, result.opponentTime);
            Assert.Equal("1", result.win);
            Assert.Equal("Nissan_Skyline", result.carName);
            Assert.Equal(1.5f, result.gears.Single().key);
            Assert.Equal(2, server.DragRaces.Count);
        }

        // DRAG-1: a record kept from an earlier failed upload goes out when the server answers, then is cleared.
        [Fact]
        public void KeptDragRaceRecordIsSentOnceTheServerAnswersAndThenCleared()
        {
            var server = StartServer();
            MGData.setCell("RDP_Table", 0, "rdp", LitJson.JsonMapper.ToJson(new ServerRaceDataPackage
            {
                raceData = new RaceDataSummary { userTime = -1f, type = 1 },
                userRaceData = new ServerRaceData { carName = "Nissan_Skyline" },
            }));
            Make<RaceServerHandler>("RaceServerHandler", h =>
            {
                h.serverType = ServerBehaviour.ServerType.Localhost;
                h.localhost = server.ApiBaseUrl + "/unityws/";
            });
            Make<ServerReplicator>("ServerReplicator");

            Assert.True(EngineDriver.RunUntil(() => MGData.getCell("RDP_Table", 0, "rdp", string.Empty).value == string.Empty));
            Assert.Equal("Nissan_Skyline", (string)server.DragRaces.Single()["carName"]);
            EngineDriver.RunFor(1f);
            Assert.Single(server.DragRaces);
        }
    }
    // PVP-6: entering a season by car tier and seeing its rank and rewards, on the garage's multiplayer page.
    public class PvpSeasonTests : GarageTest
    {
        PVPSeasonManager season;
        PVPSeasonUIController seasonScreen;
        PVPSeasonRankUI rankInfo;
        CarDealerUI dealerPanel;

        /// <summary>The garage with the Audi (T1, driven), the BMW (T2, owned too) and the Ford (T3, for sale); the season
        /// manager with three ranks of 3 points and the rewards of tier T2; the dealer's panel; the season screen.</summary>
        void SeasonGarage()
        {
            BuildGarage(CarDealerManager.Show.MyCars, Pattern("Audi", "A1", Car.Tier.T1), Pattern("BMW", "M3", Car.Tier.T2), Pattern("Ford", "GT", Car.Tier.T3));
            player.carCollectionInstance.getFreeCar("BMW_M3");
            UnbiasedTimerManager.Singleton.timers.Add(new UnbiasedTimer("pvp_season_timer", 7 * 86400));
            Make<LevelManager>("LevelManager", l => { });
            Make<EventTrackingManager>("EventTrackingManager", e => { });
            dealerPanel = Make<CarDealerUI>("CarDealerUI", u => u.carNameLabel = Label("DealerCarName"));
            season = Make<PVPSeasonManager>("PVPSeasonManager", m =>
            {
                m.seasonRanks = new PVPSeasonManager.PVPSeasonRanks
                {
                    ranks = new[] { "Legend", "Pro", "Rookie" }.Select(n => new PVPSeasonManager.PVPSeasonRank { name = n, points = 3 }).ToList(),
                    rewadGroups = new List<PVPSeasonManager.PVPSeasonRankRewards>
                    {
                        new PVPSeasonManager.PVPSeasonRankRewards { tier = Car.Tier.T2, rewads = new List<PVPSeasonManager.PVPSeasonRankReward>
                        {
                            new PVPSeasonManager.PVPSeasonRankReward { name = "Top", fromRank = 0, toRank = 0, price = new Price { cash = 9000, gold = 90, researchPoints = 900 } },
                            new PVPSeasonManager.PVPSeasonRankReward { name = "Rest", fromRank = 2, toRank = 1, price = new Price { cash = 5000, gold = 50, researchPoints = 500 } },
                        } },
                    },
                };
                m.tierSelectorDialog = new UIShowDialogEvent("season_tier", "CHANGE CAR", "Choose a car of this tier to enter its season", string.Empty, string.Empty);
            });
        }

        /// <summary>The season screen of the multiplayer page: the tier choice (a button per tier, made from a template)
        /// or, while a season runs, the rank info (name, win streak, tier, a point mark per rank point).</summary>
        void OpenSeasonScreen()
        {
            seasonScreen = Make<PVPSeasonUIController>("Season", c =>
            {
                GameObject Part(string name) { var g = new GameObject(name); g.transform.SetParent(c.transform, false); return g; }
                c.chooseATierLbl = Part("ChooseATier").AddComponent<UILabel>();
                c.tierSelector = Part("Tiers").AddComponent<PVPTierSelector>();
                c.tierSelector.pvpSeasonUIController = c;
                c.tierSelector.grid = Part("TierGrid").AddComponent<UIGrid>();
                var tier = Part("Tier").AddComponent<PVPTierSelectorItem>();
                tier.button = tier.gameObject.AddComponent<UIButton>();
                tier.label = tier.gameObject.AddComponent<UILabel>();
                tier.buttonBackground = tier.gameObject.AddComponent<UISprite>();
                c.tierSelector.clone = tier.gameObject;
                c.info = Part("Info");
                rankInfo = c.info.AddComponent<PVPSeasonRankUI>();
                rankInfo.lbRank = Part("Rank").AddComponent<UILabel>();
                rankInfo.lbWinStreak = Part("WinStreak").AddComponent<UILabel>();
                rankInfo.lbSelectedTier = Part("SelectedTier").AddComponent<UILabel>();
                rankInfo.grid = Part("PointGrid").AddComponent<UIGrid>();
                var point = Part("Point").AddComponent<PVPSeasonRankUIPoint>();
                point.spBG = point.gameObject.AddComponent<UISprite>();
                point.spFG = new GameObject("Filled").AddComponent<UISprite>();
                point.spFG.transform.SetParent(point.transform, false);
                rankInfo.clone = point.gameObject;
            });
            EngineDriver.Frame();
        }

        PVPTierSelectorItem TierButton(Car.Tier tier)
        {
            return seasonScreen.tierSelector.grid.GetComponentsInChildren<PVPTierSelectorItem>().Single(i => i.carTier == tier);
        }

        bool[] RankPoints()
        {
            return rankInfo.grid.GetComponentsInChildren<PVPSeasonRankUIPoint>().Select(p => p.isFilled).ToArray();
        }

        // PVP-6: with no season running the screen asks for a tier (those above my best car are greyed out); choosing
        // the tier of the car I drive starts the season's week: the screen turns to the rank info, at the last rank,
        // with the win streak counted afresh.
        [Fact]
        public void ChoosingTheTierOfTheDrivenCarEntersTheSeasonAtTheLastRank()
        {
            SeasonGarage();
            EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount = 4; // from an earlier season
            Record<PVPSeasonStartEvent>();
            OpenSeasonScreen();
            Assert.True(seasonScreen.tierSelector.isActive);
            Assert.False(seasonScreen.info.activeSelf);
            Assert.Equal(new[] { "T1", "T2", "T3", "T4" }, seasonScreen.tierSelector.grid.GetComponentsInChildren<PVPTierSelectorItem>().Select(i => i.label.text));
            Assert.Equal(new[] { 1f, 1f, 0.5f, 0.5f }, seasonScreen.tierSelector.grid.GetComponentsInChildren<PVPTierSelectorItem>().Select(i => i.buttonBackground.alpha));

            UICamera.Click(TierButton(Car.Tier.T1).gameObject);

            Assert.Single(raised.OfType<PVPSeasonStartEvent>());
            Assert.True(season.isSeasonActive);
            Assert.True(UnbiasedTimerManager.Singleton.getTimerByKey("pvp_season_timer").remaining.TotalDays > 6.9);
            Assert.Equal(1, EventTrackingManager.FuseEventTracking.TotalSeasonsEntered);
            Assert.False(seasonScreen.tierSelector.isActive);
            Assert.True(seasonScreen.info.activeSelf);
            Assert.Equal(("Rookie", "0", "T1"), (rankInfo.lbRank.text, rankInfo.lbWinStreak.text, rankInfo.lbSelectedTier.text));
            Assert.Equal(new[] { false, false, false }, RankPoints());
        }

        // PVP-6: choosing the tier of another car I own first asks to change car; confirming puts that car on show and
        // makes it the one I drive, and choosing the tier again enters its season. A tier above my best car does nothing.
        [Fact]
        public void ChoosingAnotherTierFirstChangesToMyCarOfThatTier()
        {
            SeasonGarage();
            Record<UIShowDialogEvent>();
            OpenSeasonScreen();

            UICamera.Click(TierButton(Car.Tier.T3).gameObject);
            Assert.Empty(raised);

            UICamera.Click(TierButton(Car.Tier.T2).gameObject);
            var changeCar = Assert.IsType<UIShowDialogEvent>(Assert.Single(raised));
            Assert.Equal("season_tier", changeCar.ID);
            Assert.False(season.isSeasonActive);

            changeCar.action(); // the dialog's Go button (Dialog.OnClickGo runs the action)
            EngineDriver.Frame();
            Assert.Equal("BMW M3", carNameLabel.text);
            Assert.Equal("BMW M3", dealerPanel.carNameLabel.text);
            Assert.Equal("BMW_M3", SavedCell(PlayerCarCollection.PURCHASED_CARS_TABLE_NAME, PlayerCarCollection.PURCHASED_CARS_TABLE_FIELD_SELECTED_CAR));

            UICamera.Click(TierButton(Car.Tier.T2).gameObject);
            Assert.True(season.isSeasonActive);
            Assert.Equal(Car.Tier.T2, PVPLocalData.Season_SelectedCarTier);
            Assert.Equal("T2", rankInfo.lbSelectedTier.text);
        }

        // PVP-6: while a season runs the screen shows the rank reached, its points and my win streak, and the reward of
        // that rank for the season's tier; tapping another reward shows it for 2 s, then the screen returns to mine.
        [Fact]
        public void RunningSeasonShowsMyRankPointsAndRewardAndPreviewsAnother()
        {
            SeasonGarage();
            UnbiasedTimerManager.Singleton.getTimerByKey("pvp_season_timer").start();
            PVPLocalData.Season_SelectedCarTier = Car.Tier.T2;
            PVPLocalData.Season_Selected_PVPSeasonRank_Index = 1;
            PVPLocalData.Set_Season_PVPSeasonRank_Position("Pro", 2);
            EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount = 2;
            OpenSeasonScreen();
            var rewards = Make<PVPSeasonRewardUI>("SeasonRewards", r =>
            {
                r.lbCash = Label("RewardCash"); r.lbGold = Label("RewardGold"); r.lbResearch = Label("RewardResearch");
                r.background = new GameObject("Background").AddComponent<UISprite>();
                r.grid = new GameObject("RewardGrid").AddComponent<UIGrid>();
                var tab = new GameObject("Reward").AddComponent<PVPSeasonRewardUITab>();
                tab.lbTitle = Label("Title"); tab.lbDescription = Label("Ranks");
                tab.lbTitle.transform.SetParent(tab.transform, false); tab.lbDescription.transform.SetParent(tab.transform, false);
                tab.spBackground = tab.gameObject.AddComponent<UISprite>();
                r.clone = tab.gameObject;
            });
            var tabs = rewards.grid.GetComponentsInChildren<PVPSeasonRewardUITab>();
            string Shown() => rewards.lbCash.text + " / " + rewards.lbGold.text + " / " + rewards.lbResearch.text;

            Assert.False(seasonScreen.tierSelector.isActive);
            Assert.Equal(("Pro", "2", "T2"), (rankInfo.lbRank.text, rankInfo.lbWinStreak.text, rankInfo.lbSelectedTier.text));
            Assert.Equal(new[] { true, true, false }, RankPoints());
            Assert.Equal(new[] { "Top", "Rest" }, tabs.Select(t => t.lbTitle.text));
            Assert.Equal(new[] { "", "2-1" }, tabs.Select(t => t.lbDescription.text));
            Assert.Equal("5000 / 50 / 500", Shown());
            Assert.Equal(tabs[1].currentRewardColor, rewards.background.color);

            UICamera.Click(tabs[0].gameObject);
            Assert.Equal("9000 / 90 / 900", Shown());
            Assert.Equal(tabs[0].selectedColor, rewards.background.color);
            EngineDriver.RunFor(1.5f);
            Assert.Equal("9000 / 90 / 900", Shown());
            EngineDriver.RunFor(1f);
            Assert.Equal("5000 / 50 / 500", Shown());
        }
    }
}
