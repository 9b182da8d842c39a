// Stand-in for Unity's Input System actions (UnityEngine.InputSystem: InputAction with its CallbackContext,
// InputBinding): no device is read. An action keeps its bindings (with overrides) and raises
// started/performed/canceled when a test or a run performs it with Perform (stand-in only) while it is enabled.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string action { get; set; }

        public string effectivePath => !string.IsNullOrEmpty(overridePath) ? overridePath : path;

        // The control's name from the effective path ("<Keyboard>/space" shows "Space", "<Keyboard>/e" shows "E").
        public string ToDisplayString()
        {
            string p = effectivePath;
            if (string.IsNullOrEmpty(p)) return "";
            int slash = p.LastIndexOf('/');
            string control = slash >= 0 ? p.Substring(slash + 1) : p;
            if (control.Length == 0) return "";
            return control.Length == 1 ? control.ToUpperInvariant() : char.ToUpperInvariant(control[0]) + control.Substring(1);
        }

        public override string ToString() => effectivePath ?? "";
    }

    public class InputAction
    {
        internal readonly List<InputBinding> BindingList = new List<InputBinding>();
        private object _value;

        internal InputAction(string name, Guid id)
        {
            this.name = name;
            this.id = id;
        }

        public string name { get; }
        public Guid id { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }

        public IReadOnlyList<InputBinding> bindings => BindingList;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() { enabled = true; }

        public void Disable() { enabled = false; }

        // The value of the last Perform (the default before any).
        public TValue ReadValue<TValue>() where TValue : struct
        {
            return _value is TValue value ? value : default;
        }

        // Stand-in only: a press and release of the action's control, as a device would give it: started,
        // performed, then canceled. Nothing happens while the action is disabled.
        public void Perform()
        {
            if (!enabled) return;
            var context = new CallbackContext(this);
            started?.Invoke(context);
            performed?.Invoke(context);
            canceled?.Invoke(context);
        }

        // Stand-in only: performs the action with a value that ReadValue then gives.
        public void Perform<TValue>(TValue value) where TValue : struct
        {
            if (!enabled) return;
            _value = value;
            Perform();
        }

        public override string ToString() => actionMap != null ? actionMap.name + "/" + name : name;

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }
        }
    }
}
