// Stand-in for InControl's KeyboardAndMouseProfile: the "Keyboard/Mouse" device.
namespace InControl
{
    public class KeyboardAndMouseProfile : UnityInputDeviceProfile
    {
        public KeyboardAndMouseProfile()
        {
            Name = "Keyboard/Mouse";
            Meta = string.Empty;
            Sensitivity = 1.0f;
        }
    }
}
