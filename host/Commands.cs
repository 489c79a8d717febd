using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The typed commands, one a line:
///   click LABEL   clicks the first active button whose label text equals LABEL (any case)
///   wait N        runs N seconds of game time
///   show          prints the active menu panel and every visible text, buttons as [LABEL]
///                 ("&gt;" marks the selected one, "(off)" one that is not interactable); texts
///                 side by side share a line
///   quit          Application.Quit
///   anything else goes to InputCommands.TryRun (device presses, sticks, typing).
/// A click is followed by 0.4 s of game time and an input line by 0.1 s, so their effects show.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Game time run after an input line, and after a click (long enough for a menu panel to swap
    /// and drop in its buttons).
    /// </summary>
    public const float SettleSeconds = 0.1f, ClickSettleSeconds = 0.4f;

    /// <summary>
    /// Runs one line; returns false for an unknown command.
    /// </summary>
    public static bool Run(string line)
    {
        line = line.Trim();
        if (line == "" || line.StartsWith("#"))
            return true;

        Console.WriteLine("> " + line);
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string verb = parts[0].ToLowerInvariant();
        string argument = parts.Length > 1 ? parts[1].Trim() : "";

        try
        {
            switch (verb)
            {
                case "wait":
                    StandIn.RunSeconds(float.Parse(argument, CultureInfo.InvariantCulture));
                    return true;
                case "show":
                    Console.Write(Show());
                    return true;
                case "quit":
                    Application.Quit();
                    return true;
                case "click":
                    Console.Write(Click(argument));
                    StandIn.RunSeconds(ClickSettleSeconds);
                    return true;
                default:
                    if (!InputCommands.TryRun(line))
                    {
                        Console.WriteLine("unknown command: " + line);
                        return false;
                    }

                    break;
            }

            StandIn.RunSeconds(SettleSeconds);
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e);
        }

        return true;
    }

    /// <summary>
    /// Clicks the first active button (hierarchy order) labelled label; returns "" or what went wrong.
    /// </summary>
    public static string Click(string label)
    {
        Button found = null;
        foreach (var t in Visible())
        {
            var button = t.GetComponent<Button>();
            if (button == null || !string.Equals(Label(button), label, StringComparison.OrdinalIgnoreCase))
                continue;
            if (button.interactable)
            {
                button.Click();
                return "";
            }

            found = button;
        }

        return found != null ? "button [" + Label(found) + "] is not interactable\n" : "no button [" + label + "] on screen\n";
    }

    /// <summary>
    /// The active menu panel (index and name) when the menu is loaded, then every active, non-empty
    /// text in hierarchy order. Texts side by side (children of one object, e.g. a leaderboard row
    /// or a settings row with its button) share a line.
    /// </summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        var ui = MainUIController.instance;
        if (ui && ui.isActiveAndEnabled)
        {
            int index = (int)Build.Get(ui, "currentPanelIndex");
            sb.Append("panel " + index + ": " + (index < MenuScene.PanelNames.Length ? MenuScene.PanelNames[index] : "?"));
        }

        var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        Transform row = null;
        bool first = true;
        foreach (var t in Visible())
        {
            var text = t.GetComponent<TMP_Text>();
            if (text == null || string.IsNullOrEmpty(text.text))
                continue;

            string item = text.text.Replace("\n", " ");
            var button = t.parent != null ? t.parent.GetComponent<Button>() : null;
            if (button != null)
            {
                item = "[" + item + "]";
                if (!button.interactable)
                    item += "(off)";
                if (button.gameObject == selected)
                    item = ">" + item;
            }

            var itemRow = button != null ? button.transform.parent : t.parent;
            if (!first && itemRow == row)
                sb.Append("  ");
            else
                sb.Append(sb.Length > 0 ? "\n  " : "  ");
            sb.Append(item);
            row = itemRow;
            first = false;
        }

        if (sb.Length > 0)
            sb.Append('\n');
        return sb.ToString();
    }

    /// <summary>
    /// Every active object of the loaded scenes, depth first; roots and siblings in creation order.
    /// </summary>
    public static IEnumerable<Transform> Visible()
    {
        var roots = new List<Transform>();
        var children = new Dictionary<Transform, List<Transform>>();
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                roots.Add(t);
                continue;
            }

            if (!children.TryGetValue(t.parent, out var siblings))
                children[t.parent] = siblings = new List<Transform>();
            siblings.Add(t);
        }

        var stack = new Stack<Transform>();
        for (int i = roots.Count - 1; i >= 0; i--)
            stack.Push(roots[i]);
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            yield return t;
            if (children.TryGetValue(t, out var list))
                for (int i = list.Count - 1; i >= 0; i--)
                    stack.Push(list[i]);
        }
    }

    private static string Label(Button button)
    {
        var text = button.GetComponentInChildren<TMP_Text>();
        return text != null ? text.text : "";
    }
}
