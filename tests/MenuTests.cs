/*
 * Each test starts through the Menu helper, which begins on an empty data folder with any saved
 * keys and marks the tutorial done before the first frame so that MainMenu loads. It then taps the
 * menu and checks PlayerPrefs, visible texts and panel animators. Play.Start leaves the time
 * server address empty, so panels that need that server stay shut here. Tests call Menu or
 * Play.Restart again midway: Menu starts over on a new data folder, while Restart keeps the folder
 * so saved settings and balances can be checked. The default balances traced below are 3000 coins
 * and 10 gems.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu's jobs, played by taps on the player's MainMenu scene.</summary>
public class MenuTests
{
    static void Menu(params (string key, object value)[] saved)
    {
        // TutorialEnd is set after Play.Start but before the first wait, so the very first frames
        // already see it.
        Play.Start(saved);
        PlayerPrefs.SetString("TutorialEnd", "yes");
        Play.Wait(1f);
        Assert.Equal("MainMenu", Play.Scene);
    }

    /// <summary>
    /// Reads the Animator's move flag, which shows whether a panel or button has slid.
    /// </summary>
    static bool Moved(string path) => Play.Object(path).GetComponent<Animator>().GetBool("move");

    [Fact]
    public void RatePromptWithFourStarsOpensTheStoreAndMarksRated()
    {
        // Eight plays counted, no rating yet and a victory bring the prompt up; a count of seven,
        // in the next test, does not.
        Menu(("rate", 0), ("amountForRate", 8), ("WasVictory", 1));
        Assert.True(Play.Active("PanelRateUs"));
        string output = Play.Output(() =>
        {
            Play.Tap("Stars/Star3");
            // Star3 counts as four stars: with BtnRate it prints an OpenURL for the store page and
            // saves rate 1.
            Play.Tap("BtnRate");
            Play.Wait(0.5f);
        });
        Assert.Contains("OpenURL: https://play.google.com/store/apps", output);
        Assert.Equal(1, PlayerPrefs.GetInt("rate"));
        // The chosen star is drawn white.
        Assert.Equal(Color.white, Play.Object("Stars/Star3").GetComponent<Image>().color);
    }

    [Fact]
    public void RatePromptWithFewStarsClosesAndResetsTheCounter()
    {
        Menu(("rate", 0), ("amountForRate", 8), ("WasVictory", 1));
        Play.Tap("Stars/Star1");
        Play.Tap("BtnRate");
        Play.Wait(0.5f);
        // A low rating closes the panel, resets amountForRate to 0 and leaves rate at 0, so the
        // prompt can return later.
        Assert.False(Play.Active("PanelRateUs"));
        Assert.Equal(0, PlayerPrefs.GetInt("amountForRate"));
        Assert.Equal(0, PlayerPrefs.GetInt("rate"));

        Menu(("rate", 0), ("amountForRate", 7), ("WasVictory", 1));
        Assert.False(Play.Active("PanelRateUs"));
    }

    [Fact]
    public void SidePanelsSlideAndTheResearchPanelNeedsTheTimeServer()
    {
        Menu();
        Play.Tap("PanelMenu/2");
        Play.Wait(1f);
        Assert.True(Moved("PanelShop"));
        // The shop tab slides its panel out and shows ScreenBlock behind it.
        Assert.True(Play.Active("ScreenBlock"));
        Play.Tap("PanelMenu/4");
        Play.Wait(1f);
        Assert.False(Moved("PanelShop"));
        // Another tab replaces the open panel.
        Assert.True(Moved("PanelSettings"));
        Play.Tap("PanelMenu/0");
        Play.Wait(1f);
        // Without a time server the research tab does not slide, and the settings panel stays.
        Assert.False(Moved("PanelResearch"));
        Assert.True(Moved("PanelSettings"));
        Play.Tap("PanelMenu/1");
        Play.Wait(1f);
        Assert.False(Moved("PanelSettings"));
        // Tab 1 closes the open panel and hides ScreenBlock.
        Assert.False(Play.Active("ScreenBlock"));
    }

    [Fact]
    public void BackButtonStepsDownFromTheShopToTheMissionAndThenCloses()
    {
        Menu();
        Play.Tap("Flag02");
        Play.Wait(1f);
        Assert.True(Moved("PanelMission"));
        Play.Tap("BtnGems");
        Play.Wait(1f);
        Assert.False(Moved("PanelMission"));
        Assert.True(Moved("PanelGems"));
        // Each back tap goes one step down: from gems to the mission, then from the mission to
        // nothing, with BtnBack sliding away alongside the last panel.
        Play.Tap("BtnBack");
        Play.Wait(1f);
        Assert.False(Moved("PanelGems"));
        Assert.True(Moved("PanelMission"));
        Play.Tap("BtnBack");
        Play.Wait(1f);
        Assert.False(Moved("PanelMission"));
        Assert.False(Moved("BtnBack"));
    }

    [Fact]
    public void SettingsAreSavedComeBackAfterARestartAndSilenceTheAudio()
    {
        Menu();
        AudioSource music = Object.FindObjectOfType<AudioManager>().sound[0].source;
        // One of the first two sound sources plays at menu start.
        Assert.True(music.isPlaying || Object.FindObjectOfType<AudioManager>().sound[1].source.isPlaying);
        Play.Tap("PanelSettings/Music");
        Play.Tap("PanelSettings/Sound");
        // The Shake toggle exists only in the level's pause panel, not in the menu's settings.
        Assert.Null(Host.Find("PanelSettings/Shake"));
        Assert.Equal("no", PlayerPrefs.GetString("music"));
        Assert.Equal("no", PlayerPrefs.GetString("sound"));
        Assert.False(Object.FindObjectOfType<AudioManager>().sound[1].source.isPlaying);

        Play.Restart();
        Play.Wait(1f);
        GameMenu menu = GameMenu.instance;
        // After a restart on the same folder, the saved no values set m to 1, colour both buttons
        // red and keep music and click sounds silent.
        Assert.Equal(1, menu.m);
        Assert.Equal(menu.red, menu.musicBtn.color);
        Assert.Equal(menu.red, menu.soundBtn.color);
        AudioManager audio = Object.FindObjectOfType<AudioManager>();
        Assert.False(audio.sound[1].source.isPlaying);
        audio.Play("Click1");
        Assert.False(System.Array.Find(audio.sound, s => s.name == "Click1").source.isPlaying);

        Play.Tap("PanelSettings/Music");
        // Turning music back on saves yes and starts sound[1].
        Assert.Equal("yes", PlayerPrefs.GetString("music"));
        Assert.True(audio.sound[1].source.isPlaying);
    }

    [Fact]
    public void ChosenLanguageIsSavedAndRefillsTheMenuTexts()
    {
        Menu();
        Play.Tap("BtnLanguage");
        Assert.True(Play.Active("SheetLanguage"));
        Play.Tap("SheetLanguage/Russian");
        // Choosing Russian saves ru, refills the labels at once and shows LoadScreen.
        Assert.Equal("ru", PlayerPrefs.GetString("Lang"));
        Assert.Equal("Магазин", Play.Text("PanelMenu/2/Label"));
        Assert.Equal("Язык", Play.Text("BtnLanguage/Label"));
        Assert.True(Play.Active("LoadScreen"));
        // LoadScreen is gone within 11 s.
        Play.Wait(11f);
        Assert.False(Play.Active("LoadScreen"));
        Play.Restart();
        Play.Wait(1f);
        Assert.Equal("Магазин", Play.Text("PanelMenu/2/Label"));
        Play.Tap("BtnLanguage");
        Play.Tap("SheetLanguage/English");
        // Choosing English refills the labels without a restart.
        Assert.Equal("Shop", Play.Text("PanelMenu/2/Label"));
        Play.Tap("SheetLanguage/Close");
        Assert.False(Play.Active("SheetLanguage"));
    }

    [Fact]
    public void LanguageFileFollowsTheSystemLanguageUntilOneIsChosen()
    {
        // The host's system language is global, so the finally block sets it back for the tests
        // that follow; the assembly attribute keeps tests from running in parallel.
        UnityEngine.StandIn.Settings.SystemLanguage = SystemLanguage.Ukrainian;
        try
        {
            Menu();
            // With no saved Lang, a Ukrainian system loads the ru file.
            Assert.Equal("ru", Localization.instance.lang.lang);
            Assert.Equal("Магазин", Play.Text("PanelMenu/2/Label"));
            // A saved Lang wins over the system language.
            Menu(("Lang", "eng"));
            Assert.Equal("eng", Localization.instance.lang.lang);
        }
        finally { UnityEngine.StandIn.Settings.SystemLanguage = SystemLanguage.English; }
    }

    [Fact]
    public void GemsBuyABoostAndCoinsAndTheBalancesAreSaved()
    {
        Menu();
        Play.Tap("PanelMenu/2");
        Play.Tap("ShopBoost");
        Play.Wait(1f);
        Assert.True(Moved("PanelBoost"));
        // restore1 spends 5 of the 10 gems on one hp boost and starts the wheel at x1.
        Play.Tap("restore1");
        Assert.Equal(1, PlayerPrefs.GetInt("boostHp"));
        Assert.Equal(5, PlayerPrefs.GetInt("gems"));
        Assert.Equal("x1", Play.Text("Wheel/Count"));
        Assert.Contains("go", Play.Object("Wheel").GetComponent<Animator>().triggers);
        Play.Tap("restore1");
        // A second tap straight away adds no boost.
        Assert.Equal(1, PlayerPrefs.GetInt("boostHp"));
        Play.Wait(2f);
        Play.Tap("CloseWheel");

        // CoinPack1 costs 50 gems: 60 - 50 = 10 gems, and 3000 + 100000 = 103000 coins.
        Menu(("gems", 60));
        Play.Tap("CoinPack1");
        Assert.Equal(10, PlayerPrefs.GetInt("gems"));
        Assert.Equal(103000, PlayerPrefs.GetInt("coins"));
        Assert.Equal("100000", Play.Text("AlertBuyCoins/Amount"));
    }

    [Fact]
    public void ShopShortfallsOpenTheGemShop()
    {
        Menu();
        // With only 10 gems CoinPack1 is refused, and the gem shop slides in instead.
        Play.Tap("CoinPack1");
        Assert.Equal(10, PlayerPrefs.GetInt("gems"));
        Play.Wait(1f);
        Assert.True(Moved("PanelGems"));

        Menu(("gems", 2));
        Play.Tap("PanelResearch/0");
        Play.Tap("v0mech4(Clone)/Cost");
        Assert.True(Moved("PanelBuyCoin"));
        // v0mech4 costs 3000 more coins than the default 3000, so the shortfall offer asks 6 gems.
        Assert.Equal("Buy the missing 3000 coins", Play.Text("PanelBuyCoin/Window/Body/Message"));
        Assert.Equal("6", Play.Text("PanelBuyCoin/Window/Body/Price/Amount"));
        // With 2 gems that offer opens the gem offer and spends nothing.
        Play.Tap("BtnBuyMissing");
        Assert.True(Moved("PanelBuyGem"));
        Assert.Equal("Get 10 Gems for", Play.Text("PanelBuyGem/Window/Body/Message"));
        Assert.Equal(2, PlayerPrefs.GetInt("gems"));

        Menu();
        Play.Tap("PanelResearch/0");
        Play.Tap("v0mech4(Clone)/Cost");
        Play.Tap("BtnBuyMissing");
        // With 10 gems the missing coins are bought: 10 - 6 = 4 gems and 3000 + 3000 = 6000 coins,
        // and the research itself is not paid here.
        Assert.Equal(4, PlayerPrefs.GetInt("gems"));
        Assert.Equal(6000, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void RewardedAdsGiveCoinsAndASpinOfTheWheel()
    {
        Menu(("gems", 30));
        Play.Tap("PanelMenu/2");
        Play.Tap("ShopBoost");
        Play.Wait(1f);
        Play.Tap("restore3");
        // restore3 fills the wheel with ten spins.
        Assert.Equal("x10", Play.Text("Wheel/Count"));
        Play.Wait(2f);
        Play.Tap("CloseWheel");
        Play.Tap("BtnAdsWheel");
        Play.Wait(0.1f);
        // The ad spin adds one more, so the three boost counts sum to 11.
        Assert.Equal(11, PlayerPrefs.GetInt("boostHp") + PlayerPrefs.GetInt("boostLaser") + PlayerPrefs.GetInt("boostEnergy"));
        Assert.Equal("x1", Play.Text("Wheel/Count"));
        Assert.Contains("go", Play.Object("Wheel").GetComponent<Animator>().triggers);

        // A finished rewarded ad prints its result and pays 500 coins, raising 3000 to 3500.
        string output = Play.Output(() => Play.Tap("BtnAdsCoins"));
        Assert.Contains("Ad shown: rewardedVideo (Finished)", output);
        Play.Wait(1.5f);
        Assert.Equal("3500", Play.Text("Top/Coins"));
        // Volume is back at 1 after the ad.
        Assert.Equal(1f, AudioListener.volume);
        // The new balance survives a restart.
        Play.Restart();
        Play.Wait(1f);
        Assert.Equal("3500", Play.Text("Top/Coins"));
    }

    [Fact]
    public void AdsPayNothingWhenSkippedUnavailableOrDuringTheTutorial()
    {
        Menu();
        // A skipped ad restores the volume but pays nothing.
        UnityEngine.StandIn.Settings.AdResult = UnityEngine.Advertisements.ShowResult.Skipped;
        Play.Tap("BtnAdsCoins");
        Play.Wait(0.1f);
        Assert.Equal(1f, AudioListener.volume);
        UnityEngine.StandIn.Settings.AdResult = UnityEngine.Advertisements.ShowResult.Finished;
        // With no ad ready, the wheel button gives no spin.
        UnityEngine.StandIn.Settings.AdReady = false;
        Play.Tap("BtnAdsWheel");
        UnityEngine.StandIn.Settings.AdReady = true;
        // With the tutorial marked unfinished, the coin ad pays nothing either.
        PlayerPrefs.SetString("TutorialEnd", "no");
        Play.Tap("BtnAdsCoins");
        Play.Wait(1.5f);
        // Across all three cases coins stay at 3000 and no boosts exist.
        Assert.Equal("3000", Play.Text("Top/Coins"));
        Assert.Equal(0, PlayerPrefs.GetInt("boostHp") + PlayerPrefs.GetInt("boostLaser") + PlayerPrefs.GetInt("boostEnergy"));
    }

    [Fact]
    public void FlagOpensTheMissionWithTheDifficultiesItsStarsAllowAndPlayLoadsTheLevel()
    {
        // Saving numLvl4 as 3 opens one extra difficulty on level 5, read back as openNum 1.
        Menu(("numLvl4", 3));
        Play.Tap("Flag05");
        Assert.True(Moved("PanelMission"));
        Assert.Equal("Level 5", Play.Text("PanelMission/Title"));
        Assert.Equal(1, GameLevels.instance.openNum);
        // Tapping difficulty 2, beyond openNum, shows Missions[1].
        Play.Tap("Difficulty/2");
        Assert.Equal(global::Menu.Missions[1], Play.Text("PanelMission/Description"));
        Play.Tap("Difficulty/0");
        Assert.Equal(global::Menu.Missions[0], Play.Text("PanelMission/Description"));
        // Play saves the chosen difficulty as MissionNum and shows the loading screen.
        Play.Tap("BtnPlay");
        Assert.Equal(0, PlayerPrefs.GetInt("MissionNum"));
        Assert.True(Play.Active("LoadingScreen/Loading"));
        Play.Wait(0.1f);
        float progress = Play.Object("Loading/Bar/Fill").GetComponent<Image>().fillAmount;
        // 0.1 s in, the bar is past 0.3 and not above full.
        Assert.InRange(progress, 0.3f, 1f);
        Play.Wait(0.5f);
        // Level05 is active 0.6 s after the tap.
        Assert.Equal("Level05", Play.Scene);
    }

    [Fact]
    public void LibraryShowsOneArticleAtATimeAndOpensTheStudioPage()
    {
        Menu();
        Play.Tap("Article2");
        Assert.True(Play.Active("PanelLibrary/Article/LibraryCannon(Clone)"));
        Play.Tap("Article5");
        Play.Wait(0.1f);
        Assert.True(Play.Active("PanelLibrary/Article/LibraryShock(Clone)"));
        // Each article tap replaces the one shown, so Article holds a single child.
        Assert.Equal(1, Play.Object("PanelLibrary/Article").transform.childCount);
        // BtnStudio prints an OpenURL line for the studio page.
        Assert.Contains("OpenURL: https://games-studio.example/", Play.Output(() => Play.Tap("BtnStudio")));
    }
}
