// Stand-in for Unity's Input System rebinding (UnityEngine.InputSystem.InputActionRebindingExtensions): binding
// overrides set, removed, and saved and loaded as JSON for real. An interactive rebind waits for a control that no
// device will give: a test or a run finishes it with RebindingOperation.Complete(controlPath) (stand-in only) on
// RebindingOperation.Pending (stand-in only), or cancels it with Cancel.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            var list = action.BindingList;
            for (int i = 0; i < list.Count; i++)
            {
                var binding = list[i];
                binding.overridePath = null;
                list[i] = binding;
            }
        }

        public static void RemoveAllBindingOverrides(this InputActionAsset asset)
        {
            foreach (var action in asset) action.RemoveAllBindingOverrides();
        }

        // {"bindings":[{"action":"Map/Action","id":"...","path":"<override>","interactions":"","processors":""}]}
        public static string SaveBindingOverridesAsJson(this InputActionAsset asset)
        {
            var overrides = new JArray();
            foreach (var action in asset)
            {
                foreach (var binding in action.bindings)
                {
                    if (binding.overridePath == null) continue;
                    // The interactions and processors are always written empty here. Unity saves a
                    // binding's override interactions and processors alongside its override path.
                    overrides.Add(new JObject
                    {
                        ["action"] = action.ToString(),
                        ["id"] = binding.id.ToString(),
                        ["path"] = binding.overridePath,
                        ["interactions"] = "",
                        ["processors"] = ""
                    });
                }
            }
            return new JObject { ["bindings"] = overrides }.ToString(Formatting.None);
        }

        // Each override goes to the binding with its id, else to the first binding of its action.
        public static void LoadBindingOverridesFromJson(this InputActionAsset asset, string json, bool removeExisting = true)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            if (removeExisting) asset.RemoveAllBindingOverrides();
            if (string.IsNullOrEmpty(json)) return;
            var overrides = JObject.Parse(json)["bindings"] as JArray;
            if (overrides == null) return;
            foreach (JObject item in overrides)
            {
                string path = (string)item["path"];
                Guid.TryParse((string)item["id"], out var id);
                if (!ApplyById(asset, id, path))
                {
                    var action = asset.FindAction((string)item["action"] ?? "");
                    if (action != null && action.BindingList.Count > 0) SetOverride(action, 0, path);
                }
            }
        }

        private static bool ApplyById(InputActionAsset asset, Guid id, string path)
        {
            if (id == Guid.Empty) return false;
            foreach (var action in asset)
            {
                for (int i = 0; i < action.BindingList.Count; i++)
                {
                    if (action.BindingList[i].id != id) continue;
                    SetOverride(action, i, path);
                    return true;
                }
            }
            return false;
        }

        internal static void SetOverride(InputAction action, int bindingIndex, string path)
        {
            var binding = action.BindingList[bindingIndex];
            binding.overridePath = path;
            action.BindingList[bindingIndex] = binding;
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            return new RebindingOperation(action, bindingIndex < 0 ? 0 : bindingIndex);
        }

        public sealed class RebindingOperation : IDisposable
        {
            private readonly List<string> _excluded = new List<string>();
            private readonly int _bindingIndex;
            private Action<RebindingOperation> _onComplete;
            private Action<RebindingOperation> _onCancel;

            static RebindingOperation()
            {
                EngineLoop.Resetting += () => Pending = null;
            }

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                this.action = action;
                _bindingIndex = bindingIndex;
            }

            // Stand-in only: the rebind that has started and waits for a control (the last one started).
            public static RebindingOperation Pending { get; private set; }

            public InputAction action { get; }
            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }

            public RebindingOperation WithControlsExcluding(string path)
            {
                _excluded.Add(path);
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                _onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                _onCancel = callback;
                return this;
            }

            // The action must be disabled, as in Unity.
            public RebindingOperation Start()
            {
                if (action.enabled)
                    throw new InvalidOperationException($"Cannot rebind action '{action}' while it is enabled");
                if (_bindingIndex >= action.BindingList.Count)
                    throw new ArgumentOutOfRangeException("bindingIndex", $"Action '{action}' has no binding {_bindingIndex}");
                started = true;
                Pending = this;
                return this;
            }

            // Stand-in only: the control at controlPath was actuated. An excluded control is ignored (returns
            // false) and the rebind goes on waiting; otherwise the binding's override becomes controlPath and
            // OnComplete runs.
            public bool Complete(string controlPath)
            {
                if (!started || completed || canceled) return false;
                foreach (var pattern in _excluded)
                    if (PathMatches(pattern, controlPath)) return false;
                InputActionRebindingExtensions.SetOverride(action, _bindingIndex, controlPath);
                completed = true;
                if (Pending == this) Pending = null;
                _onComplete?.Invoke(this);
                return true;
            }

            public void Dispose()
            {
                if (Pending == this) Pending = null;
            }

            // Segment by segment, case-insensitive; "*" matches any segment.
            private static bool PathMatches(string pattern, string path)
            {
                // Layout names are compared as plain text here, so a pattern such as
                // "<Pointer>/press" does not exclude "<Mouse>/press". Unity matches an actuated
                // control against the bases of its layout as well.
                if (pattern == null || path == null) return false;
                var p = pattern.Split('/');
                var c = path.Split('/');
                if (p.Length != c.Length) return false;
                for (int i = 0; i < p.Length; i++)
                    if (p[i] != "*" && !string.Equals(p[i], c[i], StringComparison.OrdinalIgnoreCase))
                        return false;
                return true;
            }
        }
    }
}
