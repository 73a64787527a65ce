// Stand-in for InControl's bindings: BindingSource, BindingSourceType, BindingSourceListener,
// BindingListenOptions, KeyBindingSource, KeyCombo and PlayerAction.
using System.IO;
using UnityEngine;

namespace InControl
{
    public enum BindingSourceType
    {
        None,
        DeviceBindingSource,
        KeyBindingSource,
    }

    /// <summary>Something a PlayerAction reads its value from. The internal members are overridden by
    /// src/InControl/DeviceBindingSource.cs (the Game assembly sees them through InternalsVisibleTo).</summary>
    public abstract class BindingSource
    {
        public abstract float GetValue(InputDevice inputDevice);
        public abstract bool GetState(InputDevice inputDevice);
        public abstract string Name { get; }
        public abstract string DeviceName { get; }
        public abstract bool Equals(BindingSource other);

        /// <summary>The action this source is bound to, or null.</summary>
        public PlayerAction BoundTo { get; internal set; }

        internal abstract BindingSourceType BindingSourceType { get; }
        internal abstract void Save(BinaryWriter writer);
        internal abstract void Load(BinaryReader reader);
        internal abstract bool IsValid { get; }
    }

    /// <summary>An action of a player, read from one device.</summary>
    public class PlayerAction
    {
        /// <summary>
        /// In this stub a PlayerAction holds only a device. InControl's PlayerAction is instead
        /// made with a name and the PlayerActionSet that owns it, and it carries its own value and
        /// state, which this stub lacks.
        /// </summary>
        internal PlayerAction(InputDevice device)
        {
            Device = device;
        }

        public InputDevice Device { get; internal set; }
    }

    /// <summary>Listens for the next input to bind.</summary>
    public interface BindingSourceListener
    {
        BindingSource Listen(BindingListenOptions listenOptions, InputDevice device);
        void Reset();
    }

    public class BindingListenOptions
    {
        public bool IncludeKeys { get; set; } = true;
        public bool IncludeModifiersAsFirstClassKeys { get; set; }
    }

    /// <summary>Up to eight keys held together, modifiers first. A value type: a default KeyCombo is empty.</summary>
    public struct KeyCombo
    {
        internal const int MaxKeys = 8;
        static readonly KeyCode[] allKeys = (KeyCode[])System.Enum.GetValues(typeof(KeyCode));

        /// <summary>
        /// This stub packs Unity KeyCode values, 16 bits each. InControl's KeyCombo stores
        /// InControl's own Key values instead, so keys here follow UnityEngine.KeyCode numbering.
        /// </summary>
        int count;
        ulong low, high; // 16 bits a key: keys 0-3 in low, 4-7 in high

        public int Count { get { return count; } }

        public void Clear()
        {
            count = 0;
            low = high = 0;
        }

        internal KeyCode Get(int index)
        {
            ulong bits = index < 4 ? low : high;
            return (KeyCode)(int)((bits >> (16 * (index % 4))) & 0xFFFF);
        }

        internal void Add(KeyCode key)
        {
            if (count >= MaxKeys) return;
            for (int i = 0; i < count; i++)
                if (Get(i) == key) return;
            int shift = 16 * (count % 4);
            ulong bits = ((ulong)(int)key & 0xFFFF) << shift;
            if (count < 4) low |= bits; else high |= bits;
            count++;
        }

        /// <summary>True while every key of a non-empty combo is held.</summary>
        public bool IsPressed
        {
            get
            {
                if (count == 0) return false;
                for (int i = 0; i < count; i++)
                    if (!Input.GetKey(Get(i))) return false;
                return true;
            }
        }

        internal static bool IsModifier(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.LeftShift: case KeyCode.RightShift:
                case KeyCode.LeftControl: case KeyCode.RightControl:
                case KeyCode.LeftAlt: case KeyCode.RightAlt:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The keys held now: modifiers first, then the other keys. Without
        /// modifiersAsFirstClassKeys, modifiers held alone give an empty combo.</summary>
        public static KeyCombo Detect(bool modifiersAsFirstClassKeys)
        {
            var combo = new KeyCombo();
            foreach (KeyCode key in allKeys)
                if (key != KeyCode.None && IsModifier(key) && Input.GetKey(key)) combo.Add(key);
            int modifiers = combo.Count;
            foreach (KeyCode key in allKeys)
                if (key != KeyCode.None && !IsModifier(key) && Input.GetKey(key)) combo.Add(key);
            if (combo.Count == modifiers && !modifiersAsFirstClassKeys) combo.Clear();
            return combo;
        }

        internal bool SameKeys(KeyCombo other)
        {
            return count == other.count && low == other.low && high == other.high;
        }

        internal string Text
        {
            get
            {
                var parts = new string[count];
                for (int i = 0; i < count; i++) parts[i] = Get(i).ToString();
                return string.Join("+", parts);
            }
        }

        internal void Save(BinaryWriter writer)
        {
            writer.Write(count);
            for (int i = 0; i < count; i++) writer.Write((int)Get(i));
        }

        internal static KeyCombo Load(BinaryReader reader)
        {
            var combo = new KeyCombo();
            int n = reader.ReadInt32();
            for (int i = 0; i < n; i++) combo.Add((KeyCode)reader.ReadInt32());
            return combo;
        }
    }

    /// <summary>A binding to a key combination on the keyboard.</summary>
    public class KeyBindingSource : BindingSource
    {
        KeyCombo control;

        public KeyBindingSource(KeyCombo keyCombo)
        {
            control = keyCombo;
        }

        public override float GetValue(InputDevice inputDevice)
        {
            return control.IsPressed ? 1f : 0f;
        }

        public override bool GetState(InputDevice inputDevice)
        {
            return control.IsPressed;
        }

        public override string Name { get { return control.Text; } }

        public override string DeviceName { get { return "Keyboard"; } }

        public override bool Equals(BindingSource other)
        {
            var keys = other as KeyBindingSource;
            return keys != null && control.SameKeys(keys.control);
        }

        public override bool Equals(object other)
        {
            return Equals(other as BindingSource);
        }

        public override int GetHashCode()
        {
            return control.Text.GetHashCode();
        }

        internal override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.KeyBindingSource; }
        }

        internal override void Save(BinaryWriter writer)
        {
            control.Save(writer);
        }

        internal override void Load(BinaryReader reader)
        {
            control = KeyCombo.Load(reader);
        }

        internal override bool IsValid { get { return control.Count > 0; } }
    }
}
