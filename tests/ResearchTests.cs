/*
 * Each test gets its own StudioServer on a free port, disposed after the test, and points
 * Settings.StudioServer at it after every start or restart, since Play.Start clears that address.
 * ClockAtTen shifts the server's clock so that research times, saved as hour, minute, day and
 * month keys in PlayerPrefs, come out the same whatever the real time is. Starting a research
 * reads the server clock, pays coins and saves a due date; a later restart with the clock moved on
 * compares that date with server time to unlock the card or show the time left. The server also
 * answers the map bundle and new-game link requests and records each path it was asked for.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs that need the studio's hosts, answered by the stand-in server on a free loopback port.</summary>
public class ResearchTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance per test, so each test has its own server and request log.
    /// </summary>
    readonly StudioServer server = new StudioServer(StudioServer.FreePort());

    /// <summary>
    /// xUnit calls this after each test, closing that test's server.
    /// </summary>
    public void Dispose() => server.Dispose();

    /// <summary>The server's clock reads 10:10:30 of the given day (today by default) now.</summary>
    void ClockAtTen(double laterMinutes = 0, DateTime? day = null) =>
        server.ClockShiftMinutes = ((day ?? DateTime.Today).AddHours(10).AddMinutes(10.5) - DateTime.Now).TotalMinutes + laterMinutes;

    /// <summary>
    /// The address is set after Play.Start, which clears it, and before the first frame, so the
    /// menu's first checks reach the server.
    /// </summary>
    void Menu(params (string key, object value)[] saved)
    {
        Play.Start(saved);
        Settings.StudioServer = server.Address;
        PlayerPrefs.SetString("TutorialEnd", "yes");
        Play.Wait(1f);
    }

    /// <summary>The program started again on the same data folder, with the server.</summary>
    void Restart()
    {
        // The address is set again before the new run's first frame.
        Play.Restart();
        Settings.StudioServer = server.Address;
        Play.Wait(1f);
    }

    /// <summary>
    /// Opens the research tab and then a card set, waiting out each slide.
    /// </summary>
    void OpenSet(string set)
    {
        Play.Tap("PanelMenu/0");
        Play.Wait(1f);
        Play.Tap("PanelResearch/" + set);
        Play.Wait(1f);
    }

    /// <summary>
    /// The colour of a card's status mark, compared against the GameMenu.statusCart entries.
    /// </summary>
    static Color Status(string card) => Play.Object(card + "(Clone)/Status").GetComponent<Image>().color;

    [Fact]
    public void ResearchPanelOpensWithTheTimeServer()
    {
        Menu();
        Play.Tap("PanelMenu/0");
        Play.Wait(1f);
        Assert.True(Play.Object("PanelResearch").GetComponent<Animator>().GetBool("move"));
        // With the server reachable the research panel slides and its tab turns white.
        Assert.Equal(Color.white, Play.Object("PanelMenu/0").GetComponent<Image>().color);
    }

    [Fact]
    public void StartingAResearchPaysReadsTheClockAndSavesTheDueDate()
    {
        ClockAtTen();
        Menu();
        OpenSet("0");
        // Before any research, the tutorial card shows statusCart[1] and the next card
        // statusCart[2].
        Assert.Equal(GameMenu.instance.statusCart[1], Status("mech1Tut"));
        Assert.Equal(GameMenu.instance.statusCart[2], Status("v0mech2"));
        Play.Tap("mech1Tut(Clone)");
        Play.Wait(0.5f);
        Assert.Equal(2500, PlayerPrefs.GetInt("coins"));
        Assert.Equal("0/0/0", PlayerPrefs.GetString("nameCartUpgrade/0"));
        Assert.Equal(15f, PlayerPrefs.GetFloat("0/0/0min"));
        Assert.Equal(10f, PlayerPrefs.GetFloat("0/0/0hour"));
        Assert.Equal(DateTime.Today.Day, PlayerPrefs.GetFloat("0/0/0day"));
        Assert.Equal("0l", PlayerPrefs.GetString("activeLine0"));
        Assert.True(Play.Active("mech1Tut(Clone)/Minus"));
        Assert.Equal("Finish Now!", Play.Text("mech1Tut(Clone)/Minus/Text"));

        Play.Tap("BtnBack");
        Play.Wait(1f);
        Play.Tap("PanelResearch/0");
        Play.Wait(1f);
        // Reopening the set shows the 5 minutes left.
        Assert.Equal("5min", Play.Text("mech1Tut(Clone)/Time/Text"));
    }

    [Fact]
    public void DueResearchUnlocksTheNextCard()
    {
        ClockAtTen();
        Menu();
        OpenSet("0");
        Play.Tap("mech1Tut(Clone)");
        Play.Wait(0.5f);

        // Ten minutes on, 10:20 is past 10:15, so the restart unlocks level 1 and clears the slot.
        ClockAtTen(10);
        Restart();
        Assert.Equal(1, PlayerPrefs.GetInt("numAccessUpgrCart0/0"));
        Assert.Equal("", PlayerPrefs.GetString("nameCartUpgrade/0"));
        OpenSet("0");
        // Each card's status moves one step.
        Assert.Equal(GameMenu.instance.statusCart[0], Status("mech1Tut"));
        Assert.Equal(GameMenu.instance.statusCart[1], Status("v0mech2"));
    }

    [Fact]
    public void ResearchNotYetDueKeepsItsCardAndShowsTheTimeLeft()
    {
        ClockAtTen();
        Menu(("coins", 5000));
        OpenSet("0");
        Play.Tap("v0dam1(Clone)");
        Play.Wait(0.5f);
        // v0dam1 started at 10:10 and the clock moves 4 minutes: 10 - 4 = 6 minutes left, stored
        // at leftoverDate[0].
        ClockAtTen(4);
        Restart();
        // The research is not yet due, so the access level stays 0.
        Assert.Equal(0, PlayerPrefs.GetInt("numAccessUpgrCart0/1"));
        Assert.Equal(6f, CheckUpgrade.instance.date[0].leftoverDate[0]);
        OpenSet("0");
        Assert.Equal("6min", Play.Text("v0dam1(Clone)/Time/Text"));
        // While a research runs, the set's other cards take no taps.
        Assert.False(Play.Object("mech1Tut(Clone)").GetComponent<CartUpgrade>().btnWork);

        // A one-day research started on the last day of a month is due on the 1st of the next.
        DateTime monthEnd = new DateTime(DateTime.Today.Year + 1, 1, 31);
        ClockAtTen(0, monthEnd);
        // v0mech4 needs access level 3; started on 31 January it takes a day, so it saves month 2.
        Menu(("coins", 10000), ("numAccessUpgrCart0/0", 3));
        OpenSet("0");
        Play.Tap("v0mech4(Clone)");
        Play.Wait(0.5f);
        Assert.Equal(2f, PlayerPrefs.GetFloat("0/0/3month"));
        ClockAtTen(4, monthEnd);
        Restart();
        OpenSet("0");
        Assert.Equal(3, PlayerPrefs.GetInt("numAccessUpgrCart0/0"));
        // Four minutes after the start, one day is 23 h 56 min away, stored as 56 minutes, 23
        // hours and 0 days.
        Assert.Equal(new[] { 56f, 23f, 0f }, CheckUpgrade.instance.date[0].leftoverDate);
    }

    [Fact]
    public void OfflineTheAlertShowsTheButtonGreysAndNoResearchStarts()
    {
        Play.Start(("TutorialEnd", "yes"));
        Play.Wait(1f);
        Assert.True(Play.Active("AlertInternet"));
        Assert.True(Play.Active("PanelResearch/NoInternet"));
        // Without an address the menu shows the internet alert and the NoInternet cover, and greys
        // the tab.
        Assert.Equal(Color.gray, Play.Object("PanelMenu/0").GetComponent<Image>().color);
        Play.Tap("BtnAlertOk");
        Assert.False(Play.Active("AlertInternet"));
        Play.Tap("PanelResearch/0");
        Play.Wait(1f);
        Play.Tap("mech1Tut(Clone)");
        Play.Wait(0.5f);
        Assert.Equal(3000, PlayerPrefs.GetInt("coins"));
        Assert.Equal("", PlayerPrefs.GetString("nameCartUpgrade/0"));
        // Offline, a card tap pays nothing and saves no slot, and no bundle file a is written.
        Assert.False(File.Exists(Path.Combine(Settings.DataPath, "a")));
        Assert.False(Play.Active("LoadingScreen/Loading"));

        // The clock is read to start the research, then the time server is lost before the due date is saved.
        ClockAtTen();
        Menu();
        OpenSet("0");
        Play.Tap("mech1Tut(Clone)");
        // The address is dropped right after the tap, before the due date is saved.
        Settings.StudioServer = "";
        Play.Wait(3f);
        Assert.Equal(3000, PlayerPrefs.GetInt("coins"));
        Assert.Equal("3000", Play.Text("Top/Coins"));
        Assert.False(Play.Active("SplashLoad"));
        // No coins are taken, the label still reads 3000, SplashLoad is hidden and no slot is
        // saved.
        Assert.Equal("", PlayerPrefs.GetString("nameCartUpgrade/0"));
        Settings.StudioServer = server.Address;
        Play.Tap("mech1Tut(Clone)");
        Play.Wait(0.5f);
        // Once the server is back, the same tap starts the research normally.
        Assert.Equal(2500, PlayerPrefs.GetInt("coins"));
        Assert.Equal("0/0/0", PlayerPrefs.GetString("nameCartUpgrade/0"));
    }

    [Fact]
    public void ResearchAdTakesThreeHoursOffAndRestartsTheTimer()
    {
        ClockAtTen();
        Menu(("coins", 10000), ("numAccessUpgrCart0/0", 3));
        OpenSet("0");
        Play.Tap("v0mech4(Clone)");
        Play.Wait(0.5f);
        // The one-day research started at 10:10 saves hour 10 and minute 10.
        Assert.Equal(10f, PlayerPrefs.GetFloat("0/0/3hour"));
        // A long research offers an ad that cuts three hours, in place of Finish Now.
        Assert.Equal("-3 hours", Play.Text("v0mech4(Clone)/Minus/Text"));
        Play.Tap("v0mech4(Clone)/Minus");
        Play.Wait(0.5f);
        Assert.Equal(21f, PlayerPrefs.GetFloat("0/0/3minusHour"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("0/0/3minusMinut"));
        // A finished ad lowers the saved due hour from 10 to 7, keeps minute 10 and saves
        // minusHour and minusMinut.
        Assert.Equal(7f, PlayerPrefs.GetFloat("0/0/3hour"));
        Assert.Equal(10f, PlayerPrefs.GetFloat("0/0/3min"));
        Assert.False(Play.Active("SplashLoad"));

        Settings.AdResult = UnityEngine.Advertisements.ShowResult.Skipped;
        Play.Tap("v0mech4(Clone)/Minus");
        Play.Wait(0.5f);
        Assert.False(Play.Active("SplashLoad"));
        Assert.Equal(1f, AudioListener.volume);
        // A skipped ad leaves the due hour at 7 and restores the volume.
        Assert.Equal(7f, PlayerPrefs.GetFloat("0/0/3hour"));

        Settings.AdReady = false;
        Play.Tap("v0mech4(Clone)/Minus");
        Play.Wait(0.5f);
        Assert.False(Play.Active("SplashLoad"));
        // With no ad ready nothing changes, and no splash stays up.
        Assert.Equal(7f, PlayerPrefs.GetFloat("0/0/3hour"));
    }

    [Fact]
    public void MapBundleIsDownloadedOnceAndTheLevelsMapIsPlacedFromIt()
    {
        Menu();
        string bundle = Path.Combine(Settings.DataPath, "a");
        // The first menu start downloads the map bundle into file a in the data folder, and the
        // file begins with AssetBundle.Magic.
        Assert.StartsWith(AssetBundle.Magic, File.ReadAllText(bundle));
        Assert.False(Play.Active("LoadingScreen/Loading"));
        Restart();
        // The restart finds the file, so the server is asked only once in total.
        Assert.Equal(1, server.Requests.Count(r => r == "/bundle/android/lvlmap"));
        Play.Tap("Flag03");
        Play.Tap("BtnPlay");
        Assert.True(Play.Active("LoadingScreen/Loading"));
        Play.Wait(2f);
        Assert.Equal("Level03", Play.Scene);
        // Level 3 shows the loading screen until map 3 from the bundle is placed under
        // LevelParent/Map.
        Assert.True(Play.Active("LevelParent/Map/3(Clone)"));
        Assert.False(Play.Active("LoadingScreen/Loading"));
    }

    [Fact]
    public void WithoutItsBundleTheLevelKeepsTheLoadingScreen()
    {
        Menu();
        Play.Tap("Flag12");
        Play.Tap("BtnPlay");
        Play.Wait(2f);
        Assert.Equal("Level12", Play.Scene);
        // Level 12 has no map to place, so Map stays empty and the loading screen stays up.
        Assert.Empty(Play.Object("LevelParent/Map").transform.Cast<Transform>());
        Assert.True(Play.Active("LoadingScreen/Loading"));

        // Back to the menu and straight into the level again: the menu load's end does not hide the level's screen.
        Play.Tap("PanelPause/quit");
        Play.Tap("PanelAsk/Yes");
        Play.Wait(2f);
        Assert.Equal("MainMenu", Play.Scene);
        Play.Tap("Flag12");
        Play.Tap("BtnPlay");
        Play.Wait(7f);
        Assert.Equal("Level12", Play.Scene);
        // Even 7 s later, the loading screen remains.
        Assert.True(Play.Active("LoadingScreen/Loading"));
    }

    [Fact]
    public void NewGameLinkShowsTheButtonIsCachedAndOpened()
    {
        server.NewGameLink = "https://games.example/next";
        Menu();
        Assert.True(Play.Active("BtnNewGame"));
        // The link from the server makes BtnNewGame visible and is saved as LinkToStore.
        Assert.Equal("https://games.example/next", PlayerPrefs.GetString("LinkToStore"));
        server.NewGameLink = "https://games.example/other";
        Restart();
        // After a restart the cached first link is opened, not the server's new one, and the link
        // path has been requested only once.
        Assert.Contains("OpenURL: https://games.example/next", Play.Output(() => Play.Tap("BtnNewGame")));
        Assert.Equal(1, server.Requests.Count(r => r == "/newgames/tactics/game.php"));
    }

    [Fact]
    public void NoLinkOrAnUnfinishedTutorialKeepsTheNewGameButtonHidden()
    {
        Menu();
        Assert.False(Play.Active("BtnNewGame"));
        // With no link the button stays hidden and GameDone stays 0.
        Assert.Equal(0, PlayerPrefs.GetInt("GameDone"));
        server.NewGameLink = "https://games.example/next";
        int asked = server.Requests.Count(r => r == "/newgames/tactics/game.php");
        Play.Start();
        Settings.StudioServer = server.Address;
        Play.Wait(1f);
        Assert.Equal("MainMenuTut", Play.Scene);
        Assert.False(Play.Active("BtnNewGame"));
        // A fresh start with the tutorial unfinished loads MainMenuTut, keeps the button hidden
        // and never asks for the link, even though the server now has one.
        Assert.Equal(asked, server.Requests.Count(r => r == "/newgames/tactics/game.php"));
    }
}
