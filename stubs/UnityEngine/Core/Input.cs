// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and KeyCode: nothing is ever pressed; touches only as a test sets them.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        C = 99
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        // Test hook: the touches of the next frames (none by default; EngineLoop.Reset clears it).
        public static Touch[] TestTouches { get; set; }

        public static Touch[] touches { get { return TestTouches ?? new Touch[0]; } }

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        public static bool GetKey(KeyCode key) { return false; }

        public static bool GetKeyDown(KeyCode key) { return false; }

        public static bool GetMouseButton(int button) { return false; }

        public static bool GetMouseButtonDown(int button) { return false; }

        public static float GetAxis(string axisName) { return 0f; }

        public static bool GetButtonDown(string buttonName) { return false; }
    }
}
