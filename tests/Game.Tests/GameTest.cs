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
