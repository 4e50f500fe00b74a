// Stand-in for the game's web API (AzureWebAppApiManager, under /api/): the leaderboard, the recorded races that
// multiplayer races are run against, the players' best cars, blocking a player, resource updates and the config
// upload. Players are the web API's own (Server.players, made by user/auth). State in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        // leaderboard entries: the best score of each player on each level
        readonly List<JObject> leaderboardEntries = new List<JObject>();
        // recorded races (WARaceRecordData as posted), in the order they came
        readonly List<JObject> raceRecords = new List<JObject>();
        // the best car of each player, by unique identifier
        readonly Dictionary<string, JObject> bestCars = new Dictionary<string, JObject>();
        int nextWebApiId = 1;

        partial void MapWebApi()
        {
            Map("GET", "/api/leaderboard", r => JsonConvert.SerializeObject(Ranking().Take(10)));
            Map("GET", "/api/leaderboard/mypos/{id}", r => JsonConvert.SerializeObject(AroundPlayer(r["id"])));
            Map("GET", "/api/leaderboard/playerpos/{id}", r => PlayerPosition(r["id"]).ToString());
            Map("GET", "/api/leaderboard/fb", r => JsonConvert.SerializeObject(FacebookFriends(JArray.Parse(r.headers["param"] ?? "[]"))));
            Map("POST", "/api/leaderboard", r => AddLeaderboardEntry(JObject.Parse(r.body)).ToString());
            Map("POST", "/api/racedata", r => AddRaceRecord(JObject.Parse(r.body)).ToString());
            Map("GET", "/api/racedata/pvp", r => new JArray(PvpRecords(JObject.Parse(r.headers["param"]))).ToString());
            Map("POST", "/api/cardata", r => AddBestCar(JObject.Parse(r.body)).ToString());
            Map("GET", "/api/user/block/{id}", r => BlockPlayer(r["id"])?.ToString());
            Map("POST", "/api/user/updateResource", r => UpdateResource(JObject.Parse(r.body)).ToString(CultureInfo.InvariantCulture));
            Map("POST", "/api/data/config", r => UploadConfig(r));
        }

        JObject PlayerByKey(string uniqueIdentifier)
        {
            return uniqueIdentifier != null && players.TryGetValue(uniqueIdentifier, out var p) ? p : null;
        }

        static double Num(JToken t) { return t == null || t.Type == JTokenType.Null ? 0 : (double)t; }

        // leaderboard/ (POST): keeps the player's best score on that level.
        JObject AddLeaderboardEntry(JObject entry)
        {
            string who = (string)entry["uniqueIdentifier"];
            if (string.IsNullOrEmpty(who)) throw new ArgumentException("uniqueIdentifier missing");
            var old = leaderboardEntries.FirstOrDefault(e => (string)e["uniqueIdentifier"] == who && (string)e["levelID"] == (string)entry["levelID"]);
            if (old != null && Num(old["score"]) >= Num(entry["score"])) return old;
            if (old != null) leaderboardEntries.Remove(old);
            entry["id"] = (nextWebApiId++).ToString();
            leaderboardEntries.Add(entry);
            return entry;
        }

        /// <summary>Every ranked player, best first: the score is the sum of the player's best scores per level; the car
        /// is that of the best entry; number = rank (1 = first), position = rank / players (what the cups are set by).</summary>
        List<JObject> Ranking()
        {
            var rows = leaderboardEntries.GroupBy(e => (string)e["uniqueIdentifier"])
                .Select(g =>
                {
                    var best = g.OrderByDescending(e => Num(e["score"])).First();
                    var p = PlayerByKey(g.Key);
                    return new JObject
                    {
                        ["id"] = best["id"], ["uniqueIdentifier"] = g.Key, ["score"] = (int)g.Sum(e => Num(e["score"])),
                        ["carTier"] = best["carTier"], ["carName"] = best["carName"], ["carPower"] = best["carPower"],
                        ["levelID"] = best["levelID"], ["bestFinishTime"] = best["bestFinishTime"],
                        ["name"] = p?["name"], ["profileImage"] = p?["profileImage"]
                    };
                })
                .OrderByDescending(r => (int)r["score"]).ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i]["number"] = (i + 1).ToString();
                rows[i]["position"] = (float)(i + 1) / rows.Count;
            }
            return rows;
        }

        // leaderboard/playerpos/{id}: the player's row; one not ranked yet comes after everybody, with no score.
        JObject PlayerPosition(string uniqueIdentifier)
        {
            var rows = Ranking();
            var row = rows.FirstOrDefault(r => (string)r["uniqueIdentifier"] == uniqueIdentifier);
            if (row != null) return row;
            var p = PlayerByKey(uniqueIdentifier);
            return new JObject
            {
                ["uniqueIdentifier"] = uniqueIdentifier, ["score"] = 0, ["number"] = (rows.Count + 1).ToString(), ["position"] = 1f,
                ["name"] = p?["name"], ["profileImage"] = p?["profileImage"]
            };
        }

        // leaderboard/mypos/{id}: the rows around the player (two above, two below); empty if not ranked.
        List<JObject> AroundPlayer(string uniqueIdentifier)
        {
            var rows = Ranking();
            int i = rows.FindIndex(r => (string)r["uniqueIdentifier"] == uniqueIdentifier);
            if (i < 0) return new List<JObject>();
            int from = Math.Max(0, i - 2);
            return rows.Skip(from).Take(Math.Min(rows.Count, i + 3) - from).ToList();
        }

        // leaderboard/fb/ (header param = the friends' Facebook ids): the ranked players among them.
        List<JObject> FacebookFriends(JArray facebookIds)
        {
            var ids = new HashSet<string>(facebookIds.Select(t => (string)t));
            return Ranking().Where(r => PlayerByKey((string)r["uniqueIdentifier"]) is JObject p
                && p["facebookId"] != null && ids.Contains((string)p["facebookId"])).ToList();
        }

        // racedata/ (POST): a race of a player, kept for others to race against.
        JObject AddRaceRecord(JObject record)
        {
            if (string.IsNullOrEmpty((string)record["uniqueIdentifier"])) throw new ArgumentException("uniqueIdentifier missing");
            record["id"] = (nextWebApiId++).ToString();
            raceRecords.Add(record);
            return record;
        }

        /// <summary>racedata/pvp/ (header param = WARaceDataSearchParams): the latest race of each player on that level
        /// whose top speed is within minSpeed..maxSpeed and whose average speed is within averageSpeedMin..averageSpeedMax
        /// (of the tier asked, if any), at most 8, with the racer's current name and picture.</summary>
        IEnumerable<JObject> PvpRecords(JObject search)
        {
            string level = (string)search["levelID"];
            string tier = (string)search["cartier"];
            double min = Num(search["minSpeed"]), max = Num(search["maxSpeed"]);
            double avgMin = Num(search["averageSpeedMin"]), avgMax = Num(search["averageSpeedMax"]);
            return raceRecords.AsEnumerable().Reverse()
                .Where(r => (string)r["levelID"] == level && (string.IsNullOrEmpty(tier) || (string)r["carTier"] == tier)
                    && Num(r["maxSpeed"]) >= min && Num(r["maxSpeed"]) <= max
                    && Num(r["averageSpeed"]) >= avgMin && Num(r["averageSpeed"]) <= avgMax)
                .GroupBy(r => (string)r["uniqueIdentifier"]).Select(g => g.First())
                .Take(8)
                .Select(r =>
                {
                    var row = (JObject)r.DeepClone();
                    var p = PlayerByKey((string)r["uniqueIdentifier"]);
                    if (p != null) { row["playerName"] = p["name"]; row["profileImage"] = p["profileImage"]; }
                    return row;
                });
        }

        // cardata/ (POST): the player's best car (the more powerful one stays).
        JObject AddBestCar(JObject car)
        {
            string who = (string)car["uniqueIdentifier"];
            if (string.IsNullOrEmpty(who)) throw new ArgumentException("uniqueIdentifier missing");
            if (bestCars.TryGetValue(who, out var old) && Num(old["carPower"]) >= Num(car["carPower"])) return old;
            car["id"] = old?["id"] ?? (nextWebApiId++).ToString();
            bestCars[who] = car;
            return car;
        }

        /// <summary>The best car a player raced with (cardata/), or null.</summary>
        public JObject BestCarOf(string uniqueIdentifier) { lock (gate) return bestCars.TryGetValue(uniqueIdentifier, out var c) ? (JObject)c.DeepClone() : null; }

        /// <summary>The web API's player with this unique identifier (made by user/auth or user/), or null.</summary>
        public JObject PlayerOf(string uniqueIdentifier) { lock (gate) return (JObject)PlayerByKey(uniqueIdentifier)?.DeepClone(); }

        // user/block/{id}: the player of this unique identifier is blocked.
        JObject BlockPlayer(string uniqueIdentifier)
        {
            var p = PlayerByKey(uniqueIdentifier);
            if (p != null) p["blocked"] = true;
            return p;
        }

        // user/updateResource/: adds the amount to the player's cash, gold or research points; answers the new amount.
        int UpdateResource(JObject update)
        {
            string id = (string)update["playerId"];
            var p = players.Values.FirstOrDefault(x => (string)x["id"] == id) ?? throw new ArgumentException("unknown player " + id);
            var type = update["resourceType"];
            string field = type.Type == JTokenType.Integer
                ? new[] { "cash", "gold", "researchPoints" }[(int)type]
                : char.ToLowerInvariant(((string)type)[0]) + ((string)type).Substring(1);
            int value = (int)Num(p[field]) + (int)update["amount"];
            p[field] = value;
            return value;
        }

        // data/config/ (multipart form, file "config.xml"): the config the game downloads from the data container.
        string UploadConfig(Request r)
        {
            string type = r.headers["Content-Type"] ?? "";
            int b = type.IndexOf("boundary=", StringComparison.Ordinal);
            if (b < 0) throw new ArgumentException("multipart form expected");
            string boundary = "--" + type.Substring(b + 9).Trim('"');
            foreach (var part in r.body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headEnd < 0 || !part.Substring(0, headEnd).Contains("name=config.xml") && !part.Substring(0, headEnd).Contains("name=\"config.xml\"")) continue;
                string content = part.Substring(headEnd + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                PutFileLocked("datacontainer", "config.xml", System.Text.Encoding.UTF8.GetBytes(content));
                return new JObject { ["message"] = "config.xml uploaded" }.ToString();
            }
            throw new ArgumentException("config.xml missing");
        }
    }
}
