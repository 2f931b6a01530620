// Stand-in for InControl's UnityInputDevice: a device named after its profile.
namespace InControl
{
    public class UnityInputDevice : InputDevice
    {
        public UnityInputDevice(UnityInputDeviceProfile profile)
            : base(profile.Name)
        {
            Profile = profile;
        }

        public UnityInputDeviceProfile Profile { get; private set; }
    }
}
