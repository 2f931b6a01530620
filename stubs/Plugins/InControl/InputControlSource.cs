// Stand-in for InControl's input sources: a joystick axis or button by index.
namespace InControl
{
    public class InputControlSource
    {
        public InputControlSource(bool isButton, int index)
        {
            IsButton = isButton;
            Index = index;
        }

        public bool IsButton { get; private set; }

        public int Index { get; private set; }
    }
}
