using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Edelweiss.DecalSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The gangs screens against the game-service stand-in. The test's own player signs in as "me"; other
    /// players act through the same game code on their own phone (their key signed in for the while).</summary>
    public abstract class GangTest : SceneTest
    {
        protected readonly GameServer.Server server;
        protected const string Me = "me";

        protected GangTest()
        {
            server = StartServer();
            SignIn(Me);
        }

        protected static void SignIn(string key) { ObscuredPrefs.SetString("ServerUserKey", key); }

        /// <summary>A game-service handler as the scene sets it: the local server.</summary>
        protected T Service<T>(string name, Action<T> set = null) where T : ServerBehaviour
        {
            return Make<T>(name, h =>
            {
                h.serverType = ServerBehaviour.ServerType.Localhost;
                h.localhost = server.ApiBaseUrl + "/unityws/";
                set?.Invoke(h);
            });
        }

        /// <summary>Frames enough for the requests in flight to be answered and handled.</summary>
        protected static void Settle() { for (int i = 0; i < 4; i++) EngineDriver.Frame(); }

        /// <summary>Another player does something on their own phone (gang and message handlers); then the phone is gone
        /// and the test's player is signed in again. Players get their service ids in the order they first call.</summary>
        protected TResult As<TResult>(string key, Func<ClanServerHandler, MessageServerHandler, TResult> act)
        {
            SignIn(key);
            var phone = new GameObject(key + "'s phone");
            phone.SetActive(false);
            var gangs = phone.AddComponent<ClanServerHandler>();
            var messages = phone.AddComponent<MessageServerHandler>();
            foreach (ServerBehaviour h in new ServerBehaviour[] { gangs, messages })
            {
                h.serverType = ServerBehaviour.ServerType.Localhost;
                h.localhost = server.ApiBaseUrl + "/unityws/";
            }
            messages.clanServerHandler = gangs;
            phone.SetActive(true);
            Settle();
            TResult result = act(gangs, messages);
            Settle();
            UnityEngine.Object.Destroy(phone);
            EngineDriver.Frame();
            SignIn(Me);
            return result;
        }

        protected void As(string key, Action<ClanServerHandler, MessageServerHandler> act)
        {
            As<bool>(key, (g, m) => { act(g, m); return true; });
        }

        /// <summary>A player founds a gang through the game's handler; the gang the service answered.</summary>
        protected SrvClan Found(string key, string name, int type = SrvClan.ANYONE_CAN_JOIN, int requiredRespect = 0, int symbolId = 0)
        {
            return As(key, (gangs, _) =>
            {
                gangs.createClan(new SrvClan { name = name, description = "", type = type, requiredRespect = requiredRespect, symbolId = symbolId });
                Settle();
                return gangs.currentClan;
            });
        }

        protected void Join(string key, SrvClan gang) { As(key, (gangs, _) => gangs.joinClan(gang.id)); }

        /// <summary>The gang's leader gives a member an access level (1 leader, 2 street soldier, 3 member).</summary>
        protected void SetAccess(string leader, int memberId, int access) { As(leader, (gangs, _) => gangs.setRank(memberId, access)); }

        protected SrvClan Details(int gangId)
        {
            return As(Me, (gangs, _) =>
            {
                SrvClan found = null;
                gangs.ClanDetailsLoaded += c => found = c;
                gangs.getClanInfo(gangId);
                Settle();
                return found;
            });
        }

        // ---- the scene's objects ----

        /// <summary>A plain child object (a panel, a button's holder).</summary>
        protected static GameObject Holder(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        protected static GameObject MemberRowPrefab()
        {
            var row = new GameObject("MemberRow");
            var d = row.AddComponent<ClanMemberDefinition>();
            d.ui.rankLabel = Child<UILabel>(d, "Rank"); d.ui.rankChangeLabel = Child<UILabel>(d, "RankChange");
            d.ui.levelLabel = Child<UILabel>(d, "Level"); d.ui.nameLabel = Child<UILabel>(d, "Name");
            d.ui.accessLabel = Child<UILabel>(d, "Access"); d.ui.donatedLabel = Child<UILabel>(d, "Donated");
            d.ui.recievedLabel = Child<UILabel>(d, "Received"); d.ui.respectLabel = Child<UILabel>(d, "Respect");
            d.ui.rankChangePositiveSprite = Child<UISprite>(d, "Up"); d.ui.rankChangeNegativeSprite = Child<UISprite>(d, "Down");
            d.ui.leagueSprite = Child<UISprite>(d, "League");
            return row;
        }

        protected static ClanMemberMenuHandler MemberMenu(ClanServerHandler gangs)
        {
            var menu = Make<ClanMemberMenuHandler>("MemberMenu", m =>
            {
                m.serverHandler = gangs;
                m.grid = Child<UIGrid>(m, "Buttons");
                m.backgound = Child<UISprite>(m, "Background");
                m.promoteSoldierButton = Child<ClanMemberPromoteAction>(m.grid, "PromoteSoldier").gameObject;
                m.promoteSoldierButton.GetComponent<ClanMemberPromoteAction>().cma = m;
                var leader = Child<ClanMemberActions>(m.grid, "PromoteLeader");
                leader.menu = m; leader.action = ClanMemberActions.Actions.PromoteLeader;
                m.promoteLeaderButton = leader.gameObject;
                m.demoteButton = Child<ClanMemberDemoteAction>(m.grid, "Demote").gameObject;
                m.demoteButton.GetComponent<ClanMemberDemoteAction>().cma = m;
                m.kickButton = Child<ClanMemberKickAction>(m.grid, "Kick").gameObject;
                m.kickButton.GetComponent<ClanMemberKickAction>().cma = m;
            });
            menu.gameObject.SetActive(false);
            return menu;
        }

        protected static ClanInfoPanel InfoPanel(ClanServerHandler gangs, MessageServerHandler messages = null, params ClanRankChecker[] rankControls)
        {
            var menu = MemberMenu(gangs);
            return Make<ClanInfoPanel>("ClanOverview", p =>
            {
                p.serverHandler = gangs;
                p.cServerHandler = messages;
                p.ui.nameLabel = Child<UILabel>(p, "Name"); p.ui.respectLabel = Child<UILabel>(p, "Respect");
                p.ui.membersLabel = Child<UILabel>(p, "Members"); p.ui.typeLabel = Child<UILabel>(p, "Type");
                p.ui.reqRespectLabel = Child<UILabel>(p, "RequiredRespect"); p.ui.descriptionLabel = Child<UILabel>(p, "Description");
                p.ui.symbolSprite = Child<UISprite>(p, "Insignia");
                p.ui.buttonsSelf = Holder(p, "ButtonsSelf");
                p.ui.buttonsOther = Holder(p, "ButtonsOther");
                p.ui.grid = Child<UIGrid>(p, "MemberGrid").gameObject;
                p.ui.memberDisplay = MemberRowPrefab();
                p.ui.memberMenu = menu.gameObject;
                p.rankSpecificControls = rankControls;
            });
        }

        protected static List<ClanMemberDefinition> Rows(ClanInfoPanel panel)
        {
            return panel.ui.grid.GetComponentsInChildren<ClanMemberDefinition>().Where(r => r != null).ToList();
        }

        protected static ClanMemberDefinition Row(ClanInfoPanel panel, string name)
        {
            return Rows(panel).Single(r => r.ui.nameLabel.text == name);
        }

        protected static ClanListManager ListManager(ClanServerHandler gangs, ClanInfoPanel overview)
        {
            var rowPrefab = new GameObject("GangRow");
            var def = rowPrefab.AddComponent<ClanDefinition>();
            def.ui.nameLabel = Child<UILabel>(def, "Name"); def.ui.typeLabel = Child<UILabel>(def, "Type");
            def.ui.memberLabel = Child<UILabel>(def, "Members"); def.ui.respectLabel = Child<UILabel>(def, "Respect");
            def.ui.symbolSprite = Child<UISprite>(def, "Insignia");
            return Make<ClanListManager>("ClanList", l =>
            {
                l.serverHandler = gangs;
                l.clanOverview = overview;
                l.grid = Child<UIGrid>(l, "GangGrid").gameObject;
                l.clanDisplay = rowPrefab;
                l.myClan = Holder(l, "MyGang");
                l.clanSearch = Holder(l, "GangSearch");
                l.clanEditor = Holder(l, "GangEditor");
            });
        }

        protected static List<ClanDefinition> GangRows(ClanListManager list)
        {
            return list.grid.GetComponentsInChildren<ClanDefinition>().Where(r => r != null).ToList();
        }
    }

    // CLAN-1 .. CLAN-6, DRAG-2 (the gang load at the start of a drag race).
    public class ClanTests : GangTest
    {
        // ---- CLAN-1: find a gang and view it ----

        [Fact]
        public void GangSearchListsTheGangsStartingWithTheTextAndOpensOne()
        {
            Found("rival", "Night Riders", SrvClan.INVITE_ONLY, symbolId: 1);
            var kings = Found("king", "Bay Kings");
            Join("prince", kings);
            Found("shade", "Nightshade");

            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var list = ListManager(gangs, InfoPanel(gangs));
            var search = Make<ClanListRefreshAction>("Search", a =>
            {
                a.serverHandler = gangs;
                a.nameSearch = Child<UIInput>(a, "NameSearch");
                a.searchHintLabel = Child<UILabel>(a, "Hint");
            });
            Settle();
            Assert.Equal(new[] { "Night Riders", "Bay Kings", "Nightshade" }, GangRows(list).Select(r => r.ui.nameLabel.text));

            UICamera.Click(search.gameObject);
            Assert.Equal("Please type the first letters of the gang you want to search", search.searchHintLabel.text);

            search.nameSearch.Insert("night");
            UICamera.Click(search.gameObject);
            Settle();
            Assert.Equal("Displaying results for \"night\"", search.searchHintLabel.text);
            var rows = GangRows(list);
            Assert.Equal(new[] { "Night Riders", "Nightshade" }, rows.Select(r => r.ui.nameLabel.text));
            Assert.Equal("Invite only", rows[0].ui.typeLabel.text);
            Assert.Equal("1/50", rows[0].ui.memberLabel.text);
            Assert.Equal("insignia2", rows[0].ui.symbolSprite.spriteName);
            Assert.Equal("Anyone can join", rows[1].ui.typeLabel.text);

            UICamera.Click(rows[0].gameObject);
            var overview = list.clanOverview;
            Assert.Equal(ClanInfoPanel.View.Other, overview.mode);
            Assert.Equal("Night Riders", overview.ui.nameLabel.text);
            Assert.Equal("Invite only", overview.ui.typeLabel.text);
            Assert.True(overview.ui.buttonsOther.activeSelf);
            Assert.False(overview.ui.buttonsSelf.activeSelf);
            Assert.True(list.myClan.activeSelf);
            Assert.False(list.clanSearch.activeSelf);
        }

        [Fact]
        public void GangRankingsListTheGangsAndOpenOneWithItsMembers()
        {
            var kings = Found("king", "Bay Kings");
            Join("prince", kings);
            Found("rival", "Night Riders", symbolId: 1);

            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var list = ListManager(gangs, InfoPanel(gangs));
            var itemPrefab = new GameObject("GangRankingItem");
            itemPrefab.SetActive(false);
            itemPrefab.AddComponent<UIPanel>();
            var item = itemPrefab.AddComponent<GangRankingItem>();
            item.gangName = Child<UILabel>(item, "Name"); item.gangRespect = Child<UILabel>(item, "Respect");
            item.gangRank = Child<UILabel>(item, "Rank"); item.gangMembers = Child<UILabel>(item, "Members");
            item.gangSymbol = Child<UISprite>(item, "Insignia");
            itemPrefab.SetActive(true);
            var rankings = Make<UIGangRankingsList>("GangRankings", r =>
            {
                r.uIGrid = Child<UIGrid>(r, "Grid");
                r.UserRankingItemPrefab = itemPrefab;
                r.listManager = list;
            });
            Settle();

            var items = rankings.uIGrid.GetComponentsInChildren<GangRankingItem>().ToList();
            Assert.Equal(new[] { "1 Bay Kings 2/50", "2 Night Riders 1/50" }, items.Select(i => i.gangRank.text + " " + i.gangName.text + " " + i.gangMembers.text));
            Assert.Equal("insignia2", items[1].gangSymbol.spriteName);

            UICamera.Click(items[0].gameObject);
            Settle();
            var overview = list.clanOverview;
            Assert.Equal(ClanInfoPanel.View.Other, overview.mode);
            Assert.Equal("Bay Kings", overview.ui.nameLabel.text);
            Assert.Equal("2", overview.ui.membersLabel.text);
            Assert.Equal(new[] { "Leader", "Member" }, Rows(overview).OrderBy(r => r.rank).Select(r => r.ui.accessLabel.text));
        }

        // ---- CLAN-2: join or leave a gang ----

        [Fact]
        public void JoiningAnOpenGangMakesItMineAndLeavingClearsTheGangChat()
        {
            var kings = Found("king", "Bay Kings");
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var messages = Service<MessageServerHandler>("MessageServerHandler", m => m.clanServerHandler = gangs);
            var overview = InfoPanel(gangs, messages);
            var list = ListManager(gangs, overview);
            var toggler = Make<ClanPanelToggler>("ClanPanelToggler", t =>
            {
                t.serverHandler = gangs;
                t.noClanPanel = Holder(t, "NoGang");
                t.clanPanel = Holder(t, "Gang");
            });
            var chat = GangChat(gangs);
            Settle();
            Assert.True(toggler.noClanPanel.activeSelf);

            list.ViewClan(kings.id);
            Settle();
            var join = Make<ClanJoinAction>("Join", j => { j.detailsPanel = overview; j.clanServerHandler = gangs; j.messageServerHandler = messages; });
            UICamera.Click(join.gameObject);
            Settle();
            Assert.Equal("Bay Kings", gangs.currentClan.name);
            Assert.Equal(3, gangs.currentClan.userAccess);
            Assert.True(toggler.clanPanel.activeSelf);
            Assert.Equal(2, Details(kings.id).memberCount);

            int left = 0;
            gangs.LeaveClan += () => left++;
            new GameObject("chat line").transform.SetParent(chat.clanChat.msgManager.parent.transform, false);
            UICamera.Click(Make<ClanLeaveAction>("Leave", l => l.clanServerHandler = gangs).gameObject);
            Settle();
            Assert.Equal(1, left);
            Assert.Null(gangs.currentClan);
            Assert.True(toggler.noClanPanel.activeSelf);
            Assert.False(toggler.clanPanel.activeSelf);
            Assert.Equal(0, chat.clanChat.msgManager.parent.transform.childCount);
            Assert.Equal(1, Details(kings.id).memberCount);

            UICamera.Click(Make<ClanRefreshAction>("Refresh", r => r.serverHandler = gangs).gameObject);
            Settle();
            Assert.Null(gangs.currentClan);
            Assert.True(toggler.noClanPanel.activeSelf);
        }

        ChatServerHandler GangChat(ClanServerHandler gangs)
        {
            ChatServerHandler.ChatControls Controls(string name)
            {
                var manager = Make<ChatMessageManager>(name + "Messages", m =>
                {
                    m.gameObject.AddComponent<UIPanel>();
                    m.gameObject.AddComponent<UIDraggablePanel>();
                    m.parent = Child<UIGridAutosize>(m, "Lines");
                });
                return new ChatServerHandler.ChatControls
                {
                    input = Make<ChatInput>(name + "Input", i => i.gameObject.AddComponent<UIInput>()),
                    msgManager = manager,
                    chatWindow = new GameObject(name + "Window")
                };
            }
            var global = Controls("Global");
            var clan = Controls("Gang");
            global.chatWindow.SetActive(false);
            clan.chatWindow.SetActive(false);
            return Service<ChatServerHandler>("ChatServerHandler", c => { c.clanServerHandler = gangs; c.globalChat = global; c.clanChat = clan; });
        }

        [Theory]
        [InlineData("open", "Bay Kings", false)]
        [InlineData("invite only", null, true)]
        [InlineData("needs respect", null, false)]
        public void JoiningFromTheGangOverviewDependsOnTheGang(string kind, string myGang, bool requestToLeader)
        {
            var gang = kind == "open" ? Found("king", "Bay Kings")
                : kind == "invite only" ? Found("king", "Bay Kings", SrvClan.INVITE_ONLY)
                : Found("king", "Bay Kings", requiredRespect: 500);
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var messages = Service<MessageServerHandler>("MessageServerHandler", m => m.clanServerHandler = gangs);
            var overview = InfoPanel(gangs, messages);
            var list = ListManager(gangs, overview);
            int left = 0;
            gangs.LeaveClan += () => left++;
            Settle();
            left = 0;

            list.ViewClan(gang.id);
            Settle();
            UICamera.Click(Make<ClanOverviewAction>("JoinGang", a => { a.clanOverview = overview; a.action = ClanOverviewAction.Action.Join; }).gameObject);
            Settle();

            Assert.Equal(myGang, gangs.currentClan?.name);
            Assert.Equal(kind == "needs respect" ? 1 : 0, left);
            var leaderInbox = As("king", (_, m) =>
            {
                List<Message> inbox = null;
                m.MessageListLoaded += l => inbox = l;
                m.loadMessages();
                Settle();
                return inbox;
            });
            Assert.Equal(requestToLeader ? new[] { "3 Please add me to your gang" } : new string[0], leaderInbox.Select(x => x.type + " " + x.text));
        }

        // ---- CLAN-3: create or edit a gang ----

        ClanEditor Editor(ClanServerHandler gangs)
        {
            return Make<ClanEditor>("ClanEditor", e =>
            {
                e.serverHandler = gangs;
                e.ui.nameInput = Child<UIInput>(e, "NameInput"); e.ui.desciptionInput = Child<UIInput>(e, "DescriptionInput");
                e.ui.nameLabel = Child<UILabel>(e, "Name"); e.ui.typeLabel = Child<UILabel>(e, "Type");
                e.ui.minRespectLabel = Child<UILabel>(e, "MinRespect"); e.ui.symbolSprite = Child<UISprite>(e, "Insignia");
            });
        }

        static void Press(ClanEditor editor, ClanEditorControlAction.Action action, bool direction = true, int times = 1)
        {
            var button = Make<ClanEditorControlAction>(action + "Button", c => { c.clanEditor = editor; c.action = action; c.direction = direction; });
            for (int i = 0; i < times; i++) UICamera.Click(button.gameObject);
            UnityEngine.Object.Destroy(button.gameObject);
        }

        [Fact]
        public void CreatingAGangMakesMeItsLeaderAndSavingChangesIt()
        {
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var editor = Editor(gangs);
            Settle();
            editor.ui.nameInput.Insert("Night Riders");
            editor.ui.desciptionInput.Insert("Fast and loud");
            Press(editor, ClanEditorControlAction.Action.ClanType);
            Press(editor, ClanEditorControlAction.Action.MinimumRespect, times: 2);
            Assert.Equal("Invite only", editor.ui.typeLabel.text);
            Assert.Equal("200", editor.ui.minRespectLabel.text);

            Press(editor, ClanEditorControlAction.Action.CreateClan);
            Settle();
            var mine = gangs.currentClan;
            Assert.Equal(("Night Riders", "Fast and loud", SrvClan.INVITE_ONLY, 200, 1), (mine.name, mine.description, mine.type, mine.requiredRespect, mine.userAccess));
            Assert.Single(mine.members);

            editor.name = "ignored"; editor.type = 0; editor.minRespect = 0;
            Press(editor, ClanEditorControlAction.Action.RefreshFromCurrent);
            Assert.Equal("Night Riders", editor.ui.nameInput.text);
            Assert.Equal("Invite only", editor.ui.typeLabel.text);
            Assert.Equal("200", editor.ui.minRespectLabel.text);
            editor.ui.desciptionInput.text = "Open to all";
            Press(editor, ClanEditorControlAction.Action.ClanType, direction: false);
            Press(editor, ClanEditorControlAction.Action.SaveClan);
            Settle();
            Assert.Equal(("Open to all", SrvClan.ANYONE_CAN_JOIN), (gangs.currentClan.description, gangs.currentClan.type));
            Assert.Equal("Open to all", Details(mine.id).description);
        }

        [Theory]
        [InlineData(false, 1, "0")]
        [InlineData(true, 3, "300")]
        [InlineData(true, 31, "3000")]
        public void MinimumRespectStepsByAHundredBetweenZeroAndThreeThousand(bool up, int presses, string shown)
        {
            var editor = Editor(Service<ClanServerHandler>("ClanServerHandler"));
            Press(editor, ClanEditorControlAction.Action.MinimumRespect, up, presses);
            Assert.Equal(shown, editor.ui.minRespectLabel.text);
            Assert.Equal(int.Parse(shown), editor.minRespect);
        }

        [Fact]
        public void GangTypeSwitchesOnlyBetweenOpenAndInviteOnly()
        {
            var editor = Editor(Service<ClanServerHandler>("ClanServerHandler"));
            Press(editor, ClanEditorControlAction.Action.ClanType, false);
            Assert.Equal("Anyone can join", editor.ui.typeLabel.text);
            Press(editor, ClanEditorControlAction.Action.ClanType, true, 2);
            Assert.Equal("Invite only", editor.ui.typeLabel.text);
            Assert.Equal(1, editor.type);
        }

        [Theory]
        [InlineData("Street Kings", true)]
        [InlineData("night riders", false)]
        public void ANameAnotherGangHasCreatesNoGang(string name, bool created)
        {
            Found("rival", "Night Riders");
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var toggler = Make<ClanPanelToggler>("ClanPanelToggler", t =>
            {
                t.serverHandler = gangs;
                t.noClanPanel = Holder(t, "NoGang");
                t.clanPanel = Holder(t, "Gang");
            });
            var editor = Editor(gangs);
            Settle();
            editor.ui.nameInput.Insert(name);
            Press(editor, ClanEditorControlAction.Action.CreateClan);
            Settle();
            Assert.Equal(created ? name : null, gangs.currentClan?.name);
            Assert.Equal(created, toggler.clanPanel.activeSelf);
            Assert.Equal(!created, toggler.noClanPanel.activeSelf);
        }

        // ---- CLAN-4: my gang, its members and its decal ----

        [Fact]
        public void MyGangPanelShowsTheGangItsMembersAndDecalAndRefreshes()
        {
            var gang = Found("rival", "Night Riders", symbolId: 1);   // rival: service id 1
            Join(Me, gang);                                           // me: 2
            var decals = new[] { new Material(Shader.Find("Decal")), new Material(Shader.Find("Decal")) };
            var gangs = Service<ClanServerHandler>("ClanServerHandler", h => h.GangDecalMaterials = decals);
            var leaderOnly = Make<ClanRankChecker>("DisbandButton", c => { c.serverHandler = gangs; c.minimumRank = ClanRank.Leader; });
            var panel = InfoPanel(gangs, null, leaderOnly);
            var toggler = Make<ClanToggler>("ClanToggler", t =>
            {
                t.serverHandler = gangs;
                t.noClan = new[] { Holder(t, "NoGang") };
                t.inClan = new[] { Holder(t, "Gang") };
            });
            var decal = Make<DecalSelector>("CarDecal", d => d.gameObject.AddComponent<DS_Decals>());
            var info = Make<ClanInfoCollector>("GangInfo", c => { c.clanName = Child<UILabel>(c, "Name"); c.clanSymbol = Child<UISprite>(c, "Insignia"); });
            Settle();

            Assert.Equal("Night Riders", panel.ui.nameLabel.text);
            Assert.Equal("insignia2", panel.ui.symbolSprite.spriteName);
            Assert.Equal("2", panel.ui.membersLabel.text);
            Assert.True(panel.ui.buttonsSelf.activeSelf);
            Assert.Equal(new[] { "1 Player1 Leader", "2 Player2 Member" },
                Rows(panel).OrderBy(r => r.rank).Select(r => r.ui.rankLabel.text + " " + r.ui.nameLabel.text + " " + r.ui.accessLabel.text));
            Assert.False(leaderOnly.gameObject.activeSelf);
            Assert.True(toggler.inClan[0].activeSelf);
            Assert.False(toggler.noClan[0].activeSelf);
            Assert.Same(decals[1], decal.GetComponent<DS_Decals>().CurrentMaterial);

            UICamera.Click(Make<ClanLoadAction>("LoadGang", a => { a.clanInfo = info; a.clanServerHandler = gangs; }).gameObject);
            Assert.Equal("Night Riders", info.clanName.text);
            Assert.Equal("insignia2", info.clanSymbol.spriteName);

            Join("rookie", gang);
            EngineDriver.RunFor(5f);
            Settle();
            Assert.Equal("3", panel.ui.membersLabel.text);
            Assert.Equal(3, Rows(panel).Count);
        }

        [Fact]
        public void WithoutAGangTheNoGangPanelAndNoDecalShow()
        {
            var gangs = Service<ClanServerHandler>("ClanServerHandler", h => h.GangDecalMaterials = new[] { new Material(Shader.Find("Decal")) });
            var toggler = Make<ClanToggler>("ClanToggler", t =>
            {
                t.serverHandler = gangs;
                t.noClan = new[] { Holder(t, "NoGang") };
                t.inClan = new[] { Holder(t, "Gang") };
            });
            var decal = Make<DecalSelector>("CarDecal", d => d.gameObject.AddComponent<DS_Decals>());
            Settle();
            Assert.True(toggler.noClan[0].activeSelf);
            Assert.False(toggler.inClan[0].activeSelf);
            Assert.Same(DecalSelector.emptyMat, decal.GetComponent<DS_Decals>().CurrentMaterial);
        }

        // ---- CLAN-5: manage members ----

        [Fact]
        public void LeaderPromotesDemotesAndKicksAMember()
        {
            var gang = Found(Me, "Night Riders");      // me: id 1, leader
            Join("rookie", gang);                      // rookie: id 2
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var panel = InfoPanel(gangs);
            Settle();
            var menu = panel.ui.memberMenu.GetComponent<ClanMemberMenuHandler>();

            UICamera.Click(Row(panel, "Player2").gameObject);
            Assert.True(menu.gameObject.activeSelf);
            UICamera.Click(menu.promoteSoldierButton);
            Settle();
            Assert.Equal("Street Soldier", Row(panel, "Player2").ui.accessLabel.text);

            UICamera.Click(Row(panel, "Player2").gameObject);
            UICamera.Click(menu.demoteButton);
            Settle();
            Assert.Equal("Member", Row(panel, "Player2").ui.accessLabel.text);

            UICamera.Click(Row(panel, "Player2").gameObject);
            UICamera.Click(menu.kickButton);
            Settle();
            Assert.Equal(new[] { "Player1" }, Rows(panel).Select(r => r.ui.nameLabel.text));
            Assert.Single(gangs.currentClan.members);
        }

        [Theory]
        [InlineData(1, 3, true, false, true, true)]
        [InlineData(1, 2, true, true, false, true)]
        [InlineData(2, 3, true, false, true, false)]
        [InlineData(3, 2, false, true, false, false)]
        public void MemberMenuOffersWhatMyRankAllowsOverTheirs(int myAccess, int theirAccess, bool menuShown, bool demote, bool promoteSoldier, bool promoteLeader)
        {
            var gang = Found("boss", "Night Riders");  // boss: id 1
            Join(Me, gang);                            // me: id 2
            Join("mate", gang);                        // mate: id 3
            if (myAccess != 3) SetAccess("boss", 2, myAccess);
            if (theirAccess != 3) SetAccess("boss", 3, theirAccess);
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var panel = InfoPanel(gangs);
            Settle();
            var menu = panel.ui.memberMenu.GetComponent<ClanMemberMenuHandler>();

            UICamera.Click(Row(panel, "Player3").gameObject);
            Assert.Equal(menuShown, menu.gameObject.activeSelf);
            Assert.Equal((demote, promoteSoldier, promoteLeader), (menu.demoteButton.activeSelf, menu.promoteSoldierButton.activeSelf, menu.promoteLeaderButton.activeSelf));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChatPlayerMenuInvitesAGanglessPlayerOrShowsTheirGang(bool theyHaveAGang)
        {
            Found(Me, "Night Riders");                  // me: id 1, leader
            As("drifter", (_, __) => { });              // drifter: id 2
            SrvClan theirs = theyHaveAGang ? Found("drifter", "Bay Kings") : null;
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var messages = Service<MessageServerHandler>("MessageServerHandler", m => m.clanServerHandler = gangs);
            var chatMenu = Make<ChatMenu>("ChatMenu", c =>
            {
                c.serverHandler = messages; c.cServerHandler = gangs;
                c.ui.nameLabel = Child<UILabel>(c, "Name");
                c.ui.inviteButton = Child<UIButton>(c, "Invite"); c.ui.gangButton = Child<UIButton>(c, "Gang");
                c.playerId = 2; c.playerName = "Player2";
            });
            Settle();
            chatMenu.refreshUI();
            Settle();
            Assert.Equal(!theyHaveAGang, chatMenu.ui.inviteButton.gameObject.activeSelf);
            Assert.Equal(theyHaveAGang, chatMenu.ui.gangButton.gameObject.activeSelf);
            Assert.Equal(theirs?.id ?? 0, chatMenu.clanId);

            var invite = Child<ChatMenuActions>(chatMenu.ui.inviteButton, "InviteAction");
            invite.chatMenu = chatMenu; invite.action = ChatMenuActions.Actions.Invite;
            UICamera.Click(invite.gameObject);
            Settle();
            var inbox = As("drifter", (_, m) =>
            {
                List<Message> got = null;
                m.MessageListLoaded += l => got = l;
                m.loadMessages();
                Settle();
                return got;
            });
            Assert.Equal(theyHaveAGang ? new string[0] : new[] { "2 You have been invited to join a gang Night Riders" },
                inbox.Select(x => x.type + " " + x.text + " " + x.playerGang));
        }

        [Fact]
        public void InviteDialogSendsTheTypedInviteAndClearsTheInput()
        {
            Found(Me, "Night Riders");                  // me: id 1
            As("drifter", (_, __) => { });              // drifter: id 2
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            var messages = Service<MessageServerHandler>("MessageServerHandler", m => m.clanServerHandler = gangs);
            var dialog = Make<ChatMessageDefinition>("InviteDialog", d => d.ui.time = Child<UILabel>(d, "Time"));
            dialog.gameObject.SetActive(false);
            var player = Make<ChatPlayerActions>("PlayerActions", p => { p.playerId = 2; p.serverHandler = messages; p.cServerHandler = gangs; p.inviteMessageDialog = dialog.gameObject; });
            Settle();

            UICamera.Click(Make<InviteDialogShowAction>("InviteButton", a => a.chatPlayerActions = player).gameObject);
            Assert.True(dialog.gameObject.activeSelf);
            var send = Make<InviteMessageSendAction>("Send", s => { s.serverHandler = messages; s.def = dialog; s.textLbl = Child<UIInput>(s, "Text"); });
            send.textLbl.Insert("Ride with us");
            UICamera.Click(send.gameObject);
            Settle();
            Assert.Equal("", send.textLbl.text);
            var inbox = As("drifter", (_, m) =>
            {
                List<Message> got = null;
                m.MessageListLoaded += l => got = l;
                m.loadMessages();
                Settle();
                return got;
            });
            Assert.Equal(new[] { "2 Ride with us Player1" }, inbox.Select(x => x.type + " " + x.text + " " + x.playerName));
        }

        // ---- CLAN-6: gang war start panel (scene only) ----

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GangWarButtonIsOpenOnlyToTheLeader(bool leader)
        {
            var ui = Make<GangWarStartUI>("GangWarStart", w =>
            {
                w.reward = 500; w.isGangLeader = leader;
                w.gangIconSprite1 = "insignia1"; w.gangIconSprite2 = "insignia2"; w.gangIconSprite3 = "insignia1"; w.gangIconSprite4 = "insignia2";
                w.toWarButtonEnabledColor = Color.green; w.toWarButtonDisabledColor = Color.grey;
                w.ui.gangIconSprite1 = Child<UISprite>(w, "Icon1"); w.ui.gangIconSprite2 = Child<UISprite>(w, "Icon2");
                w.ui.gangIconSprite3 = Child<UISprite>(w, "Icon3"); w.ui.gangIconSprite4 = Child<UISprite>(w, "Icon4");
                w.ui.rewardLabel = Child<UILabel>(w, "Reward");
                w.ui.toWarButton = Child<UIButton>(w, "ToWar");
                w.ui.toWarButton.gameObject.AddComponent<BoxCollider>();
                w.ui.toWarButton.tweenTarget = Child<UISprite>(w.ui.toWarButton, "Background").gameObject;
            });
            ui.refreshUI();
            Assert.Equal("G500", ui.ui.rewardLabel.text);
            Assert.Equal("insignia2", ui.ui.gangIconSprite4.spriteName);
            Assert.Equal(leader, ui.ui.toWarButton.GetComponent<Collider>().enabled);
            Assert.Equal(leader ? Color.green : Color.grey, ui.ui.toWarButton.tweenTarget.GetComponent<UISprite>().color);
        }

        // ---- DRAG-2: the drag race loads the player's gang at its start ----

        [Fact]
        public void DragRaceLoadsMyGangAtItsStart()
        {
            Found(Me, "Night Riders");
            var gangs = Service<ClanServerHandler>("ClanServerHandler");
            Settle();
            var loaded = new List<string>();
            gangs.ClanLoaded += c => loaded.Add(c?.name);
            int asked = server.requests.Count(r => r == "GET /unityws/clan/get/" + Me);

            var race = Make<DragRaceUI>("DragRaceUI", d =>
            {
                d.ui.firstPlayerPanel = Child<UIPanel>(d, "FirstPlayer");
                d.ui.secondPlayerPanel = Child<UIPanel>(d, "SecondPlayer");
            });
            Settle();
            Assert.Same(gangs, race.clanServerHandler);
            Assert.Equal(asked + 1, server.requests.Count(r => r == "GET /unityws/clan/get/" + Me));
            Assert.Equal(new[] { "Night Riders" }, loaded);
            Assert.Equal(0f, race.ui.firstPlayerPanel.alpha);
            Assert.Equal(0f, race.ui.secondPlayerPanel.alpha);
        }
    }
}
