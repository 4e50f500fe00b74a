// Stand-in for the game service's user store (ServerBehaviour's users, keyed by the "ServerUserKey" the game
// keeps): shared by the users, clans, messages and chat parts. A key's record is made on its first use.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        readonly Dictionary<string, JObject> gameUsers = new Dictionary<string, JObject>();
        int nextGameUserId = 1;

        /// <summary>The game-service user of this key, made on first use with the fields the game's handlers read
        /// (UserServerHandler.PlayerData, clan members, chat authors): id, userKey, name, platform, league,
        /// respect, level, experience, cash, the time stamps, and the clan: clanId (0 = none), rank, access,
        /// nitroDonated, nitroRecieved.</summary>
        internal JObject GameUser(string key)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("user key missing");
            if (!gameUsers.TryGetValue(key, out var u))
            {
                int id = nextGameUserId++;
                string now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                u = new JObject
                {
                    ["id"] = id, ["userKey"] = key, ["name"] = "Player" + id, ["platform"] = "Android",
                    ["league"] = 0, ["respect"] = 0, ["level"] = 1, ["experience"] = 0, ["cash"] = 0,
                    ["clanNotificationTs"] = now, ["msgNotificationTs"] = now, ["onlineTs"] = now,
                    ["clanId"] = 0, ["rank"] = 0, ["access"] = 0, ["nitroDonated"] = 0, ["nitroRecieved"] = 0
                };
                gameUsers[key] = u;
            }
            return u;
        }

        /// <summary>The game-service user with this id, or null.</summary>
        internal JObject GameUserById(int id)
        {
            return gameUsers.Values.FirstOrDefault(u => (int)u["id"] == id);
        }

        /// <summary>Every game-service user, in the order they were made.</summary>
        internal IEnumerable<JObject> GameUsers { get { return gameUsers.Values.OrderBy(u => (int)u["id"]); } }
    }
}
