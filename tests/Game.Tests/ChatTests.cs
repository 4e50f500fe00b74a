using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tests against the game service stand-in: other players are other devices sending the game's request paths.</summary>
    public abstract class ChatAndUsersServiceTest : GameTest
    {
        static readonly HttpClient http = new HttpClient();
        protected GameServer.Server server;
        protected string Service { get { return "http://127.0.0.1:" + server.Port + "/unityws/"; } }

        protected ChatAndUsersServiceTest() { server = StartServer(); }

        /// <summary>A request another device sends; its answer.</summary>
        protected string Send(string path) { return http.GetStringAsync(Service + path).Result; }

        /// <summary>A named account, as UserAuthentication and its name window make one.</summary>
        protected string Account(string name)
        {
            string key = Send("users/create/Android");
            Send("users/name/" + key + "/" + Uri.EscapeDataString(name));
            return key;
        }

        /// <summary>This device's account.</summary>
        protected string MyAccount(string name)
        {
            string key = Account(name);
            ObscuredPrefs.SetString("ServerUserKey", key);
            return key;
        }

        /// <summary>A text as ServerBehaviour.escapeString puts it in a path (Unity sends the separator as "%20").</summary>
        protected static string PathText(string text) { return Uri.EscapeDataString(text); }

        protected static string ChatDate { get { return DateTime.UtcNow.AddMinutes(-15).ToString("yyyyMMddHHmmss"); } }

        protected void Say(string key, string text) { Send("chat/send/" + key + "/" + ChatDate + "/" + PathText(text)); }

        /// <summary>A gang founded by the first key and joined by the others; its id.</summary>
        protected int Gang(string name, string leader, params string[] members)
        {
            string clan = Send("clan/create/" + leader + "/" + PathText("{\"name\":\"" + name + "\",\"type\":0,\"symbolId\":1,\"requiredRespect\":0}"));
            int id = (int)Newtonsoft.Json.Linq.JObject.Parse(clan)["id"];
            foreach (var m in members) Send("clan/join/" + m + "/" + id);
            return id;
        }

        protected bool Requested(string path) { lock (server.requests) return server.requests.Any(r => r.Contains(path)); }

        /// <summary>Frames until the service got the request and the game read its answer.</summary>
        protected void Answered(string path)
        {
            Assert.True(EngineDriver.RunUntil(() => Requested(path)), "no request " + path);
            EngineDriver.Frame();
            EngineDriver.Frame();
        }

        protected void PointAtService(ServerBehaviour s)
        {
            s.serverType = ServerBehaviour.ServerType.Localhost;
            s.localhost = Service;
        }
    }

    // CHAT-1 (global and gang channels, unread badges), CHAT-2 (nitro shared in the gang).
    public class ChatTests : ChatAndUsersServiceTest
    {

        class Channel
        {
            public GameObject window, sendButton;
            public UIInput field;
            public ChatMessageManager list;

            public List<ChatMessageDefinition> Rows
            {
                get
                {
                    var rows = new List<ChatMessageDefinition>();
                    foreach (Transform t in list.parent.transform)
                        if (t && t.gameObject.GetComponent<ChatMessageDefinition>() is ChatMessageDefinition d && d) rows.Add(d);
                    return rows;
                }
            }
        }

        class ChatScene
        {
            public ChatServerHandler handler;
            public Channel global, gang;
            public GameObject chatBadge, messageBadge, chatPanel;
            public NitroDonationReceiver receiver;
            public UILabel notification;
        }

        static GameObject RowPrefab(Transform holder, bool request)
        {
            var row = new GameObject(request ? "RequestRow" : "MessageRow");
            row.transform.SetParent(holder, false);
            row.AddComponent<BoxCollider>();
            var d = row.AddComponent<ChatMessageDefinition>();
            d.updateInterval = 1f;
            d.ui.name = Child<UILabel>(d, "Name");
            d.ui.rank = Child<UILabel>(d, "Rank");
            d.ui.gang = Child<UILabel>(d, "Gang");
            d.ui.time = Child<UILabel>(d, "Time");
            d.ui.message = Child<UILabel>(d, "Message");
            d.ui.bottomAligned = new GameObject("Bottom");
            d.ui.bottomAligned.transform.SetParent(row.transform, false);
            if (request)
            {
                d.ui.nitroAmount = Child<UILabel>(d, "NitroAmount");
                d.ui.donateButton = Child<UIButton>(d, "Donate");
                d.ui.progressBar = Child<ProgressBar>(d, "Progress");
                d.ui.progressBar.background = new GameObject("Background").transform;
                d.ui.progressBar.foreground = new GameObject("Foreground").transform;
                d.ui.progressBar.background.SetParent(d.ui.progressBar.transform, false);
                d.ui.progressBar.foreground.SetParent(d.ui.progressBar.transform, false);
            }
            return row;
        }

        Channel MakeChannel(string name, bool open, Transform prefabs)
        {
            var c = new Channel { window = new GameObject(name + "Window") };
            c.window.SetActive(open);
            c.field = Make<UIInput>(name + "Input", null, c.window.transform);
            c.field.gameObject.AddComponent<ChatInput>();
            c.list = Make<ChatMessageManager>(name + "List", m =>
            {
                m.gameObject.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 400, 300);
                m.gameObject.AddComponent<UIDraggablePanel>();
                m.parent = Child<UIGridAutosize>(m, "Grid");
                m.parent.arrangement = UIGridAutosize.Arrangement.Vertical;
                m.messagePrefab = RowPrefab(prefabs, false);
                m.requestPrefab = RowPrefab(prefabs, true);
            }, c.window.transform);
            c.field.GetComponent<ChatInput>().chatWindow = c.list;
            c.sendButton = Make<ChatSendButtonAction>(name + "Send", b => b.chatInput = c.field.GetComponent<ChatInput>(), c.window.transform).gameObject;
            return c;
        }

        /// <summary>The chat panel of the garage: both channels, the badges, the nitro receiver.</summary>
        ChatScene Scene(bool globalOpen, bool gangOpen, bool badges = false, bool chatPanelOpen = false)
        {
            var s = new ChatScene();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            s.global = MakeChannel("Global", globalOpen, prefabs.transform);
            s.gang = MakeChannel("Gang", gangOpen, prefabs.transform);
            s.chatBadge = new GameObject("ChatBadge");
            s.chatBadge.SetActive(false);
            s.messageBadge = new GameObject("MessageBadge");
            s.messageBadge.SetActive(false);
            s.chatPanel = new GameObject("ChatPanel");
            s.chatPanel.SetActive(chatPanelOpen);
            var clans = Make<ClanServerHandler>("ClanServer", PointAtService);
            var notifications = Make<NotificationsManager>("Notifications", n => n.label = Child<UILabel>(n, "Label"));
            s.notification = notifications.label;
            s.handler = Make<ChatServerHandler>("ChatServer", h =>
            {
                PointAtService(h);
                h.globalChat = new ChatServerHandler.ChatControls { input = s.global.field.GetComponent<ChatInput>(), msgManager = s.global.list, chatWindow = s.global.window };
                h.clanChat = new ChatServerHandler.ChatControls { input = s.gang.field.GetComponent<ChatInput>(), msgManager = s.gang.list, chatWindow = s.gang.window };
                h.clanServerHandler = clans;
                h.chatNotification = s.chatBadge;
                h.messageNotification = s.messageBadge;
                h.chatPanel = s.chatPanel;
                h.updateNotifications = badges;
                h.gameObject.AddComponent<UserServerHandler>();
                PointAtService(h.GetComponent<UserServerHandler>());
            });
            s.global.list.chatServerHandler = s.handler;
            s.gang.list.chatServerHandler = s.handler;
            s.receiver = Make<NitroDonationReceiver>("NitroReceiver", r =>
            {
                r.chatServerHandler = s.handler;
                r.notificationsManager = notifications;
                r.updateInterval = 1f;
            });
            s.handler.nitroDonationReceiver = s.receiver;
            EngineDriver.Frame();
            return s;
        }

        static void Type(Channel c, string text)
        {
            c.field.text = text;
            UICamera.Click(c.sendButton);
        }

        // ---- CHAT-1 ----

        [Fact]
        public void GlobalChatShowsMyLineAndTheOthersWithNameAndAgeAndPollsNewOnes()
        {
            string rival = Account("Rival");
            MyAccount("Ace");
            Say(rival, "hi there");
            var scene = Scene(globalOpen: true, gangOpen: false);

            Type(scene.global, "good luck");
            Assert.Equal(string.Empty, scene.global.field.text);
            Assert.True(EngineDriver.RunUntil(() => scene.global.Rows.Count == 2));
            var rows = scene.global.Rows;
            Assert.Equal(new[] { "Rival", "Ace" }, rows.Select(r => r.ui.name.text));
            Assert.Equal(new[] { "hi there", "good luck" }, rows.Select(r => r.ui.message.text));
            Assert.Equal(new[] { false, true }, rows.Select(r => r.self));
            EngineDriver.Frame();
            Assert.Equal("0h 0m ago", rows[1].ui.time.text);

            Say(rival, "see you at the docks");
            Assert.True(EngineDriver.RunUntil(() => scene.global.Rows.Count == 3));
            EngineDriver.RunFor(5f);
            Assert.Equal(new[] { "hi there", "good luck", "see you at the docks" }, scene.global.Rows.Select(r => r.ui.message.text));
            Assert.Empty(scene.gang.Rows);
        }

        [Fact]
        public void AnEmptyLineIsNotSent()
        {
            MyAccount("Ace");
            var scene = Scene(globalOpen: true, gangOpen: false);
            Type(scene.global, string.Empty);
            EngineDriver.RunFor(3f);
            Assert.DoesNotContain(server.requests, r => r.Contains("chat/send/"));
            Assert.Empty(scene.global.Rows);
        }

        [Theory]
        [InlineData(true, false, true)]
        [InlineData(true, true, false)]
        [InlineData(false, false, false)]
        public void ChatBadgeLightsWhenSomeoneWroteWhileTheChatIsClosed(bool someoneWrote, bool chatOpen, bool badge)
        {
            string rival = Account("Rival");
            MyAccount("Ace");
            if (someoneWrote) Say(rival, "anyone racing?");
            var scene = Scene(globalOpen: false, gangOpen: false, badges: true, chatPanelOpen: chatOpen);

            Answered("chat/getnotifications/");
            Assert.Equal(badge, scene.chatBadge.activeSelf);
            Assert.False(scene.messageBadge.activeSelf);
        }

        [Fact]
        public void MessageBadgeLightsAndThePlayerIsReloadedWhenAGangMessageCame()
        {
            string mate = Account("Mate");
            string me = MyAccount("Ace");
            Gang("Night Riders", me, mate);
            Send("msg/send/clan/" + mate + "/" + PathText("race tonight"));
            var scene = Scene(globalOpen: false, gangOpen: false, badges: true);

            Answered("chat/getnotifications/");
            Assert.True(scene.messageBadge.activeSelf);
            Assert.False(scene.chatBadge.activeSelf);
            Assert.True(EngineDriver.RunUntil(() => Requested("users/get/" + me)));
        }

        [Fact]
        public void GangChatShowsTheGangsLinesWithRankAndGangOnly()
        {
            string mate = Account("Mate"), outsider = Account("Outsider");
            string me = MyAccount("Ace");
            Gang("Night Riders", me, mate);
            Send("chat/sendclan/" + mate + "/" + ChatDate + "/" + PathText("meet at the garage"));
            Send("chat/sendclan/" + outsider + "/" + ChatDate + "/" + PathText("let me in"));
            var scene = Scene(globalOpen: true, gangOpen: true);

            Type(scene.gang, "on my way");
            Assert.True(EngineDriver.RunUntil(() => scene.gang.Rows.Count == 2));
            EngineDriver.RunFor(3f);
            var rows = scene.gang.Rows;
            Assert.Equal(new[] { "meet at the garage", "on my way" }, rows.Select(r => r.ui.message.text));
            Assert.Equal(new[] { "Member", "Leader" }, rows.Select(r => r.ui.rank.text));
            Assert.Equal(new[] { "Night Riders", "Night Riders" }, rows.Select(r => r.ui.gang.text));
            Assert.Empty(scene.global.Rows);
        }

        // ---- CHAT-2 ----

        [Fact]
        public void MyNitroRequestFillsAsTheGangDonatesAndEachGiftIsAnnounced()
        {
            string mate = Account("Mate");
            string me = MyAccount("Ace");
            Gang("Night Riders", me, mate);
            Send("chat/nitroreq/" + me + "/2/" + ChatServerHandler.requestNitroMessage);
            var scene = Scene(globalOpen: false, gangOpen: true);

            Assert.True(EngineDriver.RunUntil(() => scene.gang.Rows.Count == 1 && scene.gang.Rows[0].ui.nitroAmount.text == "0/2"));
            var request = scene.gang.Rows[0];
            Assert.True(request.nitroRequest);
            Assert.False(request.ui.donateButton.gameObject.activeSelf);

            Assert.Equal("true", Send("chat/nitrodon/" + mate + "/" + request.req.requestId + "/1"));
            Assert.True(EngineDriver.RunUntil(() => request.ui.nitroAmount.text == "1/2"));
            Assert.True(EngineDriver.RunUntil(() => scene.notification.text == "You received 1 level 2 nitro from: Mate"));
            Assert.False(request.ui.donateButton.gameObject.activeSelf);
        }

        public enum Request { Open, IGaveTwice, Filled, Mine }

        [Theory]
        [InlineData(Request.Open, "0/3", true)]
        [InlineData(Request.IGaveTwice, "2/3", false)]
        [InlineData(Request.Filled, "3/3", false)]
        [InlineData(Request.Mine, "0/3", false)]
        public void DonateButtonShowsOnlyWhileIMayStillGive(Request state, string progress, bool donate)
        {
            string mate = Account("Mate"), other = Account("Other");
            string me = MyAccount("Ace");
            Gang("Night Riders", me, mate, other);
            string asker = state == Request.Mine ? me : mate;
            Send("chat/nitroreq/" + asker + "/3/" + ChatServerHandler.requestNitroMessage);
            if (state == Request.IGaveTwice) { Send("chat/nitrodon/" + me + "/1/0"); Send("chat/nitrodon/" + me + "/1/0"); }
            if (state == Request.Filled) { Send("chat/nitrodon/" + other + "/1/0"); Send("chat/nitrodon/" + other + "/1/0"); Send("chat/nitrodon/" + me + "/1/0"); }
            var scene = Scene(globalOpen: false, gangOpen: true);

            Assert.True(EngineDriver.RunUntil(() => scene.gang.Rows.Count == 1 && scene.gang.Rows[0].ui.nitroAmount.text == progress));
            EngineDriver.RunFor(2f);
            Assert.Equal(progress, scene.gang.Rows[0].ui.nitroAmount.text);
            Assert.Equal(donate, scene.gang.Rows[0].ui.donateButton.gameObject.activeSelf);
        }

        [Fact]
        public void RequestRowGoesWhenItsAskerLeftTheGang()
        {
            string mate = Account("Mate");
            string me = MyAccount("Ace");
            Gang("Night Riders", me, mate);
            Send("chat/nitroreq/" + mate + "/3/" + ChatServerHandler.requestNitroMessage);
            var scene = Scene(globalOpen: false, gangOpen: true);
            Assert.True(EngineDriver.RunUntil(() => scene.gang.Rows.Count == 1 && scene.gang.Rows[0].ui.nitroAmount.text == "0/3"));

            Send("clan/leave/" + mate);
            Assert.True(EngineDriver.RunUntil(() => scene.gang.Rows.Count == 0));
        }
    }
}
