// The start: `dotnet run --project host -- [--api URL] [tap ...]` plays the engine's part for the game's first
// scene. It builds the scene's objects, runs frames and prints what the screen shows until Main waits for a
// tap or loads the next scene. Taps come as arguments, then as typed lines: `age N`, `confirm`, `start`, `retry`.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string api = "http://127.0.0.1:5080";
            var taps = new Queue<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--api" && i + 1 < args.Length) api = args[++i].TrimEnd('/');
                else taps.Enqueue(args[i].Replace('=', ' '));
            }
            UnityEngine.SceneManagement.SceneManager.SetStartScene(0);
            var scene = FirstScene.Build(api);
            EngineDriver.Frame();
            string shown = null;
            while (true)
            {
                EngineDriver.RunUntil(() => { Show(scene, ref shown); return scene.main ? scene.WaitsForTap : Application.loadedLevel != 0; }, 5000);
                Show(scene, ref shown);
                if (!scene.main) return 0;
                string tap = taps.Count > 0 ? taps.Dequeue() : Console.ReadLine();
                if (tap == null || tap == "quit") return 0;
                Console.WriteLine("> " + tap);
                if (!Tap(scene, tap.Trim())) Console.WriteLine("taps: age N, confirm, start, retry, download, restart, quit");
            }
        }

        static void Show(FirstScene scene, ref string shown)
        {
            var now = scene.Describe();
            if (now != shown) Console.WriteLine("[screen] " + now);
            shown = now;
        }

        static bool Tap(FirstScene s, string tap)
        {
            var words = tap.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "age" when words.Length == 2 && int.TryParse(words[1], out int age): s.SetAge(age); return true;
                case "confirm": s.confirmButton.Press(); return true;
                case "start": s.startButton.Press(); return true;
                case "retry": if (s.errorDialog.isActive) s.dialogRetryButton.Press(); else s.retryButton.Press(); return true;
                case "download": s.downloadButton.Press(); return true;
                case "restart": s.restartButton.Press(); return true;
            }
            return false;
        }
    }
}
