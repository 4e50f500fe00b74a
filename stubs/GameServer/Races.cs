// Stand-in for the game service's race data (ServerBehaviour: raceData/* under /unityws/): drag race records
// added by a user key (ServerRaceDataPackage as JSON in the path), their result against the opponent's record, and
// records of other users to race against. State in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        readonly List<JObject> dragRaces = new List<JObject>();
        readonly Random raceRandom = new Random();

        partial void MapRaces()
        {
            Map("GET", "/unityws/raceData/add/{key}/{*json}", r => AddDragRace(r["key"], JObject.Parse(r["json"])).ToString());
            Map("GET", "/unityws/raceData/result/{id}", r => Json(dragRaces.FirstOrDefault(x => (int)x["id"] == int.Parse(r["id"]))));
            Map("GET", "/unityws/raceData/best/{key}/{count}", r => Json(BestOfOthers(r["key"], int.Parse(r["count"]))));
            Map("GET", "/unityws/raceData/match/{key}", r => Json(AsOpponent(MatchFor(r["key"]))));
        }

        static string Json(JObject o) { return o == null ? "null" : o.ToString(); }

        int RaceUserId(string key) { return (int)GameUser(key)["id"]; }

        static float Time(JObject race) { return (float)(race["userTime"] ?? -1f); }

        /// <summary>raceData/add: keeps the user's race (the car and shifts of userRaceData, the time of raceData) with its
        /// result against the opponent's race when there is one (the faster time wins); answers the race's id.</summary>
        int AddDragRace(string key, JObject package)
        {
            var race = (JObject)(package["userRaceData"] as JObject ?? new JObject()).DeepClone();
            var summary = package["raceData"] as JObject ?? new JObject();
            foreach (var f in summary.Properties())
                if (f.Value.Type != JTokenType.Null && race[f.Name] == null) race[f.Name] = f.Value;
            race["userTime"] = summary["userTime"] ?? -1f;
            race["id"] = dragRaces.Count + 1;
            race["raceId"] = race["id"];
            race["userId"] = RaceUserId(key);
            race["opponentId"] = package["opponentId"] ?? 0;
            race["raceTs"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            var opponent = dragRaces.FirstOrDefault(x => (int)x["id"] == (int)(package["opponentRaceId"] ?? 0));
            if (opponent != null)
            {
                race["opponentTime"] = opponent["userTime"];
                race["opponentCar"] = opponent["carName"];
                race["opponentId"] = opponent["userId"];
                bool won = Time(race) > 0 && (Time(opponent) <= 0 || Time(race) < Time(opponent));
                race["win"] = won ? "1" : "0";
            }
            dragRaces.Add(race);
            // the race's summary is also the report of msg/races, for both players
            var report = (JObject)summary.DeepClone();
            report["opponentId"] = race["opponentId"];
            if (opponent != null)
            {
                // what the game's summary leaves out and the report rows read (RaceDataDefinition): the opponent's time,
                // the cars, and the result as "Y"/"N" for the player who raced
                report["userTime"] = race["userTime"];
                report["opponentTime"] = opponent["userTime"];
                report["playerCar"] = race["carName"];
                report["opponentCar"] = opponent["carName"];
                report["win"] = (string)race["win"] == "1" ? "Y" : "N";
            }
            AddRaceReport(key, report);
            return (int)race["id"];
        }

        // raceData/best: one of the count fastest races of the other users, at random.
        JObject BestOfOthers(string key, int count)
        {
            int me = RaceUserId(key);
            var best = dragRaces.Where(x => (int)x["userId"] != me && Time(x) > 0).OrderBy(Time).Take(count).ToList();
            return best.Count == 0 ? null : best[raceRandom.Next(best.Count)];
        }

        // raceData/match: the other users' race closest in time to the user's best (any, if the user has none).
        JObject MatchFor(string key)
        {
            int me = RaceUserId(key);
            var mine = dragRaces.Where(x => (int)x["userId"] == me && Time(x) > 0).Select(Time).DefaultIfEmpty(0f).Min();
            return dragRaces.Where(x => (int)x["userId"] != me && Time(x) > 0).OrderBy(x => Math.Abs(Time(x) - mine)).FirstOrDefault();
        }

        /// <summary>A race answered to a challenger (EscapeSpawnManager, RaceChallengeUI): its racer as the opponent, by name,
        /// gang (symbol -1 for none: no decal) and car.</summary>
        JObject AsOpponent(JObject race)
        {
            if (race == null) return null;
            var view = (JObject)race.DeepClone();
            var racer = GameUserById((int)race["userId"]);
            string gang = null;
            int symbol = -1;
            if (racer != null) GangOf(racer, ref gang, ref symbol);
            view["opponentId"] = race["userId"];
            view["opponentName"] = racer?["name"] ?? string.Empty;
            view["opponentGang"] = gang ?? string.Empty;
            view["opponentGangSymbol"] = gang == null ? -1 : symbol;
            view["opponentGangId"] = racer?["clanId"] ?? 0;
            view["opponentCar"] = race["carName"];
            return view;
        }

        /// <summary>The drag races the service keeps, in the order they were added.</summary>
        public List<JObject> DragRaces { get { lock (gate) return dragRaces.Select(x => (JObject)x.DeepClone()).ToList(); } }
    }
}
