using System;
using UnityEngine;

namespace Host
{
    /// <summary>Turns the typed swipe and tap commands into touches and mouse drags over the coming frames.</summary>
    public static class Gestures
    {
        /// <summary>How far a swipe drags, in screen pixels: well past the game's swipe threshold.</summary>
        public const float SwipeLength = 150f;

        static Vector2 Center { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

        public static void Swipe(string direction)
        {
            Vector2 d;
            switch (direction.ToLowerInvariant())
            {
                case "up": d = new Vector2(0, 1); break;
                case "down": d = new Vector2(0, -1); break;
                case "left": d = new Vector2(-1, 0); break;
                case "right": d = new Vector2(1, 0); break;
                default: Console.WriteLine("swipe up|down|left|right"); return;
            }
            // A drag of three even steps: the game's swipe threshold is passed once, on the second step.
            Vector2 start = Center;
            Vector2[] steps = new Vector2[4];
            for (int i = 0; i < 4; i++) steps[i] = new Vector2(start.x + d.x * SwipeLength * i / 3f, start.y + d.y * SwipeLength * i / 3f);
            Vector2 end = steps[3];
            // The pointer rests at the start for a frame first: the menus read it a frame late.
            UnityEngine.Input.QueueMouse(start, false);
            UnityEngine.Input.QueueTouches(new UnityEngine.Touch[0]);
            Touch(start, new Vector2(0, 0), TouchPhase.Began);
            for (int i = 1; i < 4; i++) Touch(steps[i], steps[i] - steps[i - 1], TouchPhase.Moved);
            Touch(end, new Vector2(0, 0), TouchPhase.Ended);
            Mouse(steps[0], steps[1], steps[2], steps[3], end);
        }

        public static void Tap()
        {
            Touch(Center, new Vector2(0, 0), TouchPhase.Began);
            Touch(Center, new Vector2(0, 0), TouchPhase.Ended);
            Mouse(Center, Center);
        }

        /// <summary>The mouse follows the points, one a frame, with its button held until the last.</summary>
        static void Mouse(params Vector2[] points)
        {
            for (int i = 0; i < points.Length; i++)
                UnityEngine.Input.QueueMouse(points[i], i < points.Length - 1);
        }

        static void Touch(Vector2 position, Vector2 delta, TouchPhase phase)
        {
            UnityEngine.Input.QueueTouches(new[] { new UnityEngine.Touch { position = position, deltaPosition = delta, phase = phase } });
        }
    }
}
