// Stand-in for Unity's legacy input: the host sets buttons, axes, the mouse and the cursor, as a device would.
// A button pressed or released between frames reads as down or up during the next frame only.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }
    public enum IMECompositionMode { Auto, On, Off }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Input
    {
        private static readonly System.Collections.Generic.Dictionary<string, (bool held, int downFrame, int upFrame)> buttons = new();
        private static readonly System.Collections.Generic.Dictionary<string, float> axes = new();
        private static Vector2 scroll;
        private static int scrollFrame = -1;

        /// Host: presses or releases a virtual button.
        public static void SetButton(string buttonName, bool held)
        {
            buttons.TryGetValue(buttonName, out var b);
            if (b.held == held) return;
            buttons[buttonName] = held ? (true, Time.frameCount + 1, b.upFrame) : (false, b.downFrame, Time.frameCount + 1);
        }

        /// Host: sets an axis value, held until changed.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// Host: scrolls the mouse wheel for the next frame.
        public static void Scroll(Vector2 delta)
        {
            scroll = delta;
            scrollFrame = Time.frameCount + 1;
        }

        public static bool GetButton(string buttonName) => buttons.TryGetValue(buttonName, out var b) && b.held;
        public static bool GetButtonDown(string buttonName) => buttons.TryGetValue(buttonName, out var b) && b.downFrame == Time.frameCount;
        public static bool GetButtonUp(string buttonName) => buttons.TryGetValue(buttonName, out var b) && b.upFrame == Time.frameCount;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static bool mousePresent { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta => scrollFrame == Time.frameCount ? scroll : Vector2.zero;
        public static string compositionString => "";
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static Vector2 compositionCursorPos { get; set; }

        internal static void Reset()
        {
            buttons.Clear();
            axes.Clear();
            scrollFrame = -1;
            mousePresent = true;
            mousePosition = Vector3.zero;
            Cursor.lockState = CursorLockMode.None;
        }
    }
}
