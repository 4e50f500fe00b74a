// Stand-in for the game service's accounts (UserAuthentication, UserServerHandler) and the car upgrades kept
// with them (CarDataServerSync). The accounts are the game-service users of GameUsers.cs; a key counts as an
// account once users/create gave it out, and as named once users/name set its name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        readonly HashSet<string> accountKeys = new HashSet<string>();
        readonly HashSet<string> namedAccounts = new HashSet<string>();
        readonly Dictionary<string, JObject> carData = new Dictionary<string, JObject>();

        /// <summary>The gang of a game-service user as the game shows it (name and symbol); the clans part answers it.</summary>
        partial void GangOf(JObject user, ref string name, ref int symbol);

        partial void MapUsers()
        {
            Map("GET", "/unityws/users/create/{platform}", r => CreateAccount(r["platform"], 0, 0));
            Map("GET", "/unityws/users/create/{platform}/{respect}/{cash}", r =>
                CreateAccount(r["platform"], int.Parse(r["respect"], CultureInfo.InvariantCulture), long.Parse(r["cash"], CultureInfo.InvariantCulture)));
            // UserAuthentication: "false" for a key never given out, "unnamed" until the player chose a name, else "true".
            Map("GET", "/unityws/users/verify/{platform}/{key}", r =>
                !accountKeys.Contains(r["key"]) ? "false" : namedAccounts.Contains(r["key"]) ? "true" : "unnamed");
            Map("GET", "/unityws/users/name/{key}/{name}", r =>
            {
                string name = r["name"].Trim();
                if (name.Length == 0) return "false";
                GameUser(r["key"])["name"] = name;
                namedAccounts.Add(r["key"]);
                return "true";
            });
            Map("GET", "/unityws/users/get/{key}", r => PlayerData(GameUser(r["key"])));
            Map("GET", "/unityws/users/setCash/{key}/{value}", r =>
            {
                var u = GameUser(r["key"]);
                u["cash"] = long.Parse(r["value"], CultureInfo.InvariantCulture);
                return PlayerData(u);
            });
            Map("GET", "/unityws/users/setRespect/{key}/{value}", r =>
            {
                var u = GameUser(r["key"]);
                u["respect"] = Math.Max(0, long.Parse(r["value"], CultureInfo.InvariantCulture));
                return PlayerData(u);
            });
            Map("GET", "/unityws/users/influence/{key}", r => Influence(GameUser(r["key"])).ToString(CultureInfo.InvariantCulture));
            Map("GET", "/unityws/users/rankings", r => new JArray(GameUsers.OrderByDescending(u => (long)u["respect"]).ThenBy(u => (int)u["id"]).Take(100).Select(u =>
            {
                string gang = null;
                int symbol = 0;
                GangOf(u, ref gang, ref symbol);
                return new JObject { ["name"] = u["name"], ["respect"] = u["respect"], ["gangName"] = gang, ["gangSymbol"] = symbol };
            })).ToString());

            // CarDataServerSync: the upgrades of each car, by car name, kept per key and answered as they were sent.
            Map("GET", "/unityws/carData/update/{key}/{*json}", r =>
            {
                var data = JObject.Parse(r["json"]);
                GameUser(r["key"]);
                carData[r["key"]] = data;
                return "true";
            });
            Map("GET", "/unityws/carData/{key}", r => carData.TryGetValue(r["key"], out var data) ? data.ToString() : "{}");
        }

        string CreateAccount(string platform, int respect, long cash)
        {
            string key = Guid.NewGuid().ToString("N");
            var u = GameUser(key);
            u["platform"] = platform;
            u["respect"] = Math.Max(0, respect);
            u["cash"] = cash;
            accountKeys.Add(key);
            return key;
        }

        /// <summary>The user as UserServerHandler.PlayerData reads it.</summary>
        static string PlayerData(JObject u)
        {
            var pd = new JObject();
            foreach (var f in new[] { "id", "name", "clanNotificationTs", "msgNotificationTs", "onlineTs", "userKey", "platform", "league", "respect", "level", "experience", "cash" })
                pd[f] = u[f];
            return pd.ToString();
        }

        /// <summary>The user's share of the respect of the gang's members (0 outside a gang or while the gang has none).</summary>
        float Influence(JObject u)
        {
            int clanId = (int)u["clanId"];
            if (clanId == 0) return 0f;
            long total = GameUsers.Where(m => (int)m["clanId"] == clanId).Sum(m => (long)m["respect"]);
            return total == 0 ? 0f : (float)((long)u["respect"] / (double)total);
        }
    }
}
