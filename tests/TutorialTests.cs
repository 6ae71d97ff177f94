/*
 * Plays the tutorial by running the lines of tutorial.txt through Host.Execute and collecting what
 * they print, stopping at marker lines to check the "Tut" preference, the scene and ManagerTut's
 * step. Other tests seed a saved "Tut" checkpoint and check the state the game resumes into. Each
 * test instance starts its own StudioServer on a free port and disposes it afterwards. The tests
 * that play input past the first battle point Settings.StudioServer at that server.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The tutorial, played by the README's input, and its checkpoints after a restart.</summary>
public class TutorialTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets its own server, which Dispose
    /// releases.
    /// </summary>
    readonly StudioServer server = new StudioServer(StudioServer.FreePort());

    public void Dispose() => server.Dispose();

    /// <summary>
    /// tutorial.txt is read from the test output directory, one input line per entry.
    /// </summary>
    static string[] Input() => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "tutorial.txt"));

    static int Step => ManagerTut.instance.tutStep;

    /// <summary>Types the input from line played on, up to the line that starts with marker; returns what the player printed.</summary>
    static string PlayUntil(string[] lines, ref int played, string marker)
    {
        string printed = "";
        // If the marker is never found, every remaining line is played. The marker line itself is
        // not run here, so a later call with a different marker runs it first.
        while (played < lines.Length && !lines[played].StartsWith(marker))
        {
            string line = lines[played++];
            // Output from every executed line is appended, so a later check can search all of it.
            printed += Play.Output(() => Host.Execute(line));
        }
        return printed;
    }

    [Fact]
    public void ReadmeInputPlaysTheTutorialFromAFreshStartToItsEnd()
    {
        Play.Start();
        // The server address is set before any input is played.
        Settings.StudioServer = server.Address;
        string[] lines = Input();
        int played = 0;
        // Reaching Level01 is expected to save checkpoint 5.
        string printed = PlayUntil(lines, ref played, "# Level01");
        Assert.Equal(5, PlayerPrefs.GetInt("Tut"));
        Assert.Equal("Level01", Play.Scene);
        Assert.Equal(5, Step);
        printed += PlayUntil(lines, ref played, "# won");
        Assert.Equal(25, PlayerPrefs.GetInt("Tut"));
        printed += PlayUntil(lines, ref played, "# the second type");
        // By "# the second type", 600 of 4000 coins are spent, and upgrades 0 and 2 of cart 0 each
        // have a count of 1.
        Assert.Equal(4000 - 600, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("numAccessUpgrCart0/0"));
        Assert.Equal(1, PlayerPrefs.GetInt("numAccessUpgrCart0/2"));
        printed += PlayUntil(lines, ref played, "# the upgrade mode");
        Assert.Equal(40, PlayerPrefs.GetInt("Tut"));
        Assert.Equal(1, StaffEnemy.instance.mission);
        // The loop stops before the line starting with "show" and leaves it unplayed.
        printed += PlayUntil(lines, ref played, "show");
        Assert.Equal(70, Step);
        Assert.Equal("yes", PlayerPrefs.GetString("TutorialEnd"));
        Assert.Equal(10, PlayerPrefs.GetInt("boostHp"));
        Assert.Equal(5, PlayerPrefs.GetInt("boostLaser"));
        Assert.Equal(5, PlayerPrefs.GetInt("boostEnergy"));
        // Any printed text containing "Exception" fails the run, even if every earlier check
        // passed.
        Assert.DoesNotContain("Exception", printed);

        // With TutorialEnd saved as "yes", a restart must open MainMenu.
        Play.Restart();
        Play.Wait(1f);
        Assert.Equal("MainMenu", Play.Scene);
    }

    [Fact]
    public void CheckpointFiveResumesTheFirstBattleInLevelOne()
    {
        Play.Start(("Tut", 5));
        Play.Wait(2f);
        Assert.Equal("Level01", Play.Scene);
        Assert.Equal(5, Step);
        Assert.Equal(0, StaffEnemy.instance.mission);
        Assert.True(ManagerTut.instance.tower1.activeSelf && ManagerTut.instance.tower2.activeSelf);
        // At this checkpoint hex 2 is closed while hex 3 is open.
        Assert.True(LevelData.instance.hex[2].scrHex.close);
        Assert.False(LevelData.instance.hex[3].scrHex.close);
        Assert.Equal("The enemy is on the way, build five towers.", Play.Text("PanelTutSms/Window/Text"));

        // Step 10 freezes the game shortly after it opens; next pressed before that goes on unfrozen.
        ManagerTut.instance.tutStep = 9;
        ManagerTut.instance.NextTut();
        Play.Tap("NextBtn");
        Play.Wait(1f);
        // Reaching step 12 with a time scale of 1 shows that the freeze was skipped.
        Assert.Equal(12, Step);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void CheckpointTwentyFiveResumesAfterTheFirstBattleWithTheStartingCoins()
    {
        // The seeded 100 coins are not kept: resuming at checkpoint 25 is expected to set the
        // balance to 4500.
        Play.Start(("Tut", 25), ("coins", 100));
        Settings.StudioServer = server.Address;
        Play.Wait(2f);
        Assert.Equal("MainMenu", Play.Scene);
        Assert.Equal(26, Step);
        Assert.Equal(4500, PlayerPrefs.GetInt("coins"));
        Assert.Equal("4500", Play.Text("Top/Coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("lastOpenFlag"));
        Assert.Equal(3, PlayerPrefs.GetInt("numLvl0"));
        Assert.Equal("Good Commander! Let's do an improvement for the towers.", Play.Text("PanelTutSms/Window/Text"));
        // The input from the menu's first tap after the won battle (past "# won", its tap and its wait).
        string[] lines = Input();
        int played = Array.FindIndex(lines, l => l.StartsWith("# won")) + 3;
        PlayUntil(lines, ref played, "# the second type");
        // Only progress past step 27 is required, not an exact step.
        Assert.True(Step > 27);
        Assert.Equal(1, PlayerPrefs.GetInt("numAccessUpgrCart0/0"));
        Assert.Equal(1, PlayerPrefs.GetInt("numAccessUpgrCart0/2"));
    }

    [Fact]
    public void CheckpointFortyResumesTheControlPointBattle()
    {
        // With checkpoint 40 and MissionNum 0 seeded, the game resumes at step 41 with the enemy's
        // mission set to 1.
        Play.Start(("Tut", 40), ("MissionNum", 0));
        Play.Wait(2f);
        Assert.Equal("Level01", Play.Scene);
        Assert.Equal(41, Step);
        Assert.Equal(1, StaffEnemy.instance.mission);
        Assert.True(Play.Active("Points"));
        Assert.True(LevelData.instance.hex[1].scrHex.close);
        Assert.False(LevelData.instance.hex[2].scrHex.close);
    }

    [Fact]
    public void FinishedTutorialHidesItsTowersAndStaysIdle()
    {
        Play.Level(1);
        // A Unity object converts to false when it is null or destroyed, so this passes only if
        // tower1 is gone.
        Assert.False(ManagerTut.instance.tower1);
        Assert.False(Play.Active("PanelTutSms"));
        Assert.Equal(0, Step);
    }
}
