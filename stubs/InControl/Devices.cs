// Stand-in for InControl's devices: InputDevice, InputDeviceManager and OuyaEverywhereDevice.
using System.Collections.Generic;

namespace InControl
{
    /// <summary>A set of controls, looked up by type, plus the combined Direction of d-pad and left stick.</summary>
    public class InputDevice
    {
        /// <summary>The device with no controls; every control reads as InputControl.Null.</summary>
        public static readonly InputDevice Null = new InputDevice("None");

        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
        TwoAxisInputControl leftStick, rightStick, dPad;
        readonly TwoAxisInputControl direction = new TwoAxisInputControl(
            new OneAxisInputControl(), new OneAxisInputControl(), new OneAxisInputControl(), new OneAxisInputControl());

        internal InputDevice(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public InputControl GetControl(InputControlType controlType)
        {
            InputControl control;
            return controls.TryGetValue(controlType, out control) ? control : InputControl.Null;
        }

        public bool HasControl(InputControlType controlType)
        {
            return controls.ContainsKey(controlType);
        }

        internal void AddControl(InputControlType controlType, string handle)
        {
            controls[controlType] = new InputControl(handle, controlType);
        }

        internal IEnumerable<InputControl> Controls { get { return controls.Values; } }

        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
        public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
        public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
        public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
        public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
        public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
        public InputControl DPadLeft { get { return GetControl(InputControlType.DPadLeft); } }
        public InputControl DPadRight { get { return GetControl(InputControlType.DPadRight); } }
        public InputControl LeftStickLeft { get { return GetControl(InputControlType.LeftStickLeft); } }
        public InputControl LeftStickRight { get { return GetControl(InputControlType.LeftStickRight); } }

        public bool MenuWasPressed { get { return GetControl(InputControlType.Menu).WasPressed; } }

        public TwoAxisInputControl LeftStick
        {
            get
            {
                return leftStick ?? (leftStick = Pair(InputControlType.LeftStickUp, InputControlType.LeftStickDown,
                    InputControlType.LeftStickLeft, InputControlType.LeftStickRight));
            }
        }

        public TwoAxisInputControl RightStick
        {
            get
            {
                return rightStick ?? (rightStick = Pair(InputControlType.RightStickUp, InputControlType.RightStickDown,
                    InputControlType.RightStickLeft, InputControlType.RightStickRight));
            }
        }

        public TwoAxisInputControl DPad
        {
            get
            {
                return dPad ?? (dPad = Pair(InputControlType.DPadUp, InputControlType.DPadDown,
                    InputControlType.DPadLeft, InputControlType.DPadRight));
            }
        }

        /// <summary>D-pad and left stick together: each direction takes the larger of the two values.</summary>
        public TwoAxisInputControl Direction { get { return direction; } }

        TwoAxisInputControl Pair(InputControlType up, InputControlType down, InputControlType left, InputControlType right)
        {
            return new TwoAxisInputControl(GetControl(up), GetControl(down), GetControl(left), GetControl(right));
        }

        /// <summary>Recomputes Direction from this frame's d-pad and left stick (call after updating the controls).</summary>
        internal void UpdateDirection(float dt)
        {
            direction.Up.UpdateWithValue(Larger(DPad.Up.Value, LeftStick.Up.Value), dt);
            direction.Down.UpdateWithValue(Larger(DPad.Down.Value, LeftStick.Down.Value), dt);
            direction.Left.UpdateWithValue(Larger(DPad.Left.Value, LeftStick.Left.Value), dt);
            direction.Right.UpdateWithValue(Larger(DPad.Right.Value, LeftStick.Right.Value), dt);
        }

        static float Larger(float a, float b)
        {
            return System.Math.Abs(a) >= System.Math.Abs(b) ? a : b;
        }

        internal void ResetState()
        {
            foreach (InputControl control in controls.Values) control.ResetState();
            direction.Up.ResetState();
            direction.Down.ResetState();
            direction.Left.ResetState();
            direction.Right.ResetState();
        }
    }

    /// <summary>An OUYA pad by index. Never connected here.</summary>
    public class OuyaEverywhereDevice : InputDevice
    {
        public OuyaEverywhereDevice(int deviceIndex) : base("OUYA Controller")
        {
            DeviceIndex = deviceIndex;
        }

        internal int DeviceIndex { get; private set; }
    }

    /// <summary>Base of the managers that own devices. Update is virtual and does nothing, so a manager
    /// that only overrides it on one platform still compiles elsewhere.</summary>
    public abstract class InputDeviceManager
    {
        protected readonly List<InputDevice> devices = new List<InputDevice>();

        /// <summary>
        /// Unlike InControl, where InputDeviceManager.Update is abstract and every manager must
        /// supply it, here the body is empty, so a subclass that does not override it still
        /// compiles and updates nothing.
        /// </summary>
        public virtual void Update(ulong updateTick, float deltaTime)
        {
        }
    }
}
