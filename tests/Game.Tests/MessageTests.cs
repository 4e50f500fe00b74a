using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // MSG-1: read, answer and send messages (and CLAN-5's invite from a message's player menu).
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
            details.id = Rows()[1].message.id;   // the message opened (what MessageLoaded would set)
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
    }
}
