// Stand-in for InControl's controls: OneAxisInputControl, InputControl, TwoAxisInputControl,
// InputControlType and Utility.TargetIsStandard.
namespace InControl
{
    /// <summary>One analog or digital value with its pressed state and key-repeat, updated once a frame.</summary>
    public class OneAxisInputControl
    {
        /// <summary>Seconds a control is held before its first repeat, then between repeats.</summary>
        internal const float FirstRepeatDelay = 0.8f;
        internal const float RepeatInterval = 0.1f;

        float value;
        bool state, lastState, repeated;
        float heldFor, nextRepeatAt;

        public float Value { get { return value; } }

        /// <summary>On when the value reaches StateThreshold (and is not zero).</summary>
        public bool State { get { return state; } }

        public float StateThreshold { get; set; }

        /// <summary>True only in the update in which State turned on.</summary>
        public bool WasPressed { get { return state && !lastState; } }

        /// <summary>True in the updates, while held, that come after FirstRepeatDelay and every RepeatInterval
        /// after that; never in the update of the press itself.</summary>
        public bool WasRepeated { get { return repeated; } }

        /// <summary>Takes this frame's value; dt is the time since the last update.</summary>
        internal void UpdateWithValue(float newValue, float dt)
        {
            lastState = state;
            value = newValue;
            float magnitude = System.Math.Abs(newValue);
            state = magnitude > 0f && magnitude >= StateThreshold;
            repeated = false;
            if (!state)
            {
                heldFor = 0f;
            }
            else if (!lastState)
            {
                heldFor = 0f;
                nextRepeatAt = FirstRepeatDelay;
            }
            else
            {
                heldFor += dt;
                if (heldFor >= nextRepeatAt)
                {
                    repeated = true;
                    nextRepeatAt += RepeatInterval;
                }
            }
        }

        internal void ResetState()
        {
            value = 0f;
            state = lastState = repeated = false;
            heldFor = nextRepeatAt = 0f;
        }
    }

    /// <summary>A named control of a device.</summary>
    public class InputControl : OneAxisInputControl
    {
        /// <summary>What a device answers for a control it does not have; it never changes.</summary>
        public static readonly InputControl Null = new InputControl("None", InputControlType.None);

        internal InputControl(string handle, InputControlType target)
        {
            Handle = handle;
            Target = target;
        }

        /// <summary>The name shown for the control.</summary>
        public string Handle { get; private set; }

        internal InputControlType Target { get; private set; }
    }

    /// <summary>A stick or d-pad as four directions.</summary>
    public class TwoAxisInputControl
    {
        internal TwoAxisInputControl(OneAxisInputControl up, OneAxisInputControl down, OneAxisInputControl left,
            OneAxisInputControl right)
        {
            Up = up;
            Down = down;
            Left = left;
            Right = right;
        }

        public OneAxisInputControl Up { get; private set; }
        public OneAxisInputControl Down { get; private set; }
        public OneAxisInputControl Left { get; private set; }
        public OneAxisInputControl Right { get; private set; }

        /// <summary>Sets the threshold of all four directions.</summary>
        public float StateThreshold
        {
            get { return Up.StateThreshold; }
            set
            {
                Up.StateThreshold = value;
                Down.StateThreshold = value;
                Left.StateThreshold = value;
                Right.StateThreshold = value;
            }
        }
    }

    /// <summary>The controls of a standard gamepad. Values are saved by DeviceBindingSource as ints.</summary>
    public enum InputControlType
    {
        None = 0,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4,
        Menu,
    }

    public static class Utility
    {
        /// <summary>True for the named standard gamepad controls (not None, not an unknown saved value).</summary>
        public static bool TargetIsStandard(InputControlType target)
        {
            return target > InputControlType.None && target <= InputControlType.Menu;
        }
    }
}
