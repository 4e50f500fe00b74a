// Stand-in for the game service's chat (ChatServerHandler): the global channel and one channel per gang, the gang
// members' nitro requests (a gang message of type 1) with their donations, and the unread badges. The authors are
// the game-service users of GameUsers.cs; a gang is a user's clanId (0 = none), its rank the user's access.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        public const int ChatHistoryMax = 50;
        public static readonly TimeSpan NitroRequestLifetime = TimeSpan.FromHours(8);
        public const int NitroDonationsPerUser = 2;
        const string ChatStamp = "yyyy-MM-dd HH:mm:ss";

        // A message: id, clanId (0 = global), userId, text, created (UTC), type (0 text, 1 nitro request), requestId.
        readonly List<JObject> chatMessages = new List<JObject>();
        int nextChatId = 1;
        // The last message of each channel ("key/clanId") answered to a key: a poll from the same second goes on after it.
        readonly Dictionary<string, int> chatDelivered = new Dictionary<string, int>();
        // The newest chat message a key has seen (answered in a channel or counted in a badge).
        readonly Dictionary<string, int> chatSeen = new Dictionary<string, int>();
        // The newest message (of the messages part) a key's badge reported.
        readonly Dictionary<string, int> messagesSeen = new Dictionary<string, int>();
        // Nitro requests: id, userId, clanId, messageId, maxAmount, donatedAmount, created, expires.
        readonly List<JObject> nitroRequests = new List<JObject>();
        int nextNitroRequestId = 1;
        // Donations: id, requestId, userFrom, userTo, nitroType, name (of the donor), delivered.
        readonly List<JObject> nitroDonations = new List<JObject>();
        int nextNitroDonationId = 1;

        /// <summary>The id of the newest message to the user (0 for none); the messages part answers it.</summary>
        partial void NewestMessageTo(JObject user, ref int messageId);

        partial void MapChat()
        {
            Map("GET", "/unityws/chat/get/{key}/{date}", r => ChatSince(r["key"], false, r["date"]));
            Map("GET", "/unityws/chat/getclan/{key}/{date}", r => ChatSince(r["key"], true, r["date"]));
            Map("GET", "/unityws/chat/send/{key}/{date}/{text}", r => ChatSend(r["key"], false, r["date"], r["text"]));
            Map("GET", "/unityws/chat/sendclan/{key}/{date}/{text}", r => ChatSend(r["key"], true, r["date"], r["text"]));
            Map("GET", "/unityws/chat/getnotifications/{key}", r => Badges(r["key"]));

            Map("GET", "/unityws/chat/nitroreq/{key}/{amount}/{text}", r => RequestNitro(r["key"], int.Parse(r["amount"], CultureInfo.InvariantCulture), r["text"]) ? "true" : "false");
            Map("GET", "/unityws/chat/reqcd/{key}", r => ((int)Math.Ceiling(NitroCooldown(r["key"]).TotalSeconds)).ToString(CultureInfo.InvariantCulture));
            Map("GET", "/unityws/chat/getreq/{reqId}", r =>
            {
                var req = LiveRequest(int.Parse(r["reqId"], CultureInfo.InvariantCulture));
                if (req == null) return "REMOVE";
                return new JObject
                {
                    ["userId"] = req["userId"], ["clanId"] = req["clanId"], ["id"] = req["id"], ["messageId"] = req["messageId"],
                    ["maxAmount"] = req["maxAmount"], ["donatedAmount"] = req["donatedAmount"],
                    ["expireTs"] = ((DateTime)req["expires"]).ToString(ChatStamp, CultureInfo.InvariantCulture)
                }.ToString();
            });
            // The donations of this key to the request; empty while it gave none.
            Map("GET", "/unityws/chat/getdon/{key}/{reqId}", r =>
            {
                int reqId = int.Parse(r["reqId"], CultureInfo.InvariantCulture);
                int userId = (int)GameUser(r["key"])["id"];
                var mine = nitroDonations.Where(d => (int)d["requestId"] == reqId && (int)d["userFrom"] == userId).ToList();
                if (mine.Count == 0) return string.Empty;
                return new JObject { ["id"] = mine[0]["id"], ["requestId"] = reqId, ["userId"] = userId, ["donatedAmount"] = mine.Count }.ToString();
            });
            Map("GET", "/unityws/chat/nitrodon/{key}/{reqId}/{type}", r =>
                DonateNitro(r["key"], int.Parse(r["reqId"], CultureInfo.InvariantCulture), int.Parse(r["type"], CultureInfo.InvariantCulture)) ? "true" : "false");
            // The donations that reached this key since it last asked, each answered once.
            Map("GET", "/unityws/chat/getnitro/{key}", r =>
            {
                int userId = (int)GameUser(r["key"])["id"];
                var list = new JArray();
                foreach (var d in nitroDonations.Where(d => (int)d["userTo"] == userId && !(bool)d["delivered"]))
                {
                    d["delivered"] = true;
                    list.Add(new JObject { ["id"] = d["id"], ["userFrom"] = d["userFrom"], ["userTo"] = d["userTo"], ["nitroType"] = d["nitroType"], ["name"] = d["name"] });
                }
                return list.ToString();
            });
        }

        /// <summary>A text the game put in a path with ServerBehaviour.escapeString: spaces, slashes and backslashes went as
        /// one separator (a "/" before escaping, which Unity's EscapeURL sends as "%20"): each reads as a space.</summary>
        static string ChatText(string part) { return part.Replace('/', ' ').Trim(); }

        /// <summary>The channel's messages after the date the game sent (its last message's "created", to the second),
        /// oldest first, at most ChatHistoryMax; nothing for the gang channel of a player in no gang.</summary>
        string ChatSince(string key, bool gang, string date)
        {
            var user = GameUser(key);
            int clanId = gang ? (int)user["clanId"] : 0;
            if (gang && clanId == 0) return "[]";
            var since = DateTime.ParseExact(date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            string channel = key + "/" + clanId;
            chatDelivered.TryGetValue(channel, out int delivered);
            var list = chatMessages.Where(m => (int)m["clanId"] == clanId)
                .Where(m => Second((DateTime)m["created"]) > since || (Second((DateTime)m["created"]) == since && (int)m["id"] > delivered))
                .OrderBy(m => (int)m["id"]).ToList();
            if (list.Count > ChatHistoryMax) list = list.Skip(list.Count - ChatHistoryMax).ToList();
            if (list.Count > 0)
            {
                int last = (int)list[list.Count - 1]["id"];
                chatDelivered[channel] = last;
                chatSeen.TryGetValue(key, out int seen);
                chatSeen[key] = Math.Max(seen, last);
            }
            return new JArray(list.Select(m => ChatView(m, user))).ToString();
        }

        string ChatSend(string key, bool gang, string date, string text)
        {
            var user = GameUser(key);
            int clanId = gang ? (int)user["clanId"] : 0;
            text = ChatText(text);
            if (text.Length > 0 && (!gang || clanId != 0)) AddChat(user, clanId, text, 0, 0);
            return ChatSince(key, gang, date);
        }

        JObject AddChat(JObject user, int clanId, string text, int type, int requestId)
        {
            var m = new JObject
            {
                ["id"] = nextChatId++, ["clanId"] = clanId, ["userId"] = user["id"], ["text"] = text,
                ["created"] = DateTime.UtcNow, ["type"] = type, ["requestId"] = requestId
            };
            chatMessages.Add(m);
            return m;
        }

        static DateTime Second(DateTime t) { return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second); }

        /// <summary>A message as ChatServerHandler.ChatMessage reads it, for this reader; author and gang as they are now.</summary>
        JObject ChatView(JObject m, JObject reader)
        {
            var author = GameUserById((int)m["userId"]);
            string gang = null;
            int symbol = 0;
            if (author != null && (int)author["clanId"] != 0) GangOf(author, ref gang, ref symbol);
            return new JObject
            {
                ["message"] = m["text"], ["author"] = author?["name"], ["userId"] = m["userId"],
                ["current"] = (int)m["userId"] == (int)reader["id"] ? "Y" : "N",
                ["created"] = ((DateTime)m["created"]).ToString(ChatStamp, CultureInfo.InvariantCulture),
                ["type"] = m["type"], ["rank"] = author == null ? 0 : (int)author["access"], ["requestId"] = m["requestId"],
                ["gang"] = gang, ["gangSymbol"] = symbol
            };
        }

        /// <summary>[chat, messages]: 1 when a player wrote in the global or the key's gang channel since the key last
        /// saw it, and when a message came to the key since the badge last reported one.</summary>
        string Badges(string key)
        {
            var user = GameUser(key);
            int clanId = (int)user["clanId"];
            chatSeen.TryGetValue(key, out int seen);
            var unread = chatMessages.Where(m => (int)m["id"] > seen && (int)m["userId"] != (int)user["id"]
                && ((int)m["clanId"] == 0 || ((int)m["clanId"] == clanId && clanId != 0))).ToList();
            if (unread.Count > 0) chatSeen[key] = unread.Max(m => (int)m["id"]);

            int newest = 0;
            NewestMessageTo(user, ref newest);
            messagesSeen.TryGetValue(key, out int reported);
            bool newMessage = newest > reported;
            if (newMessage) messagesSeen[key] = newest;
            return new JArray(unread.Count > 0 ? 1 : 0, newMessage ? 1 : 0).ToString(Newtonsoft.Json.Formatting.None);
        }

        JObject LiveRequest(int id)
        {
            var req = nitroRequests.FirstOrDefault(q => (int)q["id"] == id);
            if (req == null || (DateTime)req["expires"] <= DateTime.UtcNow) return null;
            var owner = GameUserById((int)req["userId"]);
            return owner != null && (int)owner["clanId"] == (int)req["clanId"] ? req : null;
        }

        /// <summary>How long until the key may ask its gang for nitro again: a request stands for NitroRequestLifetime.</summary>
        TimeSpan NitroCooldown(string key)
        {
            int userId = (int)GameUser(key)["id"];
            var last = nitroRequests.Where(q => (int)q["userId"] == userId).Select(q => (DateTime)q["expires"]).DefaultIfEmpty(DateTime.MinValue).Max();
            var left = last - DateTime.UtcNow;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        /// <summary>A gang member asks the gang for amount nitro: a request message in the gang channel.</summary>
        bool RequestNitro(string key, int amount, string text)
        {
            var user = GameUser(key);
            int clanId = (int)user["clanId"];
            if (clanId == 0 || amount <= 0 || NitroCooldown(key) > TimeSpan.Zero) return false;
            int id = nextNitroRequestId++;
            var m = AddChat(user, clanId, ChatText(text), 1, id);
            var now = (DateTime)m["created"];
            nitroRequests.Add(new JObject
            {
                ["id"] = id, ["userId"] = user["id"], ["clanId"] = clanId, ["messageId"] = m["id"], ["maxAmount"] = amount,
                ["donatedAmount"] = 0, ["created"] = now, ["expires"] = now + NitroRequestLifetime
            });
            return true;
        }

        /// <summary>Another member of the requester's gang gives one nitro of a type, while the request is open and
        /// the donor gave fewer than NitroDonationsPerUser to it.</summary>
        bool DonateNitro(string key, int requestId, int nitroType)
        {
            var donor = GameUser(key);
            var req = LiveRequest(requestId);
            if (req == null || nitroType < 0) return false;
            if ((int)donor["clanId"] != (int)req["clanId"] || (int)donor["id"] == (int)req["userId"]) return false;
            if ((int)req["donatedAmount"] >= (int)req["maxAmount"]) return false;
            if (nitroDonations.Count(d => (int)d["requestId"] == requestId && (int)d["userFrom"] == (int)donor["id"]) >= NitroDonationsPerUser) return false;

            var receiver = GameUserById((int)req["userId"]);
            req["donatedAmount"] = (int)req["donatedAmount"] + 1;
            donor["nitroDonated"] = (int)donor["nitroDonated"] + 1;
            receiver["nitroRecieved"] = (int)receiver["nitroRecieved"] + 1;
            nitroDonations.Add(new JObject
            {
                ["id"] = nextNitroDonationId++, ["requestId"] = requestId, ["userFrom"] = donor["id"], ["userTo"] = receiver["id"],
                ["nitroType"] = nitroType, ["name"] = donor["name"], ["delivered"] = false
            });
            return true;
        }
    }
}
