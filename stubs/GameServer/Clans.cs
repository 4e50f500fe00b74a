// Stand-in for the game service's gangs (ClanServerHandler, ChatMenu / ChatPlayerActions "clan/check"): gangs kept
// in memory, their members being the game-service users (GameUsers.cs) whose clanId names the gang. Access levels as
// the game names them (ClanMemberDefinition.accessLevels): 1 leader, 2 street soldier, 3 member.
// Each answer that ClanServerHandler.setClan reads is the gang the asking player is in after the request ("null"
// when none): a request that is not allowed leaves the state as it was and answers it as it is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        public const int ClanMembersMax = 50;
        const int Leader = 1, StreetSoldier = 2, Member = 3;

        readonly Dictionary<int, JObject> clans = new Dictionary<int, JObject>();
        int nextClanId = 1;

        // The gang of a user, for the users' and chat's answers.
        partial void GangOf(JObject user, ref string name, ref int symbol)
        {
            if (clans.TryGetValue((int)user["clanId"], out var c)) { name = (string)c["name"]; symbol = (int?)c["symbolId"] ?? 0; }
        }

        partial void MapClans()
        {
            Map("GET", "/unityws/clan/get/{key}", r => MyClan(GameUser(r["key"])));
            Map("GET", "/unityws/clan/create/{key}/{json}", r => CreateClan(GameUser(r["key"]), JObject.Parse(GameText(r["json"]))));
            Map("GET", "/unityws/clan/edit/{key}/{json}", r => EditClan(GameUser(r["key"]), JObject.Parse(GameText(r["json"]))));
            Map("GET", "/unityws/clan/leave/{key}", r => LeaveClan(GameUser(r["key"])) ? "true" : "false");
            Map("GET", "/unityws/clan/list/{name}/{respect}", r => ListClans(r["name"], int.Parse(r["respect"], CultureInfo.InvariantCulture)));
            Map("GET", "/unityws/clan/rankings", r => new JArray(RankedClans().Take(ClanMembersMax).Select(ClanSummary)).ToString());
            Map("GET", "/unityws/clan/details/{id}", r => clans.TryGetValue(int.Parse(r["id"], CultureInfo.InvariantCulture), out var c) ? ClanView(c, null).ToString() : "null");
            Map("GET", "/unityws/clan/join/{key}/{id}", r => JoinClan(GameUser(r["key"]), int.Parse(r["id"], CultureInfo.InvariantCulture)));
            Map("GET", "/unityws/clan/promote/{key}/{memberId}/{rank}", r => SetMemberAccess(GameUser(r["key"]), int.Parse(r["memberId"], CultureInfo.InvariantCulture), int.Parse(r["rank"], CultureInfo.InvariantCulture)));
            Map("GET", "/unityws/clan/kick/{key}/{memberId}", r => KickMember(GameUser(r["key"]), int.Parse(r["memberId"], CultureInfo.InvariantCulture)));
            Map("GET", "/unityws/clan/check/{playerId}", r =>
            {
                var u = GameUserById(int.Parse(r["playerId"], CultureInfo.InvariantCulture));
                return u == null ? "0" : ((int)u["clanId"]).ToString(CultureInfo.InvariantCulture);
            });
        }

        /// <summary>A text the game put in a path with ServerBehaviour.escapeString: spaces, slashes and backslashes all
        /// went as one separator (a "/" before escaping, which Unity's EscapeURL sends as "%20"): each reads as a space.</summary>
        static string GameText(string part)
        {
            return part.Replace('/', ' ');
        }

        IEnumerable<JObject> ClanMembers(int clanId)
        {
            return GameUsers.Where(u => (int)u["clanId"] == clanId && clanId != 0);
        }

        int ClanRespect(int clanId) { return ClanMembers(clanId).Sum(u => (int)u["respect"]); }

        IEnumerable<JObject> RankedClans()
        {
            return clans.Values.OrderByDescending(c => ClanRespect((int)c["id"])).ThenBy(c => (int)c["id"]);
        }

        /// <summary>A gang as SrvClan reads it, without its members.</summary>
        JObject ClanSummary(JObject clan)
        {
            int id = (int)clan["id"];
            return new JObject
            {
                ["id"] = id, ["type"] = clan["type"], ["symbolId"] = clan["symbolId"], ["name"] = clan["name"],
                ["description"] = clan["description"], ["totalRespect"] = ClanRespect(id), ["requiredRespect"] = clan["requiredRespect"],
                ["memberCount"] = ClanMembers(id).Count(), ["userAccess"] = 0
            };
        }

        /// <summary>A gang with its members ranked by respect, and the viewer's access in it (0 if not a member).</summary>
        JObject ClanView(JObject clan, JObject viewer)
        {
            var view = ClanSummary(clan);
            int id = (int)clan["id"];
            var ranked = ClanMembers(id).OrderByDescending(u => (int)u["respect"]).ThenBy(u => (int)u["id"]).ToList();
            view["members"] = new JArray(ranked.Select((u, i) => new JObject
            {
                ["id"] = u["id"], ["userId"] = u["id"], ["name"] = u["name"], ["clanId"] = id, ["access"] = u["access"],
                ["rank"] = i + 1, ["rankChange"] = 0, ["rankChangeTs"] = u["onlineTs"], ["level"] = u["level"],
                ["nitroDonated"] = u["nitroDonated"], ["nitroRecieved"] = u["nitroRecieved"], ["respect"] = u["respect"]
            }));
            if (viewer != null && (int)viewer["clanId"] == id) view["userAccess"] = viewer["access"];
            return view;
        }

        /// <summary>The gang the user is in, as clan/get answers it.</summary>
        string MyClan(JObject user)
        {
            return clans.TryGetValue((int)user["clanId"], out var clan) ? ClanView(clan, user).ToString() : "null";
        }

        void PutInClan(JObject user, int clanId, int access)
        {
            user["clanId"] = clanId;
            user["access"] = clanId == 0 ? 0 : access;
            user["clanNotificationTs"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        bool ClanNameTaken(string name, int exceptId)
        {
            return clans.Values.Any(c => (int)c["id"] != exceptId && string.Equals((string)c["name"], name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A player in no gang founds one (unique, non-empty name) and leads it.</summary>
        string CreateClan(JObject user, JObject data)
        {
            string name = ((string)data["name"] ?? string.Empty).Trim();
            if ((int)user["clanId"] == 0 && name.Length > 0 && !ClanNameTaken(name, 0))
            {
                int id = nextClanId++;
                clans[id] = new JObject { ["id"] = id, ["name"] = name };
                SetClanFields(clans[id], data);
                PutInClan(user, id, Leader);
            }
            return MyClan(user);
        }

        /// <summary>The leader changes the name, description, join type, minimum respect or symbol of the gang.</summary>
        string EditClan(JObject user, JObject data)
        {
            if (clans.TryGetValue((int)user["clanId"], out var clan) && (int)user["access"] == Leader)
            {
                string name = ((string)data["name"] ?? string.Empty).Trim();
                if (name.Length > 0 && !ClanNameTaken(name, (int)clan["id"])) clan["name"] = name;
                SetClanFields(clan, data);
            }
            return MyClan(user);
        }

        static void SetClanFields(JObject clan, JObject data)
        {
            clan["description"] = (string)data["description"] ?? string.Empty;
            clan["type"] = Math.Clamp((int?)data["type"] ?? 0, 0, 1);
            clan["requiredRespect"] = Math.Max(0, (int?)data["requiredRespect"] ?? 0);
            clan["symbolId"] = Math.Max(0, (int?)data["symbolId"] ?? 0);
        }

        /// <summary>The player leaves the gang; a gang left without a leader gets its highest member as leader; an empty
        /// gang is gone.</summary>
        bool LeaveClan(JObject user)
        {
            int id = (int)user["clanId"];
            if (id == 0) return false;
            PutInClan(user, 0, 0);
            var rest = ClanMembers(id).ToList();
            if (rest.Count == 0) clans.Remove(id);
            else if (!rest.Any(u => (int)u["access"] == Leader))
                rest.OrderBy(u => (int)u["access"]).ThenByDescending(u => (int)u["respect"]).ThenBy(u => (int)u["id"]).First()["access"] = Leader;
            return true;
        }

        /// <summary>Gangs whose name starts with the text, open to a player of this respect, highest respect first.</summary>
        string ListClans(string name, int respect)
        {
            name = GameText(name).Trim();
            return new JArray(RankedClans()
                .Where(c => ((string)c["name"]).StartsWith(name, StringComparison.OrdinalIgnoreCase) && (int)c["requiredRespect"] <= respect)
                .Select(ClanSummary)).ToString();
        }

        /// <summary>A player in no gang joins an open gang that is not full and whose minimum respect they have.</summary>
        string JoinClan(JObject user, int clanId)
        {
            if ((int)user["clanId"] == 0 && clans.TryGetValue(clanId, out var clan) && (int)clan["type"] == 0
                && (int)user["respect"] >= (int)clan["requiredRespect"] && ClanMembers(clanId).Count() < ClanMembersMax)
                PutInClan(user, clanId, Member);
            return MyClan(user);
        }

        /// <summary>The member of the same gang, if the player outranks them.</summary>
        JObject Subordinate(JObject user, int memberId)
        {
            var member = GameUserById(memberId);
            if (member == null || (int)user["clanId"] == 0 || (int)member["clanId"] != (int)user["clanId"]) return null;
            return (int)user["access"] < (int)member["access"] ? member : null;
        }

        /// <summary>A leader sets a member's access to any level; a street soldier only raises a member to street soldier.</summary>
        string SetMemberAccess(JObject user, int memberId, int access)
        {
            var member = Subordinate(user, memberId);
            bool allowed = member != null && access >= Leader && access <= Member
                && ((int)user["access"] == Leader || (access == StreetSoldier && (int)member["access"] == Member));
            if (allowed) member["access"] = access;
            return MyClan(user);
        }

        /// <summary>A player sends a member they outrank out of the gang.</summary>
        string KickMember(JObject user, int memberId)
        {
            var member = Subordinate(user, memberId);
            if (member != null) PutInClan(member, 0, 0);
            return MyClan(user);
        }
    }
}
