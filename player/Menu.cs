/*
 * Builds a menu scene's objects. It registers the library articles, places the camera and canvas,
 * and creates GameMenu before any other component. It then fills GameMenu panel by panel: top bar,
 * side menu and its five panels, research cards, shop, library, settings, rate prompt and map.
 * Next it adds GameLevels, Localization, CheckUpgrade, LinkToServer, ShowAds, LoadAssetbunle and
 * NewGameLink in that order. Buttons are wired by method name and argument with Build.Click, and
 * presses, drags and flag taps go through EventTrigger entries. Finally Tutorial.Menu receives the
 * map's and two research lines' ScrollRects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The menu scenes MainMenu and MainMenuTut (the same objects; GameMenu and ManagerTut tell them
/// apart by the scene's name). UI first, then the script objects in the order their Start reads
/// each other's instance: MotherShip (GameMenu), GameLevels, Localization, CheckUpgrade,
/// LinkToServer, ShowAds, LoadAssetbunle, NewGameLink, ManagerTut.
/// </summary>
public static class Menu
{
    /// <summary>
    /// The first five strings label the side-menu buttons. The sixth labels the language button,
    /// and all six labels go to Localization.mainMenu.
    /// </summary>
    public static readonly string[] MenuLabels = { "Research", "Map", "Shop", "Library", "Settings", "Language" };
    /// <summary>
    /// Built in this order, so the code below reads panelsRightMenu[0] as research, 1 as map, 2 as
    /// shop, 3 as library and 4 as settings.
    /// </summary>
    public static readonly string[] SidePanels = { "PanelResearch", "PanelMap", "PanelShop", "PanelLibrary", "PanelSettings" };
    /// <summary>
    /// GemPacks and GemPrices are parallel (four packs), as are CoinPacks and CoinPrices (three).
    /// The Pack loops below build exactly four and three packs to match.
    /// </summary>
    public static readonly int[] GemPacks = { 10, 50, 120, 300 };
    public static readonly float[] GemPrices = { 0.99f, 3.99f, 7.99f, 14.99f };
    public static readonly int[] CoinPacks = { 15000, 100000, 250000 };
    public static readonly float[] CoinPrices = { 10f, 50f, 100f };
    /// <summary>
    /// Each id serves both as the boost button's name and as its BuyBoost argument.
    /// </summary>
    public static readonly string[] Boosts = { "restore1", "restore2", "restore3", "laser1", "laser2", "laser3", "energy1", "energy2", "energy3" };
    /// <summary>
    /// Indexed by mission number 0..2 and handed to GameLevels as desT.
    /// </summary>
    public static readonly string[] Missions =
    {
        "Destroy every wave of the enemy.",
        "Hold the control points: losing them all loses the battle.",
        "One wave of unknown size. Survive it."
    };
    /// <summary>
    /// The article names are registered as resources and also set how many library buttons are
    /// made, six here.
    /// </summary>
    public static readonly string[] Articles = { "LibraryMg", "LibraryCopter", "LibraryCannon", "LibraryAssist", "LibraryArt", "LibraryShock" };

    public static void Create(bool tutorial)
    {
        // Each name is registered as an asset whose builder makes a UI object carrying that same
        // name.
        Articles.ToList().ForEach(a => Resources.Register(a, UnityEngine.StandIn.Engine.BuildAsset(() => Build.Ui(a))));
        Scenes.Camera(new Vector3(0f, 10f, -10f), Quaternion.Euler(45f, 0f, 0f));
        Transform canvas = Build.Ui("Canvas").transform;
        // GameMenu is created first, and every panel below is stored on it as it is built.
        GameObject mother = Build.Go("MotherShip");
        GameMenu menu = mother.AddComponent<GameMenu>();

        // ---- top bar, side menu and its panels
        Transform top = Build.Ui("Top", canvas).transform;
        menu.txtCoins = Build.Label("Coins", top);
        menu.txtGems = Build.Label("Gems", top);
        // BtnCoinsGems takes 0 for coins and 1 for gems. Ads takes 0 for coins and 3 for the
        // wheel.
        Build.Btn("BtnCoins", top).Click(menu, "BtnCoinsGems", 0);
        Build.Btn("BtnGems", top).Click(menu, "BtnCoinsGems", 1);
        Build.Btn("BtnAdsCoins", top).Click(menu, "Ads", 0);
        Build.Btn("BtnAdsWheel", top).Click(menu, "Ads", 3);

        menu.panelMenu = Build.Ui("PanelMenu", canvas);
        var labels = new Text[6];
        // Only five side-menu buttons, "0".."4", are built here; labels[5] is filled later by the
        // language button. Each button's Animator is passed both to RightPanelBtnMenu on click and
        // to PointerDown on press.
        for (int i = 0; i < 5; i++)
        {
            Button b = Build.Btn(i.ToString(), menu.panelMenu.transform);
            Animator a = b.gameObject.AddComponent<Animator>();
            b.Click(menu, "RightPanelBtnMenu", a);
            Build.On(b.gameObject, EventTriggerType.PointerDown).AddPersistent(menu, "PointerDown", a);
            labels[i] = Build.Label("Label", b.transform, MenuLabels[i]);
            Build.Img("Chosen", b.transform);
        }
        menu.panelsRightMenu = SidePanels.Select(n => Build.Anim(n, canvas)).ToArray();
        menu.screenBlock = Build.Panel("ScreenBlock", canvas, false);

        // ---- research: the nine sets, the cards' panels and the back button
        Transform research = menu.panelsRightMenu[0].transform;
        // NoInternet sits inside the research panel, starts hidden, and is also given to
        // LinkToServer as panelAlert.
        GameObject noInternet = Build.Panel("NoInternet", research, false);
        Build.Label("Text", noInternet.transform, "No connection to the time server");
        // Nine set buttons read SetTitles[0..8], while Balance reads only the first eight titles.
        for (int i = 0; i < 9; i++)
        {
            Button b = Build.Btn(i.ToString(), research);
            b.Click(menu, "BtnOpenUpgrade", b.gameObject.AddComponent<Animator>());
            Build.Label("Label", b.transform, Research.SetTitles[i]);
        }
        menu.panelUpgrades = Build.Anim("PanelUpgrades", canvas);
        Transform frame = Build.Ui("Frame", menu.panelUpgrades.transform).transform;
        menu.titleCurUpgrade = Build.Label("Title", frame);
        Transform lines = Build.Ui("Lines", frame).transform;
        // Each of the four card lines scrolls vertically only. A drag's begin and end entries call
        // CheckScroll with true and then false. Host.Drag sends both in one frame.
        var scrolls = new ScrollRect[4];
        menu.panelCart = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject line = Build.Ui("Line" + i, lines);
            scrolls[i] = line.AddComponent<ScrollRect>();
            scrolls[i].horizontal = false;
            Build.On(line, EventTriggerType.BeginDrag).AddPersistent(menu, "CheckScroll", true);
            Build.On(line, EventTriggerType.EndDrag).AddPersistent(menu, "CheckScroll", false);
            menu.panelCart[i] = Build.Ui("Content" + i, line.transform).transform;
        }
        menu.panelUpgradeCart = Build.Anim("PanelUpgradeCart", canvas);
        menu.btnBack = Build.Anim("BtnBack", canvas);
        // The Button is added to the BtnBack Animator's own object, so that Animator is both the
        // tap target and the argument.
        Button back = menu.btnBack.gameObject.AddComponent<Button>();
        back.Click(menu, "BtnCloseUpgradeCart", menu.btnBack);
        Build.On(back.gameObject, EventTriggerType.PointerDown).AddPersistent(menu, "PointerDown", menu.btnBack);
        menu.offsetArray = new[] { 380f, 300f };
        menu.speedScroll = 10f;
        menu.statusCart = new[] { Build.Rgb(0.2f, 0.8f, 0.2f), Build.Rgb(1f, 0.8f, 0.1f), Build.Rgb(0.4f, 0.4f, 0.4f), Color.black, Build.Rgb(0.25f, 0.25f, 0.25f) };
        menu.splashLoad = Build.Panel("SplashLoad", canvas, false);
        // CardTemplates stays inactive. Research.Sets builds the card templates under it and
        // returns them as prefabCarts.
        GameObject templates = Build.Ui("CardTemplates", canvas, false);
        menu.prefabCarts = Research.Sets(templates.transform, menu);

        // ---- shop
        Transform shop = menu.panelsRightMenu[2].transform;
        Build.Btn("ShopCoins", shop).Click(menu, "ChoseShop", 0);
        Build.Btn("ShopGems", shop).Click(menu, "ChoseShop", 1);
        Build.Btn("ShopBoost", shop).Click(menu, "ChoseShop", 2);
        menu.panelGems = Build.Anim("PanelGems", canvas);
        menu.quantityGems = GemPacks;
        menu.costGems = GemPrices;
        // Gem packs get no Button here, while each coin pack gets one that passes its index to
        // BuyCoinForGems.
        menu.btnGems = Enumerable.Range(0, 4).Select(i => Pack("GemPack" + i, menu.panelGems.transform)).ToArray();
        menu.panelCoins = Build.Anim("PanelCoins", canvas);
        menu.qCoins = CoinPacks;
        menu.costCoins = CoinPrices;
        menu.btnCoins = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject pack = Pack("CoinPack" + i, menu.panelCoins.transform);
            pack.AddComponent<Button>().Click(menu, "BuyCoinForGems", i);
            return pack;
        }).ToArray();
        menu.panelBoost = Build.Anim("PanelBoost", canvas);
        foreach (string id in Boosts) Build.Btn(id, menu.panelBoost.transform).Click(menu, "BuyBoost", id);
        menu.addMoney = Build.Anim("AddMoney", canvas);
        menu.panelBuyCoin = Build.Anim("PanelBuyCoin", canvas);
        Transform buyCoin = Build.Ui("Window", menu.panelBuyCoin.transform).transform;
        Transform buyCoinBody = Build.Ui("Body", buyCoin).transform;
        Build.Img("Icon", buyCoinBody);
        Build.Label("Message", buyCoinBody);
        Build.Label("Amount", Build.Ui("Price", buyCoinBody).transform);
        // OneGem is created and then hidden at once.
        Build.Label("OneGem", buyCoin, "One gem is enough").gameObject.SetActive(false);
        Build.Btn("BtnBuyMissing", buyCoin).Click(menu, "BtnChoseGemsForCoins");
        menu.panelBuyGem = Build.Anim("PanelBuyGem", canvas);
        Transform buyGemBody = Build.Ui("Body", Build.Ui("Window", menu.panelBuyGem.transform).transform).transform;
        Build.Img("Icon", buyGemBody);
        Build.Label("Message", buyGemBody);
        Build.Label("Amount", Build.Ui("Price", buyGemBody).transform);
        menu.alertBuyCoins = Build.Anim("AlertBuyCoins", canvas);
        Build.Img("Icon", menu.alertBuyCoins.transform);
        Build.Label("Amount", menu.alertBuyCoins.transform);
        menu.animWheel = Build.Anim("Wheel", canvas);
        menu.txtBoost = Build.Label("Count", menu.animWheel.transform);
        menu.spriteBoost = Build.Img("Boost", menu.animWheel.transform);
        // The wheel's boost count, boost image and close button all sit under the Wheel animator.
        Build.Btn("CloseWheel", menu.animWheel.transform).Click(menu, "CloseWheel");
        menu.bHp = new Sprite("boostHp");
        menu.bLs = new Sprite("boostLaser");
        menu.bEn = new Sprite("boostEnergy");

        // ---- library
        menu.panelLibrary = menu.panelsRightMenu[3];
        Build.Ui("Article", menu.panelLibrary.transform);
        // Article buttons pass indices 0..5 to OpenArticleLibr. BtnStudio calls OpenLibrary with
        // 0.
        for (int i = 0; i < Articles.Length; i++) Build.Btn("Article" + i, menu.panelLibrary.transform).Click(menu, "OpenArticleLibr", i);
        Build.Btn("BtnStudio", menu.panelLibrary.transform).Click(menu, "OpenLibrary", 0);

        // ---- settings and language
        Transform settings = menu.panelsRightMenu[4].transform;
        menu.grey = Build.Rgb(0.6f, 0.6f, 0.6f);
        menu.red = Build.Rgb(0.9f, 0.2f, 0.2f);
        // Click returns the same Button, so its Image can be taken in the same line. The menu
        // scene has no shake button.
        menu.musicBtn = Build.Btn("Music", settings).Click(menu, "BtnFunctionPause", 0).GetComponent<Image>();
        menu.soundBtn = Build.Btn("Sound", settings).Click(menu, "BtnFunctionPause", 1).GetComponent<Image>();
        Button language = Build.Btn("BtnLanguage", settings);
        labels[5] = Build.Label("Label", language.transform, MenuLabels[5]);
        Build.Btn("BtnExit", settings).Click(menu, "EndGame");
        // The language sheet starts hidden. Its English, Russian and Close buttons are wired
        // further down, once Localization exists.
        GameObject sheet = Build.Panel("SheetLanguage", canvas, false);
        menu.loadScreen = Build.Panel("LoadScreen", canvas, false);
        menu.panelPauseAnim = Build.Anim("PanelPause", canvas);
        menu.panelAsk = Build.Panel("PanelAsk", canvas, false);
        menu.ask = Build.Label("Ask", menu.panelAsk.transform);

        // ---- rate prompt
        menu.panelRateUs = Build.Panel("PanelRateUs", canvas, false);
        Transform rate = Build.Ui("Window", menu.panelRateUs.transform).transform;
        Build.Label("Text", rate, "Do you like the game?");
        Transform stars = Build.Ui("Stars", rate).transform;
        // The five star buttons pass 0..4 to StarRateUs and start grey. The ch and bl colours are
        // also set on GameMenu.
        for (int i = 0; i < 5; i++)
        {
            Button star = Build.Btn("Star" + i, stars).Click(menu, "StarRateUs", i);
            star.GetComponent<Image>().color = menu.grey;
        }
        Build.Btn("BtnRate", rate).Click(menu, "OkRate");
        menu.ch = Build.Rgb(1f, 0.8f, 0.1f);
        menu.bl = Color.white;

        // ---- map: thirty flags, the mission panel
        Transform mapPanel = menu.panelsRightMenu[1].transform;
        GameObject mapScroll = Build.Ui("MapScroll", mapPanel);
        ScrollRect mapRect = mapScroll.AddComponent<ScrollRect>();
        GameObject flags = Build.Ui("Flags", mapScroll.transform);
        // One star byte per level, thirty in all, matching the thirty flags built next.
        menu.map = new GameMenu.Map { flagsFolder = flags, stars = new byte[30], colorStars = new[] { Color.white, Build.Rgb(1f, 0.8f, 0.1f) } };
        for (int i = 0; i < 30; i++) Flag(i, flags.transform);
        menu.map.panelMission = Build.Anim("PanelMission", canvas);

        // The menu scenes hold LevelData too, with no hexes: its Start stops at once there.
        Build.Go("LevelData").AddComponent<LevelData>().panelHex = Build.Ui("PanelHex", canvas).transform;

        GameObject levelsObject = Build.Go("GameLevels");
        GameLevels levels = levelsObject.AddComponent<GameLevels>();
        levels.flagFolder = flags;
        // Entry i maps to level i + 1: i = 0 gets Scenes.LevelName(1) and the name "Level 1". Each
        // entry has five empty star slots.
        levels.lvl = Enumerable.Range(0, 30).Select(i => new GameLevels.Lvl
        {
            missoin = Scenes.LevelName(i + 1), name = "Level " + (i + 1), stars = new SpriteRenderer[5]
        }).ToArray();
        levels.open = Build.Rgb(1f, 0.8f, 0.1f);
        levels.close = Build.Rgb(0.3f, 0.3f, 0.3f);
        levels.green = Build.Rgb(0.2f, 0.8f, 0.2f);
        levels.gold = Build.Rgb(1f, 0.8f, 0.1f);
        levels.grey = Build.Rgb(0.5f, 0.5f, 0.5f);
        Transform mission = menu.map.panelMission.transform;
        levels.title = Build.Label("Title", mission);
        levels.des = Build.Label("Description", mission);
        levels.desT = Missions;
        Transform difficulty = Build.Ui("Difficulty", mission).transform;
        // Each of the three difficulty buttons passes its own Animator to BtnMission, while btnMis
        // keeps only their Images.
        levels.btnMis = Enumerable.Range(0, 3).Select(i =>
        {
            Button b = Build.Btn(i.ToString(), difficulty);
            Animator a = b.gameObject.AddComponent<Animator>();
            b.Click(levels, "BtnMission", a);
            return b.GetComponent<Image>();
        }).ToArray();
        Transform missionStars = Build.Ui("Stars", mission).transform;
        // The mission panel shows three stars, while each map flag holds five.
        levels.stars = Enumerable.Range(0, 3).Select(i => Build.Img("Star" + i, missionStars).gameObject).ToArray();
        Build.Btn("BtnPlay", mission).Click(levels, "PlayLvl");

        // ---- localization, research timing, the time server, ads, bundles, new-game link
        GameObject localizationObject = Build.Go("Localization");
        Localization localization = localizationObject.AddComponent<Localization>();
        localization.sheetChoseLang = sheet;
        localization.mainMenu = new MainMenu { menu = labels };
        // OpenSheetLanguage is called with 0 by the language button and with 1 by the sheet's
        // Close button. The sheet's English and Russian buttons pass 0 and 1 to ChoseLang.
        language.Click(localization, "OpenSheetLanguage", 0);
        Build.Btn("English", sheet.transform).Click(localization, "ChoseLang", 0);
        Build.Btn("Russian", sheet.transform).Click(localization, "ChoseLang", 1);
        Build.Btn("Close", sheet.transform).Click(localization, "OpenSheetLanguage", 1);

        CheckUpgrade check = Build.Go("CheckUpgrade").AddComponent<CheckUpgrade>();
        // The eight empty NeedDate entries match the level scene's CheckUpgrade.
        check.date = Enumerable.Range(0, 8).Select(_ => new NeedDate()).ToArray();

        LinkToServer link = Build.Go("LinkToServer").AddComponent<LinkToServer>();
        link.alertPanel = Build.Panel("AlertInternet", canvas, false);
        Build.Label("Text", link.alertPanel.transform, "The research needs an internet connection");
        Build.Btn("BtnAlertOk", link.alertPanel.transform).Click(link, "OffAlert");
        link.panelAlert = noInternet;
        // Child 0 of PanelMenu is button "0", the first one the side-menu loop made. Its label is
        // "Research".
        link.btnUpgr = menu.panelMenu.transform.GetChild(0).GetComponent<Image>();

        Build.Go("ShowAds").AddComponent<ShowAds>();
        Build.Go("LoadAssetbunle").AddComponent<LoadAssetbunle>();

        GameObject newGame = Build.Go("NewGameLink", canvas);
        NewGameLink newGameLink = newGame.AddComponent<NewGameLink>();
        // The new-game button starts hidden.
        Build.Btn("BtnNewGame", newGame.transform, false).Click(newGameLink, "BtnToNewGame");

        // scrolls[1] and scrolls[3] are the second and fourth research card lines.
        Tutorial.Menu(canvas, mapRect, scrolls[1], scrolls[3]);
    }

    /// <summary>A shop pack: children 3/0 hold its quantity and 4/0 its price.</summary>
    static GameObject Pack(string name, Transform parent)
    {
        // The three image children Icon, Frame and Shine come first, which puts Quantity at index
        // 3 and Price at 4.
        GameObject pack = Build.Ui(name, parent);
        pack.AddComponent<Image>();
        Build.Img("Icon", pack.transform);
        Build.Img("Frame", pack.transform);
        Build.Img("Shine", pack.transform);
        Build.Label("Text", Build.Ui("Quantity", pack.transform).transform);
        Build.Label("Text", Build.Ui("Price", pack.transform).transform);
        return pack;
    }

    /// <summary>A map flag: 0 icon, 1 number, 2 five stars, 3 current marker, 4 done marker; a tap lifts on OnUp.</summary>
    static void Flag(int i, Transform parent)
    {
        // The name and Number label are one-based (Flag01..Flag30), while numFlag is the
        // zero-based i. The flag's EventTrigger makes it tappable for Host, whose tap sends the
        // PointerUp that calls OnUp.
        GameObject flag = Build.Ui("Flag" + (i + 1).ToString("00"), parent);
        flag.AddComponent<Image>();
        FlagClick click = flag.AddComponent<FlagClick>();
        click.numFlag = i;
        Build.On(flag, EventTriggerType.PointerUp).AddPersistent(click, "OnUp");
        Build.Img("Icon", flag.transform);
        Build.Label("Number", flag.transform, (i + 1).ToString());
        Transform stars = Build.Ui("Stars", flag.transform).transform;
        // The five star children carry SpriteRenderers rather than Images.
        for (int s = 0; s < 5; s++) Build.Go("Star" + s, stars).AddComponent<SpriteRenderer>();
        Build.Img("Current", flag.transform, false);
        Build.Img("Done", flag.transform, false);
    }
}
