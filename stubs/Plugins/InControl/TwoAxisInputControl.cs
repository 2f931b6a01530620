// Stand-in for InControl's TwoAxisInputControl: a stick or D-pad whose vector a test sets with SetVector; it applies at the next InputManager.Update.
using UnityEngine;

namespace InControl
{
    public class TwoAxisInputControl
    {
        private Vector2 nextVector;

        public Vector2 Vector { get; private set; }

        // Test hook.
        public void SetVector(Vector2 value)
        {
            nextVector = value;
        }

        internal bool Commit()
        {
            bool changed = !Vector.Equals(nextVector);
            Vector = nextVector;
            return changed;
        }

        public static implicit operator Vector2(TwoAxisInputControl control)
        {
            return control.Vector;
        }
    }
}
