/*
 * Drives the game from text commands. Start resets the engine host, registers the scenes and
 * prefabs, and loads scene 0. After that, each line passed to Execute becomes a button click, an
 * Escape press, a pause change, a timed run or a screen dump. The click, key and focus commands
 * each end with one EngineHost.Step. Execute returns whether the session still runs, and the main
 * loop stops reading lines once it is false. FindButton and Screen both walk only the active
 * objects under the object named Canvas.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// What Unity's player does for this game: registers the scenes and prefabs, loads scene 0,
// and turns typed commands into input and frames.
public static class Host
{
    /// <summary>
    /// Set only by the quit command; Running also turns false once EngineHost reports a quit
    /// request.
    /// </summary>
    static bool sQuit;

    public static void Start()
    {
        EngineHost.Reset();
        sQuit = false;
        // Register has to come before LoadLevel(0), because it is what registers the builders for
        // scene 0 and scene 1 with EngineHost.
        Scenes.Register();
        Application.LoadLevel(0);
    }

    static bool Running { get { return !sQuit && !EngineHost.QuitRequested; } }

    public static bool Execute(string line, TextWriter output)
    {
        // Null separators split at any whitespace and empty pieces are dropped, so "  click
        // MenuStart " gives ["click", "MenuStart"], while a blank or null line gives no parts.
        var p = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines, and any line after the session has stopped, are ignored without a message.
        if (p.Length == 0 || !Running) return Running;
        float seconds;
        switch (p[0])
        {
            case "click":
                int n = 1;
                // Accepts "click Name" or "click Name N". A missing name, extra words or a
                // non-integer N break out to the unknown-command message; "click GameOverHome 2"
                // asks for the second active match.
                if (p.Length < 2 || p.Length > 3 || (p.Length == 3 && !int.TryParse(p[2], out n))) break;
                var button = FindButton(p[1], n);
                // An N below 1 also lands here, because FindButton returns null for it.
                if (button == null) { output.WriteLine("no button: " + p[1]); return Running; }
                try { button.onClick.Invoke(); }
                catch (Exception e) { Debug.LogException(e); } // as Unity's event system logs a listener's exception
                EngineHost.Step();
                return Running;
            case "key":
                if (p.Length == 2 && p[1] == "Escape") { EngineHost.PressKey(KeyCode.Escape); EngineHost.Step(); return Running; }
                break;
            case "focus":
                // "off" means the application pauses, so it sends SendApplicationPause(true); "on"
                // sends false.
                if (p.Length == 2 && (p[1] == "off" || p[1] == "on")) { EngineHost.SendApplicationPause(p[1] == "off"); EngineHost.Step(); return Running; }
                break;
            case "wait":
                // The number is read with the invariant culture, so "0.5" works in any locale;
                // negative or unparsable values fall through to the error.
                if (p.Length == 2 && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
                { EngineHost.Run(seconds); return Running; }
                break;
            case "show":
                if (p.Length == 1) { output.Write(Screen()); return Running; }
                break;
            case "quit":
                if (p.Length == 1) { sQuit = true; return false; }
                break;
        }
        // line cannot be null here, because a null line gave no parts and already returned above.
        output.WriteLine("unknown command: " + line.Trim());
        return Running;
    }

    // The n-th active button of that name under the Canvas, in hierarchy order (clones match too).
    static Button FindButton(string name, int n)
    {
        var canvas = GameObject.Find("Canvas");
        if (canvas == null || n < 1) return null;
        foreach (var b in canvas.GetComponentsInChildren<Button>())
        {
            // n counts down on each name match: with n = 2 the first match leaves 1, and the
            // second match reaches 0 and is returned.
            if ((b.name == name || b.name == name + "(Clone)") && --n == 0) return b;
        }
        return null;
    }

    public static string Screen()
    {
        var sb = new StringBuilder();
        var canvas = GameObject.Find("Canvas");
        if (canvas == null) return "";
        var root = canvas.transform;
        foreach (var t in canvas.GetComponentsInChildren<Transform>())
        {
            if (t == root) continue;
            int depth = 0;
            // depth counts the ancestors between t and the Canvas. A direct child of Canvas gets
            // 0; its own child gets 1, which is two spaces of indent.
            for (var p = t.parent; p != root; p = p.parent) depth++;
            sb.Append(' ', depth * 2).Append(t.name);
            var text = t.GetComponent<TextMeshProUGUI>();
            if (text != null) sb.Append(": ").Append(text.text);
            // Brick objects also show their local x and y.
            if (t.GetComponent<Brick>() != null)
                sb.Append(" (").Append(Coordinate(t.localPosition.x)).Append(", ").Append(Coordinate(t.localPosition.y)).Append(')');
            sb.Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>
    /// Rounds to two decimals in the invariant culture, so -112.996 prints as -113 and 1.5 prints
    /// as 1.5.
    /// </summary>
    static string Coordinate(float v) { return Math.Round(v, 2).ToString(CultureInfo.InvariantCulture); }
}
