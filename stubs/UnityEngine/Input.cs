// Stand-in for the Unity engine: input state, set by the host (there are no devices here).
// A key's Down/Up state holds for the first frame the loop runs after the host changed it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_DownFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> s_UpFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        /// <summary>Host: the mouse position in screen pixels.</summary>
        public static Vector3 mousePosition { get; set; }

        static Vector2 s_Scroll;
        static int s_ScrollFrame;

        /// <summary>Host sets the wheel movement; it is read during the next frame only.</summary>
        public static Vector2 mouseScrollDelta
        {
            get => Time.frameCount == s_ScrollFrame + 1 ? s_Scroll : Vector2.zero;
            set
            {
                s_Scroll = value;
                s_ScrollFrame = Time.frameCount;
            }
        }

        /// <summary>Host: presses (true) or releases (false) a key or a mouse button (KeyCode.Mouse0..).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down ? s_Held.Add(key) : s_Held.Remove(key))
                (down ? s_DownFrame : s_UpFrame)[key] = Time.frameCount;
        }

        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        /// <summary>Host: the value of a named axis; a virtual button of that name is held while it is not 0.</summary>
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        static Input() => EngineLoop.OnReset += Reset;

        static void Reset()
        {
            s_Held.Clear();
            s_DownFrame.Clear();
            s_UpFrame.Clear();
            s_Axes.Clear();
            mousePosition = Vector3.zero;
            s_Scroll = Vector2.zero;
        }

        static bool ThisFrame(Dictionary<KeyCode, int> frames, KeyCode key) =>
            frames.TryGetValue(key, out int f) && Time.frameCount == f + 1;

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => ThisFrame(s_DownFrame, key);
        public static bool GetKeyUp(KeyCode key) => ThisFrame(s_UpFrame, key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0f;
    }
}
