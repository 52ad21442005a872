using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as a person does, through the start (example/): a device with its own data folder,
// the program started, typed commands, the screen read back.
public static class Play
{
    // A new install: an empty data folder and the device's language, then the start.
    public static void Install(string culture = "en-US", string player = null)
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Environment.SetEnvironmentVariable("ADS_VIDEO_RESULT", null);
        Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER_ID", player);
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        Launch();
    }

    // The program ends and starts again on the same device: nothing of the game stays in memory.
    public static void Launch()
    {
        foreach (Type type in typeof(GameSceneManager).Assembly.GetTypes())
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        Do(Host.Start);
    }

    // Installs (with a save made before the start, when given) and waits until the main menu shows.
    public static string ToMenu(string save = null, string culture = "en-US", string player = null)
    {
        Install(culture, player);
        if (save != null)
        {
            PlayerPrefs.SetString(DataManager.SAVE_FILENAME, DataEncryptor.Instance.Encrypt(save));
            Launch();
        }
        return Do("wait 3");
    }

    // Runs typed commands and returns what the program printed; a script that throws fails the test.
    public static string Do(params string[] commands)
    {
        return Do(() => { foreach (string command in commands) Assert.True(Host.Execute(command, Console.Out), command); });
    }

    public static string Do(Action action)
    {
        TextWriter stdout = Console.Out, stderr = Console.Error;
        StringWriter output = new StringWriter(), errors = new StringWriter();
        Console.SetOut(output);
        Console.SetError(errors);
        try { action(); }
        finally { Console.SetOut(stdout); Console.SetError(stderr); }
        Assert.Equal("", errors.ToString());
        return output.ToString();
    }

    public static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    }

    public static GameSceneManager Game { get { return GameSceneManager.Instance; } }
    public static DataManager Data { get { return DataManager.Instance; } }

    // The tap area over the bottom row's breakable (or unbreakable) brick, as the player sees it.
    public static string Side(bool breakable = true)
    {
        var rows = (List<Brick>)typeof(GameSceneManager).GetField("mBrickList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
        return rows[0].IsBreakable() == breakable ? "TapLeft" : "TapRight";
    }

    // From the menu: a round is started and played to `points`.
    public static string Round(int points, string start = "MenuStart")
    {
        string output = Do("click " + start, "wait 1.5");
        for (int i = 0; i < points; i++) output += Do("click " + Side());
        return output;
    }

    // A round played to `points`, then lost on the unbreakable brick, until the game-over panel shows.
    public static string Lose(int points, string start = "MenuStart")
    {
        return Round(points, start) + Do("click " + Side(false), "wait 2");
    }
}
