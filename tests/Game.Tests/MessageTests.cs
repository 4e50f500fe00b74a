using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // MSG-1: read, answer and send messages (and CLAN-5's invite from a message's player menu); MSG-2: race reports.
    public class MessageTests : GangTest
    {
        MessageServerHandler messages;
        ClanServerHandler gangs;
        MessageListManager list;
        MessagePlayerMenu playerMenu;

        /// <summary>The messages screen: the list, its row prefab (sender, gang, text, time, Join and Accept buttons, the
        /// player menu caller) and the player menu.</summary>
        void Inbox()
        {
            gangs = Service<ClanServerHandler>("ClanServerHandler");
            messages = Service<MessageServerHandler>("MessageServerHandler", m => m.clanServerHandler = gangs);
            playerMenu = Make<MessagePlayerMenu>("PlayerMenu", m =>
            {
                m.cServerHandler = gangs; m.serverHandler = messages;
                m.ui.inviteButton = Child<UIButton>(m, "Invite"); m.ui.viewGangButton = Child<UIButton>(m, "ViewGang");
            });
            var invite = Child<MessagePlayerMenuActions>(playerMenu.ui.inviteButton, "InviteAction");
            invite.menu = playerMenu; invite.action = MessagePlayerMenuActions.Actions.Invite;

            var row = new GameObject("MessageRow");
            var def = row.AddComponent<MessageDefinition>();
            def.ui.nameLabel = Child<UILabel>(def, "Name"); def.ui.gangLabel = Child<UILabel>(def, "Gang");
            def.ui.messageLabel = Child<UILabel>(def, "Text"); def.ui.timeLabel = Child<UILabel>(def, "Time");
            def.ui.joinButton = Child<UIButton>(def, "Join"); def.ui.acceptButton = Child<UIButton>(def, "Accept");
            def.ui.leagueSprite = Child<UISprite>(def, "League"); def.ui.gangSprite = Child<UISprite>(def, "GangIcon");
            def.ui.joinButton.gameObject.AddComponent<MessageAcceptAction>().messageDetails = def;
            def.ui.acceptButton.gameObject.AddComponent<MessageAcceptAction>().messageDetails = def;
            Child<MessagePlayerMenuCaller>(def, "Player");
            Child<UIPanelVisibilityToggler>(def, "Open");
            list = Make<MessageListManager>("MessageList", l =>
            {
                l.serverHandler = messages; l.cServerHandler = gangs;
                l.grid = Child<UIGrid>(l, "Grid").gameObject;
                l.msgDisplay = row;
                l.playerMenuPrefab = playerMenu;
            });
            Settle();
        }

        void LoadMessages()
        {
            UICamera.Click(Make<MessageListLoadAction>("Refresh", a => a.serverHandler = messages).gameObject);
            Settle();
        }

        List<MessageDefinition> Rows()
        {
            return list.grid.GetComponentsInChildren<MessageDefinition>().Where(r => r != null).ToList();
        }

        List<Message> InboxOf(string key)
        {
            return As(key, (_, m) =>
            {
                List<Message> got = null;
                m.MessageListLoaded += l => got = l;
                m.loadMessages();
                Settle();
                return got;
            });
        }

        [Fact]
        public void GangMessageReachesTheOtherMembersWithSenderGangAndAge()
        {
            var gang = Found("rival", "Night Riders", symbolId: 1);    // rival: id 1
            Join(Me, gang);
            Join("mate", gang);
            As("rival", (_, m) =>
            {
                var send = Make<ClanMessageSendAction>("SendToGang", s => { s.serverHandler = m; s.textLbl = Child<UIInput>(s, "Text"); });
                send.textLbl.Insert("Race at midnight");
                UICamera.Click(send.gameObject);
                Assert.Equal("", send.textLbl.text);
            });

            Inbox();
            LoadMessages();
            var row = Rows().Single();
            Assert.Equal("Player1", row.ui.nameLabel.text);
            Assert.Equal("Night Riders", row.ui.gangLabel.text);
            Assert.Equal("insignia2", row.ui.gangSprite.spriteName);
            Assert.Equal("Race at midnight", row.ui.messageLabel.text);
            Assert.Equal("0h 0m ago", row.ui.timeLabel.text);
            Assert.False(row.ui.joinButton.gameObject.activeSelf);
            Assert.False(row.ui.acceptButton.gameObject.activeSelf);
            Assert.Single(InboxOf("mate"));
            Assert.Empty(InboxOf("rival"));
        }

        [Theory]
        [InlineData("invite")]
        [InlineData("request")]
        public void AcceptingAnInviteOrARequestBringsThePlayerIntoTheGang(string kind)
        {
            if (kind == "invite")
            {
                Found("boss", "Night Riders");                          // boss: id 1
                As(Me, (_, __) => { });                                  // me: id 2
                As("boss", (_, m) => m.sendInviteMessage("Join us", 2));
            }
            else
            {
                var mine = Found(Me, "Night Riders", SrvClan.INVITE_ONLY);
                As("rookie", (_, m) => m.sendRequestMessage("Let me in", mine.id));
            }

            Inbox();
            LoadMessages();
            var row = Rows().Single();
            Assert.Equal(kind == "invite", row.ui.joinButton.gameObject.activeSelf);
            Assert.Equal(kind == "request", row.ui.acceptButton.gameObject.activeSelf);
            Assert.Equal(kind == "invite" ? "Night Riders" : "", row.ui.gangLabel.text);

            UICamera.Click((kind == "invite" ? row.ui.joinButton : row.ui.acceptButton).gameObject);
            Settle();
            Assert.Equal("Night Riders", gangs.currentClan.name);
            Assert.Equal(2, gangs.currentClan.members.Count);
            Assert.Equal(kind == "invite" ? 3 : 1, gangs.currentClan.userAccess);
            LoadMessages();
            Assert.Empty(Rows());
        }

        [Fact]
        public void DeletingAMessageReloadsTheListWithoutIt()
        {
            var gang = Found("rival", "Night Riders");
            Join(Me, gang);
            As("rival", (_, m) => { m.sendClanMessage("first"); Settle(); m.sendClanMessage("second"); });
            Inbox();
            LoadMessages();
            Assert.Equal(new[] { "second", "first" }, Rows().Select(r => r.ui.messageLabel.text));

            var details = Make<MessageDetails>("MessageDetails", d =>
            {
                d.serverHandler = messages; d.cServerHandler = gangs;
                d.textLbl = Child<UILabel>(d, "Text");
                d.acceptBtn = new GameObject("Accept"); d.deleteBtn = new GameObject("Delete");
            });
            EngineDriver.Frame();
            UICamera.Click(Rows()[1].gameObject);
            Assert.Equal("first", details.textLbl.text);
            Assert.True(details.deleteBtn.activeSelf);
            Assert.False(details.acceptBtn.activeSelf);
            UICamera.Click(Make<MessageDeleteAction>("Delete", a => a.messageDetails = details).gameObject);
            Settle();
            Assert.Equal(new[] { "second" }, Rows().Select(r => r.ui.messageLabel.text));
        }

        [Fact]
        public void LeaderInvitesTheSenderOfARequestFromTheirPlayerMenu()
        {
            var mine = Found(Me, "Night Riders", SrvClan.INVITE_ONLY);
            As("rookie", (_, m) => m.sendRequestMessage("Let me in", mine.id));
            Inbox();
            LoadMessages();

            UICamera.Click(Rows().Single().GetComponentInChildren<MessagePlayerMenuCaller>().gameObject);
            Assert.True(playerMenu.gameObject.activeSelf);
            Assert.True(playerMenu.ui.inviteButton.gameObject.activeSelf);
            Assert.False(playerMenu.ui.viewGangButton.gameObject.activeSelf);

            UICamera.Click(playerMenu.ui.inviteButton.GetComponentInChildren<MessagePlayerMenuActions>().gameObject);
            Settle();
            Assert.False(playerMenu.gameObject.activeSelf);
            Assert.Equal(new[] { "2 Join my gang! Night Riders" }, InboxOf("rookie").Select(x => x.type + " " + x.text + " " + x.playerGang));
        }

        // ---------- MSG-2: race reports ----------

        /// <summary>A player races (a drag race record sent by the game's race handler), against another's race when given;
        /// the id of the race the service kept.</summary>
        int Race(string key, string car, float time, int againstRace = 0)
        {
            SignIn(key);
            var races = Service<RaceServerHandler>(key + "'s races");
            ServerRaceData result = null;
            races.RaceResultLoaded += (data, error) => result = data;
            races.RecordRace(new ServerRaceDataPackage
            {
                raceData = new RaceDataSummary { userTime = time },
                userRaceData = new ServerRaceData { carName = car, gears = new List<ServerIntKeyValue>() },
                opponentRaceId = againstRace,
            });
            Assert.True(EngineDriver.RunUntil(() => result != null));
            Object.Destroy(races.gameObject);
            SignIn(Me);
            return result.id;
        }

        static RaceDataDefinition.Player Side(Component row, string name)
        {
            var side = new RaceDataDefinition.Player
            {
                nameLabel = Child<UILabel>(row, name + "Name"), gangLabel = Child<UILabel>(row, name + "Gang"),
                respectLabel = Child<UILabel>(row, name + "Respect"), gangIco = Child<UISprite>(row, name + "GangIcon"),
                pbSprite = Child<UISprite>(row, name + "TimeBar"), pbLabel = Child<UILabel>(row, name + "Time"),
                timePb = Child<ProgressBar>(row, name + "Progress"),
            };
            side.timePb.background = Holder(row, name + "Back").transform;
            side.timePb.foreground = Holder(row, name + "Front").transform;
            return side;
        }

        /// <summary>The race reports tab (attacks or defences): its load button, the list and its row prefab.</summary>
        (RaceDataManagerLoadAction load, RaceDataMessageManager list) Reports(RaceDataMessageManager.Types type)
        {
            messages = messages ?? Service<MessageServerHandler>("MessageServerHandler", m => m.clanServerHandler = Service<ClanServerHandler>("ClanServerHandler"));
            var row = new GameObject("RaceRow");
            var def = row.AddComponent<RaceDataDefinition>();
            var ui = def.settings.ui;
            ui.resultBg = Child<UISprite>(def, "ResultBg"); ui.resultLabel = Child<UILabel>(def, "Result");
            ui.respectLabel = Child<UILabel>(def, "Respect"); ui.cashLabel = Child<UILabel>(def, "Cash"); ui.tsLabel = Child<UILabel>(def, "Time");
            ui.player1 = Side(def, "Left"); ui.player2 = Side(def, "Right");
            Child<MessagePlayerMenuCaller>(def, "Player");
            var menu = Make<MessagePlayerMenu>("PlayerMenu", m => { m.ui.inviteButton = Child<UIButton>(m, "Invite"); m.ui.viewGangButton = Child<UIButton>(m, "ViewGang"); });
            var manager = Make<RaceDataMessageManager>(type + "Races", m =>
            {
                m.serverHandler = messages; m.raceDataType = type;
                m.grid = Child<UIGrid>(m, "Grid").gameObject; m.raceDataPrefab = row; m.playerMenuPrefab = menu;
            });
            var load = Make<RaceDataManagerLoadAction>("Load" + type, a => a.manager = manager);
            Settle();
            return (load, manager);
        }

        static List<RaceDataDefinition> RaceRows(RaceDataMessageManager list)
        {
            return list.grid.GetComponentsInChildren<RaceDataDefinition>().ToList();
        }

        // MSG-2: a race the player ran against another's record shows under attacks (the player on the right) and, for the
        // other player, under defences (the attacker on the left): names, gangs, both times, the result for the one who
        // reads it, the age.
        [Theory]
        [InlineData(RaceDataMessageManager.Types.Offensive)]
        [InlineData(RaceDataMessageManager.Types.Defensive)]
        public void RaceReportShowsBothPlayersTimesAndTheResult(RaceDataMessageManager.Types type)
        {
            Found("rival", "Night Riders", symbolId: 1);                  // rival: id 1, Player1
            int rivalsRace = Race("rival", "Audi_A1", 12.5f);
            Race(Me, "Nissan_Skyline", 11.8f, rivalsRace);                 // me: id 2, Player2; faster: I won
            if (type == RaceDataMessageManager.Types.Defensive) SignIn("rival");

            var (load, list) = Reports(type);
            Assert.Empty(RaceRows(list));
            UICamera.Click(load.gameObject);
            Settle();
            var row = RaceRows(list).Single();
            var ui = row.settings.ui;
            var attacker = type == RaceDataMessageManager.Types.Offensive ? ui.player2 : ui.player1;
            var defender = type == RaceDataMessageManager.Types.Offensive ? ui.player1 : ui.player2;
            Assert.Equal("Player2", attacker.nameLabel.text);
            Assert.Equal("", attacker.gangLabel.text);
            Assert.False(attacker.gangIco.gameObject.activeSelf);
            Assert.Equal("11.80", attacker.pbLabel.text);
            Assert.Equal("Player1", defender.nameLabel.text);
            Assert.Equal("Night Riders", defender.gangLabel.text);
            Assert.Equal("insignia2", defender.gangIco.spriteName);
            Assert.Equal("12.50", defender.pbLabel.text);
            Assert.Equal(type == RaceDataMessageManager.Types.Offensive ? "You won" : "You lost", ui.resultLabel.text);
            Assert.Equal("0h 0m ago", ui.tsLabel.text);
            Assert.Equal(1, row.raceData.opponentId);
            Assert.Equal(2, row.raceData.userId);
        }
    }
}
