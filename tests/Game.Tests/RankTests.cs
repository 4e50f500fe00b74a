using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // RANK-1, RANK-2: the player's cup and rank, the leaderboards; the web API's leaderboard holds the scores the
    // players' games posted.
    public class RankTests : PvpRaceTest
    {
        internal static CupPositionData Cups()
        {
            var cups = ScriptableObject.CreateInstance<CupPositionData>();
            cups.cupList.Add(new Cup { name = "Bronze", position = 1f, smallIconSpriteName = "bronze_small", bigIconSpriteName = "bronze_big" });
            cups.cupList.Add(new Cup { name = "Silver", position = 0.7f, smallIconSpriteName = "silver_small", bigIconSpriteName = "silver_big" });
            cups.cupList.Add(new Cup { name = "Gold", position = 0.34f, smallIconSpriteName = "gold_small", bigIconSpriteName = "gold_big" });
            return cups;
        }

        // RANK-1: the hub asks for the player's place on the leaderboard and shows the cup of that place.
        [Theory]
        [InlineData(95000, "1", "gold_small")]
        [InlineData(50000, "2", "silver_small")]
        [InlineData(0, "4", "bronze_small")] // never raced: after everybody
        public void HubShowsTheCupOfMyPlaceOnTheLeaderboard(int myScore, string rank, string cup)
        {
            var server = StartServer();
            Api(server);
            OtherRacer(server, "racer-a", "Alice", 90000);
            OtherRacer(server, "racer-b", "Bob", 20000);
            OtherRacer(server, "racer-c", "Carl", 10000);
            if (myScore > 0) Racer(server, PlayerLocalData.UniqueIdentifier, PlayerLocalData.Name, myScore);
            var positions = Heard<BadConnectionWarningEvent>();
            Make<CupManager>("CupManager", c => c.data = Cups());
            var hub = Make<UIHubRankingInfo>("HubRankingInfo", h =>
            {
                h.loadingSprite = Child<UISprite>(h, "Loading");
                h.cupSprite = Child<UISprite>(h, "Cup");
                h.overallScore = Child<UILabel>(h, "Score");
                h.rankPosition = Child<UILabel>(h, "Rank");
            });
            Assert.False(hub.cupSprite.gameObject.activeSelf);

            Assert.True(EngineDriver.RunUntil(() => hub.IsDataLoaded));
            Assert.Equal(rank, CupManager.Singleton.playerData.number);
            Assert.Equal(myScore, CupManager.Singleton.playerData.score);
            Assert.Equal(cup, hub.cupSprite.spriteName);
            Assert.Equal(myScore.ToString(), hub.overallScore.text);
            Assert.Equal(rank, hub.rankPosition.text);
            Assert.True(hub.cupSprite.gameObject.activeSelf);
            Assert.False(hub.loadingSprite.gameObject.activeSelf);
            Assert.Equal(1, server.requests.Count(r => r == "GET /api/leaderboard/playerpos/" + PlayerLocalData.UniqueIdentifier));
        }

        // RANK-2: the leaderboard screen lists the top players, the places around mine and my Facebook friends;
        // the friends tab asks for a Facebook login first when there is no Facebook session.
        [Fact]
        public void LeaderboardScreenListsTopPlayersMyPlaceAndFriends()
        {
            var server = StartServer();
            Api(server);
            server.PutFile("imagecontainer", "alice.png", Png(64, 64));
            OtherRacer(server, "racer-a", "Alice", 90000, picture: "alice.png");
            OtherRacer(server, "racer-b", "Bob", 40000, facebookId: "fb-bob");
            OtherRacer(server, "racer-c", "Carl", 30000);
            OtherRacer(server, "racer-d", "Dora", 20000, facebookId: "fb-dora");
            OtherRacer(server, "racer-e", "Emil", 10000);
            Racer(server, PlayerLocalData.UniqueIdentifier, "Me", 35000);
            PlayerLocalData.FacebookFriendsIDs = new System.Collections.Generic.List<string> { "fb-dora" };
            Session().imageContainerUrl = server.StorageUrl + "imagecontainer/";
            var board = Make<LeaderboardDatabaseManager>("LeaderboardDatabaseManager");
            var ui = Make<AzureLederboardUI>("Leaderboard", l =>
            {
                l.loadingLabel = Child<UILabel>(l, "Loading").gameObject;
                l.rows = Enumerable.Range(0, 5).Select(i => Make<MiniLeaderboardUIItem>("Row" + i, r =>
                {
                    r.labelPlayerName = Child<UnityEngine.UI.Text>(r, "Name");
                    r.labelPlayerPosition = Child<UILabel>(r, "Position");
                    r.profileImageBox = Child<UISprite>(r, "Box");
                    r.uitProfileImage = Child<UITexture>(r, "Picture");
                    r.highLight = Child<UISprite>(r, "HighLight");
                }, l.transform)).ToArray();
            });
            UIButtonLeaderboardSwitcher Tab(AzureLederboardUI.State state) => Make<UIButtonLeaderboardSwitcher>(state.ToString(), b => { b.leaderboardUI = ui; b.selectState = state; });
            var top = Tab(AzureLederboardUI.State.TopPlayers);
            var mine = Tab(AzureLederboardUI.State.MyPosition);
            var friends = Tab(AzureLederboardUI.State.MyFriends);
            var loginAsked = Heard<FacebookTriggerLoginEvent>();
            Assert.True(ui.loadingLabel.activeSelf);

            Assert.True(EngineDriver.RunUntil(() => board.requestSuccesfull && !board.facebookFriendsIsLoading));
            UICamera.Click(top.gameObject);
            EngineDriver.Frame();
            Assert.False(ui.loadingLabel.activeSelf);
            Assert.Equal(new[] { "Alice", "Bob", "Me", "Carl", "Dora" }, ui.rows.Select(r => r.labelPlayerName.text));
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, ui.rows.Select(r => r.labelPlayerPosition.text));
            Assert.True(EngineDriver.RunUntil(() => ui.rows[0].uitProfileImage.mainTexture != null));
            Assert.Equal(64, ui.rows[0].uitProfileImage.mainTexture.width); // Alice's picture, from the image container

            UICamera.Click(mine.gameObject);
            Assert.Equal(new[] { "Alice", "Bob", "Me", "Carl", "Dora" }, board.myPosition.Select(p => p.name));
            Assert.Equal("3", board.myPosition.Single(p => p.uniqueIdentifier == PlayerLocalData.UniqueIdentifier).number);

            UICamera.Click(friends.gameObject);
            Assert.Single(loginAsked);
            Assert.Equal(new[] { "Dora" }, board.facebookFriends.Select(f => f.name));
            Assert.Equal("Alice", ui.rows[0].labelPlayerName.text); // the tab stays until the player logs in
        }

        // RANK-1: in the multiplayer race scene, when the ranking stops answering (the result screen asks for the new
        // rank after the race) the game asks 20 times, each after a 6 s wait, then shows the offline warning, says
        // "CONNECTION LOST." and goes back to the garage.
        [Fact]
        public void RankingThatStopsAnsweringTakesTheRaceBackToTheGarageAfterTwentyTries()
        {
            var server = StartServer();
            RaceScene(server);
            var warning = BadConnectionWarning.Singleton.warning;
            Race();
            Assert.True(EngineDriver.RunUntil(() => async.requestSuccesfull && !UILoading.IsActive, 600));
            server.Dispose();

            CupManager.Singleton.playerPositionRequest();
            Assert.False(EngineDriver.RunUntil(() => CupManager.Singleton.requestFailed, 1000, 0.1f)); // 100 s: still asking
            Assert.True(EngineDriver.RunUntil(() => CupManager.Singleton.requestFailed, 600, 0.1f));
            Assert.Contains("RETRY TO GET RANKING DATA - 20", log);
            Assert.DoesNotContain("RETRY TO GET RANKING DATA - 21", log);
            Assert.True(warning.activeSelf);
            Assert.Equal("CONNECTION LOST.", DialogStackManager.Singleton.stackList.Single().text);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "garage"));
        }
    }
}
