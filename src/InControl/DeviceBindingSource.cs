namespace InControl
{
    using System.IO;
    using UnityEngine;


    // @cond nodoc
    /// <summary>
    /// An <see cref="InControl.BindingSource"/> that uses a specified control on the <see cref="InControl.InputDevice"/> to bind.
    /// </summary>
    public class DeviceBindingSource : BindingSource
    {
        /// <summary>
        /// Reacts to no control until Control is set, for example by Load.
        /// </summary>
        internal DeviceBindingSource()
        {
            Control = InputControlType.None;
        }


        /// <summary>
        /// Construct a device binding source on the specified <see cref="InControl.InputControlType">InputControlType</see>.
        /// </summary>
        /// <param name="control">The <see cref="InControl.InputControlType">InputControlType</see> to listen on.</param>
        public DeviceBindingSource(InputControlType control)
        {
            Control = control;
        }


        /// <summary>
        /// Gets the input control type this binding source reacts to.
        /// </summary>
        /// <value>The control.</value>
        public InputControlType Control { get; protected set; }


        /// <summary>
        /// Gets the value of the specified device control.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="inputDevice">Input device.</param>
        public override float GetValue(InputDevice inputDevice)
        {
            // A missing device reads as 0 instead of throwing.
            if (inputDevice == null)
            {
                return 0.0f;
            }

            return inputDevice.GetControl(Control).Value;
        }


        /// <summary>
        /// Gets the state of the specified device control.
        /// </summary>
        /// <returns><c>true</c>, if state was gotten, <c>false</c> otherwise.</returns>
        /// <param name="inputDevice">Input device.</param>
        public override bool GetState(InputDevice inputDevice)
        {
            if (inputDevice == null)
            {
                return false;
            }

            return inputDevice.GetControl(Control).State;
        }


        /// <summary>
        /// Gets the name of the control that this binding reacts to.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get
            {
                if (BoundTo == null)
                {
                    return string.Empty;
                }

                var device = BoundTo.Device;
                var control = device.GetControl( Control );
                // When the bound device lacks this control, the enum name is used so a label still
                // shows.
                if (control == InputControl.Null)
                {
                    return Control.ToString();
                }

                return device.GetControl( Control ).Handle;
            }
        }


        /// <summary>
        /// Gets the device name.
        /// </summary>
        /// <value>The name of the <see cref="InControl.InputDevice">InputDevice</see> the control is on.</value>
        public override string DeviceName
        {
            get
            {
                if (BoundTo == null)
                {
                    return string.Empty;
                }

                var device = BoundTo.Device;

                // A binding on the null device reports the generic name "Controller".
                if (device == InputDevice.Null)
                {
                    return "Controller";
                }

                return device.Name;
            }
        }


        /// <summary>
        /// Equality depends only on Control, so the same control on different devices compares
        /// equal.
        /// </summary>
        public override bool Equals(BindingSource other)
        {
            if (other == null)
            {
                return false;
            }

            var bindingSource = other as DeviceBindingSource;

            if (bindingSource != null)
            {
                return Control == bindingSource.Control;
            }

            return false;
        }


        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }

            var bindingSource = other as DeviceBindingSource;

            if (bindingSource != null)
            {
                return Control == bindingSource.Control;
            }

            return false;
        }


        /// <summary>
        /// Hashing Control alone keeps this consistent with both Equals overloads.
        /// </summary>
        public override int GetHashCode()
        {
            return Control.GetHashCode();
        }


        internal override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.DeviceBindingSource; }
        }


        internal override void Save(BinaryWriter writer)
        {
            // Written as a 4-byte int. Load must read an Int32 at the same position.
            writer.Write((int)Control);
        }


        internal override void Load(BinaryReader reader)
        {
            Control = (InputControlType)reader.ReadInt32();
        }


        internal override bool IsValid
        {
            get
            {
                // Unbound sources log an error and count as invalid.
                if (BoundTo == null)
                {
                    Debug.LogError("Cannot query property 'IsValid' for unbound BindingSource.");
                    return false;
                }

                // A control counts as valid if the device has it or it is a standard target.
                return BoundTo.Device.HasControl(Control) || Utility.TargetIsStandard(Control);
            }
        }
    }
    // @endcond
}
