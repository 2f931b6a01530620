// Stand-in for InControl's UnityInputDeviceProfile: plain values describing a joystick's mappings.
namespace InControl
{
    public class UnityInputDeviceProfile
    {
        public string Name { get; protected set; }

        public string Meta { get; protected set; }

        public float Sensitivity { get; protected set; }

        public float LowerDeadZone { get; protected set; }

        public string[] SupportedPlatforms { get; protected set; }

        public string[] JoystickNames { get; protected set; }

        public InputControlMapping[] AnalogMappings { get; protected set; }

        public InputControlMapping[] ButtonMappings { get; protected set; }

        public virtual bool IsKnown
        {
            get { return true; }
        }

        protected static InputControlSource Analog(int index)
        {
            return new InputControlSource(index);
        }

        /// <summary>
        /// Same source kind as Analog here; InControl gives buttons and analogs distinct source
        /// types.
        /// </summary>
        protected static InputControlSource Button(int index)
        {
            return new InputControlSource(index);
        }
    }
}
