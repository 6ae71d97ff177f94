/*
 * Each test seeds saved preferences through Play.Start, waits one second for the launch to settle,
 * and then checks the loaded scene, the stored preferences and the text and visibility of menu
 * objects. The first test covers which menu a launch opens. The second covers the defaults,
 * balances, flags and shop entries written on the main menu's first start. The third covers saved
 * balances being kept.
 */
using UnityEngine;
using Xunit;

/// <summary>Launch routing and the menu's first start.</summary>
public class StartTests
{
    /// <summary>
    /// Each Play.Start is a fresh launch, so the three cases are independent; a stored "no" leads
    /// to the same tutorial menu as a missing key.
    /// </summary>
    [Fact]
    public void FreshPlayerLandsInTutorialMenuAndFinishedOneInMainMenu()
    {
        Play.Start();
        Play.Wait(1f);
        Assert.Equal("MainMenuTut", Play.Scene);

        Play.Start(("TutorialEnd", "yes"));
        Play.Wait(1f);
        Assert.Equal("MainMenu", Play.Scene);

        Play.Start(("TutorialEnd", "no"));
        Play.Wait(1f);
        Assert.Equal("MainMenuTut", Play.Scene);
    }

    [Fact]
    public void FirstMenuStartWritesDefaultsGivesCoinsAndUnlocksFlags()
    {
        Play.Start(("TutorialEnd", "yes"), ("numLvl0", 2));
        Play.Wait(1f);

        Assert.Equal("done", PlayerPrefs.GetString("dataGame"));
        Assert.Equal("yes", PlayerPrefs.GetString("music"));
        Assert.Equal("yes", PlayerPrefs.GetString("sound"));
        Assert.Equal("no", PlayerPrefs.GetString("purchase"));
        // No balance was seeded, so the defaults 3000 and 10 are expected both in preferences and
        // in the top bar.
        Assert.Equal(3000, PlayerPrefs.GetInt("coins"));
        Assert.Equal(10, PlayerPrefs.GetInt("gems"));
        Assert.Equal("3000", Play.Text("Top/Coins"));
        Assert.Equal("10", Play.Text("Top/Gems"));
        Assert.True(Play.Active("Flag01/Done"));
        Assert.True(Play.Active("Flag30/Done"));
        Assert.Equal("50", Play.Text("GemPack1/Quantity/Text"));
        Assert.Equal("3.99$", Play.Text("GemPack1/Price/Text"));
        Assert.Equal("100000", Play.Text("CoinPack1/Quantity/Text"));
        Assert.False(Play.Active("PanelRateUs"));

        // Only colours are compared, so the test passes for any palette where Flag01's Star1
        // differs from its Star2 and Flag02's Star0 matches the closed colour.
        var open = Play.Object("Flag01/Stars/Star1").GetComponent<SpriteRenderer>().color;
        var closed = Play.Object("Flag01/Stars/Star2").GetComponent<SpriteRenderer>().color;
        Assert.NotEqual(open, closed);
        Assert.Equal(closed, Play.Object("Flag02/Stars/Star0").GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void SavedBalanceIsKeptEvenWhenSpentDownToZero()
    {
        // Gems seeded at 0 must show as 0 rather than being replaced by the default 10.
        Play.Start(("TutorialEnd", "yes"), ("coins", 1234), ("gems", 0));
        Play.Wait(1f);
        Assert.Equal("1234", Play.Text("Top/Coins"));
        Assert.Equal("0", Play.Text("Top/Gems"));
    }
}
