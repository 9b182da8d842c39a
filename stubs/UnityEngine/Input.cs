// Stand-in for Unity's legacy UnityEngine.Input and KeyCode: there is no keyboard or mouse, so Input reports no
// key, no button, no axis and the pointer at (0,0) unless a test sets them with the stand-in-only Set* methods.
// A press or release counts as "Down"/"Up" until the engine loop's Tick of the next frame (so the Update and
// coroutines of that frame see it once); held keys and buttons, the pointer, the scroll delta and the axes stay
// as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A = 97,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        Q = 113,
        S = 115,
        U = 117,
        W = 119,
        F2 = 283,
        LeftShift = 304,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> _buttons = new HashSet<int>();
        private static readonly HashSet<int> _buttonsDown = new HashSet<int>();
        private static readonly HashSet<int> _buttonsUp = new HashSet<int>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        static Input()
        {
            EngineLoop.Tick += EndOfInputFrame;
            EngineLoop.Resetting += Clear;
        }

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetKey(KeyCode key) => _keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        // 0 left, 1 right, 2 middle.
        public static bool GetMouseButton(int button) => _buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => _buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => _buttonsUp.Contains(button);

        // An axis by its Input Manager name ("Mouse ScrollWheel", ...); 0 unless set.
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out float value) ? value : 0f;

        // ---- stand-in only: what a test presses, moves or scrolls ----

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && _keys.Add(key)) _keysDown.Add(key);
            if (!pressed) _keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && _buttons.Add(button)) _buttonsDown.Add(button);
            if (!pressed && _buttons.Remove(button)) _buttonsUp.Add(button);
        }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetMouseScrollDelta(Vector2 delta) { mouseScrollDelta = delta; }
        public static void SetAxis(string axisName, float value) { _axes[axisName] = value; }

        private static void EndOfInputFrame()
        {
            _keysDown.Clear();
            _buttonsDown.Clear();
            _buttonsUp.Clear();
        }

        private static void Clear()
        {
            _keys.Clear();
            _buttons.Clear();
            _axes.Clear();
            EndOfInputFrame();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }
    }
}
