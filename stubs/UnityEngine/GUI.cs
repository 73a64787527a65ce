// Stand-in for Unity's immediate-mode GUI as the debug menus use it: labels are recorded each
// frame, and a button answers true when the host has asked to press the button with that text.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle
    {
        public TextAnchor alignment;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; }
        public static GUISkin skin { get; } = new GUISkin();
        static readonly List<string> drawn = new List<string>();
        static List<string> last = new List<string>();
        static string pressed;
        static bool pressedFound;

        /// <summary>The labels and buttons drawn in the last frame.</summary>
        public static IReadOnlyList<string> Drawn { get { return last; } }

        /// <summary>The host presses the button with this text in the next OnGUI pass.</summary>
        public static void Press(string label) { pressed = label; pressedFound = false; }

        public static void Label(Rect position, string text) { drawn.Add(text); }

        internal static bool Button(string text)
        {
            drawn.Add(text);
            if (pressed == null || pressed != text) return false;
            pressed = null;
            pressedFound = true;
            return true;
        }

        internal static void BeginFrame() { drawn.Clear(); }
        internal static void EndFrame()
        {
            last = new List<string>(drawn);
            if (pressed != null && !pressedFound)
            {
                Engine.Log("[gui] no button \"" + pressed + "\" on screen");
                pressed = null;
            }
        }
    }

    public static class GUILayout
    {
        static readonly GUILayoutOption option = new GUILayoutOption();
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) { return option; }
        public static GUILayoutOption Height(float height) { return option; }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(new Rect(), text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(text); }
    }
}
