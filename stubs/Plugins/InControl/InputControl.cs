// Stand-in for InControl's InputControl: a button whose state a test sets with SetPressed; it applies at the next InputManager.Update.
namespace InControl
{
    public class InputControl
    {
        private bool nextPressed;
        private bool lastPressed;

        public bool IsPressed { get; private set; }

        public bool WasReleased
        {
            get { return !IsPressed && lastPressed; }
        }

        public float Value
        {
            get { return IsPressed ? 1f : 0f; }
        }

        // Test hook.
        public void SetPressed(bool pressed)
        {
            nextPressed = pressed;
        }

        internal bool Commit()
        {
            lastPressed = IsPressed;
            IsPressed = nextPressed;
            return IsPressed != lastPressed;
        }
    }
}
