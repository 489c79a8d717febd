using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Typed input lines, played through the Input System stand-in (InputDriver):
///   press keyboard enter            press a control (joins a player while the lobby is open)
///   release gamepad1 buttonSouth    release it
///   tap gamepad1 buttonSouth        press, run one frame, release
///   stick gamepad1 left 1 0         move a gamepad stick (left or right) to x y
///   mouse 960 540                   move the mouse to a screen position
///   type Hello                      type the rest of the line, one key per frame
/// Devices: keyboard, mouse, gamepad1..gamepad4 (gamepad2 is a DualShock). Controls are binding-path names: keys
/// a..z, 0..9, space, enter, escape, backspace, delete, tab, leftArrow, rightArrow, upArrow, downArrow, ...;
/// mouse leftButton, rightButton; gamepad buttonSouth, buttonEast, buttonWest, buttonNorth, leftShoulder,
/// rightShoulder, leftTrigger, rightTrigger, start, select, dpad/up, dpad/down, dpad/left, dpad/right.
/// </summary>
public static class InputCommands
{
    /// <summary>Runs the line if it is an input line; false for any other line.</summary>
    public static bool TryRun(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return false;

        switch (words[0])
        {
            case "press" when words.Length == 3:
                InputDriver.Press(words[1], words[2]);
                return true;
            case "release" when words.Length == 3:
                InputDriver.Release(words[1], words[2]);
                return true;
            case "tap" when words.Length == 3:
                InputDriver.Press(words[1], words[2]);
                StandIn.Frame();
                InputDriver.Release(words[1], words[2]);
                return true;
            case "stick" when words.Length == 5:
                InputDriver.Stick(words[1], words[2], new Vector2(Number(words[3]), Number(words[4])));
                return true;
            case "mouse" when words.Length == 3:
                InputDriver.PointMouse(new Vector2(Number(words[1]), Number(words[2])));
                return true;
            case "type" when words.Length > 1:
                InputDriver.Type(line.Trim().Substring("type".Length).Trim());
                return true;
            default:
                return false;
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
