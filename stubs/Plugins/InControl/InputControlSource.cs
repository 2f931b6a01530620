// Stand-in for InControl's input sources: a joystick axis or button by index.
namespace InControl
{
    public class InputControlSource
    {
        public InputControlSource(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }
}
