// Stand-in for Unity's Input System package: InputDriver, the host-facing extra that plays the part of real devices
// (press/release a control, move a stick or the mouse, type text) and does the joining PlayerInputManager does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.DualShock;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Devices: "keyboard", "mouse", "gamepad1".."gamepad4" (gamepad2 is a DualShockGamepad). Controls are named as in
    /// binding paths: keys "a", "1", "space", "enter", "escape", "backspace", "leftArrow"...; mouse "leftButton",
    /// "rightButton"; gamepad "buttonSouth", "buttonEast", "start", "rightTrigger", "dpad/left"...; sticks "left"/"right".
    /// </summary>
    public static class InputDriver
    {
        internal static readonly Keyboard keyboard = new();
        internal static readonly Mouse mouse = new();

        internal static readonly Dictionary<string, InputDevice> devices = new(StringComparer.OrdinalIgnoreCase)
        {
            ["keyboard"] = keyboard,
            ["mouse"] = mouse,
            ["gamepad1"] = new Gamepad("Gamepad1"),
            ["gamepad2"] = new DualShockGamepad("DualShock4GamepadHID"),
            ["gamepad3"] = new Gamepad("Gamepad3"),
            ["gamepad4"] = new Gamepad("Gamepad4"),
        };

        static InputDriver()
        {
            StandIn.Resetting += Reset;
        }

        /// <summary>StandIn.Reset: forgets the players (destroyed without messages) and releases every control.</summary>
        private static void Reset()
        {
            PlayerInput.Forget();
            foreach (var dev in devices.Values)
                foreach (var control in dev.controls.Values)
                {
                    if (control is ButtonControl button)
                    {
                        button.value = 0f;
                        button.pressStamp = -1;
                    }
                    else if (control is Vector2Control vector)
                    {
                        vector.value = Vector2.zero;
                    }
                }
        }

        /// <summary>
        /// A button press: joins a new player when joining is on and nobody holds the device; otherwise performs the
        /// bound actions of the player holding it; with no holder it reaches the menu EventSystem as submit/move/cancel.
        /// </summary>
        public static void Press(string device, string control)
        {
            var dev = Device(device);
            var button = (ButtonControl)Control(dev, control);
            button.value = 1f;
            button.pressStamp = FramesDone;

            var holder = Holder(dev);
            var manager = PlayerInputManager.instance;
            if (holder == null && manager && manager.joiningEnabled)
                Join(manager, dev);
            else if (holder != null)
                Changed(holder, dev, button);
            else
                ReachEventSystem(button);
        }

        public static void Release(string device, string control)
        {
            var dev = Device(device);
            var button = (ButtonControl)Control(dev, control);
            button.value = 0f;
            var holder = Holder(dev);
            if (holder != null)
                Changed(holder, dev, button);
        }

        /// <summary>Moves a gamepad stick ("left" or "right"); the bound value action gets v.</summary>
        public static void Stick(string device, string stick, Vector2 v)
        {
            var dev = Device(device);
            var control = (Vector2Control)Control(dev, stick.EndsWith("Stick", StringComparison.OrdinalIgnoreCase)
                ? stick
                : stick + "Stick");
            control.value = v;
            var holder = Holder(dev);
            if (holder != null)
                Changed(holder, dev, control);
        }

        /// <summary>Moves the mouse to a screen position (Mouse.current.position, the MouseAim action).</summary>
        public static void PointMouse(Vector2 screenPos)
        {
            mouse.position.value = screenPos;
            var holder = Holder(mouse);
            if (holder != null)
                Changed(holder, mouse, mouse.position);
        }

        /// <summary>
        /// Types text on the keyboard: per character, press its key, run one frame, release it. Letters, digits, ' '
        /// (space) and '\n' (enter); other characters are skipped.
        /// </summary>
        public static void Type(string text)
        {
            foreach (char c in text)
            {
                string key = c == ' ' ? "space" : c == '\n' ? "enter" : char.IsAsciiLetterOrDigit(c) ? char.ToLowerInvariant(c).ToString() : null;
                if (key == null)
                    continue;
                Press("keyboard", key);
                StandIn.Frame();
                Release("keyboard", key);
            }
        }

        /// <summary>Number of frames StandIn has finished; a press stays "this frame" until one more has finished.</summary>
        private static int FramesDone => Engine.inFrame ? Time.frameCount - 1 : Time.frameCount;

        internal static bool PressVisible(int pressStamp)
        {
            return pressStamp >= 0 && FramesDone <= pressStamp;
        }

        private static InputDevice Device(string device)
        {
            if (!devices.TryGetValue(device, out var dev))
                throw new ArgumentException($"Unknown device '{device}' (keyboard, mouse, gamepad1..gamepad4)");
            return dev;
        }

        private static InputControl Control(InputDevice dev, string control)
        {
            if (!dev.controls.TryGetValue(control, out var found))
                throw new ArgumentException($"Unknown control '{control}' on {dev.name}");
            return found;
        }

        private static PlayerInput Holder(InputDevice dev)
        {
            return PlayerInput.all.FirstOrDefault(player => player.pairedDevices.Contains(dev));
        }

        /// <summary>
        /// What PlayerInputManager does on a button press of an unpaired device: instantiate the player prefab, pair
        /// the device (keyboard and mouse together), pick the control scheme that lists it, take the lowest free
        /// playerIndex, then send OnPlayerJoined(PlayerInput) to the manager's GameObject.
        /// </summary>
        private static void Join(PlayerInputManager manager, InputDevice dev)
        {
            var go = Object.Instantiate(manager.playerPrefab, Vector3.zero, Quaternion.identity);
            var player = go.GetComponent<PlayerInput>();
            if (dev is Keyboard || dev is Mouse)
            {
                player.pairedDevices.Add(keyboard);
                player.pairedDevices.Add(mouse);
            }
            else
            {
                player.pairedDevices.Add(dev);
            }

            foreach (var (scheme, schemeDevices) in player.actions.controlSchemes)
                if (schemeDevices.Exists(path => Array.IndexOf(dev.layouts, path.Trim('<', '>')) >= 0))
                {
                    player.currentControlScheme = scheme;
                    break;
                }

            int index = 0;
            while (PlayerInput.all.Any(p => p.playerIndex == index))
                index++;
            player.playerIndex = index;
            player.Register();
            manager.gameObject.SendMessage("OnPlayerJoined", player);
        }

        /// <summary>
        /// A control of a held device changed: every action in the player's enabled maps with a binding of the
        /// player's scheme on that control is performed (buttons on press, or on release with "Press(behavior=1)";
        /// value actions with the new Vector2, also when it goes back to zero, which reaches onActionTriggered only).
        /// The actions are collected first, so a callback switching maps does not fire the other map's actions.
        /// </summary>
        private static void Changed(PlayerInput player, InputDevice dev, InputControl control)
        {
            var fired = new List<(InputAction action, object value)>();
            foreach (var map in player.actions.maps)
            {
                foreach (var action in map.actionList)
                {
                    foreach (var binding in action.bindings)
                    {
                        if (binding.isComposite || !binding.InGroup(player.currentControlScheme) ||
                            !Matches(binding.path, dev, control))
                            continue;

                        object value = null;
                        if (binding.isPartOfComposite)
                        {
                            value = CompositeValue(player, binding.composite);
                        }
                        else if (control is Vector2Control vector)
                        {
                            value = vector.value;
                        }
                        else if (control is ButtonControl button)
                        {
                            bool down = button.value > 0f;
                            action.pressed = down;
                            if (down != binding.firesOnRelease)
                                value = 1f;
                        }

                        if (value != null && map.enabled)
                            fired.Add((action, value));
                    }
                }
            }

            foreach (var (action, value) in fired)
            {
                if (!action.map.enabled)
                    continue;
                if (!(value is Vector2 v && v == Vector2.zero))
                    action.Perform(value);
                player.Trigger(new InputAction.CallbackContext(action, value));
            }
        }

        /// <summary>"2DVector" composite: up/down/left/right parts that are held, normalized.</summary>
        private static Vector2 CompositeValue(PlayerInput player, InputBinding composite)
        {
            var v = Vector2.zero;
            foreach (var part in composite.parts)
            {
                if (!(Resolve(player, part.path) is ButtonControl button) || button.value <= 0f)
                    continue;
                switch (part.name)
                {
                    case "up": v.y += 1f; break;
                    case "down": v.y -= 1f; break;
                    case "left": v.x -= 1f; break;
                    case "right": v.x += 1f; break;
                }
            }

            return v.normalized;
        }

        /// <summary>Path "&lt;Layout&gt;/control"; "&lt;Keyboard&gt;/anyKey" matches every key.</summary>
        private static bool Matches(string path, InputDevice dev, InputControl control)
        {
            int slash = path.IndexOf('/');
            string layout = path.Substring(0, slash).Trim('<', '>');
            string name = path.Substring(slash + 1);
            if (!Array.Exists(dev.layouts, l => string.Equals(l, layout, StringComparison.OrdinalIgnoreCase)))
                return false;
            return string.Equals(name, control.name, StringComparison.OrdinalIgnoreCase) ||
                   name == "anyKey" && control is KeyControl;
        }

        private static InputControl Resolve(PlayerInput player, string path)
        {
            foreach (var dev in player.pairedDevices)
                foreach (var control in dev.controls.Values)
                    if (Matches(path, dev, control))
                        return control;
            return null;
        }

        /// <summary>
        /// A press of a device no player holds drives the menu's UI like Unity's UI input module: enter / buttonSouth
        /// submit, escape / buttonEast cancel, arrow keys / d-pad move the selection.
        /// </summary>
        private static void ReachEventSystem(ButtonControl button)
        {
            var eventSystem = EventSystem.current;
            if (!eventSystem)
                return;
            switch (button.name)
            {
                case "enter":
                case "buttonSouth":
                    eventSystem.Submit();
                    break;
                case "escape":
                case "buttonEast":
                    eventSystem.Cancel();
                    break;
                case "leftArrow":
                case "dpad/left":
                    eventSystem.Move(MoveDirection.Left);
                    break;
                case "rightArrow":
                case "dpad/right":
                    eventSystem.Move(MoveDirection.Right);
                    break;
                case "upArrow":
                case "dpad/up":
                    eventSystem.Move(MoveDirection.Up);
                    break;
                case "downArrow":
                case "dpad/down":
                    eventSystem.Move(MoveDirection.Down);
                    break;
            }
        }
    }
}
