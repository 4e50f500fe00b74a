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
    public class Server : IDisposable
    {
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
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            int status = 200;
            string answer;
            lock (gate)
            {
                requests.Add(ctx.Request.HttpMethod + " " + path);
                try { answer = Route(ctx.Request.HttpMethod, path, body); }
                catch (Exception e) { status = 400; answer = "{\"error\":\"" + e.Message.Replace("\"", "'") + "\"}"; }
                if (answer == null) { status = 404; answer = "{\"error\":\"not found\"}"; }
            }
            var bytes = Encoding.UTF8.GetBytes(answer);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        string Route(string method, string path, string body)
        {
            switch (method + " " + path)
            {
                case "POST /api/user/auth": return Auth(JObject.Parse(body)).ToString();
                case "POST /api/user": return UpdatePlayer(JObject.Parse(body)).ToString();
                case "POST /api/user/fblink": return LinkFacebook(JObject.Parse(body)).ToString();
            }
            return null;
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

        // user/: updates the fields the game sends of a known player.
        JObject UpdatePlayer(JObject data)
        {
            string id = (string)data["id"];
            var p = players.Values.FirstOrDefault(x => (string)x["id"] == id) ?? throw new ArgumentException("unknown player " + id);
            foreach (var f in data.Properties())
                if (f.Name != "id" && f.Value.Type != JTokenType.Null) p[f.Name] = f.Value;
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
