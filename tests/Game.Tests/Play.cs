using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the game as the host does: a fresh start in its own data folder, typed commands, and
    /// the log lines it printed.
    /// </summary>
    internal static class Play
    {
        internal static readonly List<string> Log = new List<string>();
        static bool hooked;

        /// <summary>Starts the game as a new process would, with the statics of a fresh run.</summary>
        internal static void Start(string scene = null, string data = null, bool debugStart = false, bool cheats = false)
        {
            if (!hooked) { Engine.LogWritten += Log.Add; hooked = true; }
            Log.Clear();
            SaveManager.reachedTitleScreen = false;
            SaveManager.DebugBuild = true;
            SaveManager.OnlineEnabled = true;
            SaveManager.UnlockAll = false;
            SaveManager.AllowCheats = false;
            SaveManager.WorldsStart = 1;
            SaveManager.StarsNeeded = new[] { 0, 0, 36, 108, 184 };
            MainController.loadedScene = string.Empty;
            MainController.DidSeeContinue = false;
            SoundManager.musicMuted = false;
            SoundManager.sfxMuted = false;
            FocusManager.OnFocusChange = null;
            FocusManager.OnBackButton = null;
            FocusManager.OnPlayPauseButton = null;
            OverlayManager.isTutorialAnimating = false;
            Scenes.DebugStart = debugStart;
            Scenes.AllowCheating = cheats;
            GameHost.Start(scene, data ?? NewDataFolder(), 1);
        }

        internal static string NewDataFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs the steps with the level address on a closed local port: no level server, no lookup off this machine.</summary>
        internal static void WithoutLevelServer(Action steps)
        {
            string url = MainController.levelURL;
            MainController.levelURL = "http://127.0.0.1:9/";
            try { steps(); }
            finally { MainController.levelURL = url; }
        }

        internal static void Run(float seconds) { GameHost.Run(seconds); }
        internal static void Do(params string[] commands) { foreach (string c in commands) GameHost.Execute(c); }

        /// <summary>Boots a new game to the title screen, with its input enabled.</summary>
        internal static void ToTitle(string data = null)
        {
            Start(null, data);
            Run(12);
            Assert.True(SaveManager.reachedTitleScreen, "the title screen was not reached");
        }

        /// <summary>Boots to the title, then enters the level through MainController, as the level menu does.</summary>
        internal static LevelLoader EnterLevel(string level, Action withSave = null)
        {
            ToTitle();
            withSave?.Invoke();
            MainController main = Find<MainController>();
            main.levelName = level;
            main.worldIndex = int.Parse(level.Split('_')[1]);
            main.FadeOutToScene("Game");
            Run(5);
            return Find<LevelLoader>();
        }

        internal static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
        internal static GameObject Named(string name) { return GameObject.Find(name); }
        internal static bool Logged(string text) { return Log.Exists(l => l.Contains(text)); }
    }
}
