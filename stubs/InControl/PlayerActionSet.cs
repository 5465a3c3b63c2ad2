// Stand-in for InControl's PlayerActionSet (InControl not available here).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// A group of actions made with CreatePlayerAction. It brings its actions up to date once a frame: on the
    /// first read in that frame, or from InputManager's per-frame update, whichever comes first. It also runs
    /// binding listening, saves and loads the bindings as text, and resets them to the defaults.
    /// </summary>
    public abstract class PlayerActionSet
    {
        private const string SaveHeader = "InControl bindings v1";

        private readonly List<PlayerAction> actions = new List<PlayerAction>();
        private readonly HashSet<InputControlType> deviceHeldLastFrame = new HashSet<InputControlType>();
        private int updatedFrame = -1;
        private PlayerAction listeningAction;
        private int listenStartFrame;

        protected PlayerActionSet()
        {
            ListenOptions = new BindingListenOptions();
            LastInputType = BindingSourceType.None;
            InputManager.RegisterSet(this);
        }

        public BindingListenOptions ListenOptions { get; set; }

        /// <summary>The kind of input that last pressed one of this set's bindings (None before any).</summary>
        public BindingSourceType LastInputType { get; private set; }

        /// <summary>The active controller, or InputDevice.Null ("None").</summary>
        public InputDevice ActiveDevice
        {
            get { return InputManager.ActiveDevice; }
        }

        public bool IsListeningForBinding
        {
            get { return listeningAction != null; }
        }

        /// <summary>Takes the set out of InputManager's per-frame update.</summary>
        public void Destroy()
        {
            InputManager.UnregisterSet(this);
        }

        protected PlayerAction CreatePlayerAction(string name)
        {
            return new PlayerAction(name, this);
        }

        internal void AddAction(PlayerAction action)
        {
            actions.Add(action);
        }

        // ---- per-frame update ----

        internal void Sync()
        {
            if (updatedFrame == Time.frameCount)
            {
                return;
            }
            updatedFrame = Time.frameCount;

            foreach (PlayerAction action in actions)
            {
                BindingSource pressed = action.UpdateState();
                if (pressed != null)
                {
                    LastInputType = pressed.BindingSourceType;
                }
            }

            if (listeningAction != null && Time.frameCount != listenStartFrame)
            {
                BindingSource found = DetectInput();
                if (found != null)
                {
                    OnInputFound(listeningAction, found);
                }
            }

            deviceHeldLastFrame.Clear();
            InputDevice device = InputManager.ActiveDevice;
            foreach (InputControlType control in Enum.GetValues(typeof(InputControlType)))
            {
                if (device.GetControlState(control) >= PlayerAction.PressThreshold)
                {
                    deviceHeldLastFrame.Add(control);
                }
            }
        }

        // ---- listening ----

        internal void StartListening(PlayerAction action)
        {
            Sync();
            listeningAction = action;
            listenStartFrame = Time.frameCount;
        }

        internal void StopListening(PlayerAction action)
        {
            if (listeningAction == action)
            {
                listeningAction = null;
            }
        }

        /// <summary>An input pressed this frame: a key (with held modifiers), a mouse button, or a controller control.</summary>
        private BindingSource DetectInput()
        {
            BindingListenOptions options = ListenOptions;
            foreach (Key key in KeyMap.Keys)
            {
                KeyCode code;
                KeyMap.TryGetKeyCode(key, out code);
                if (!Input.GetKeyDown(code))
                {
                    continue;
                }
                if (KeyMap.IsModifier(key))
                {
                    if (options.IncludeModifiersAsFirstClassKeys)
                    {
                        return new KeyBindingSource(key);
                    }
                    continue;
                }
                if (options.IncludeModifiersAsFirstClassKeys)
                {
                    return new KeyBindingSource(key);
                }
                List<Key> combo = new List<Key>();
                foreach (Key modifier in KeyMap.Keys)
                {
                    KeyCode modifierCode;
                    if (KeyMap.IsModifier(modifier) && KeyMap.TryGetKeyCode(modifier, out modifierCode) && Input.GetKey(modifierCode))
                    {
                        combo.Add(modifier);
                    }
                }
                combo.Add(key);
                return new KeyBindingSource(combo.ToArray());
            }
            if (options.IncludeMouseButtons)
            {
                foreach (Mouse button in new[] { Mouse.LeftButton, Mouse.RightButton, Mouse.MiddleButton })
                {
                    KeyCode code;
                    if (KeyMap.TryGetKeyCode(button, out code) && Input.GetKeyDown(code))
                    {
                        return new MouseBindingSource(button);
                    }
                }
            }
            InputDevice device = InputManager.ActiveDevice;
            foreach (InputControlType control in Enum.GetValues(typeof(InputControlType)))
            {
                if (device.GetControlState(control) >= PlayerAction.PressThreshold && !deviceHeldLastFrame.Contains(control))
                {
                    return new DeviceBindingSource(control);
                }
            }
            return null;
        }

        private void OnInputFound(PlayerAction action, BindingSource binding)
        {
            BindingListenOptions options = ListenOptions;
            if (options.OnBindingFound != null && !options.OnBindingFound(action, binding))
            {
                return;
            }
            if (action.HasBinding(binding))
            {
                options.OnBindingRejected?.Invoke(action, binding, BindingSourceRejectionType.DuplicateBindingOnAction);
                return;
            }
            if (options.UnsetDuplicateBindingsOnSet)
            {
                foreach (PlayerAction other in actions)
                {
                    if (other != action)
                    {
                        other.RemoveBinding(binding);
                    }
                }
            }
            action.AddListenedBinding(binding, options.MaxAllowedBindings);
            listeningAction = null;
            options.OnBindingAdded?.Invoke(action, binding);
        }

        // ---- save, load, reset ----

        /// <summary>
        /// Every action's bindings as plain text: a header line, then per action "action NAME" followed by
        /// "key A", "key LeftShift+M", "mouse LeftButton" or "device DPadLeft" lines.
        /// </summary>
        public string Save()
        {
            // This builds plain text lines under a fixed header. InControl's own Save writes
            // binary data encoded as Base64. A string from it fails Load's header check here, so
            // it is ignored.
            StringBuilder text = new StringBuilder();
            text.Append(SaveHeader).Append('\n');
            foreach (PlayerAction action in actions)
            {
                text.Append("action ").Append(action.Name).Append('\n');
                foreach (BindingSource binding in action.Bindings)
                {
                    if (binding is KeyBindingSource key)
                    {
                        text.Append("key ").Append(string.Join("+", key.Keys)).Append('\n');
                    }
                    else if (binding is MouseBindingSource mouse)
                    {
                        text.Append("mouse ").Append(mouse.Control).Append('\n');
                    }
                    else if (binding is DeviceBindingSource device)
                    {
                        text.Append("device ").Append(device.Control).Append('\n');
                    }
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Restores bindings from Save()'s text. Each action listed gets exactly the bindings listed under it;
        /// actions not listed keep theirs. Null, empty or foreign text changes nothing; unreadable lines are skipped.
        /// </summary>
        public void Load(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            string[] lines = data.Replace("\r", "").Split('\n');
            if (lines.Length == 0 || lines[0] != SaveHeader)
            {
                return;
            }
            PlayerAction current = null;
            List<BindingSource> found = null;
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.StartsWith("action "))
                {
                    if (current != null)
                    {
                        current.SetBindings(found);
                    }
                    string name = line.Substring("action ".Length);
                    current = actions.Find(a => a.Name == name);
                    found = new List<BindingSource>();
                    continue;
                }
                if (current == null)
                {
                    continue;
                }
                BindingSource binding = ParseBinding(line);
                if (binding != null)
                {
                    found.Add(binding);
                }
            }
            if (current != null)
            {
                current.SetBindings(found);
            }
        }

        private static BindingSource ParseBinding(string line)
        {
            int space = line.IndexOf(' ');
            if (space < 0)
            {
                return null;
            }
            string kind = line.Substring(0, space);
            string value = line.Substring(space + 1).Trim();
            switch (kind)
            {
                case "key":
                    {
                        List<Key> keys = new List<Key>();
                        foreach (string part in value.Split('+'))
                        {
                            Key key;
                            if (!TryParseName(part.Trim(), out key) || key == Key.None)
                            {
                                return null;
                            }
                            keys.Add(key);
                        }
                        return new KeyBindingSource(keys.ToArray());
                    }
                case "mouse":
                    {
                        Mouse button;
                        return TryParseName(value, out button) && button != Mouse.None ? new MouseBindingSource(button) : null;
                    }
                case "device":
                    {
                        InputControlType control;
                        return TryParseName(value, out control) && control != InputControlType.None ? new DeviceBindingSource(control) : null;
                    }
                default:
                    return null;
            }
        }

        /// <summary>An enum value by its exact name (numbers are not names).</summary>
        private static bool TryParseName<T>(string name, out T value) where T : struct, Enum
        {
            value = default(T);
            return name.Length > 0 && !char.IsDigit(name[0]) && name[0] != '-'
                && Enum.TryParse(name, false, out value) && Enum.IsDefined(typeof(T), value);
        }

        /// <summary>Gives every action back its default bindings.</summary>
        public void Reset()
        {
            foreach (PlayerAction action in actions)
            {
                action.ResetBindings();
            }
        }
    }
}
