// Stand-in for Unity's Input System action maps and asset (UnityEngine.InputSystem.InputActionMap,
// InputActionAsset): maps of actions read from the .inputactions JSON form, found by name, enabled and disabled.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        internal InputActionMap(string name, Guid id)
        {
            this.name = name;
            this.id = id;
        }

        public string name { get; }
        public Guid id { get; }
        public InputActionAsset asset { get; internal set; }

        public IReadOnlyList<InputAction> actions => _actions;

        internal void AddAction(InputAction action)
        {
            action.actionMap = this;
            _actions.Add(action);
        }

        // By name (case-insensitive) or by id.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null) throw new ArgumentNullException(nameof(actionNameOrId));
            foreach (var action in _actions)
                if (string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase)
                    || action.id.ToString("B") == actionNameOrId || action.id.ToString() == actionNameOrId)
                    return action;
            if (throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            return null;
        }

        public void Enable()
        {
            foreach (var action in _actions) action.Enable();
        }

        public void Disable()
        {
            foreach (var action in _actions) action.Disable();
        }
    }

    public class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => _maps;

        // Reads the JSON form of an .inputactions asset: "maps", each with "name", "id", "actions" (name, id) and
        // "bindings" (id, name, path, action).
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            var root = JObject.Parse(json);
            asset.name = (string)root["name"] ?? "";
            // Only the maps are read here: a "controlSchemes" array at the root is ignored,
            // whereas Unity loads the asset's control schemes from it.
            foreach (JObject mapJson in (JArray)root["maps"] ?? new JArray())
            {
                var map = new InputActionMap((string)mapJson["name"], ParseId(mapJson["id"])) { asset = asset };
                foreach (JObject actionJson in (JArray)mapJson["actions"] ?? new JArray())
                    map.AddAction(new InputAction((string)actionJson["name"], ParseId(actionJson["id"])));
                foreach (JObject bindingJson in (JArray)mapJson["bindings"] ?? new JArray())
                {
                    var action = map.FindAction((string)bindingJson["action"], throwIfNotFound: true);
                    // Only a binding's id, name, path and action are read. Unity also takes its
                    // interactions, processors, groups and composite flags, which this stub drops.
                    action.BindingList.Add(new InputBinding
                    {
                        id = ParseId(bindingJson["id"]),
                        name = (string)bindingJson["name"] ?? "",
                        path = (string)bindingJson["path"] ?? "",
                        action = action.name
                    });
                }
                asset._maps.Add(map);
            }
            return asset;
        }

        private static Guid ParseId(JToken token)
        {
            return token != null && Guid.TryParse((string)token, out var id) ? id : Guid.NewGuid();
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            if (nameOrId == null) throw new ArgumentNullException(nameof(nameOrId));
            foreach (var map in _maps)
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase)
                    || map.id.ToString("B") == nameOrId || map.id.ToString() == nameOrId)
                    return map;
            if (throwIfNotFound)
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            return null;
        }

        // "Map/Action" looks in that map; a plain name looks in every map, first match wins.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null) throw new ArgumentNullException(nameof(actionNameOrId));
            InputAction found = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                var map = FindActionMap(actionNameOrId.Substring(0, slash));
                found = map?.FindAction(actionNameOrId.Substring(slash + 1));
            }
            else
            {
                foreach (var map in _maps)
                {
                    found = map.FindAction(actionNameOrId);
                    if (found != null) break;
                }
            }
            if (found == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            return found;
        }

        public void Enable()
        {
            foreach (var map in _maps) map.Enable();
        }

        public void Disable()
        {
            foreach (var map in _maps) map.Disable();
        }

        public IEnumerator<InputAction> GetEnumerator()
        {
            foreach (var map in _maps)
                foreach (var action in map.actions)
                    yield return action;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
