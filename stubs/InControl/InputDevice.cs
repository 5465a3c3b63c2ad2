// Stand-in for InControl's InputDevice, a game controller (InControl not available here).
using System.Collections.Generic;

namespace InControl
{
    /// <summary>
    /// A controller. None is plugged in here: a test makes one and attaches it with InputManager.AttachDevice.
    /// InputDevice.Null ("None") stands for no controller.
    /// </summary>
    public class InputDevice
    {
        /// <summary>The device used when none is attached: no controls, records vibration only.</summary>
        public static readonly InputDevice Null = new InputDevice("None");

        private readonly Dictionary<InputControlType, float> controls = new Dictionary<InputControlType, float>();

        public InputDevice(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal bool IsNull
        {
            get { return ReferenceEquals(this, Null); }
        }

        /// <summary>The last vibration intensity asked for (0 after StopVibration). Not InControl API.</summary>
        public float VibrationIntensity { get; private set; }

        public void Vibrate(float intensity)
        {
            VibrationIntensity = intensity;
        }

        public void StopVibration()
        {
            VibrationIntensity = 0f;
        }

        /// <summary>How far a control is pressed, 0..1. Not InControl API.</summary>
        public float GetControlState(InputControlType control)
        {
            float value;
            return controls.TryGetValue(control, out value) ? value : 0f;
        }

        /// <summary>Releases every control and stops vibrating.</summary>
        internal void ClearState()
        {
            controls.Clear();
            VibrationIntensity = 0f;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
