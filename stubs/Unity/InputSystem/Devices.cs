// Stand-in for Unity's Input System package: devices and controls (keyboard, mouse, gamepads, DualShock) whose
// state InputDriver sets; the game reads Mouse.current.position, Keyboard.allKeys and the device types.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal string name;
        internal string layout;
        internal InputDevice device;

        /// <summary>"Key:/Keyboard/a": layout, then the control path.</summary>
        public override string ToString()
        {
            return layout + ":/" + device.name + "/" + name;
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
    }

    /// <summary>
    /// A device holds its controls by name ("a", "buttonSouth", "dpad/left", "leftStick", "position").
    /// layouts lists the binding layouts it answers to, most derived first (e.g. DualShockGamepad, Gamepad).
    /// </summary>
    public class InputDevice : InputControl
    {
        internal string[] layouts;
        internal readonly Dictionary<string, InputControl> controls = new(System.StringComparer.OrdinalIgnoreCase);

        internal InputDevice(string deviceName, params string[] layouts)
        {
            name = deviceName;
            layout = layouts[0];
            device = this;
            this.layouts = layouts;
        }

        internal T Add<T>(string controlName, string controlLayout) where T : InputControl, new()
        {
            var control = new T { name = controlName, layout = controlLayout, device = this };
            controls[controlName] = control;
            return control;
        }

        public override string ToString()
        {
            return layout + ":/" + name;
        }
    }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// Only these keys exist in this stub, so allKeys is shorter than in Unity, whose Keyboard
        /// also has function keys, numpad keys and more.
        /// </summary>
        internal static readonly string[] keyNames =
        {
            "space", "enter", "tab", "backquote", "quote", "semicolon", "comma", "period", "slash", "backslash",
            "leftBracket", "rightBracket", "minus", "equals",
            "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m",
            "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z",
            "1", "2", "3", "4", "5", "6", "7", "8", "9", "0",
            "leftShift", "rightShift", "leftAlt", "rightAlt", "leftCtrl", "rightCtrl",
            "escape", "leftArrow", "rightArrow", "upArrow", "downArrow", "backspace", "pageDown", "pageUp",
            "home", "end", "insert", "delete",
        };

        private readonly List<KeyControl> keys = new();

        internal Keyboard() : base("Keyboard", "Keyboard")
        {
            foreach (var keyName in keyNames)
                keys.Add(Add<KeyControl>(keyName, "Key"));
        }

        public ReadOnlyArray<KeyControl> allKeys => new(keys);
    }

    public class Pointer : InputDevice
    {
        internal Pointer(string deviceName, params string[] layouts) : base(deviceName, layouts)
        {
            position = Add<Vector2Control>("position", "Vector2");
        }

        public Vector2Control position { get; }
    }

    public class Mouse : Pointer
    {
        internal Mouse() : base("Mouse", "Mouse", "Pointer")
        {
            Add<ButtonControl>("leftButton", "Button");
            Add<ButtonControl>("rightButton", "Button");
            Add<ButtonControl>("middleButton", "Button");
        }

        public static Mouse current => InputDriver.mouse;
    }

    public class Gamepad : InputDevice
    {
        internal Gamepad(string deviceName, params string[] layouts) : base(deviceName, layouts)
        {
            foreach (var button in new[]
                     {
                         "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder",
                         "leftTrigger", "rightTrigger", "start", "select", "leftStickPress", "rightStickPress",
                         "dpad/up", "dpad/down", "dpad/left", "dpad/right",
                     })
                Add<ButtonControl>(button, "Button");
            // Plain Vector2Control sticks here lack the x, y, up, down, left and right children of
            // Unity's StickControl.
            Add<Vector2Control>("leftStick", "Stick");
            Add<Vector2Control>("rightStick", "Stick");
        }

        internal Gamepad(string deviceName) : this(deviceName, "Gamepad")
        {
        }
    }

    public static class InputSystem
    {
        /// <summary>
        /// Returns the first match in InputDriver.devices order, whereas Unity returns the matching
        /// device that was used or added most recently.
        /// </summary>
        public static TDevice GetDevice<TDevice>() where TDevice : InputDevice
        {
            foreach (var device in InputDriver.devices.Values)
                if (device is TDevice found)
                    return found;
            return null;
        }
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad
    {
        internal DualShockGamepad(string deviceName) : base(deviceName, "DualShockGamepad", "Gamepad")
        {
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float value;

        public override float ReadValue()
        {
            return value;
        }
    }

    public class ButtonControl : AxisControl
    {
        /// <summary>
        /// Unity's wasPressedThisFrame holds only in the frame of the press; this one stays true
        /// one frame longer.
        /// </summary>
        internal int pressStamp = -1;

        /// <summary>True from the press until the end of the next frame (see InputDriver.PressVisible).</summary>
        public bool wasPressedThisFrame => InputDriver.PressVisible(pressStamp);
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2 value;

        public override Vector2 ReadValue()
        {
            return value;
        }
    }
}
