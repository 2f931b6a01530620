/*
 * Builds a fallback input profile for an unrecognised joystick that maps its first 20 analog axes
 * and 20 buttons one-to-one onto generic controls, and reports itself as not known.
 */
namespace InControl
{
	public class UnityUnknownDeviceProfile : UnityInputDeviceProfile
	{
		public UnityUnknownDeviceProfile( string joystickName )
		{
			Name = "Unknown Device";

			if (joystickName != string.Empty)
			{
				Name += " (" + joystickName + ")";
			}

			Meta = string.Empty;

			Sensitivity = 1.0f;
			LowerDeadZone = 0.2f;

			SupportedPlatforms = null;
			JoystickNames = new string[]
			{
				joystickName
			};

			AnalogMappings = new InputControlMapping[20];
			for (var i = 0; i < 20; i++)
			{
				// Target is found by offset, so Analog0 through Analog19 must be consecutive in
				// InputControlType; e.g. i = 3 gives Analog0 + 3.
				AnalogMappings[i] = new InputControlMapping
				{
					Handle = "Analog " + i,
					Source = Analog( i ),
					Target = (InputControlType)((int)InputControlType.Analog0 + i)
				};
			}

			ButtonMappings = new InputControlMapping[20];
			for (var i = 0; i < 20; i++)
			{
				ButtonMappings[i] = new InputControlMapping
				{
					Handle = "Button " + i,
					Source = Button( i ),
					Target = (InputControlType)((int)InputControlType.Button0 + i)
				};
			}
		}


		public override bool IsKnown
		{
			get { return false; }
		}
	}
}
