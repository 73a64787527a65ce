// Stand-in for InControl's InputManager: its one active device is the keyboard, read from
// UnityEngine.Input and updated once a frame through Engine.EarlyFrameHooks.
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        static readonly KeyboardDevice keyboard = new KeyboardDevice();
        static int updatedFrame = -1;

        static InputManager()
        {
            Engine.EarlyFrameHooks += UpdateDevices;
            Engine.ResetHooks += ResetDevices;
        }

        /// <summary>Always the keyboard device, already updated for the current frame.</summary>
        public static InputDevice ActiveDevice
        {
            get
            {
                UpdateDevices();
                return keyboard;
            }
        }

        /// <summary>Reads the keys once per frame; a later call in the same frame does nothing, so WasPressed
        /// holds for the whole frame of the key press. The first call (from the static constructor's first
        /// use) catches up with the current frame.</summary>
        internal static void UpdateDevices()
        {
            if (updatedFrame == Time.frameCount) return;
            updatedFrame = Time.frameCount;
            keyboard.ReadKeys(Time.FrameLength);
        }

        static void ResetDevices()
        {
            updatedFrame = -1;
            keyboard.ResetState();
        }
    }

    /// <summary>The keyboard as a gamepad: arrows and WASD are the d-pad and the left stick (so Direction),
    /// Return and Space Action1, Escape Action2, Backspace Action3, Tab Action4. The right stick, bumpers,
    /// triggers, stick buttons and Menu exist but stay idle (P, LeftControl, Q, R are read by the game
    /// itself through UnityEngine.Input).</summary>
    internal sealed class KeyboardDevice : InputDevice
    {
        static readonly (InputControlType control, KeyCode[] keys)[] bindings =
        {
            (InputControlType.LeftStickUp, new[] { KeyCode.UpArrow, KeyCode.W }),
            (InputControlType.LeftStickDown, new[] { KeyCode.DownArrow, KeyCode.S }),
            (InputControlType.LeftStickLeft, new[] { KeyCode.LeftArrow, KeyCode.A }),
            (InputControlType.LeftStickRight, new[] { KeyCode.RightArrow, KeyCode.D }),
            (InputControlType.DPadUp, new[] { KeyCode.UpArrow, KeyCode.W }),
            (InputControlType.DPadDown, new[] { KeyCode.DownArrow, KeyCode.S }),
            (InputControlType.DPadLeft, new[] { KeyCode.LeftArrow, KeyCode.A }),
            (InputControlType.DPadRight, new[] { KeyCode.RightArrow, KeyCode.D }),
            (InputControlType.Action1, new[] { KeyCode.Return, KeyCode.Space }),
            (InputControlType.Action2, new[] { KeyCode.Escape }),
            (InputControlType.Action3, new[] { KeyCode.Backspace }),
            (InputControlType.Action4, new[] { KeyCode.Tab }),
        };

        internal KeyboardDevice() : base("Keyboard")
        {
            for (var t = InputControlType.LeftStickUp; t <= InputControlType.Menu; t++)
                AddControl(t, Handle(t));
        }

        static string Handle(InputControlType t)
        {
            foreach (var b in bindings)
                if (b.control == t) return string.Join(" / ", b.keys);
            return t.ToString();
        }

        internal void ReadKeys(float dt)
        {
            foreach (InputControl control in Controls)
            {
                float value = 0f;
                foreach (var b in bindings)
                {
                    if (b.control != control.Target) continue;
                    foreach (KeyCode key in b.keys)
                        if (Input.GetKey(key)) value = 1f;
                }
                control.UpdateWithValue(value, dt);
            }
            UpdateDirection(dt);
        }
    }
}
