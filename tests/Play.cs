using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the player's own scenes on an empty data folder and reads what the player would see.</summary>
public static class Play
{
    /// <summary>A fresh start at Hub; saved keys are written before the first frame, as a previous run would have.</summary>
    public static void Start(params (string key, object value)[] saved)
    {
        if (Path.GetFileName(Settings.DataPath).StartsWith("game-test-") && Directory.Exists(Settings.DataPath)) Directory.Delete(Settings.DataPath, true);
        Settings.DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Settings.StudioServer = "";
        Settings.AdReady = true;
        Settings.AdResult = UnityEngine.Advertisements.ShowResult.Finished;
        Host.Start();
        foreach (var (key, value) in saved)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else if (value is float f) PlayerPrefs.SetFloat(key, f);
            else PlayerPrefs.SetString(key, (string)value);
        }
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Restarts the program on the same data folder.</summary>
    public static void Restart() => Host.Start();

    /// <summary>From the menu's map into a level, with the mission's stars saved so the menu opens it.</summary>
    public static void Level(int number = 2, int mission = 0, params (string key, object value)[] saved)
    {
        Start(new (string, object)[] { ("TutorialEnd", "yes"), ("numLvl" + (number - 1), mission == 0 ? 0 : mission + 2) }.Concat(saved).ToArray());
        Wait(0.5f);
        Tap("Flag" + number.ToString("00"));
        Tap("Difficulty/" + mission);
        Tap("BtnPlay");
        Wait(1f);
        Assert.Equal("Level" + number.ToString("00"), Scene);
    }

    /// <summary>Chooses a unit, taps a hex, closes the choice and waits for the landing.</summary>
    public static CannonType Summon(int unit, string hex)
    {
        Tap("Unit" + unit);
        Wait(0.1f);
        Tap(hex);
        Tap("BtnCancel");
        Wait(Balance.TimeCall[unit] + 1.6f);
        return Object(hex + "/Launch").transform.Cast<Transform>().Select(t => t.GetComponent<CannonType>()).First(c => c != null);
    }

    public static void Wait(float seconds) => Engine.Run(seconds);

    public static void Key(string key) => Host.Execute("key " + key);

    public static void Tap(string name)
    {
        Assert.True(Host.Click(name), "no active button " + name);
    }

    /// <summary>Any live object by name or path ending, active or not.</summary>
    public static GameObject Object(string path)
    {
        string[] parts = path.Split('/');
        GameObject go = Engine.Objects.FirstOrDefault(o => o && Engine.PathMatches(o.transform, parts));
        Assert.True(go != null, "no object " + path);
        return go;
    }

    public static string Text(string path) => Object(path).GetComponent<Text>().text;
    public static bool Active(string path) => Object(path).activeInHierarchy;
    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>What the scripts print while the action runs.</summary>
    public static string Output(Action action)
    {
        TextWriter old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }
}
