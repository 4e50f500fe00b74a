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
        static readonly HttpClient http = new HttpClient();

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

    // PVP-1..PVP-7: multiplayer races against recorded players, results, the prize wheel and seasons; and the server
    // parts other jobs wait for: the ban on the web API (CHEAT-1), the remote config (BOOT-3), profile pictures from
    // the image container (PROFILE-1) and the drag race upload (DRAG-1).
    public class PvpTests : PvpTest
    {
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
        public void BannedPlayerStaysBannedOnTheServerAfterTheLocalFlagIsCleared()
        {
            var server = StartServer();
            Api(server);
            Session();
            SignIn();
            var antiCheat = Make<AntiCheatManager>("AntiCheatManager", a => a.speedHackDialog = new UIShowDialogEvent("hack_detected", "ACCOUNT SUSPENDED", string.Empty, string.Empty, string.Empty, true, "OK"));
            EngineDriver.Frame();

            antiCheat.OnObscuredTypeCheatingDetected();
            Assert.True(EngineDriver.RunUntil(() => (bool)server.PlayerOf(PlayerLocalData.UniqueIdentifier)["blocked"]));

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
}
