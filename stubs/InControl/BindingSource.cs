// Stand-in for InControl's binding sources (InControl not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    /// <summary>One input an action is bound to. Two sources are equal when they name the same input.</summary>
    public abstract class BindingSource : IEquatable<BindingSource>
    {
        /// <summary>The input's name as menus show it, e.g. "Space", "LeftButton", "Action1".</summary>
        public abstract string Name { get; }

        /// <summary>"Keyboard", "Mouse", or the controller's name.</summary>
        public abstract string DeviceName { get; }

        public abstract BindingSourceType BindingSourceType { get; }

        /// <summary>0..1: how far the input is pressed this frame.</summary>
        internal abstract float GetValue();

        public abstract bool Equals(BindingSource other);

        public override bool Equals(object obj)
        {
            return Equals(obj as BindingSource);
        }

        public abstract override int GetHashCode();

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (a is null || b is null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(BindingSource a, BindingSource b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return DeviceName + ": " + Name;
        }
    }

    /// <summary>A key, or a combination of keys that must all be held (e.g. LeftShift + M).</summary>
    public class KeyBindingSource : BindingSource
    {
        private readonly Key[] keys;

        public KeyBindingSource(params Key[] keys)
        {
            this.keys = (keys ?? new Key[0]).Where(k => k != Key.None).Distinct().ToArray();
        }

        /// <summary>The keys of the binding (modifiers first when made by listening).</summary>
        public IReadOnlyList<Key> Keys
        {
            get { return keys; }
        }

        public override string Name
        {
            get { return string.Join(" + ", keys.Select(k => k.ToString())); }
        }

        public override string DeviceName
        {
            get { return "Keyboard"; }
        }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.KeyBindingSource; }
        }

        internal override float GetValue()
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            foreach (Key key in keys)
            {
                KeyCode code;
                if (!KeyMap.TryGetKeyCode(key, out code) || !Input.GetKey(code))
                {
                    return 0f;
                }
            }
            return 1f;
        }

        public override bool Equals(BindingSource other)
        {
            KeyBindingSource k = other as KeyBindingSource;
            return !(k is null) && k.keys.Length == keys.Length && !k.keys.Except(keys).Any();
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (Key key in keys.OrderBy(k => k))
            {
                hash = hash * 31 + (int)key;
            }
            return hash;
        }
    }

    /// <summary>A mouse button.</summary>
    public class MouseBindingSource : BindingSource
    {
        public MouseBindingSource(Mouse control)
        {
            Control = control;
        }

        public Mouse Control { get; private set; }

        public override string Name
        {
            get { return Control.ToString(); }
        }

        public override string DeviceName
        {
            get { return "Mouse"; }
        }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.MouseBindingSource; }
        }

        internal override float GetValue()
        {
            KeyCode code;
            return KeyMap.TryGetKeyCode(Control, out code) && Input.GetKey(code) ? 1f : 0f;
        }

        public override bool Equals(BindingSource other)
        {
            MouseBindingSource m = other as MouseBindingSource;
            return !(m is null) && m.Control == Control;
        }

        public override int GetHashCode()
        {
            return 1000 + (int)Control;
        }
    }

    /// <summary>A control of the active controller (InputManager.ActiveDevice).</summary>
    public class DeviceBindingSource : BindingSource
    {
        public DeviceBindingSource(InputControlType control)
        {
            Control = control;
        }

        public InputControlType Control { get; private set; }

        public override string Name
        {
            get { return Control.ToString(); }
        }

        public override string DeviceName
        {
            get
            {
                InputDevice device = InputManager.ActiveDevice;
                return device.IsNull ? "Controller" : device.Name;
            }
        }

        public override BindingSourceType BindingSourceType
        {
            get { return BindingSourceType.DeviceBindingSource; }
        }

        /// <summary>
        /// This always reads InputManager.ActiveDevice. InControl's own GetValue is handed the
        /// device to read, which can be a device other than the active one.
        /// </summary>
        internal override float GetValue()
        {
            return InputManager.ActiveDevice.GetControlState(Control);
        }

        public override bool Equals(BindingSource other)
        {
            DeviceBindingSource d = other as DeviceBindingSource;
            return !(d is null) && d.Control == Control;
        }

        public override int GetHashCode()
        {
            return 2000 + (int)Control;
        }
    }

    /// <summary>Which KeyCode of the engine's keyboard each InControl key and mouse button reads.</summary>
    internal static class KeyMap
    {
        private static readonly Dictionary<Key, KeyCode> keyCodes = new Dictionary<Key, KeyCode>();

        static KeyMap()
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key == Key.None)
                {
                    continue;
                }
                string name = key.ToString();
                if (name.Length == 4 && name.StartsWith("Key") && char.IsDigit(name[3]))
                {
                    name = "Alpha" + name[3];
                }
                KeyCode code;
                if (Enum.TryParse(name, out code))
                {
                    keyCodes.Add(key, code);
                }
            }
        }

        /// <summary>Every key that the keyboard has.</summary>
        public static IEnumerable<Key> Keys
        {
            get { return keyCodes.Keys; }
        }

        public static bool TryGetKeyCode(Key key, out KeyCode code)
        {
            return keyCodes.TryGetValue(key, out code);
        }

        public static bool TryGetKeyCode(Mouse button, out KeyCode code)
        {
            switch (button)
            {
                case Mouse.LeftButton: code = KeyCode.Mouse0; return true;
                case Mouse.RightButton: code = KeyCode.Mouse1; return true;
                case Mouse.MiddleButton: code = KeyCode.Mouse2; return true;
                default: code = default(KeyCode); return false;
            }
        }

        public static bool IsModifier(Key key)
        {
            return key == Key.LeftShift || key == Key.RightShift || key == Key.LeftControl;
        }
    }
}
