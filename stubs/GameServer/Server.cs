// Stand-in for the game's servers (the web API the game calls through AzureWebAppApiManager): a small HTTP
// server on 127.0.0.1 only, answering the request paths the game sends from state kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server : IDisposable
    {
        /// <summary>A request as the routes see it: the path's {named} parts, the query, the body.</summary>
        public class Request
        {
            public Dictionary<string, string> parts = new Dictionary<string, string>();
            public System.Collections.Specialized.NameValueCollection query;
            public string body;
            public System.Collections.Specialized.NameValueCollection headers;
            /// <summary>Set by a handler that answers with a file rather than text (its bytes and type).</summary>
            public byte[] file;
            public string fileType;
            public string this[string name] { get { return parts[name]; } }
        }
        readonly List<(string method, string[] pattern, Func<Request, string> handler)> routes = new List<(string, string[], Func<Request, string>)>();

        /// <summary>Answers METHOD requests whose path matches the pattern ("/api/user/{id}"; a {name} part matches one
        /// segment, a last {*name} part the rest). The handler returns the body, or null for 404.</summary>
        void Map(string method, string pattern, Func<Request, string> handler)
        {
            routes.Add((method, pattern.Trim('/').Split('/'), handler));
        }

        // The routes of each part of the game's servers, one file each.
        partial void MapWebApi();
        partial void MapUsers();
        partial void MapClans();
        partial void MapMessages();
        partial void MapChat();
        partial void MapRaces();
        partial void MapStorage();

        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, JObject> players = new Dictionary<string, JObject>();
        int nextId = 1;

        /// <summary>Every request received, as "METHOD path", in order.</summary>
        public readonly List<string> requests = new List<string>();
        public int Port { get; private set; }
        public string ApiBaseUrl { get { return "http://127.0.0.1:" + Port; } }

        public Server(int port)
        {
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Map("POST", "/api/user/auth", r => Auth(JObject.Parse(r.body)).ToString());
            Map("POST", "/api/user", r => UpdatePlayer(JObject.Parse(r.body)).ToString());
            Map("POST", "/api/user/fblink", r => LinkFacebook(JObject.Parse(r.body)).ToString());
            MapWebApi(); MapUsers(); MapClans(); MapMessages(); MapChat(); MapRaces(); MapStorage();
        }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose() { try { listener.Close(); } catch (ObjectDisposedException) { } }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                // a request cut off by the server closing or the client leaving is dropped
                ThreadPool.QueueUserWorkItem(_ => { try { Handle(ctx); } catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException || e is IOException) { } });
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = new Request
            {
                body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd(),
                query = ctx.Request.QueryString,
                headers = ctx.Request.Headers
            };
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            int status = 200;
            string answer = null;
            lock (gate)
            {
                requests.Add(ctx.Request.HttpMethod + " " + path);
                try
                {
                    var route = routes.FirstOrDefault(r => r.method == ctx.Request.HttpMethod && Match(r.pattern, path, req.parts));
                    if (route.handler != null) answer = route.handler(req);
                }
                catch (Exception e) { status = 400; answer = "{\"error\":\"" + e.Message.Replace("\"", "'") + "\"}"; }
                if (answer == null) { status = 404; answer = "{\"error\":\"not found\"}"; }
            }
            var bytes = status == 200 && req.file != null ? req.file : Encoding.UTF8.GetBytes(answer);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = status == 200 && req.fileType != null ? req.fileType : "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        static bool Match(string[] pattern, string path, Dictionary<string, string> parts)
        {
            parts.Clear();
            var segs = path.Trim('/').Split('/');
            for (int i = 0; i < pattern.Length; i++)
            {
                var p = pattern[i];
                if (p.StartsWith("{*")) { parts[p.Substring(2, p.Length - 3)] = Uri.UnescapeDataString(string.Join("/", segs.Skip(i))); return true; }
                if (i >= segs.Length) return false;
                if (p.StartsWith("{")) parts[p.Substring(1, p.Length - 2)] = Uri.UnescapeDataString(segs[i]);
                else if (!string.Equals(p, segs[i], StringComparison.OrdinalIgnoreCase)) return false;
            }
            return segs.Length == pattern.Length;
        }

        // user/auth: the player with this device's unique identifier, made on its first sign-in.
        JObject Auth(JObject details)
        {
            string key = (string)details["uniqueIdentifier"];
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("uniqueIdentifier missing");
            if (!players.TryGetValue(key, out var p))
            {
                p = new JObject
                {
                    ["id"] = (nextId++).ToString(), ["name"] = details["name"], ["cash"] = details["cash"], ["gold"] = details["gold"],
                    ["researchPoints"] = details["researchPoints"], ["uniqueIdentifier"] = key, ["profileImage"] = details["profileImage"],
                    ["facebookId"] = details["facebookId"], ["blocked"] = false
                };
                players[key] = p;
            }
            return p;
        }

        // user/: updates the fields the game sends of the player of that id; else of the player of its unique identifier,
        // made as user/auth makes it (new players are posted here with no id). Only user/block/{id} sets blocked.
        JObject UpdatePlayer(JObject data)
        {
            string id = (string)data["id"];
            var p = players.Values.FirstOrDefault(x => (string)x["id"] == id) ?? Auth(data);
            foreach (var f in data.Properties())
                if (f.Name != "id" && f.Name != "blocked" && f.Value.Type != JTokenType.Null) p[f.Name] = f.Value;
            return p;
        }

        // user/fblink: links a Facebook id to the player of this unique identifier.
        JObject LinkFacebook(JObject details)
        {
            var p = Auth(details);
            p["facebookId"] = details["facebookId"];
            if (details["name"] != null && details["name"].Type != JTokenType.Null) p["name"] = details["name"];
            if (details["profileImage"] != null && details["profileImage"].Type != JTokenType.Null) p["profileImage"] = details["profileImage"];
            return p;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new Server(port))
            {
                server.Start();
                Console.WriteLine("Game server stand-in listening on " + server.ApiBaseUrl + "/api/ (Ctrl+C to stop)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
