// Stand-in for InControl's InputManager: holds the attached devices; the active one is the last attached or the last with new input.
using System.Collections.Generic;

namespace InControl
{
    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static InputDevice activeDevice;

        public static InputDevice ActiveDevice
        {
            get { return activeDevice ?? InputDevice.Null; }
        }

        public static void AttachDevice(InputDevice device)
        {
            devices.Add(device);
            activeDevice = device;
        }

        // Applies the states set on the controls since the last update (InControlManager calls it every frame).
        public static void Update()
        {
            foreach (InputDevice device in devices)
            {
                if (device.Commit())
                {
                    activeDevice = device;
                }
            }
        }

        internal static void Reset()
        {
            devices.Clear();
            activeDevice = null;
        }
    }
}
