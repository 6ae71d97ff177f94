/*
 * Runs the in-level tower bar: players pick a vehicle button, place it on hex tiles, and upgrade
 * vehicles through a tech panel. Start caches the hex tiles, their sprites and UI images, fills a
 * range table, locks or unlocks vehicle buttons for the mission, and turns hex clicks off.
 * Choosing a vehicle enters build mode. It tints the hexes, spawns a blueprint on each open hex
 * and turns hex clicks on, so ClickHex can place a tower. Toggling tech mode with BtnTech makes
 * the same buttons open the upgrade slots. Two clicks on a slot run UpgradeVehicle. The CancelAct
 * overloads undo whichever mode is active. Shared state such as memoryRightBtn, choseVehicle and
 * btTechPush links these paths, so they must stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelData : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach it from their Start. If more than one LevelData
    /// wakes, the last one wins.
    /// </summary>
    public static LevelData instance {get; set;}
	[Space][Header("Hex Info")]
    public HexInfo[] hex;
    public Transform panelHex;
    /// <summary>
    /// One Image per hex, used only to switch raycastTarget. Its length comes from
    /// panelHex.childCount while loops use hex.Length, so the two counts must match.
    /// </summary>
    private Image[] hexImg;
    public Color colShow;
    public Color colClose;
    public Color colBuild;
	public Color colHidden;
    [HideInInspector]
    public bool clickRightBtn;
    [HideInInspector]
    public bool canMove;

    [HideInInspector]
    public CannonType showRadius;
    private int hexId;
    /// <summary>
    /// -1 means nothing is selected. In build mode it holds the selected vehicle button. In tech
    /// mode it holds the selected upgrade slot, so it must be cleared when switching between the
    /// two.
    /// </summary>
    private int memoryRightBtn = -1;
    private int chosePrefab;
    /// <summary>
    /// Build mode flag. ClickHex only places a tower while it is true.
    /// </summary>
    [HideInInspector]
    public bool isCallZone;
    
    [Space]
    public GameObject[] rightBtn;
    /// <summary>
    /// Filled by ActiveMech. BtnChoseVehicle ignores any slot whose entry is false.
    /// </summary>
    private bool[] workBtn = new bool[6];
    /// <summary>
    /// Cached and reused by every blueprint coroutine, so ShowBuildHex does not allocate a wait per
    /// hex.
    /// </summary>
    WaitForSeconds secBlueprint = new WaitForSeconds(0.02f);

    [Space][Header("Call Prefab")]
    public GameObject[] prefab;
    public GameObject[] prefabBlueprint;
    LineRenderer lineCall;
    [HideInInspector]
    public GameObject curBluprint;
    Transform staff;
    Transform lvlShip;

    Transform lastHex;

    public InfoVhicel info;
    public ActiveMech activeMech;
    /// <summary>
    /// Written by HexData together with scrHex.
    /// </summary>
    private int memoryNumHex = -1;
    public bool tutorailActive;
    public bool tutorial;
    public bool localTut;
    [HideInInspector]
    public CannonType scrFollof;
    [HideInInspector]
    public bool btnTower;

    [Space][Header("Upgrade")]
    public TechBtn techBtn;
    public GameObject techPanel;
    /// <summary>
    /// Vehicle index shared by build mode, range lookup and upgrades. BtnChoseVehicle sets it in
    /// build mode and LoadInfoUpgrade sets it in tech mode.
    /// </summary>
    int choseVehicle;
    Scene currentScene;
    ClickHex scrHex;
    /// <summary>
    /// Radius per vehicle, filled by WriteRange. Start fills it from level 0 and UpgradeVehicle
    /// refreshes it.
    /// </summary>
    private float[] rangeTower = new float[6];
    public Animator rangeImg;
    [HideInInspector]
    public bool canTouch;
    public GameObject btnCancel;
    /// <summary>
    /// True after a vehicle was picked in tech mode. The next non-tech vehicle click closes the
    /// tech panel through ChangeBtn(false).
    /// </summary>
    private bool tut;
    /// <summary>
    /// Tutorial counter of towers placed. Tut raises it before it compares against the tutorial's
    /// target.
    /// </summary>
    public byte countTower;

    private void Awake() 
    {
        instance = this;
    }

    void Start() 
    {   
        currentScene = SceneManager.GetActiveScene();

        // Menu scenes have no staff, hexes or level parent, so setup stops here before any Find
        // call.
        if (currentScene.name == "MainMenu" || currentScene.name == "MainMenuTut")
            return;

        staff = GameObject.Find("staff").transform;
        lineCall = staff.GetChild(3).GetComponent<LineRenderer>();
        lvlShip = GameObject.Find("LevelParent").transform;
        rangeImg.SetBool("open", false);

        hexImg = new Image[panelHex.childCount];

        // hexId starts at 0 and goes up once per pass, so it equals i in every iteration. The num
        // given to each ClickHex is therefore its index in hex.
        for(int i = 0; i < panelHex.childCount; i++)
        {
            hex[hexId].scrHex = panelHex.GetChild(i).GetComponent<ClickHex>();
            hex[hexId].spriteHex = hex[hexId].scrHex.transform.GetChild(0).GetComponent<SpriteRenderer>();
            hex[hexId].spriteHex.color = colShow;
            hex[hexId].scrHex.num = hexId;

            if (hex[hexId].scrHex.hidden)
            {
                // Hidden hexes keep a separate tint, and CancelAct restores that tint instead of
                // colShow.
                hex[hexId].spriteHex.color = colHidden;
            }
                
            hexId ++;
            hexImg[i] = hex[i].scrHex.GetComponent<Image>();
        }

        for(int i = 0; i < 6; i++)
        {
            // Each upgrade button's icon is its first child. LoadInfoUpgrade toggles these images
            // later.
            techBtn.imgIcon[i] = techBtn.btChoseUpgrade[i].transform.GetChild(0).GetComponent<Image>();
        }

        info.panelInfo.SetActive(false);
        info.title = info.panelInfo.transform.GetChild(0).GetComponent<Text>();
        info.des = info.panelInfo.transform.GetChild(1).GetComponent<Text>();

        // Locks or unlocks the vehicle buttons for the current mission before the ranges are read.
        ActiveMech();

        for(int i = 0; i < 6; i++)
        {
            WriteRange(i, 0);
        }
        // Hexes take no clicks until a vehicle is chosen. BtnChoseVehicle turns them on.
        ControlRaycastHex(false);
    }

    void Update()
    {
        if (currentScene.name == "MainMenu")
            return;
    }

    public void Tut()
    {
        // Only counts while the tutorial is unfinished and not at step 22. Reaching the step's
        // tower target advances the tutorial and skips the hex check.
        if (PlayerPrefs.GetString("TutorialEnd") != "yes" && ManagerTut.instance.tutStep != 22)
        {
            countTower ++;
            
            if (countTower >= ManagerTut.instance.hands.countTower[ManagerTut.instance.curNum])
            {
                ManagerTut.instance.NextTut();
                return;
            }
                
            byte countHex = 0;

            // Reads the first 8 hexes, so hex must have at least 8 entries. The count reaches 8
            // only on the last pass, and only when all 8 are closed.
            for (int i = 0; i < 8; i++)
            {
                if (hex[i].scrHex.close)
                    countHex ++;
                
                if (countHex >= 8)
                {
                    ManagerTut.instance.NextTut();
                }
            }
        }
    }

    public void ClearColor()
    {
        StartCoroutine(Clear());
    }
 
    /// <summary>
    /// After the short delay every hex is set to colShow, hidden ones included, and the info panel
    /// is hidden.
    /// </summary>
    IEnumerator Clear()
    {
        yield return new WaitForSeconds(0.05f);

        for(int i = 0; i < hex.Length; i++)
        {
            hex[i].spriteHex.color = colShow;
        }
        ShowInfo(0, false);
    }

    public void ActiveMech()
    {
        for(int i = 0; i < 6; i++){
            // Unlocks are read per mission: tower[mission].mech[i] decides whether slot i shows
            // its vehicle sprite or the block sprite.
            if (activeMech.tower[StaffEnemy.instance.mission].mech[i])
            {
                workBtn[i] = true;
                rightBtn[i].transform.GetChild(0).GetComponent<Image>().sprite = OverallTechCannon.instance.vhUpgr[i].sprite;
                rightBtn[i].transform.GetChild(2).gameObject.SetActive(true);
            }
            else
            {
                workBtn[i] = false;
                rightBtn[i].transform.GetChild(0).GetComponent<Image>().sprite = info.spriteBlock;
                rightBtn[i].transform.GetChild(2).gameObject.SetActive(false);
            }
        }
    }

    public void ActiveUpgrade()
    {
        print("was close some bnt in upgrade panel");
        // Only the first four upgrade slots are checked. Any slot not enabled by
        // activeMech.upgrade loses its icon, its cost label and its button interaction.
        for (int i = 0; i < 4; i++)
        {
            if (!activeMech.upgrade[i])
            {
                techBtn.imgIcon[i].enabled = false;
                SystemInLevel.instance.economy.techCost[i].gameObject.SetActive(false);
                techBtn.imgIcon[i].transform.parent.GetComponent<Button>().enabled = false;
            }
        }
    }

    void ShowInfo(int numBtn, bool act)
    {
        // The title and description are rewritten even when act is false, so hiding also leaves
        // vehicle numBtn's text in the panel.
        info.panelInfo.SetActive(act);
        info.title.text = OverallTechCannon.instance.vhUpgr[numBtn].name;
        info.des.text = OverallTechCannon.instance.vhUpgr[numBtn].info;
    }

    void ShowUpgrade(int numBtn, bool act)
    {
        info.panelInfo.SetActive(act);
        info.title.text = OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[numBtn].name;
        // The description index is the upgrade's current level. Once the level reaches the number
        // of descriptions, the previous text stays.
        if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[numBtn].lvl < OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[numBtn].description.Length)
            info.des.text = OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[numBtn].description[OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[numBtn].lvl];
    }

    public void CancelAct()
    {
        // A tower-button cancel with no vehicle selected goes to the byte overload, which also
        // clears btnTower.
        if (btnTower && !clickRightBtn)
        {
            print("canel2");
            CancelAct(0);
            return;
        }
        clickRightBtn = false;
        AudioManager.instance.Play("Click2");
        isCallZone = false;
        ShowUpgrade(0, false);
        print("cancel first version");

        if (scrFollof != null)
        {
            scrFollof.ShowRadius(false);
        }

        // In tech mode, cancelling only leaves tech mode. Hex colors, blueprints and range are
        // left as they are.
        if (techBtn.btTechPush)
        {
            CancelBtnToUpgr();
            return;
        }

        for (int i = 0; i < hex.Length; i++)
        {
            hex[i].spriteHex.color = colShow;
            if (hex[i].scrHex.hidden)
                hex[i].spriteHex.color = colHidden;
        }
        ShowInfo(0, false);

        // Clears the highlight at this index on both the vehicle button and the upgrade button,
        // because memoryRightBtn can mean either one.
        if (memoryRightBtn != -1)
        {
            rightBtn[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
            rightBtn[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);

            techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
            techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);
            memoryRightBtn = -1;
        }

        ControlRaycastHex(false);

        ShowRange(false);
        btnCancel.SetActive(false);
        scrFollof = null;
        // Removes the blueprints ShowBuildHex spawned. The byte overload does not do this.
        DestroyBlueprint();
    }
    /// <summary>
    /// Same reset as CancelAct(), with three differences. Leaving tech mode does not end the
    /// method, blueprints stay, and btnTower is cleared.
    /// </summary>
    public void CancelAct(byte b)
    {
        clickRightBtn = false;
        AudioManager.instance.Play("Click2");
        isCallZone = false;
        ShowUpgrade(0, false);

        if (scrFollof != null)
        {
            scrFollof.ShowRadius(false);
        }

        // CancelBtnToUpgr reaches ChangeBtn(false), which already sets memoryRightBtn to -1. The
        // restore block below is then skipped.
        if (techBtn.btTechPush)
        {
            CancelBtnToUpgr();
        }

        print("cancel second version");

        for (int i = 0; i < hex.Length; i++)
        {
            hex[i].spriteHex.color = colShow;
            if (hex[i].scrHex.hidden)
                hex[i].spriteHex.color = colHidden;
        }
        ShowInfo(0, false);

        if (memoryRightBtn != -1)
        {
            rightBtn[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
            rightBtn[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);

            techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
            techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);
            memoryRightBtn = -1;
        }

        ControlRaycastHex(false);

        ShowRange(false);
        btnCancel.SetActive(false);
        scrFollof = null;
        btnTower = false;
    }

    public void BtnChoseVehicle(int num)
    {
        AudioManager.instance.Play("ClickBattle");
        // Clicks on locked slots, and repeat clicks on the slot already chosen for building, do
        // nothing. In tech mode a repeat click still reloads the upgrade slots.
        if (!workBtn[num])
            return;
        if (memoryRightBtn == num && !techBtn.btTechPush)
            return;

        // In tech mode a vehicle click opens its upgrade slots instead of entering build mode.
        if (techBtn.btTechPush)
        {
            LoadInfoUpgrade(num);
            ChangeBtn(true);
            tut = true;
            if (PlayerPrefs.GetString("TutorialEnd") != "yes")
            {
                print("svsdvsbv");
                ManagerTut.instance.NextTut();
            }
            return;
        }
        else if (!techBtn.btTechPush && tut)
        {
            ChangeBtn(false);
        }
        
        // Build mode starts only if the vehicle's energy check passes.
        if (!SystemInLevel.instance.CheckEnergy(num))
            return;

        isCallZone = true;
        // Both calls share one panel. Hiding upgrade text first and then showing vehicle info
        // leaves the panel open with vehicle num's name and info.
        ShowUpgrade(0, false);
        ShowInfo(num, true);

        choseVehicle = num;
        ControlRaycastHex(true);

        if (memoryRightBtn != -1)
        {
            rightBtn[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
            rightBtn[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);
        }
        
        rightBtn[num].transform.GetChild(0).gameObject.SetActive(false);
        rightBtn[num].transform.GetChild(1).gameObject.SetActive(true);

        // The old blueprints are destroyed before ShowBuildHex queues new ones. The delayed
        // coroutine then finds each hex's holder empty.
        if (memoryRightBtn != -1)
        {
            DestroyBlueprint();
        }

        memoryRightBtn = num;
        clickRightBtn = true;
        chosePrefab = num;
        ShowBuildHex();
        btnCancel.SetActive(true);
    }

    public void ShowBuildHex()
    {
        // Every hex gets colBuild, closed hexes are then set to colClose, and each open hex gets a
        // delayed blueprint of choseVehicle.
        for(int i = 0; i < hex.Length; i++)
        {
            hex[i].spriteHex.color = colBuild;
            if (hex[i].scrHex.close)
                hex[i].spriteHex.color = colClose;
            else
            {
                StartCoroutine(BluePrintModel(choseVehicle, hex[i].scrHex.transform));
            }
        }
    }

    /// <summary>
    /// Recolors only, without spawning blueprints. ClickHex uses it after a tower is placed.
    /// </summary>
    void ShowBuildHex(byte b)
    {
        for(int i = 0; i < hex.Length; i++)
        {
            hex[i].spriteHex.color = colBuild;
            if (hex[i].scrHex.close)
                hex[i].spriteHex.color = colClose;
        }
    }

    public void ClickHex(int num, ClickHex hexScr)
    {
        // Closed, hidden and tutorial-marked hexes are refused, as is any click when choseVehicle
        // fails its energy check.
        if (hex[num].scrHex.close || hex[num].scrHex.hidden || hex[num].scrHex.tut || !SystemInLevel.instance.CheckEnergy(choseVehicle))
            return;

        if (isCallZone == true)
        {
            SystemInLevel.instance.LoadCost(choseVehicle);

            // Hands the prefab index and the hex's blueprint under launch to the hex. chosePrefab
            // and choseVehicle hold the same index after BtnChoseVehicle.
            hexScr.CallTower(chosePrefab, hexScr.launch.GetChild(0).GetComponent<BlueprintModel>());
            ShowBuildHex(0);
        }
    }

    /// <summary>
    /// Turns hex UI hits on or off together. Hexes only get clicks while a vehicle is chosen for
    /// building.
    /// </summary>
    void ControlRaycastHex(bool act)
    {
        for (int i = 0; i < hex.Length; i++)
        {
            hexImg[i].raycastTarget = act;
        }
    }
    public void HexData(int n, ClickHex h)
    {
        memoryNumHex = n;
        scrHex = h;
    }

    void ShowRange(bool act)
    {
        rangeImg.SetBool("open", act);
        // The scale is radius / 2.2 on x and y. For example, a radius of 4.4 gives a scale of 2
        // and a radius of 11 gives 5.
        rangeImg.transform.GetChild(0).localScale = new Vector3(rangeTower[choseVehicle] / 2.2f, rangeTower[choseVehicle] / 2.2f, 0);
    }

    void WriteRange(int tower, int lvl)
    {
        // Each vehicle has its own table of levels. Index 0 is the base and weapon upgrades pass
        // higher indexes. A tower outside 0..5 changes nothing.
        switch(tower)
        {
            case 0: rangeTower[tower] = OverallTechCannon.instance.veh01[lvl].radius;
            break;
            case 1: rangeTower[tower] = OverallTechCannon.instance.veh02[lvl].radius;
            break;
            case 2: rangeTower[tower] = OverallTechCannon.instance.veh03[lvl].radius;
            break;
            case 3: rangeTower[tower] = OverallTechCannon.instance.veh04[lvl].radius;
            break;
            case 4: rangeTower[tower] = OverallTechCannon.instance.veh05[lvl].radius;
            break;
            case 5: rangeTower[tower] = OverallTechCannon.instance.veh06[lvl].radius;
            break;
        }
    }

    public void UpChoseVeh()
    {
        
    }

    void ChangeBtn(bool change)
    {
        // Opening the tech panel hides child 0 of panelTech. Closing it shows that child again and
        // also resets tut, the upgrade text and any highlighted upgrade slot.
        if (change)
        {
            techPanel.SetActive(true);
            techBtn.panelTech.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            tut = false;
            techPanel.SetActive(false);
            ShowUpgrade(0, false);

            techBtn.panelTech.transform.GetChild(0).gameObject.SetActive(true);
            if (memoryRightBtn != -1)
            {
                techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
                techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);

                memoryRightBtn = -1;
            }
        }
    }

    /// <summary>
    /// Only called while tech mode is on. BtnTech(null) then takes its leaving branch and switches
    /// tech mode off.
    /// </summary>
    public void CancelBtnToUpgr()
    {
        ChangeBtn(false);
        BtnTech(null);
        btnCancel.SetActive(false);
    }

    public void BtnTech(Animator btn)
    {
        if (btn != null)
            btn.SetBool("click", false);

        // Each tech toggle advances the tutorial while it is unfinished.
        if (PlayerPrefs.GetString("TutorialEnd") != "yes")
        {
            ManagerTut.instance.NextTut();
        }
        if (!techBtn.btTechPush)
        {
            techBtn.btTech.color = techBtn.colGreenBlack;
            // A build selection is cancelled before btTechPush is set. CancelAct then takes its
            // full build reset rather than calling CancelBtnToUpgr, which would toggle tech mode
            // back off.
            if (clickRightBtn)
                CancelAct();
            techBtn.btTechPush = true; 
            btnCancel.SetActive(true);
            AudioManager.instance.Play("BtnUpgrade");

            if (memoryRightBtn != -1)
            {
                rightBtn[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
                rightBtn[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);
                memoryRightBtn = -1;
            }
            // Every vehicle button's highlight turns on to show that a click now picks a vehicle
            // to upgrade.
            for (int i = 0; i < rightBtn.Length; i++)
            {
                rightBtn[i].transform.GetChild(1).gameObject.SetActive(true);
            } 
        } 
        else
        {
            techBtn.btTech.color = techBtn.colIdle;
            btnCancel.SetActive(false);
            AudioManager.instance.Play("BtnUpgrade");
            for (int i = 0; i < rightBtn.Length; i++)
            {
                rightBtn[i].transform.GetChild(1).gameObject.SetActive(false);
            } 
            ChangeBtn(false);
            techBtn.btTechPush = false;
        }
    }

    void LoadInfoUpgrade(int num)
    {
        choseVehicle = num;
        // Each pass hides slot i first. Slots that the vehicle does not have stay hidden, and the
        // shown ones are recomputed on each pass.
        for (int i = 0; i < 6; i++)
        { 
            techBtn.imgIcon[i].enabled = false;
            SystemInLevel.instance.economy.techCost[i].gameObject.SetActive(false);

            if (i < OverallTechCannon.instance.vhUpgr[num].upgrade.Length)
            {
                // Vehicle 6 has no branch rules. Each upgrade shows its sprite for the current
                // level until its level reaches the number of sprites.
                if (num == 6)
                {
                    if (OverallTechCannon.instance.vhUpgr[num].upgrade[i].lvl >= OverallTechCannon.instance.vhUpgr[num].upgrade[i].sprite.Length)
                        continue;

                    techBtn.imgIcon[i].enabled = true;
                    techBtn.imgIcon[i].sprite = OverallTechCannon.instance.vhUpgr[num].upgrade[i].sprite[OverallTechCannon.instance.vhUpgr[num].upgrade[i].lvl];
                    SystemInLevel.instance.economy.techCost[i].gameObject.SetActive(true);
                }
                else 
                {
                    // Weapon 1 is offered only while weapon 2 is still at level 0, a sprite exists
                    // for its level, and it is under the vehicle's weapon1 cap.
                    if (OverallTechCannon.instance.vhUpgr[num].upgrade[1].lvl == 0 && OverallTechCannon.instance.vhUpgr[num].upgrade[0].lvl < OverallTechCannon.instance.vhUpgr[num].upgrade[0].sprite.Length && OverallTechCannon.instance.vhUpgr[num].upgrade[0].lvl < OverallTechCannon.instance.lvlUpgradeForMech[num].weapon1)
                    {
                        techBtn.imgIcon[0].enabled = true;
                        techBtn.imgIcon[0].sprite = OverallTechCannon.instance.vhUpgr[num].upgrade[0].sprite[OverallTechCannon.instance.vhUpgr[num].upgrade[0].lvl];
                        SystemInLevel.instance.economy.techCost[0].gameObject.SetActive(true);
                    }
                    else
                    {
                        techBtn.imgIcon[0].enabled = false;
                        SystemInLevel.instance.economy.techCost[0].gameObject.SetActive(false);
                    }   

                    // Weapon 2 opens only when weapon 1 is at exactly level 2. At weapon1 lvl 2
                    // and weapon2 lvl 0 both slots can show, and at weapon2 lvl 1 slot 0 hides.
                    if (OverallTechCannon.instance.vhUpgr[num].upgrade[0].lvl == 2  && OverallTechCannon.instance.vhUpgr[num].upgrade[1].lvl < OverallTechCannon.instance.vhUpgr[num].upgrade[1].sprite.Length && OverallTechCannon.instance.vhUpgr[num].upgrade[1].lvl < OverallTechCannon.instance.lvlUpgradeForMech[num].weapon2)
                    {
                        techBtn.imgIcon[1].enabled = true;
                        techBtn.imgIcon[1].sprite = OverallTechCannon.instance.vhUpgr[num].upgrade[1].sprite[OverallTechCannon.instance.vhUpgr[num].upgrade[1].lvl];
                        SystemInLevel.instance.economy.techCost[1].gameObject.SetActive(true);
                    }
                    else
                    {
                        techBtn.imgIcon[1].enabled = false;
                        SystemInLevel.instance.economy.techCost[1].gameObject.SetActive(false);
                    }  
                        

                    // Shield and armor are limited by their cost table length and by the vehicle's
                    // cap, with no branch rule.
                    if (OverallTechCannon.instance.vhUpgr[num].upgrade[2].lvl < OverallTechCannon.instance.vhUpgr[num].upgrade[2].cost.Length && OverallTechCannon.instance.vhUpgr[num].upgrade[2].lvl < OverallTechCannon.instance.lvlUpgradeForMech[num].shield)
                    {
                        techBtn.imgIcon[2].enabled = true;
                        techBtn.imgIcon[2].sprite = OverallTechCannon.instance.vhUpgr[num].upgrade[2].sprite[OverallTechCannon.instance.vhUpgr[num].upgrade[2].lvl];
                        SystemInLevel.instance.economy.techCost[2].gameObject.SetActive(true);
                    }
                    else
                    {
                        techBtn.imgIcon[2].enabled = false;
                        SystemInLevel.instance.economy.techCost[2].gameObject.SetActive(false);
                    }
                        

                    if (OverallTechCannon.instance.vhUpgr[num].upgrade[3].lvl < OverallTechCannon.instance.vhUpgr[num].upgrade[3].cost.Length && OverallTechCannon.instance.vhUpgr[num].upgrade[3].lvl < OverallTechCannon.instance.lvlUpgradeForMech[num].armor)
                    {
                        techBtn.imgIcon[3].enabled = true;
                        techBtn.imgIcon[3].sprite = OverallTechCannon.instance.vhUpgr[num].upgrade[3].sprite[OverallTechCannon.instance.vhUpgr[num].upgrade[3].lvl];
                        SystemInLevel.instance.economy.techCost[3].gameObject.SetActive(true);
                    }
                    else
                    {
                        techBtn.imgIcon[3].enabled = false;
                        SystemInLevel.instance.economy.techCost[3].gameObject.SetActive(false);
                    }
                }
            }
        }
        SystemInLevel.instance.LoadCostTech(choseVehicle);

        // In the tutorial, slots that the tutorial does not allow are closed again after being
        // shown.
        if (tutorial && tutorailActive == true)
        {
            ActiveUpgrade();
        }
    }

    /// <summary>
    /// Three checks must all pass: energy, CheckBuy rules and the level cap. Only then is a slot
    /// selected or bought.
    /// </summary>
    public void BtnUpgradeInVehicle(int num)
    {
        if (!SystemInLevel.instance.CheckEnergy(choseVehicle, num))
            return;

        if (!CheckBuy(num))
            return;
        
        if (!CheckOpenLvl(num))
            return;

        if (memoryRightBtn != -1)
        {
            techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
            techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);
        }

        ShowUpgrade(num, true);
     
        // The first click on a slot highlights it and shows its text. A second click on the same
        // slot buys the upgrade and clears the selection.
        if (memoryRightBtn == num)
        {
            UpgradeVehicle(num);
            // If the selection was cleared during the upgrade, the highlight restore and the
            // tutorial step are skipped.
            if (memoryRightBtn == -1)
                return;

            techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(0).gameObject.SetActive(true);
            techBtn.btChoseUpgrade[memoryRightBtn].transform.GetChild(1).gameObject.SetActive(false);
            memoryRightBtn = -1;
        }
        else
        {
            techBtn.btChoseUpgrade[num].transform.GetChild(0).gameObject.SetActive(false);
            techBtn.btChoseUpgrade[num].transform.GetChild(1).gameObject.SetActive(true);

            memoryRightBtn = num;
        }

        if (PlayerPrefs.GetString("TutorialEnd") != "yes")
        {
            ManagerTut.instance.NextTut();
        }
    }

    /// <summary>
    /// True only when the upgrade's current level is below the vehicle's cap for it. Slots other
    /// than 0..3 return false.
    /// </summary>
    bool CheckOpenLvl(int upgr)
    {
        bool check = false;

        switch (upgr)
        {
            case 0: if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].lvl < OverallTechCannon.instance.lvlUpgradeForMech[choseVehicle].weapon1) check = true;
            break;
            case 1: if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[1].lvl < OverallTechCannon.instance.lvlUpgradeForMech[choseVehicle].weapon2) check = true;
            break;
            case 2: if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[2].lvl < OverallTechCannon.instance.lvlUpgradeForMech[choseVehicle].shield) check = true;
            break;
            case 3: if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[3].lvl < OverallTechCannon.instance.lvlUpgradeForMech[choseVehicle].armor) check = true;
            break;
        }

        return check;
    }

    /// <summary>
    /// Refuses a maxed upgrade, where lvl &gt;= cost.Length. For vehicles other than 6 it also
    /// refuses weapon 1 after weapon 2 has started, and weapon 2 unless weapon 1 is exactly 2.
    /// </summary>
    bool CheckBuy(int n)
    {
        bool check = true;

        if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[n].lvl >= OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[n].cost.Length)
            check = false;

        if (n == 0 && OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[1].lvl > 0 && choseVehicle != 6)
            check = false;

        if (n == 1 && OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].lvl != 2 && choseVehicle != 6)
            check = false;
    

        return check;
    }

    void UpgradeVehicle(int num)
    {
        // The sound plays before the checks, so it also plays when a case returns early. An early
        // return skips the cost and slot refresh.
        AudioManager.instance.Play("Upgr");

        switch(num)
        {
            case 0:
                if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].lvl >= OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].sprite.Length 
                || OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[1].lvl != 0)
                    return;

                    // The level is raised only while cannons reload, the cost display refreshes
                    // and the range is rewritten. It is then lowered again, so this method leaves
                    // the stored level unchanged.
                    OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].lvl ++;
                    CannonType[] weapon1Cannons = FindObjectsOfType<CannonType>();
                    for (int i = 0; i < weapon1Cannons.Length; i++)
                    {
                        weapon1Cannons[i].LoadSystem(choseVehicle);
                    }
                    SystemInLevel.instance.ShowLastCostMech(); 

                    // Weapon 1 level L uses range entry L. For example, going from level 1 to 2
                    // reads entry 2.
                    WriteRange(choseVehicle, OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].lvl);
                   
                OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].lvl --;
            break;
            case 1:
                // Weapon 2 is accepted only when weapon 1 is at exactly 2, since level 3 and above
                // and below 2 both return.
                if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[1].lvl >= OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[1].sprite.Length
                || OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].lvl >= 3 
                || OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[0].lvl < 2)
                    return;

                    OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[1].lvl ++;
                    CannonType[] weapon2Cannons = FindObjectsOfType<CannonType>();
                    for (int i = 0; i < weapon2Cannons.Length; i++)
                    {
                        weapon2Cannons[i].LoadSystem(choseVehicle);
                    }
                    SystemInLevel.instance.ShowLastCostMech(); 
                    
                    // Weapon 2 entries start after index 4. Going from level 0 to 1 reads entry 5.
                    WriteRange(choseVehicle, OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[1].lvl + 4);
                    
                OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[1].lvl --;
            break;
            case 2:
                if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[2].lvl >= OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[2].sprite.Length)
                    return; 

                    OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[2].lvl ++;
                    // Shield and armor reach every TowersHp in the scene, with the vehicle index
                    // passed to each.
                    TowersHp[] shieldTowers = FindObjectsOfType<TowersHp>();
                    for (int i = 0; i < shieldTowers.Length; i++)
                    {
                        shieldTowers[i].ActiveShield(choseVehicle);
                    }
                    
                OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[2].lvl --;
            break;
            case 3:
                if (OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[3].lvl >= OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[3].sprite.Length)
                    return; 

                    OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[3].lvl ++;
                    TowersHp[] armorTowers = FindObjectsOfType<TowersHp>();
                    for (int i = 0; i < armorTowers.Length; i++)
                    {
                        armorTowers[i].AddArmor(choseVehicle);
                    }

                OverallTechCannon.instance.vhUpgr[choseVehicle].upgrade[3].lvl --;
            break;
        }
        
        SystemInLevel.instance.LoadCostTech(choseVehicle, num);
        // Reloads the slots so icons and costs follow the rules for the levels now stored.
        LoadInfoUpgrade(choseVehicle);
        
        print("upgrade vehicle" + choseVehicle);
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame. Waiting secBlueprint first lets a
    /// blueprint destroyed in the same click be gone before childCount is checked, so each hex
    /// holds one blueprint.
    /// </summary>
    IEnumerator BluePrintModel(int numPrefab, Transform hexPos)
    {
        yield return secBlueprint;

        if (hexPos.GetChild(1).childCount == 0)
        {
            curBluprint = Instantiate(prefabBlueprint[numPrefab], hexPos.position, Quaternion.Euler(0, -90, 0));
            // Parenting keeps the world position at the hex. Setting the local scale afterwards
            // makes the size follow the holder's scale.
            curBluprint.transform.parent = hexPos.GetChild(1);
            curBluprint.transform.localScale = new Vector3(1, 1, 1);
        }
    }
    
    /// <summary>
    /// Expects each open hex to still hold the blueprint that ShowBuildHex placed under its child
    /// 1.
    /// </summary>
    void DestroyBlueprint()
    {
        for (int i = 0; i < hex.Length; i++)
        {
            if (!hex[i].scrHex.close)
                Destroy(hex[i].scrHex.transform.GetChild(1).GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// In build mode with a blueprint, a mouse raycast moves the blueprint, the call line end and
    /// the range image to 0.2 above the hit point. Otherwise the line runs from its own position to
    /// the staff.
    /// </summary>
    void BluePrintModel()
    {
        if (isCallZone && curBluprint)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            
            if(Physics.Raycast(ray, out hit))
            {
                print("hit");
                curBluprint.transform.position = new Vector3(hit.point.x, hit.point.y + 0.2f, hit.point.z);
                lineCall.SetPosition(0, staff.position);
                lineCall.SetPosition(1, new Vector3(hit.point.x, hit.point.y + 0.2f, hit.point.z));
                rangeImg.transform.position = new Vector3(hit.point.x, hit.point.y + 0.2f, hit.point.z);
                
            }
        }
        else
        {
            lineCall.SetPosition(0, lineCall.transform.position);
            lineCall.SetPosition(1, staff.position);
        }
    }
}
