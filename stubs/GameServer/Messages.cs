// Stand-in for the game service's messages (MessageServerHandler): player-to-player messages kept in memory, of the
// types MessageListManager shows (1 text to the gang, 2 invite into the sender's gang, 3 request to join a gang), and
// the race reports of msg/races (RaceDataMessageManager), which the races part records with AddRaceReport.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        const int TextMessage = 1, InviteMessage = 2, RequestMessage = 3;

        readonly List<JObject> messages = new List<JObject>();
        int nextMessageId = 1;
        readonly List<JObject> raceReports = new List<JObject>();
        int nextRaceReportId = 1;

        // The newest message that reached a user, for chat's notifications.
        partial void NewestMessageTo(JObject user, ref int messageId)
        {
            messageId = messages.Where(m => (int)m["receiverId"] == (int)user["id"]).Select(m => (int)m["id"]).DefaultIfEmpty(0).Max();
        }

        partial void MapMessages()
        {
            Map("GET", "/unityws/msg/list/{key}", r => MessageList(GameUser(r["key"])));
            Map("GET", "/unityws/msg/accept/{key}/{id}", r => AcceptMessage(GameUser(r["key"]), int.Parse(r["id"], CultureInfo.InvariantCulture)) ? "true" : "false");
            Map("GET", "/unityws/msg/delete/{key}/{id}", r =>
                messages.RemoveAll(m => (int)m["id"] == int.Parse(r["id"], CultureInfo.InvariantCulture) && (int)m["receiverId"] == (int)GameUser(r["key"])["id"]) > 0 ? "true" : "false");
            Map("GET", "/unityws/msg/send/clan/{key}/{text}", r => SendClanMessage(GameUser(r["key"]), GameText(r["text"])) ? "true" : "false");
            Map("GET", "/unityws/msg/send/invite/{key}/{text}/{userId}", r => SendInvite(GameUser(r["key"]), GameText(r["text"]), int.Parse(r["userId"], CultureInfo.InvariantCulture)) ? "true" : "false");
            Map("GET", "/unityws/msg/send/request/{key}/{text}/{clanId}", r => SendJoinRequest(GameUser(r["key"]), GameText(r["text"]), int.Parse(r["clanId"], CultureInfo.InvariantCulture)) ? "true" : "false");
            Map("GET", "/unityws/msg/races/{key}/{type}", r => RaceReports(GameUser(r["key"]), int.Parse(r["type"], CultureInfo.InvariantCulture)));
        }

        /// <summary>A time as the game's message rows read it: MessageDefinition and RaceDataDefinition show
        /// "{hours}h {minutes}m ago" from (created - 1970-01-01), so the service sends the age since then as a date.</summary>
        static string AgeStamp(DateTime since)
        {
            var age = DateTime.UtcNow - since;
            if (age < TimeSpan.Zero) age = TimeSpan.Zero;
            return new DateTime(1970, 1, 1).Add(age).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        void AddMessage(int type, JObject sender, JObject receiver, int clanId, string text)
        {
            messages.Add(new JObject
            {
                ["id"] = nextMessageId++, ["type"] = type, ["receiverId"] = receiver["id"], ["senderId"] = sender["id"],
                ["clanId"] = clanId, ["text"] = text, ["createdAt"] = DateTime.UtcNow
            });
            receiver["msgNotificationTs"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>The player's messages, newest first, with the sender's name and gang as they are now.</summary>
        string MessageList(JObject user)
        {
            var list = messages.Where(m => (int)m["receiverId"] == (int)user["id"]).OrderByDescending(m => (int)m["id"]).Select(m =>
            {
                var sender = GameUserById((int)m["senderId"]);
                clans.TryGetValue(sender == null ? 0 : (int)sender["clanId"], out var gang);
                return new JObject
                {
                    ["id"] = m["id"], ["type"] = m["type"], ["receiverId"] = m["receiverId"], ["senderId"] = m["senderId"],
                    ["clanId"] = m["clanId"], ["playerName"] = sender?["name"], ["playerGang"] = gang?["name"] ?? string.Empty,
                    ["playerGangId"] = gang?["id"] ?? 0, ["playerGangSymbol"] = gang?["symbolId"] ?? 0, ["text"] = m["text"],
                    ["created"] = AgeStamp((DateTime)m["createdAt"])
                };
            });
            return new JArray(list).ToString();
        }

        /// <summary>A member writes to every other member of their gang.</summary>
        bool SendClanMessage(JObject sender, string text)
        {
            int clanId = (int)sender["clanId"];
            if (clanId == 0) return false;
            foreach (var member in ClanMembers(clanId).Where(u => u != sender).ToList())
                AddMessage(TextMessage, sender, member, clanId, text);
            return true;
        }

        /// <summary>A leader or street soldier invites a player who is in no gang.</summary>
        bool SendInvite(JObject sender, string text, int userId)
        {
            var receiver = GameUserById(userId);
            int clanId = (int)sender["clanId"];
            if (receiver == null || clanId == 0 || (int)sender["access"] > StreetSoldier || (int)receiver["clanId"] != 0) return false;
            AddMessage(InviteMessage, sender, receiver, clanId, text);
            return true;
        }

        /// <summary>A player in no gang asks to join one: the request goes to those who may take them in.</summary>
        bool SendJoinRequest(JObject sender, string text, int clanId)
        {
            if ((int)sender["clanId"] != 0 || !clans.ContainsKey(clanId)) return false;
            foreach (var officer in ClanMembers(clanId).Where(u => (int)u["access"] <= StreetSoldier).ToList())
                AddMessage(RequestMessage, sender, officer, clanId, text);
            return true;
        }

        /// <summary>An invite puts its receiver into the sender's gang; a request accepted by one of the gang's leaders or
        /// street soldiers puts its sender in. Either way the player must be in no gang and the gang not full. The message
        /// (and the other copies of a request) is then gone.</summary>
        bool AcceptMessage(JObject user, int id)
        {
            var msg = messages.FirstOrDefault(m => (int)m["id"] == id && (int)m["receiverId"] == (int)user["id"]);
            if (msg == null) return false;
            int type = (int)msg["type"], clanId = (int)msg["clanId"];
            JObject joiner = type == InviteMessage ? user : type == RequestMessage ? GameUserById((int)msg["senderId"]) : null;
            bool mayTakeIn = type == InviteMessage || ((int)user["clanId"] == clanId && (int)user["access"] <= StreetSoldier);
            bool joined = joiner != null && mayTakeIn && (int)joiner["clanId"] == 0 && clans.ContainsKey(clanId)
                && ClanMembers(clanId).Count() < ClanMembersMax;
            if (joined) PutInClan(joiner, clanId, Member);
            if (type == RequestMessage)
                messages.RemoveAll(m => (int)m["type"] == RequestMessage && (int)m["senderId"] == (int)msg["senderId"] && (int)m["clanId"] == clanId);
            else if (type == InviteMessage) messages.Remove(msg);
            return joined;
        }

        /// <summary>Records a race between the player of this key and an opponent (RaceDataSummary fields: opponentId,
        /// userTime, opponentTime, respectResult, cashResult, win "Y"/"N", playerCar, opponentCar) for msg/races.</summary>
        internal void AddRaceReport(string key, JObject race)
        {
            var report = (JObject)race.DeepClone();
            report["id"] = nextRaceReportId++;
            report["userId"] = GameUser(key)["id"];
            report["recordedAt"] = DateTime.UtcNow;
            raceReports.Add(report);
        }

        /// <summary>The player's races, newest first: type 0 those they raced (offensive), type 1 those raced against
        /// them (defensive); names, gangs and respect of both players as they are now.</summary>
        string RaceReports(JObject user, int type)
        {
            string side = type == 0 ? "userId" : "opponentId";
            var list = raceReports.Where(r => (int?)r[side] == (int)user["id"]).OrderByDescending(r => (int)r["id"]).Select(r =>
            {
                var view = (JObject)r.DeepClone();
                view.Remove("recordedAt");
                view["type"] = type;
                // the row says "You won"/"You lost" to its reader: a defence is won when the attacker lost
                if (type == 1 && r["win"] != null && r["win"].Type == JTokenType.String)
                    view["win"] = (string)r["win"] == "Y" ? "N" : (string)r["win"] == "N" ? "Y" : r["win"];
                view["raceTs"] = AgeStamp((DateTime)r["recordedAt"]);
                Describe(view, "player", GameUserById((int)r["userId"]));
                Describe(view, "opponent", GameUserById((int?)r["opponentId"] ?? 0));
                view["userName"] = view["playerName"];
                view["currentName"] = user["name"];
                return view;
            });
            return new JArray(list).ToString();
        }

        void Describe(JObject view, string prefix, JObject player)
        {
            clans.TryGetValue(player == null ? 0 : (int)player["clanId"], out var gang);
            view[prefix + "Name"] = player?["name"] ?? string.Empty;
            view[prefix + "Respect"] = player?["respect"] ?? 0;
            view[prefix + "Gang"] = gang?["name"] ?? string.Empty;
            view[prefix + "GangId"] = gang?["id"] ?? 0;
            view[prefix + "GangSymbol"] = gang?["symbolId"] ?? 0;
        }
    }
}
