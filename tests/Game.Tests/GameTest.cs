using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh engine and fresh save folders for each test; the game server stand-in on a free loopback port when asked.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        GameServer.Server server;

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", saves);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(saves, "persistent"));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            EngineDriver.Reset();
            GameManager.Pause = new Pause();   // a static: a test that ends with the game pausing leaves it running down
        }

        /// <summary>A loopback port that nothing listens on.</summary>
        protected static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        protected GameServer.Server StartServer()
        {
            server = new GameServer.Server(FreePort());
            server.Start();
            return server;
        }

        /// <summary>An object as a scene holds it: built inactive, its fields set, then switched on, so Awake and OnEnable
        /// see the fields.</summary>
        protected static T Make<T>(string name, Action<T> set = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var c = go.AddComponent<T>();
            set?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        protected static T Child<T>(Component parent, string name) where T : Component { return Child<T>(parent.transform, name); }

        protected static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>A dialog prefab as the scene's DialogManager templates hold it (panel, background, title, text, Go and
        /// Cancel buttons), under an inactive holder: the prefab stays asleep, its copies come alive.</summary>
        protected static GameObject DialogPrefab(Action<Dialog> decorate = null)
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var go = new GameObject("Dialog");
            go.transform.SetParent(holder.transform, false);
            var d = go.AddComponent<Dialog>();
            d.panel = go.AddComponent<UIPanel>();
            d.bg = Child<UISprite>(d, "Bg");
            d.bg.gameObject.AddComponent<BoxCollider>();
            d.title = Child<UILabel>(d, "Title");
            d.text = Child<UILabel>(d, "Text");
            d.buttonGo = new GameObject("ButtonGo");
            d.buttonGo.transform.SetParent(go.transform, false);
            d.buttonCancel = new GameObject("ButtonCancel");
            d.buttonCancel.transform.SetParent(go.transform, false);
            d.content = new DialogContentController { contents = new DialogContent[0] };
            d.morePanels = new UIPanel[0];
            d.moreButtons = new DialogButton[0];
            d.colliders = new BoxCollider[0];
            d.fadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
            d.fadeOutCurve = AnimationCurve.Linear(0, 1, 1, 0);
            decorate?.Invoke(d);
            return go;
        }

        /// <summary>The game quits and starts again: objects and memory are gone, the saves stay.</summary>
        protected static void Restart() { EngineDriver.Reset(); }

        public void Dispose()
        {
            server?.Dispose();
            EngineDriver.Reset();
            try { Directory.Delete(saves, true); } catch (IOException) { }
        }
    }
}
