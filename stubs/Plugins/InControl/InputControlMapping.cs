// Stand-in for InControl's InputControlMapping.
namespace InControl
{
    /// <summary>
    /// Keeps only the handle, source and target; InControl's mapping also has scale, invert and
    /// range settings.
    /// </summary>
    public class InputControlMapping
    {
        public string Handle;
        public InputControlSource Source;
        public InputControlType Target;
    }
}
