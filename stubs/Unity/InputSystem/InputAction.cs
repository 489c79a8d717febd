// Stand-in for Unity's Input System package: InputAction, InputActionMap and InputActionAsset, read from the
// .inputactions JSON the game's generated InputActions class passes to InputActionAsset.FromJson.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// One binding of the JSON: path like "&lt;Keyboard&gt;/space", groups = control scheme(s) separated by ';'.
    /// A composite ("2DVector") is followed by its parts (name up/down/left/right).
    /// </summary>
    internal sealed class InputBinding
    {
        public string name;
        public string path;
        public string groups;
        public string interactions;
        public bool isComposite;
        public bool isPartOfComposite;
        public InputBinding composite;
        public readonly List<InputBinding> parts = new();

        public bool InGroup(string scheme)
        {
            return Array.IndexOf((groups ?? "").Split(';'), scheme) >= 0;
        }

        /// <summary>Release-only press interaction, "Press(behavior=1)".</summary>
        public bool firesOnRelease => interactions != null && interactions.Replace(" ", "").Contains("behavior=1");
    }

    public sealed class InputAction
    {
        internal InputActionMap map;
        internal readonly List<InputBinding> bindings = new();
        internal bool pressed;

        internal InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public event Action<CallbackContext> performed;

        public bool IsPressed()
        {
            return pressed && map.enabled;
        }

        internal void Perform(object value)
        {
            Invoke(performed, new CallbackContext(this, value));
        }

        /// <summary>Calls each callback; an exception is logged and the others still run, as the Input System does.</summary>
        internal static void Invoke(Action<CallbackContext> callbacks, CallbackContext context)
        {
            if (callbacks == null)
                return;
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
            {
                try
                {
                    callback(context);
                }
                catch (Exception e)
                {
                    Messages.LogException(e);
                }
            }
        }

        public struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(InputAction action, object value)
            {
                this.action = action;
                this.value = value;
            }

            public InputAction action { get; }

            /// <summary>
            /// A stored value of another type gives default here; Unity throws
            /// InvalidOperationException instead.
            /// </summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                return value is TValue typed ? typed : default;
            }
        }
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> actionList = new();
        internal bool enabled;

        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        /// <summary>
        /// Matches names only; Unity also accepts the action's id here and in the asset's
        /// FindAction and FindActionMap.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (var action in actionList)
                if (string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
                    return action;
            if (throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            return null;
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> maps = new();
        internal readonly List<(string name, List<string> devices)> controlSchemes = new();
        private string json;

        /// <summary>
        /// "Action" finds the action in the first map that has it; "Map/Action" looks in that map only.
        /// Returns the same instance on every call.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            foreach (var map in maps)
            {
                if (slash >= 0 && !string.Equals(map.name, actionNameOrId.Substring(0, slash),
                        StringComparison.OrdinalIgnoreCase))
                    continue;
                var action = map.FindAction(slash >= 0 ? actionNameOrId.Substring(slash + 1) : actionNameOrId);
                if (action != null)
                    return action;
            }

            if (throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in asset");
            return null;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (var map in maps)
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase))
                    return map;
            if (throwIfNotFound)
                throw new ArgumentException($"No action map '{nameOrId}' in asset");
            return null;
        }

        /// <summary>
        /// Reads the .inputactions JSON: maps[].actions[] (name), maps[].bindings[] (name, path, groups,
        /// interactions, action, isComposite, isPartOfComposite) and controlSchemes[] (name, devices[].devicePath).
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset { json = json };
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            foreach (var mapJson in root.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap(mapJson.GetProperty("name").GetString());
                asset.maps.Add(map);
                foreach (var actionJson in mapJson.GetProperty("actions").EnumerateArray())
                    map.actionList.Add(new InputAction(actionJson.GetProperty("name").GetString()) { map = map });

                InputBinding composite = null;
                foreach (var bindingJson in mapJson.GetProperty("bindings").EnumerateArray())
                {
                    var binding = new InputBinding
                    {
                        name = Text(bindingJson, "name"),
                        path = Text(bindingJson, "path"),
                        groups = Text(bindingJson, "groups"),
                        interactions = Text(bindingJson, "interactions"),
                        isComposite = Flag(bindingJson, "isComposite"),
                        isPartOfComposite = Flag(bindingJson, "isPartOfComposite"),
                    };
                    if (binding.isComposite)
                        composite = binding;
                    if (binding.isPartOfComposite)
                    {
                        binding.composite = composite;
                        composite.parts.Add(binding);
                    }

                    map.FindAction(Text(bindingJson, "action"), true).bindings.Add(binding);
                }
            }

            if (root.TryGetProperty("controlSchemes", out var schemes))
            {
                foreach (var schemeJson in schemes.EnumerateArray())
                {
                    var devices = new List<string>();
                    foreach (var deviceJson in schemeJson.GetProperty("devices").EnumerateArray())
                        devices.Add(deviceJson.GetProperty("devicePath").GetString());
                    asset.controlSchemes.Add((schemeJson.GetProperty("name").GetString(), devices));
                }
            }

            return asset;
        }

        /// <summary>A fresh copy with no subscribers and all maps disabled (each PlayerInput gets its own).</summary>
        internal InputActionAsset Copy()
        {
            return FromJson(json);
        }

        private static string Text(JsonElement element, string property)
        {
            return element.TryGetProperty(property, out var value) ? value.GetString() : null;
        }

        private static bool Flag(JsonElement element, string property)
        {
            return element.TryGetProperty(property, out var value) && value.GetBoolean();
        }
    }
}
