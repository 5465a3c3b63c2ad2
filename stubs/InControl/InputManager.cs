// Stand-in for InControl's InputManager and its per-frame update (InControl not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// The attached controllers and the active one, with their events. No controller is attached unless a test
    /// calls AttachDevice. It also updates every live PlayerActionSet once a frame, from an "[InControl]" object
    /// made (kept across scene loads) when the first set is created. Engine.WorldReset detaches all devices,
    /// drops the event handlers and forgets the sets.
    /// </summary>
    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static readonly List<WeakReference<PlayerActionSet>> sets = new List<WeakReference<PlayerActionSet>>();
        private static InputDevice activeDevice = InputDevice.Null;
        private static InControlRunner runner;

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
        public static event Action<InputDevice> OnActiveDeviceChanged;

        static InputManager()
        {
            Engine.WorldReset += Clear;
        }

        private static void Clear()
        {
            OnDeviceAttached = null;
            OnDeviceDetached = null;
            OnActiveDeviceChanged = null;
            foreach (InputDevice device in devices)
            {
                device.ClearState();
            }
            devices.Clear();
            activeDevice = InputDevice.Null;
            InputDevice.Null.ClearState();
            sets.Clear();
            runner = null;
        }

        /// <summary>The controller last used, or InputDevice.Null ("None") when none is attached.</summary>
        public static InputDevice ActiveDevice
        {
            get { return activeDevice; }
        }

        /// <summary>
        /// Test hook (not InControl API): plugs a controller in. Raises OnDeviceAttached; the first one attached
        /// also becomes the active device (OnActiveDeviceChanged).
        /// </summary>
        public static void AttachDevice(InputDevice device)
        {
            if (device == null || device.IsNull || devices.Contains(device))
            {
                return;
            }
            devices.Add(device);
            OnDeviceAttached?.Invoke(device);
            if (activeDevice.IsNull)
            {
                SetActiveDevice(device);
            }
        }

        /// <summary>
        /// Test hook (not InControl API): unplugs a controller. Raises OnDeviceDetached; if it was active, the
        /// last one still attached (or InputDevice.Null) becomes active.
        /// </summary>
        public static void DetachDevice(InputDevice device)
        {
            if (device == null || !devices.Remove(device))
            {
                return;
            }
            OnDeviceDetached?.Invoke(device);
            if (ReferenceEquals(activeDevice, device))
            {
                SetActiveDevice(devices.Count > 0 ? devices[devices.Count - 1] : InputDevice.Null);
            }
        }

        private static void SetActiveDevice(InputDevice device)
        {
            if (ReferenceEquals(activeDevice, device))
            {
                return;
            }
            activeDevice = device;
            OnActiveDeviceChanged?.Invoke(device);
        }

        internal static void RegisterSet(PlayerActionSet set)
        {
            sets.Add(new WeakReference<PlayerActionSet>(set));
            if (runner == null)
            {
                GameObject go = new GameObject("[InControl]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<InControlRunner>();
            }
        }

        internal static void UnregisterSet(PlayerActionSet set)
        {
            sets.RemoveAll(reference => reference.TryGetTarget(out PlayerActionSet target) && target == set);
        }

        /// <summary>Brings every live action set up to this frame.</summary>
        internal static void UpdateSets()
        {
            for (int i = sets.Count - 1; i >= 0; i--)
            {
                PlayerActionSet set;
                if (!sets[i].TryGetTarget(out set))
                {
                    sets.RemoveAt(i);
                }
            }
            foreach (WeakReference<PlayerActionSet> reference in sets.ToArray())
            {
                PlayerActionSet set;
                if (reference.TryGetTarget(out set))
                {
                    set.Sync();
                }
            }
        }
    }

    /// <summary>The "[InControl]" object's component: updates the action sets each frame.</summary>
    internal sealed class InControlRunner : MonoBehaviour
    {
        private void Update()
        {
            InputManager.UpdateSets();
        }
    }
}
