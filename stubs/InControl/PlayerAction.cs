// Stand-in for InControl's PlayerAction (InControl not available here).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    /// <summary>
    /// One game action and the inputs bound to it, read from the engine's keyboard and the active controller
    /// once a frame (when its set is first touched in that frame). Used as a bool it is IsPressed.
    /// </summary>
    public class PlayerAction
    {
        /// <summary>A binding's Value from which it counts as pressed.</summary>
        internal const float PressThreshold = 0.5f;

        private readonly List<BindingSource> defaultBindings = new List<BindingSource>();
        private readonly List<BindingSource> bindings = new List<BindingSource>();
        private readonly ReadOnlyCollection<BindingSource> bindingsView;
        private readonly HashSet<BindingSource> heldLastFrame = new HashSet<BindingSource>(ReferenceEqualityComparer.Instance);
        private float value;
        private bool state;
        private bool lastState;

        public PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            bindingsView = new ReadOnlyCollection<BindingSource>(bindings);
            owner.AddAction(this);
        }

        public string Name { get; private set; }

        public PlayerActionSet Owner { get; private set; }

        /// <summary>The current bindings, oldest first.</summary>
        public ReadOnlyCollection<BindingSource> Bindings
        {
            get { return bindingsView; }
        }

        public bool IsPressed
        {
            get
            {
                Owner.Sync();
                return state;
            }
        }

        /// <summary>Pressed this frame and not the frame before.</summary>
        public bool WasPressed
        {
            get
            {
                Owner.Sync();
                return state && !lastState;
            }
        }

        /// <summary>Released this frame after being pressed the frame before.</summary>
        public bool WasReleased
        {
            get
            {
                Owner.Sync();
                return !state && lastState;
            }
        }

        /// <summary>0..1: the most any binding is pressed (a key or button is 0 or 1).</summary>
        public float Value
        {
            get
            {
                Owner.Sync();
                return value;
            }
        }

        public static implicit operator bool(PlayerAction action)
        {
            return !(action is null) && action.IsPressed;
        }

        /// <summary>Adds a key (several keys: a combination held together) to the defaults and the bindings.</summary>
        public void AddDefaultBinding(params Key[] keys)
        {
            AddDefault(new KeyBindingSource(keys));
        }

        public void AddDefaultBinding(Mouse control)
        {
            AddDefault(new MouseBindingSource(control));
        }

        /// <summary>Adds each controller control as its own default binding.</summary>
        public void AddDefaultBinding(params InputControlType[] controls)
        {
            foreach (InputControlType control in controls)
            {
                AddDefault(new DeviceBindingSource(control));
            }
        }

        /// <summary>The next input pressed (from the next frame on) becomes a binding, as the set's ListenOptions say.</summary>
        public void ListenForBinding()
        {
            Owner.StartListening(this);
        }

        public void StopListeningForBinding()
        {
            Owner.StopListening(this);
        }

        private void AddDefault(BindingSource binding)
        {
            if (!defaultBindings.Contains(binding))
            {
                defaultBindings.Add(binding);
            }
            if (!bindings.Contains(binding))
            {
                bindings.Add(binding);
            }
        }

        internal bool HasBinding(BindingSource binding)
        {
            return bindings.Contains(binding);
        }

        internal void RemoveBinding(BindingSource binding)
        {
            bindings.RemoveAll(b => b == binding);
        }

        /// <summary>Adds a binding found by listening, first dropping the oldest ones past maxAllowed (0 = no limit).</summary>
        internal void AddListenedBinding(BindingSource binding, uint maxAllowed)
        {
            if (maxAllowed > 0)
            {
                while (bindings.Count >= maxAllowed)
                {
                    bindings.RemoveAt(0);
                }
            }
            bindings.Add(binding);
        }

        internal void SetBindings(IEnumerable<BindingSource> newBindings)
        {
            bindings.Clear();
            foreach (BindingSource binding in newBindings)
            {
                if (!bindings.Contains(binding))
                {
                    bindings.Add(binding);
                }
            }
        }

        internal void ResetBindings()
        {
            SetBindings(defaultBindings);
        }

        /// <summary>Reads the bindings for this frame; returns a binding that was pressed this frame, if any.</summary>
        internal BindingSource UpdateState()
        {
            lastState = state;
            value = 0f;
            BindingSource newlyPressed = null;
            List<BindingSource> held = new List<BindingSource>();
            foreach (BindingSource binding in bindings)
            {
                float v = binding.GetValue();
                if (v > value)
                {
                    value = v;
                }
                if (v >= PressThreshold)
                {
                    held.Add(binding);
                    if (newlyPressed == null && !heldLastFrame.Contains(binding))
                    {
                        newlyPressed = binding;
                    }
                }
            }
            heldLastFrame.Clear();
            foreach (BindingSource binding in held)
            {
                heldLastFrame.Add(binding);
            }
            state = value >= PressThreshold;
            return newlyPressed;
        }
    }
}
