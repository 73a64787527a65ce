// Stand-in for Unity's runtime services: Time, Input (fed by the host), Screen, Application,
// Debug, Random, QualitySettings and Handheld.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The fixed length of a host frame.</summary>
        internal const float FrameLength = 1f / 60f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;
        internal static float realtimeSinceStartup { get; private set; }
        internal static int frameCount { get; private set; }

        /// <summary>
        /// Each frame lasts exactly 1/60 s here, so deltaTime is 1/60 × timeScale and
        /// realtimeSinceStartup counts frames, whereas Unity measures the real time that passes
        /// between frames.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            realtimeSinceStartup += FrameLength;
            deltaTime = FrameLength * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { deltaTime = 0; time = 0; timeScale = 1; realtimeSinceStartup = 0; frameCount = 0; }
    }

    /// <summary>
    /// Members are numbered from 0 in order, so a cast to int differs from Unity, where for example
    /// KeyCode.A is 97.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Input as the host feeds it: a key pressed lasts one frame; touches and the mouse are set per frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly List<KeyCode> queued = new List<KeyCode>();
        static readonly Queue<Touch[]> touchFrames = new Queue<Touch[]>();
        static readonly Queue<(Vector3? position, bool held)> mouseFrames = new Queue<(Vector3?, bool)>();
        /// <summary>The mouse button: held this frame, pressed this frame, released this frame.</summary>
        internal static bool mouseHeld, mouseDown, mouseUp;
        static float wheelQueued, wheel;
        static Touch[] current = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static Touch GetTouch(int index) { return current[index]; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// An unknown name gives false here, whereas Unity throws an ArgumentException for a key
        /// name it does not know.
        /// </summary>
        public static bool GetKeyDown(string name) { return KeyByName(name, out KeyCode k) && down.Contains(k); }
        internal static bool GetKey(KeyCode key) { return held.Contains(key); }

        /// <summary>"Mouse ScrollWheel" is the only axis the game reads.</summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? wheel : 0f; }

        internal static bool KeyByName(string name, out KeyCode key)
        {
            switch (name.ToLowerInvariant())
            {
                case "up": key = KeyCode.UpArrow; return true;
                case "down": key = KeyCode.DownArrow; return true;
                case "left": key = KeyCode.LeftArrow; return true;
                case "right": key = KeyCode.RightArrow; return true;
                case "enter": key = KeyCode.Return; return true;
                default: return Enum.TryParse(name, true, out key);
            }
        }

        /// <summary>The host presses a key: down in the next frame, released the frame after.</summary>
        public static void PressKey(KeyCode key) { queued.Add(key); }
        /// <summary>The host queues touches, one array per coming frame.</summary>
        public static void QueueTouches(Touch[] frame) { touchFrames.Enqueue(frame); }
        /// <summary>The host queues the mouse, one position (null keeps the last) and button state per coming frame.</summary>
        public static void QueueMouse(Vector3? position, bool held) { mouseFrames.Enqueue((position, held)); }
        public static void ScrollWheel(float amount) { wheelQueued += amount; }

        internal static void Advance()
        {
            down.Clear();
            held.Clear();
            foreach (KeyCode k in queued) { down.Add(k); held.Add(k); }
            queued.Clear();
            current = touchFrames.Count > 0 ? touchFrames.Dequeue() : new Touch[0];
            bool wasHeld = mouseHeld;
            mouseHeld = false;
            if (mouseFrames.Count > 0)
            {
                var m = mouseFrames.Dequeue();
                if (m.position.HasValue) mousePosition = m.position.Value;
                mouseHeld = m.held;
            }
            mouseDown = mouseHeld && !wasHeld;
            mouseUp = wasHeld && !mouseHeld;
            wheel = wheelQueued;
            wheelQueued = 0;
        }

        internal static void Reset()
        {
            down.Clear(); held.Clear(); queued.Clear(); touchFrames.Clear(); mouseFrames.Clear();
            current = new Touch[0]; wheel = wheelQueued = 0; mousePosition = Vector3.zero;
            mouseHeld = mouseDown = mouseUp = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values here, whereas Unity reports the real size of the window or screen.
        /// </summary>
        public static int width { get; internal set; } = 1536;
        public static int height { get; internal set; } = 2048;
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>A desktop player, so the game takes the mouse and keyboard paths.</summary>
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;
        /// <summary>A setting: StreamingAssets beside the build unless the host points it elsewhere.</summary>
        public static string streamingAssetsPath { get; internal set; } =
            System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void LoadLevel(string name) { Engine.LoadLevel(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true); }
        public static void OpenURL(string url) { Engine.Log("[OpenURL] " + url); }
        public static void Quit()
        {
            Engine.Log("[Quit]");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        /// <summary>
        /// Draws nothing here, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        /// <summary>The host and tests seed it for a repeatable run.</summary>
        public static void Seed(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// Never returns max here, because NextDouble stays below 1, whereas Unity's float Range
        /// can return max itself.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static float value { get { return (float)rng.NextDouble(); } }
    }

    public static class QualitySettings
    {
        static int level = 1;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Engine.Log("[Movie] " + path + " (" + controlMode + ")");
        }
    }
}
