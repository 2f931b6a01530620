// Stand-in for InControl's InputDevice: the controls the game reads, driven by tests through their Set... methods.
namespace InControl
{
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        /// <summary>
        /// Builds only four action buttons, the d-pad and the left stick; an InControl device also
        /// has the right stick, bumpers, triggers and more.
        /// </summary>
        public InputDevice(string name)
        {
            Name = name;
            Action1 = new InputControl();
            Action2 = new InputControl();
            Action3 = new InputControl();
            Action4 = new InputControl();
            DPad = new TwoAxisInputControl();
            LeftStick = new TwoAxisInputControl();
        }

        public string Name { get; protected set; }

        public InputControl Action1 { get; private set; }

        public InputControl Action2 { get; private set; }

        public InputControl Action3 { get; private set; }

        public InputControl Action4 { get; private set; }

        public TwoAxisInputControl DPad { get; private set; }

        public TwoAxisInputControl LeftStick { get; private set; }

        // Applies the pending states; true when any control changed.
        internal bool Commit()
        {
            bool changed = Action1.Commit();
            changed |= Action2.Commit();
            changed |= Action3.Commit();
            changed |= Action4.Commit();
            changed |= DPad.Commit();
            changed |= LeftStick.Commit();
            return changed;
        }
    }
}
