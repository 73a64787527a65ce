using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Loads the first scene and turns typed commands into input and frames. The tests drive the
    /// game through the same calls.
    /// </summary>
    public static class GameHost
    {
        /// <summary>Game time that runs after each command.</summary>
        public const float CommandStretch = 1f;
        public const string FirstScene = "Boot";
        static tk2dUIItem lastFocus;

        public static void Start(string scene = null, string dataFolder = null, int? seed = null)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            if (dataFolder != null) PlayerPrefs.Folder = Path.GetFullPath(dataFolder);
            if (seed.HasValue) UnityEngine.Random.Seed(seed.Value);
            Scenes.Register();
            lastFocus = null;
            Engine.LoadSceneNow(scene ?? FirstScene);
            Run(0);
        }

        public static void Stop()
        {
            Engine.Quit();
        }

        /// <summary>Runs the game for this much game time (at least one frame).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * 60f));
            for (int i = 0; i < frames && !Engine.QuitRequested; i++)
            {
                Engine.Step();
                ReportFocus();
            }
        }

        static void ReportFocus()
        {
            tk2dUIItem focus = FocusManager.GetFocusItem();
            if (focus == lastFocus) return;
            lastFocus = focus;
            if (focus != null) Console.WriteLine("[focus] " + focus.name);
        }

        /// <summary>Carries out one typed command, then runs the game on; false on quit.</summary>
        public static bool Execute(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts[0], arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (cmd.ToLowerInvariant())
            {
                case "quit":
                    return false;
                case "wait":
                    Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    return true;
                case "click":
                    Click(arg);
                    break;
                case "gui":
                    GUI.Press(arg);
                    break;
                case "swipe":
                    Gestures.Swipe(arg);
                    break;
                case "tap":
                    Gestures.Tap();
                    break;
                case "wheel":
                    UnityEngine.Input.ScrollWheel(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                default:
                    if (!UnityEngine.Input.KeyByName(cmd, out KeyCode key))
                    {
                        Console.WriteLine("unknown command: " + cmd);
                        return true;
                    }
                    UnityEngine.Input.PressKey(key);
                    break;
            }
            Run(CommandStretch);
            return true;
        }

        /// <summary>
        /// Clicks the clickable tk2dUIItem of that name, as a tap on it would. A path such as
        /// "W2/PlayButton" picks among items of the same name; the focused item wins a tie.
        /// </summary>
        public static bool Click(string name)
        {
            tk2dUIItem found = null;
            foreach (GameObject go in Engine.SceneObjects.ToArray())
            {
                tk2dUIItem item = go.GetComponent<tk2dUIItem>();
                if (item == null || !item.Clickable || !PathEndsWith(go.transform, name)) continue;
                if (found == null || item == FocusManager.GetFocusItem()) found = item;
            }
            if (found == null)
            {
                Console.WriteLine("[click] no clickable item named " + name);
                return false;
            }
            // The pointer is on the item for the moment of the click, as a tap's would be.
            Vector3 mouse = UnityEngine.Input.mousePosition;
            Camera cam = Camera.main;
            for (Transform t = found.transform; t != null; t = t.parent)
                if (t.GetComponent<Camera>() != null) { cam = t.GetComponent<Camera>(); break; }
            if (cam != null) UnityEngine.Input.mousePosition = cam.WorldToScreenPoint(found.transform.position);
            found.SimulateClick();
            UnityEngine.Input.mousePosition = mouse;
            return true;
        }

        static bool PathEndsWith(Transform t, string path)
        {
            string[] names = path.Split('/');
            for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != names[i]) return false;
            return true;
        }
    }
}
