/*
 * Builds one level scene, number 1..30, from a single layout. Create registers resources, then
 * places the top-down camera and the world objects. It adds the hexes and the three inactive
 * mission folders, which Waves fills, then builds the HUD and the pause, ask and end screens out
 * of Build helpers. After that it adds the script components in a fixed order and gives each one
 * references to the UI pieces built earlier. Last, it wires every button and hex to those
 * components by method name and argument through persistent calls. Host's taps and drags reach the
 * scripts only through these calls.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The level scenes Level01..Level30, from one template: the HUD, the hexes under PanelHex, the
/// lanes and spawners of each mission, the control points, and the script objects in the order
/// their Start reads each other's instance (Boost, MotherShip with GameMenu and
/// OverallTechCannon, StaffEnemy, SystemInLevel, LevelData, then the rest).
/// </summary>
public static class Level
{
    /// <summary>
    /// These numbers serve both as GameObject.layer values and, through LayerMask.Of, as masks. The
    /// tower mask goes to BoostHp and to LaserTank in Balance, and the enemy mask to BoostLaser and
    /// the other vehicles.
    /// </summary>
    public const int GroundLayer = 8, TowerLayer = 9, EnemyLayer = 10, ObstacleLayer = 11;

    /// <summary>Energy, victory price and lives of missions 0, 1 and 2; level 1's first two are the tutorial's.</summary>
    public static readonly int[,] MissionData = { { 300, 1000, 20 }, { 400, 1500, 20 }, { 500, 2000, 10 } };
    /// <summary>
    /// These replace only the energy column, and only for level 1's missions 0 and 1. Level 1's
    /// mission 2 still starts with 500.
    /// </summary>
    public static readonly int[] TutorialEnergy = { 1200, 1500 };

    /// <summary>The units each mission offers on level 1, the tutorial's: the MG, then the MG and the cannon.</summary>
    static bool[] Units(int number, int mission) =>
        Enumerable.Range(0, 6).Select(u => number != 1 || mission == 2 || u == 0 || (mission == 1 && u == 2)).ToArray();

    /// <summary>The hexes: two columns beside the lanes, six rows.</summary>
    public static Vector3 HexPosition(int i) => new Vector3(i % 2 == 0 ? -6f : 6f, 0f, 20f - 8f * (i / 2));

    /// <summary>
    /// HexCount sets both how many hex objects are built and the length of LevelData.hex. By
    /// HexPosition, hex 0 sits at (-6, 0, 20) and hex 11 at (6, 0, -20).
    /// </summary>
    public const int HexCount = 12;

    public static void Create(int number)
    {
        // Runs before any Prefabs lookup further down, such as Weapon, Vehicles, Blueprints or
        // Effect.
        Prefabs.RegisterResources();
        // The zero-based index n is stored only in SystemInLevel.numLvl. The one-based number
        // selects spawners, wave count, level name, tutorial energy and units.
        int n = number - 1;

        // The camera is 50 units up and turned 90° about x, so it looks straight down onto the y =
        // 0 plane where the hexes and the rock lie.
        Camera camera = Scenes.Camera(new Vector3(0f, 50f, 0f), Quaternion.Euler(90f, 0f, 0f));
        camera.gameObject.AddComponent<CameraCtrl>();
        camera.gameObject.AddComponent<EZCameraShake.CameraShaker>();

        // ---- the world: LevelParent (0 map, 1 enemies' folder), the staff, hexes, an obstacle, lanes
        GameObject levelParent = Build.Go("LevelParent");
        GameObject map = Build.Go("Map", levelParent.transform);
        map.AddComponent<AtlasLevels>();
        Build.Go("FolderEnemies", levelParent.transform);
        GameObject staff = Build.Go("staff");
        staff.transform.position = new Vector3(0f, 0f, -30f);
        // staff ends up with Part0..Part2 as its first three children and Line, holding the
        // LineRenderer, as its fourth.
        for (int i = 0; i < 3; i++) Build.Go("Part" + i, staff.transform);
        Build.Go("Line", staff.transform).AddComponent<LineRenderer>();
        // The rock sits at x = 18, outside the hex columns at x = ±6, with a sphere collider of
        // radius 2 on the obstacle layer.
        GameObject rock = Build.Go("Rock");
        rock.layer = ObstacleLayer;
        rock.transform.position = new Vector3(18f, 0f, 0f);
        rock.AddComponent<SphereCollider>().radius = 2f;

        Transform canvas = Build.Ui("Canvas").transform;
        GameObject panelHex = Build.Ui("PanelHex", canvas);
        // Hexes are created in index order, so the loop near the end visits Hex01..Hex12 in order,
        // and each one already carries the ClickHex that Hex added.
        for (int i = 0; i < HexCount; i++) Hex(i, panelHex.transform);

        // All three mission folders and the Points folder start inactive. They are handed to
        // StaffEnemy further down.
        GameObject first = Build.Go("Mission0", null, false);
        GameObject second = Build.Go("Mission1", null, false);
        GameObject third = Build.Go("Mission2", null, false);
        GameObject pointFolder = Build.Go("Points", null, false);
        Waves.Spawners(number, first.transform, 0);
        Waves.Spawners(number, second.transform, 1);
        Waves.Spawners(number, third.transform, 2);
        for (int i = 0; i < 3; i++) Waves.ControlPoint(i, pointFolder.transform);

        // ---- HUD
        Transform hud = Build.Ui("HUD", canvas).transform;
        // costTxt and techCost are six empty slots; Create never fills them.
        var economy = new Economy
        {
            energyTxt = Build.Label("Energy", hud), livesTxt = Build.Label("Lives", hud),
            costTxt = new Text[6], techCost = new Text[6],
            colGreen = Build.Rgb(0.2f, 0.8f, 0.2f), colRed = Build.Rgb(0.9f, 0.2f, 0.2f)
        };
        Transform units = Build.Ui("Units", hud).transform;
        // Slot i becomes the argument i of BtnChoseVehicle, and upgrade slot i the argument of
        // BtnUpgradeInVehicle, in the wiring loop below.
        GameObject[] rightBtn = Enumerable.Range(0, 6).Select(i => Slot("Unit" + i, units)).ToArray();
        // TechPanel is tagged Panel and starts hidden, so Host's show lists it as open only after
        // something activates it.
        GameObject techPanel = Build.Panel("TechPanel", hud, false);
        GameObject[] upgradeBtn = Enumerable.Range(0, 6).Select(i => Slot("Upgrade" + i, techPanel.transform)).ToArray();
        Button techButton = Build.Btn("BtnTech", hud);
        // This Animator is the argument that BtnTech receives when the tech button is tapped.
        Animator techAnim = techButton.gameObject.AddComponent<Animator>();
        Image panelTech = Build.Img("PanelTech", hud);
        Build.Ui("Hint", panelTech.transform);
        GameObject info = Build.Panel("Info", hud, false);
        Build.Label("Title", info.transform);
        Build.Label("Description", info.transform);
        Animator range = Build.Anim("Range", hud);
        Build.Ui("Circle", range.transform);
        Button cancel = Build.Btn("BtnCancel", hud, false);
        Button closeTech = Build.Btn("BtnCloseTech", techPanel.transform);

        // panelCancel comes from Build.Btn, so it already has the Button that CancelWave is wired
        // to further down.
        var wave = new StaffEnemy.BtnWave
        {
            imgBtn = Build.Img("WaveBtn", hud),
            panelWave = Build.Panel("PanelWave", hud, false),
            panelCancel = Build.Btn("BtnCancelWave", hud, false).gameObject,
            waveT = Build.Label("WaveCount", hud),
            on = Color.white, off = Color.gray, spriteNone = new Sprite("none"),
            imgEnemy = new Image[6], qEnemy = new Text[6],
            animNextWave = Build.Anim("NextWaveBonus", hud)
        };
        // Fill and Title become children 0 and 1 of WaveBtn.
        wave.imgFill = Build.Img("Fill", wave.imgBtn.transform);
        Build.Label("Title", wave.imgBtn.transform);
        wave.txtCost = Build.Label("Energy", wave.animNextWave.transform);
        Transform preview = Build.Ui("Preview", hud).transform;
        // qEnemy[i] is the Count label inside imgEnemy[i], so the two arrays stay paired by index
        // across the six preview slots.
        for (int i = 0; i < 6; i++)
        {
            wave.imgEnemy[i] = Build.Img("Enemy" + i, preview);
            wave.qEnemy[i] = Build.Label("Count", wave.imgEnemy[i].transform);
        }
        Animator finalWave = Build.Anim("FinalWave", hud);

        // ---- boosts
        Transform boosts = Build.Ui("Boosts", hud).transform;
        // The order hp, laser, energy matches GoBoost's arguments 0, 1 and 2 further down.
        Button boostHpBtn = Build.Btn("BoostHp", boosts), boostLaserBtn = Build.Btn("BoostLaser", boosts), boostEnergyBtn = Build.Btn("BoostEnergy", boosts);
        // TapField starts hidden and becomes boost.btnBoost. Its tap calls TapToField.
        Button tapField = Build.Btn("TapField", canvas, false);

        // ---- pause, ask, end screens
        Button pauseBtn = Build.Btn("BtnPause", hud);
        // Passed to BtnPauseGame as its argument.
        Animator pauseAnim = pauseBtn.gameObject.AddComponent<Animator>();
        Animator panelPause = Build.Anim("PanelPause", canvas);
        Button continueBtn = Build.Btn("BtnContinue", panelPause.transform);
        Button quitBtn = Build.Btn("quit", panelPause.transform);
        Button retryBtn = Build.Btn("retry", panelPause.transform);
        // These pass 0, 1 and 2 to BtnFunctionPause. The menu scene builds only music and sound,
        // with 0 and 1.
        Button music = Build.Btn("Music", panelPause.transform), sound = Build.Btn("Sound", panelPause.transform), shake = Build.Btn("Shake", panelPause.transform);
        GameObject panelAsk = Build.Panel("PanelAsk", canvas, false);
        Text ask = Build.Label("Ask", panelAsk.transform);
        Button yes = Build.Btn("Yes", panelAsk.transform), no = Build.Btn("No", panelAsk.transform);

        // EndScreen collects the victory stars, the coin, alert and defeat animators, and an
        // Animator added to the HUD itself.
        Animator victory = Build.Anim("Victory", canvas);
        var v = new EndScreen
        {
            victoryAnim = victory,
            st1 = Build.Img("Star1", victory.transform), st2 = Build.Img("Star2", victory.transform), st3 = Build.Img("Star3", victory.transform),
            stGold = Build.Rgb(1f, 0.8f, 0.1f), stDark = Build.Rgb(0.2f, 0.2f, 0.2f),
            btn = Build.Btn("BtnMenu", victory.transform),
            coinAnim = Build.Anim("Coins", canvas), animUI = hud.gameObject.AddComponent<Animator>(),
            animAlertDef = Build.Anim("AlertLife", canvas), defeatAnim = Build.Anim("Defeat", canvas)
        };
        // All three victory stars start dark.
        v.st1.color = v.st2.color = v.st3.color = v.stDark;
        // The Money labels sit under Victory, while the Money1 labels sit under the defeat
        // screen's Buttons.
        economy.moneyTxt = Build.Label("Money", victory.transform);
        economy.globalMoneTxt = Build.Label("GlobalMoney", victory.transform);
        Build.Label("Title", v.defeatAnim.transform, "DEFEAT");
        Transform defeatButtons = Build.Ui("Buttons", v.defeatAnim.transform).transform;
        economy.moneyTxt1 = Build.Label("Money1", defeatButtons);
        economy.globalMoneTxt1 = Build.Label("GlobalMoney1", defeatButtons);
        // BtnRetryEnergy is wired to ShowAds.AdsShow with argument 4 once ShowAds exists.
        Button defeatMenu = Build.Btn("BtnDefeatMenu", defeatButtons), defeatRetry = Build.Btn("BtnRetry", defeatButtons), retryEnergy = Build.Btn("BtnRetryEnergy", defeatButtons);
        Build.Anim("Boost", v.defeatAnim.transform);

        // ---- the script objects, in the order their Start reads each other's instance
        Boost boost = Build.Go("Boost").AddComponent<Boost>();
        boost.btnBoost = tapField.gameObject;
        boost.img1 = boostHpBtn.GetComponent<Image>();
        boost.img2 = boostLaserBtn.GetComponent<Image>();
        boost.img3 = boostEnergyBtn.GetComponent<Image>();
        boost.img1.sprite = new Sprite("boostHp");
        boost.img2.sprite = new Sprite("boostLaser");
        boost.img3.sprite = new Sprite("boostEnergy");
        boost.cancelSprite = new Sprite("cancel");
        // BoostHp masks the tower layer and BoostLaser the enemy layer. BoostEnergy has no mask.
        boost.boostHp = new BoostHp { mask = LayerMask.Of(TowerLayer), fill = Build.Img("Fill", boostHpBtn.transform), qu = Build.Label("Count", boostHpBtn.transform), percentHp = 0.5f, timeRestore = 10f };
        boost.boostLaser = new BoostLaser { mask = LayerMask.Of(EnemyLayer), fill = Build.Img("Fill", boostLaserBtn.transform), qu = Build.Label("Count", boostLaserBtn.transform), dam = 50f, timeRestore = 10f };
        boost.boostEnergy = new BoostEnergy { fill = Build.Img("Fill", boostEnergyBtn.transform), qu = Build.Label("Count", boostEnergyBtn.transform), animText = Build.Anim("EnergyText", boostEnergyBtn.transform), energy = 100, timeRestore = 15f };
        boostHpBtn.Click(boost, "GoBoost", 0);
        boostLaserBtn.Click(boost, "GoBoost", 1);
        boostEnergyBtn.Click(boost, "GoBoost", 2);
        tapField.Click(boost, "TapToField");

        GameObject mother = Build.Go("MotherShip");
        // GameMenu and OverallTechCannon share the MotherShip object.
        GameMenu menu = mother.AddComponent<GameMenu>();
        menu.panelPauseAnim = panelPause;
        menu.panelAsk = panelAsk;
        menu.ask = ask;
        menu.grey = Build.Rgb(0.6f, 0.6f, 0.6f);
        menu.red = Build.Rgb(0.9f, 0.2f, 0.2f);
        menu.musicBtn = music.GetComponent<Image>();
        menu.soundBtn = sound.GetComponent<Image>();
        menu.shakeBtn = shake.GetComponent<Image>();
        menu.splashLoad = Build.Panel("SplashLoad", canvas, false);
        menu.loadScreen = Build.Panel("LoadScreen", canvas, false);
        OverallTechCannon tech = mother.AddComponent<OverallTechCannon>();
        // Fill runs right after AddComponent, so the tech tables are set before any Start can read
        // them.
        Balance.Fill(tech);

        StaffEnemy staffEnemy = Build.Go("StaffEnemy").AddComponent<StaffEnemy>();
        staffEnemy.first = first;
        staffEnemy.second = second;
        staffEnemy.third = third;
        staffEnemy.pointFolder = pointFolder;
        staffEnemy.wave = wave;
        staffEnemy.animFinalWave = finalWave;
        staffEnemy.time = new[] { 5f, 5f, 4f };
        staffEnemy.minusTimeSpawn = 0.5f;
        // The wave count comes from Waves for this level number.
        staffEnemy.maxWave = (byte)Waves.WaveCount(number);

        SystemInLevel system = Build.Go("SystemInLevel").AddComponent<SystemInLevel>();
        system.economy = economy;
        system.v = v;
        system.numLvl = n;
        system.nameLvl = Scenes.LevelName(number);
        // Example: level 1 mission 0 starts with 1200 energy, while level 5 mission 0 starts with
        // 300. Victory price and lives always come from MissionData.
        system.missionData = Enumerable.Range(0, 3).Select(m => new SystemInLevel.Mission
        {
            energy = number == 1 && m < 2 ? TutorialEnergy[m] : MissionData[m, 0], priceVictory = MissionData[m, 1], lives = MissionData[m, 2]
        }).ToArray();

        LevelData level = Build.Go("LevelData").AddComponent<LevelData>();
        level.panelHex = panelHex.transform;
        // There is one HexInfo per hex, all new and empty.
        level.hex = Enumerable.Range(0, HexCount).Select(_ => new HexInfo()).ToArray();
        level.colShow = Color.white;
        level.colClose = Build.Rgb(0.9f, 0.2f, 0.2f);
        level.colBuild = Build.Rgb(0.2f, 0.8f, 0.2f);
        level.colHidden = Build.Rgb(0.1f, 0.1f, 0.1f);
        level.rightBtn = rightBtn;
        level.prefab = Prefabs.Vehicles();
        level.prefabBlueprint = Prefabs.Blueprints();
        level.info = new InfoVhicel { panelInfo = info, spriteBlock = new Sprite("locked"), tech = new Sprite("tech") };
        // For level 1, mission 0 offers only unit 0, mission 1 offers units 0 and 2, and mission 2
        // offers all six. Every other level offers all six units in every mission. All four
        // upgrades are enabled.
        level.activeMech = new ActiveMech
        {
            tower = Enumerable.Range(0, 3).Select(m => new Tower { mech = Units(number, m) }).ToArray(),
            upgrade = Enumerable.Repeat(true, 4).ToArray()
        };
        // imgIcon is six empty slots.
        level.techBtn = new TechBtn
        {
            colIdle = Color.white, colGreen = Build.Rgb(0.2f, 0.8f, 0.2f), colIdleBlack = Color.gray, colGreenBlack = Build.Rgb(0.1f, 0.4f, 0.1f),
            btTech = techButton.GetComponent<Image>(), panelTech = panelTech, btChoseUpgrade = upgradeBtn, imgIcon = new Image[6]
        };
        level.techPanel = techPanel;
        level.rangeImg = range;
        level.btnCancel = cancel.gameObject;
        // Slot builds only Images, so the Buttons the calls need are added here. Without them,
        // Host's Tappable would not find the slots.
        for (int i = 0; i < 6; i++)
        {
            rightBtn[i].AddComponent<Button>().Click(level, "BtnChoseVehicle", i);
            upgradeBtn[i].AddComponent<Button>().Click(level, "BtnUpgradeInVehicle", i);
        }
        techButton.Click(level, "BtnTech", techAnim);
        cancel.Click(level, "CancelAct");
        closeTech.Click(level, "CancelBtnToUpgr");
        // Each hex gets an EventTrigger with enter, click and exit entries. These are what
        // Host.Click sends, in that order around the down and up events.
        foreach (Transform hex in panelHex.transform)
        {
            ClickHex click = hex.GetComponent<ClickHex>();
            Build.On(hex.gameObject, EventTriggerType.PointerEnter).AddPersistent(click, "EnterHex");
            Build.On(hex.gameObject, EventTriggerType.PointerClick).AddPersistent(click, "Click");
            Build.On(hex.gameObject, EventTriggerType.PointerExit).AddPersistent(click, "ExitHex");
        }

        // Build.Img gives WaveBtn no Button, so one is added here for CallWave.
        wave.imgBtn.gameObject.AddComponent<Button>().Click(staffEnemy, "CallWave");
        wave.panelCancel.GetComponent<Button>().Click(staffEnemy, "CancelWave");
        pauseBtn.Click(menu, "BtnPauseGame", pauseAnim);
        // Each of these three buttons gets its own new Animator as the argument. Quit and retry
        // both call BtnInMainMenu, with different Animators.
        continueBtn.Click(menu, "BtnContinue", continueBtn.gameObject.AddComponent<Animator>());
        quitBtn.Click(menu, "BtnInMainMenu", quitBtn.gameObject.AddComponent<Animator>());
        retryBtn.Click(menu, "BtnInMainMenu", retryBtn.gameObject.AddComponent<Animator>());
        music.Click(menu, "BtnFunctionPause", 0);
        sound.Click(menu, "BtnFunctionPause", 1);
        shake.Click(menu, "BtnFunctionPause", 2);
        yes.Click(menu, "BtnAsk", 0);
        no.Click(menu, "BtnAsk", 1);
        // The victory button calls SystemInLevel.ToMenu. The defeat buttons call
        // GameMenu.BtnDefeat with 0 for menu and 1 for retry.
        v.btn.Click(system, "ToMenu");
        defeatMenu.Click(menu, "BtnDefeat", 0);
        defeatRetry.Click(menu, "BtnDefeat", 1);

        // The eight empty NeedDate entries match the CheckUpgrade built in the menu scenes.
        Build.Go("CheckUpgrade").AddComponent<CheckUpgrade>().date = Enumerable.Range(0, 8).Select(_ => new NeedDate()).ToArray();
        FxManager fx = Build.Go("FxManager").AddComponent<FxManager>();
        fx.destroyPrefab = Prefabs.Effect("Explosion");
        Build.Go("PoolEnemies").AddComponent<PoolEnemies>();
        Build.Go("LoadAssetbunle").AddComponent<LoadAssetbunle>();
        ShowAds ads = Build.Go("ShowAds").AddComponent<ShowAds>();
        retryEnergy.Click(ads, "AdsShow", 4);
        // The tutorial receives the pause button, the hex panel and the first vehicle prefab.
        Tutorial.Level(canvas, number, pauseBtn.gameObject, panelHex.transform, level.prefab[0]);
        Waves.Manager(number, hud);
        // The waypoint graph is built last, after all hexes exist under PanelHex.
        Waves.WaypointGraph(panelHex.transform);
    }

    /// <summary>A unit or upgrade slot: 0 icon, 1 selection, 2 cost with its text at 2/0.</summary>
    static GameObject Slot(string name, Transform parent)
    {
        // The order of children fixes their indices: 0 Icon, 1 Selected (hidden), 2 Cost.
        GameObject slot = Build.Ui(name, parent);
        slot.AddComponent<Image>();
        Build.Img("Icon", slot.transform);
        Build.Img("Selected", slot.transform, false);
        Build.Label("Text", Build.Ui("Cost", slot.transform).transform);
        return slot;
    }

    /// <summary>A hex: ClickHex and its Image; 0 the sprite, 1 the launch point vehicles land on.</summary>
    static void Hex(int i, Transform parent)
    {
        // The name is one-based and padded to two digits: i = 0 gives Hex01 and i = 11 gives
        // Hex12.
        GameObject hex = Build.Ui("Hex" + (i + 1).ToString("00"), parent);
        hex.transform.position = HexPosition(i);
        // The hex Image starts with a fill amount of 0.
        hex.AddComponent<Image>().fillAmount = 0f;
        ClickHex click = hex.AddComponent<ClickHex>();
        click.step = 60f;
        Build.Go("Sprite", hex.transform).AddComponent<SpriteRenderer>();
        Build.Go("Launch", hex.transform);
    }
}
