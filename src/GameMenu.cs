/*
 * Runs both the main menu and the in-level pause menu from one MonoBehaviour that publishes itself
 * as the static instance in Start. Start writes PlayerPrefs defaults and starting balances, then
 * branches on the active scene. The main menu wires its highlight images, upgrade scroll contents,
 * map flags, shop labels and rate-us panel, while a level syncs the pause toggles and stops the
 * "Back" track. Overlay navigation rests on shared state: numOpenWindow records which overlay is
 * up, backUpgrade picks what the back button closes, and blockMenu, btnMenu and screenBlock keep
 * the right-hand menu still meanwhile. Most transitions are short coroutines that flip Animator
 * bools before or after a delay, and wasBtn, cleared by OpenBtn after 1.5 s, throttles opening and
 * purchase clicks. Coins and gems live in coinsVal and gemsVal, reach PlayerPrefs through
 * SaveCoinsGems after each change, and are redrawn every frame in menu scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class GameMenu : MonoBehaviour
{
    public GameObject logoCompany;
    [Header("Menu Pause")]
    public Animator panelPauseAnim;
    public GameObject loadScreen;
    private WaitForSeconds timeLoadScreen = new WaitForSeconds(3);
    private GameObject mother;

    [Space]
    [Header("Main Menu")]
    public GameObject splashLoad;
    /// <summary>
    /// Sliding panels indexed by right-menu button name "0" to "4". Entry 1 is never given a "move"
    /// bool here, so button 1 shows no sliding panel and leaves screenBlock off.
    /// </summary>
    public Animator[] panelsRightMenu;
    public GameObject panelMenu;
    /// <summary>
    /// One highlight image per right-menu button, read in Start from the second child of each
    /// panelMenu child; colour ch marks the chosen button and bl the rest.
    /// </summary>
    private Image[] imgChose = new Image[5];
    public Color ch;
    public Color bl;
    public GameObject screenBlock;
    /// <summary>
    /// Index of the right-menu panel last opened, or -1 before any. A click on the same index is
    /// ignored, and closing the shop reopens this panel when it is neither -1 nor 1.
    /// </summary>
    private int memoryBtnMenu = -1;
    private Scene currentScene;
    /// <summary>
    /// True from a right-menu click until OpenPanel finishes its 0.5 s delay; further right-menu
    /// clicks are ignored meanwhile.
    /// </summary>
    private bool btnMenu;

    #region CoinScreen
    [Space]
    [Header("Coins")]
    public Text txtCoins;
    public Text txtGems;
    /// <summary>
    /// Live balances shown by ShowCoinsGems; they reach the PlayerPrefs keys "coins" and "gems"
    /// through SaveCoinsGems.
    /// </summary>
    public int coinsVal;
    public int gemsVal;

    public Animator panelCoins;
    public Animator panelGems;
    public Animator panelBoost;
    public Animator addMoney;

    public Animator panelBuyCoin;
    public Animator panelBuyGem;

    /// <summary>
    /// Coins per gem when TextCoin converts a coin shortfall into gems, and the fixed sum AddMoney
    /// credits.
    /// </summary>
    public const int costGem = 500;
    [HideInInspector]
    public int needAmountGem;
    [HideInInspector]
    public byte numNeedGem;
    public bool defeat;
    /// <summary>
    /// Parallel arrays as LoadInfoGems and BuyCoinForGems read them: quantityGems[i] gems sell for
    /// costGems[i], shown with "$" (four packs), and qCoins[i] coins cost costCoins[i] gems (three
    /// packs).
    /// </summary>
    public int[] quantityGems;
    public int[] qCoins;
    public float[] costGems;
    public float[] costCoins;

    public Animator alertBuyCoins;

    /// <summary>
    /// Which overlay is open: 0 none, 1 upgrades, 2 buy-coins, 3 buy-gems, 4 mission. The shop
    /// buttons leave it unchanged, so closing the shop can reopen that overlay.
    /// </summary>
    private byte numOpenWindow;
    /// <summary>
    /// Counted down every frame by Update; BtnCloseUpgradeCart sets it to 0.8 s, and canBack clears
    /// once it drops below zero.
    /// </summary>
    private float backTimeout;
    public GameObject[] btnGems;
    public GameObject[] btnCoins;
    #endregion

    #region UpgradeTech
    /// <summary>
    /// Scroll contents of the four upgrade lines, filled in LoadUpgradeCarts in the order mech,
    /// damage, hp, other, and found by a fixed child path under panelUpgrades.
    /// </summary>
    private RectTransform[] contentRect = new RectTransform[4];
    [Space]
    [Header("Upgrades Tech")]
    public Animator panelUpgrades;
    public Animator panelUpgradeCart;
    public Animator btnBack;
    public PrefabCarts[] prefabCarts;
    /// <summary>
    /// Spacing overrides used in the Windows editor: [0] for screen widths 760 to 1550, [1] for
    /// narrower ones.
    /// </summary>
    public float[] offsetArray;
    /// <summary>
    /// Vertical distance between stacked carts in a line; it also sets how far CheckDoneUpgrade
    /// scrolls, with cart n brought into view at content y -offsetCart * n.
    /// </summary>
    private float offsetCart = 435;
    public Transform[] panelCart;
    public float speedScroll;
    private string[] nameMemActiveCart = new string[8];
    public Text titleCurUpgrade;
    [System.Serializable]
    public class PrefabCarts {
        public string title;
        public GameObject[] prefCartMech;
        public GameObject[] prefCartDamage;
        public GameObject[] prefCartHp;
        public GameObject[] prefCartOther;

        public GameObject[] posCartMech;
        public GameObject[] posCartDamage;
        public GameObject[] posCartHp;
        public GameObject[] posCartOther;

        /// <summary>
        /// Lowest scroll position of each line, written by LoadUpgradeCarts and used by
        /// ScrollingEdge as the bottom bound.
        /// </summary>
        public float[] posY;
        /// <summary>
        /// Per line, the index of the purchasable cart. CheckDoneUpgrade shows lower carts as done
        /// and higher ones as locked.
        /// </summary>
        public int[] numAccessUpgrCart = new int[4];
        /// <summary>
        /// Per line, the purchasable cart instance; CheckDoneUpgrade sets it, and ChoseUpgrade and
        /// CheckUpgradeLine restyle it.
        /// </summary>
        public GameObject[] activeCart = new GameObject[4];
        public int[] lenghtArrayPrefab = new int[4];
    }
    /// <summary>
    /// Cart colours by state, as the code uses them: 0 done, 1 purchasable, 2 locked, 3 frame of
    /// the cart on the chosen line, 4 current cart of a line that was not chosen.
    /// </summary>
    public Color[] statusCart;
    /// <summary>
    /// Set through CheckScroll; while true, ScrollingEdge leaves the contents where they are.
    /// </summary>
    private bool isScrolling;
    /// <summary>
    /// False until the first LoadUpgradeCarts, so ScrollingEdge does not read contents or posY
    /// before any unit is loaded.
    /// </summary>
    private bool canScroll;
    /// <summary>
    /// True while an overlay (upgrades, mission, shop, buy panels) is open; RightPanelBtnMenu
    /// ignores clicks until BtnCloseUpgradeCart clears it.
    /// </summary>
    private bool blockMenu;
    private Vector2 contentPos;
    /// <summary>
    /// prefabCarts index of the unit on screen; LoadUpgradeCarts sets it before building carts
    /// because CheckDoneUpgrade reads it.
    /// </summary>
    private byte numChosenUpgr;
    public GameObject panelRateUs;
    /// <summary>
    /// Filled in Start, and only when the rate panel is shown.
    /// </summary>
    private Image[] starRateUs = new Image[5];

    /// <summary>
    /// Zero-based index of the last star tapped; Rate treats 3 and above, the fourth or fifth star,
    /// as a good rating.
    /// </summary>
    private int rate;

    #endregion
    #region Library
    [Space]
    [Header("Library")]
    public Animator panelLibrary;
    /// <summary>
    /// The library article currently shown. OpenArticleLibr destroys it before making another, so
    /// at most one exists.
    /// </summary>
    private GameObject curLibrPanel;
    #endregion

    #region GameMap
    [Space]
    [Header("Game Map")]
    public Map map;
    /// <summary>
    /// Map flags in child order of map.flagsFolder; the array index is the level number given to
    /// FlagClick and passed back to ClickFlag.
    /// </summary>
    private GameObject[] flag;
    [System.Serializable]
    public class Map {
        public Animator panelMission;
        /// <summary>
        /// Levels below this are open, this one is current and later ones are closed, as CheckFlag
        /// draws them.
        /// </summary>
        public int currentLvl;
        public byte[] stars;
        public GameObject flagsFolder;
        public Color[] colorStars;
    }
    #endregion
    /// <summary>
    /// Close cooldown: while true, BtnCloseUpgradeCart ignores presses. Update clears it once
    /// backTimeout is below zero, so after a close the next one waits 0.8 s. BtnOpenUpgrade sets it
    /// without a timeout, and Update clears it on the next frame unless a close set backTimeout
    /// within the last 0.8 s.
    /// </summary>
    private bool canBack;
    /// <summary>
    /// What the back button closes next: 0 upgrades, 1 mission, 2 the shop panels, 3 buy-coins
    /// (back to upgrades), 4 buy-gems (back to buy-coins).
    /// </summary>
    public byte backUpgrade;
    private bool isFocus = true;
    public Image musicBtn;
    public Image soundBtn;
    public Image shakeBtn;
    public Color grey;
    public Color red;
    public GameObject panelAsk;
    /// <summary>
    /// Confirmation the ask panel awaits. It starts at 0, which BtnAsk handles the same way as
    /// retry.
    /// </summary>
    private byte pendingAsk;
    private bool pause;
    /// <summary>
    /// Click throttle set by BtnOpenUpgrade and the gem purchases, and cleared by OpenBtn 1.5 s
    /// later.
    /// </summary>
    private bool wasBtn;
    public Text ask;

    /// <summary>
    /// Toggle states that mirror PlayerPrefs: 0 is on (grey button) and 1 is off (red button). m is
    /// for "music", s for "sound" and sh for "shake".
    /// </summary>
    [HideInInspector]
    public byte m;
    [HideInInspector]
    public byte s;
    [HideInInspector]
    public byte sh;

    /// <summary>
    /// Boosts granted by the current purchase. BuyBoost then adds the stored count and saves the
    /// sum, so the field ends as the new total.
    /// </summary>
    private int curCountBoost;
    /// <summary>
    /// Boost kind: 0 "boostHp", 1 "boostLaser", 2 "boostEnergy"; it also picks the wheel sprite.
    /// </summary>
    private byte boost;
    private string txtB;
    /// <summary>
    /// Coin shortfall from TextCoin, credited in full when BtnChoseGemsForCoins pays for it in
    /// gems.
    /// </summary>
    private int notCoins;

    public Animator animWheel;
    public Text txtBoost;
    public Image spriteBoost;
    public Sprite bHp;
    public Sprite bLs;
    public Sprite bEn;

    private static Dictionary<string, int> df;
    private static Dictionary<string, int> dg;

    /// <summary>
    /// Set in Start, so it points to this menu in the scene started most recently; the rest of the
    /// game reaches the menu through it.
    /// </summary>
    public static GameMenu instance { get; set; }

    void Start()
    {
        // Assigned in Start, not Awake, so code that reads instance during another object's Awake
        // gets the earlier value.
        instance = this;

        mother = GameObject.Find("MotherShip");
        currentScene = SceneManager.GetActiveScene();
        // StopGame can leave timeScale at 0 when a level is left from the pause panel; resetting
        // it here unfreezes the newly loaded scene.
        Time.timeScale = 1;

        // The "dataGame" key records that defaults were written, so these lines run on the first
        // launch alone.
        if (!PlayerPrefs.HasKey("dataGame"))
        {
            PlayerPrefs.SetString("dataGame", "done");
            PlayerPrefs.SetString("music", "yes");
            PlayerPrefs.SetString("sound", "yes");
            PlayerPrefs.SetInt("rate", 0);
            PlayerPrefs.SetString("purchase", "no");
        }
        // Runs before PlayBack so that m and s reflect the saved toggles. It handles the "no" case
        // alone and leaves the fields at their default 0 otherwise.
        CheckPause();

        // Only a first start, with no saved balance, is given 3000 coins; gems work the same way
        // with 10. A balance spent down to 0 stays 0.
        if (PlayerPrefs.HasKey("coins"))
        {
            coinsVal = PlayerPrefs.GetInt("coins");
        }
        else
        {
            coinsVal = 3000;
            PlayerPrefs.SetInt("coins", 3000);
        }
        if (PlayerPrefs.HasKey("gems"))
        {
            gemsVal = PlayerPrefs.GetInt("gems");
        }
        else
        {
            gemsVal = 10;
            PlayerPrefs.SetInt("gems", 10);
        }
        // Setup for the main menu; every reference below belongs to that scene.
        if (currentScene.name == "MainMenu")
        {

            PlayBack(true);

            // The Windows editor alone adjusts spacing by screen width: 1000 picks offsetArray[0],
            // 700 picks offsetArray[1], and exactly 760 takes the first branch. Builds and wider
            // editor windows keep 435.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (Screen.width >= 760 && Screen.width <= 1550)
                {
                    offsetCart = offsetArray[0];
                }
                else if (Screen.width <= 760)
                {
                    offsetCart = offsetArray[1];
                }
            }

            // The loop expects panelMenu to have at least five children, each with a second child
            // that holds an Image.
            for (int i = 0; i < 5; i++)
            {
                imgChose[i] = panelMenu.transform.GetChild(i).transform.GetChild(1).GetComponent<Image>();
                imgChose[i].color = bl;
            }
            // Button 1 starts highlighted, matching the view that has no sliding panel.
            imgChose[1].color = ch;

            for (int i = 0; i < 4; i++)
            {
                // Each line's content is the first child of child i, under the second child of
                // panelUpgrades' first child; changing that hierarchy breaks this lookup.
                contentRect[i] = panelUpgrades.transform.GetChild(0).GetChild(1).GetChild(i).GetChild(0).GetComponent<RectTransform>();
            }
            // Set to 30 before the flags are drawn, so flags 0 to 29 show as open, flag 30, if
            // present, as current, and any later flag as closed.
            map.currentLvl = 30;
            flag = new GameObject[map.flagsFolder.transform.childCount];
            for (int i = 0; i < map.flagsFolder.transform.childCount; i++)
            {
                flag[i] = map.flagsFolder.transform.GetChild(i).gameObject;
                // Each FlagClick receives its own index, the number later passed to ClickFlag.
                flag[i].GetComponent<FlagClick>().numFlag = i;
                CheckFlag(i);
            }

            LoadInfoGems();

            // The rate panel appears only while no good rating is stored, the "amountForRate"
            // counter is exactly 8 and "WasVictory" is 1; a low rating in Rate sets the counter
            // back to 0.
            if (PlayerPrefs.GetInt("rate") == 0 && PlayerPrefs.GetInt("amountForRate") == 8 && PlayerPrefs.GetInt("WasVictory") == 1)
            {
                for (int n = 0; n < 5; n++)
                {
                    starRateUs[n] = panelRateUs.transform.GetChild(0).GetChild(1).GetChild(n).GetComponent<Image>();
                }
                panelRateUs.SetActive(true);
            }
        }
        else
        {
            // In a level the toggles take their full saved state, shake included, and the menu's
            // "Back" track is stopped.
            CheckFunctionPause();
            AudioManager.instance.Stop("Back");
        }
    }
    private void Update()
    {
        // Both menu scenes redraw the balances each frame and run the scroll bounce, which does
        // nothing until canScroll is set.
        if (currentScene.name == "MainMenu" || currentScene.name == "MainMenuTut")
        {
            ShowCoinsGems();
            ScrollingEdge();
        }

        // backTimeout keeps falling below zero, so canBack is cleared on every frame once the 0.8
        // s has passed.
        backTimeout -= Time.deltaTime;
        if (backTimeout < 0)
        {
            canBack = false;
        }
    }
    public void Ads(int n) {
        ShowAds.instance.AdsShow(n);
    }
    /// <summary>
    /// Starting music first stops "M1" so it is not layered. Unless "music" is "no", it then plays
    /// "M1" when AudioManager.game is set and the parameterless Play otherwise. Stopping silences
    /// both "Back" and "M1".
    /// </summary>
    public void PlayBack(bool play)
    {
        if (play)
        {
            AudioManager.instance.Stop("M1");
            if (PlayerPrefs.GetString("music") != "no")
            {
                if (AudioManager.instance.game)
                    AudioManager.instance.Play("M1");
                else
                    AudioManager.instance.Play();
            }
        }
        else
        {
            AudioManager.instance.Stop("Back");
            AudioManager.instance.Stop("M1");
        }
    }
    public void SaveCoinsGems(){

        PlayerPrefs.SetInt("coins", coinsVal);
        PlayerPrefs.SetInt("gems", gemsVal);
    }
    /// <summary>
    /// The values are saved by AddMoney once it has added the coins, one second later.
    /// </summary>
    public void SaveCoinsGems(int c)
    {
        StartCoroutine(AddMoney());
    }
    /// <summary>
    /// Waits 0.4 s, triggers the coin animation, and after another 0.6 s credits costGem, 500
    /// coins, then saves.
    /// </summary>
    private IEnumerator AddMoney() {
        yield return new WaitForSeconds(0.4f);
        addMoney.SetTrigger("move");
        yield return new WaitForSeconds(0.6f);
        coinsVal += costGem;
        SaveCoinsGems();
    }
    public void PointerDown(Animator btn) {
        // && binds tighter than ||, so clicks are ignored on tutorial step 3, step 40 and steps 29
        // to 36.
        if (ManagerTut.instance.tutStep == 3 || ManagerTut.instance.tutStep == 40 || ManagerTut.instance.tutStep > 28 && ManagerTut.instance.tutStep < 37) {
            return;
        }
        btn.SetBool("click", true);
    }
    public void StarRateUs(int n) {
        rate = n;
        // Stars 0 to n are lit, with n zero-based; the stars above n go back to grey.
        for (int i = 0; i < starRateUs.Length; i++)
        {
            starRateUs[i].color = i <= n ? Color.white : grey;
        }
    }
    public void OkRate() {
        StartCoroutine(Rate());
    }
    /// <summary>
    /// Runs 0.2 s after OK. A rating of 3 or more stores "rate" 1, which keeps Start from showing
    /// the panel again, and opens a store page while the panel stays active. Lower ratings hide the
    /// panel and set the counter Start checks back to 0.
    /// </summary>
    private IEnumerator Rate() {
        yield return new WaitForSeconds(0.2f);
        if (rate >= 3)
        {
            PlayerPrefs.SetInt("rate", 1);
            Application.OpenURL("https://play.google.com/store/apps?hl=ru");
        }
        else {
            panelRateUs.SetActive(false);
            PlayerPrefs.SetInt("amountForRate", 0);
        }
    }
    public void BtnPauseGame(Animator btn) {
        btn.SetBool("click", false);
        AudioManager.instance.Play("Click1");
        panelPauseAnim.SetBool("move", true);
        print("pause "+Time.timeScale);
        // A second press while frozen still opens the panel but starts no further StopGame.
        if (Time.timeScale == 0) {
            return;
        }
        StartCoroutine(StopGame());
    }
    /// <summary>
    /// The freeze waits half a second, letting the pause panel animation play before timeScale 0
    /// halts it. A panel closed by then (Continue) leaves the game running.
    /// </summary>
    private IEnumerator StopGame() {
        yield return new WaitForSeconds(0.5f);
        if (panelPauseAnim.GetBool("move")) Time.timeScale = 0;
    }

    public void BtnContinue(Animator btn) {
        btn.SetBool("click", false);
        AudioManager.instance.Play("Click2");
        panelPauseAnim.SetBool("move", false);
        // Resuming is immediate, unlike pausing. If Continue is pressed within 0.5 s of pausing,
        // StopGame finds the panel closed and does not freeze.
        Time.timeScale = 1;
    }

    public void BtnInMainMenu(Animator btn) {
        btn.SetBool("click", false);
        // The panel opens for any button; a name other than "quit" or "retry" leaves pendingAsk
        // and the text as they were.
        panelAsk.SetActive(true);
        AudioManager.instance.Play("Click1");
        if (btn.name == "quit")
        {
            // pendingAsk records which confirmation is pending: 1 means quit to menu, 2 means
            // retry. BtnAsk(0) acts on it.
            pendingAsk = 1;
            ask.text = "QUIT";
        }
        else if (btn.name == "retry")
        {
            pendingAsk = 2;
            ask.text = "RETRY";
        }
    }

    /// <summary>
    /// n 1 cancels and hides the panel, and n 0 confirms the pending action; other values play the
    /// click and nothing else.
    /// </summary>
    public void BtnAsk(int n) {
        print("ask");
        AudioManager.instance.Play("Click1");
        if (n == 1)
        {
            panelAsk.SetActive(false);
        }
        if (n == 0)
        {
            // A true result from SystemInLevel.CallAds ends the method before any scene load.
            if (SystemInLevel.instance.CallAds(2, pendingAsk)) return;
            if (pendingAsk == 1)
            {
                ToMenu();
            }
            else {
                // Any pending value other than 1, the initial 0 included, reloads the level named
                // by SystemInLevel.instance.nameLvl.
                StartCoroutine(GameLoader.instance.Load(SystemInLevel.instance.nameLvl));
            }
        }
    }
    /// <summary>
    /// The ad check comes first. After it, 0 returns to the menu, 1 reloads the level and other
    /// values do nothing.
    /// </summary>
    public void BtnDefeat(int n) {
        if (SystemInLevel.instance.CallAds(1, (byte)n)) return;
        if (n == 0)
        {
            ToMenu();
        }
        if (n == 1) {
            StartCoroutine(GameLoader.instance.Load(SystemInLevel.instance.nameLvl));
        }
    }

    public void ToMenu() {
        // Cleared so that PlayBack in the menu scene picks the parameterless Play rather than
        // "M1".
        AudioManager.instance.game = false;
        StartCoroutine(GameLoader.instance.Load("MainMenu", true));
    }

    /// <summary>
    /// Applies the "no" values of "music" and "sound" alone to m, s and their buttons; soundBtn may
    /// be absent here, while musicBtn is used directly.
    /// </summary>
    private void CheckPause()
    {
        if (PlayerPrefs.GetString("music") == "no")
        {
            m = 1;
            musicBtn.color = red;
        }

        if (PlayerPrefs.GetString("sound") == "no")
        {
            s = 1;
            if (soundBtn) soundBtn.color = red;
        }
      }

    /// <summary>
    /// n selects the toggle: 0 music, 1 sound, 2 shake. Each flips its byte between 0 and 1, writes
    /// "yes" or "no" to PlayerPrefs, and colours the button red when off and grey when on.
    /// </summary>
    public void BtnFunctionPause(int n) {
        if (n == 0)
        {
            if (m == 0)
            {
                m = 1;
                PlayerPrefs.SetString("music", "no");
                musicBtn.color = red;
                // Turning music off stops the playing tracks through PlayBack; turning it on
                // restarts them the same way.
                PlayBack(false);
            }
            else if (m == 1)
            {
                m = 0;
                PlayerPrefs.SetString("music", "yes");
                PlayBack(true);
                musicBtn.color = grey;
            }
        }
        else if (n == 1)
        {
            if (s == 0)
            {
                s = 1;
                PlayerPrefs.SetString("sound", "no");
                soundBtn.color = red;
            }
            else if (s == 1)
            {
                s = 0;
                PlayerPrefs.SetString("sound", "yes");
                // This branch plays a click once sound is back on; the branch that turns sound off
                // plays none.
                AudioManager.instance.Play("Click1");
                soundBtn.color = grey;
            }
        }
        else if (n == 2)
        {
            if (sh == 0)
            {
                sh = 1;
                PlayerPrefs.SetString("shake", "no");
                shakeBtn.color = red;
            }
            else if (sh == 1)
            {
                sh = 0;
                PlayerPrefs.SetString("shake", "yes");
                shakeBtn.color = grey;
            }
        }
    }

    /// <summary>
    /// Sets every state from PlayerPrefs, so a missing key reads as on (grey, 0). The sound and
    /// shake buttons may be absent.
    /// </summary>
    private void CheckFunctionPause()
    {
        if (soundBtn) {

            if (PlayerPrefs.GetString("sound") == "no")
            {
                soundBtn.color = red;
                s = 1;
            }
            else
            {
                soundBtn.color = grey;
                s = 0;
            }
        }
        if (PlayerPrefs.GetString("music") == "no")
        {
            musicBtn.color = red;
            m = 1;
        }
        else
        {
            musicBtn.color = grey;
            m = 0;
        }
        if (shakeBtn)
        {
            if (PlayerPrefs.GetString("shake") == "no")
            {
                shakeBtn.color = red;
                sh = 1;
            }
            else
            {
                shakeBtn.color = grey;
                sh = 0;
            }
        }
    }

    /// <summary>
    /// Switches the right-hand menu to the panel named by btn. The click sound plays before any of
    /// the guards below.
    /// </summary>
    public void RightPanelBtnMenu(Animator btn)
    {
        btn.SetBool("click", false);
        AudioManager.instance.Play("Click1");
        // Without a connection, button 0 does nothing after the click.
        if (!LinkToServer.instance.internet && NumBtn(btn) == 0) {
            return;
        }

        // Ignored for the panel already open, during another switch's 0.5 s delay, or while an
        // overlay holds blockMenu.
        if (memoryBtnMenu == NumBtn(btn) || btnMenu || blockMenu) return;
        btnMenu = true;
        // screenBlock covers the screen for every panel except 1.
        if (NumBtn(btn) != 1)
        {
            screenBlock.SetActive(true);
        }
        else {
            screenBlock.SetActive(false);
        }
        Localization.instance.sheetChoseLang.SetActive(false);
        // Every sliding panel closes and every highlight resets at once; OpenPanel opens the new
        // panel after the close animations.
        for (int i = 0; i < 5; i++)
        {
            if (i != 1)
            {
                panelsRightMenu[i].SetBool("move", false);
            }
            imgChose[i].color = bl;
        }

        StartCoroutine(OpenPanel(NumBtn(btn)));
        memoryBtnMenu = NumBtn(btn);

        // Each switch restarts the server time fetch and, during the tutorial, advances it a step.
        StartCoroutine(LinkToServer.instance.GetTime());
        if (PlayerPrefs.GetString("TutorialEnd") != "yes") {
            ManagerTut.instance.NextTut();
        }
    }

    /// <summary>
    /// After 0.5 s it opens panel nPanel (none for 1), highlights that button and clears btnMenu,
    /// which lets the next switch through.
    /// </summary>
    private IEnumerator OpenPanel(int nPanel)
    {
        yield return new WaitForSeconds(0.5f);

        if (nPanel != 1)
        {
            panelsRightMenu[nPanel].SetBool("move", true);
        }
        imgChose[nPanel].color = ch;
        btnMenu = false;
    }

    /// <summary>
    /// Maps button names "0" to "4" to indexes; any other name gives 0.
    /// </summary>
    private byte NumBtn(Animator btn)
    {
        byte c = 0;
        switch (btn.name)
        {
            case "0":
                c = 0;
                break;
            case "1":
                c = 1;
                break;
            case "2":
                c = 2;
                break;
            case "3":
                c = 3;
                break;
            case "4":
                c = 4;
                break;
        }
        return c;
    }

    public void EndGame() {
        Application.Quit();
    }
    /// <summary>
    /// Maps names "0" to "8" to prefabCarts indexes; any other name gives 0.
    /// </summary>
    private byte NumBtnUpgrade(Animator btn) {
        byte c = 0;
        switch (btn.name)
        {
            case "0":
                c = 0;
                break;
            case "1":
                c = 1;
                break;
            case "2":
                c = 2;
                break;
            case "3":
                c = 3;
                break;
            case "4":
                c = 4;
                break;
            case "5":
                c = 5;
                break;
            case "6":
                c = 6;
                break;
            case "7":
                c = 7;
                break;
            case "8":
                c = 8;
                break;
        }
        return c;
    }

    /// <summary>
    /// Opens the upgrade overlay for the unit named by btn. wasBtn drops repeat clicks for 1.5 s,
    /// which keeps a second click from building another set of carts.
    /// </summary>
    public void BtnOpenUpgrade(Animator btn) {
        if (wasBtn) {
            return;
        }
        wasBtn = true;
        print("click upgrd");
        btn.SetTrigger("click");
        AudioManager.instance.Play("Click1");
        LoadUpgradeCarts(NumBtnUpgrade(btn));
        // Back then closes this overlay, since backUpgrade is 0.
        backUpgrade = 0;
        StartCoroutine(OpenCartUpgrade());
        canBack = true;
        StartCoroutine(OpenBtn());
        if (PlayerPrefs.GetString("TutorialEnd") != "yes")
        {
            ManagerTut.instance.NextTut();
        }
    }
    /// <summary>
    /// The back button appears at once and the panels slide in after 0.25 s; blockMenu stops
    /// right-menu clicks while they are open.
    /// </summary>
    public IEnumerator OpenCartUpgrade() {
        btnBack.SetBool("move", true);
        blockMenu = true;
        yield return new WaitForSeconds(0.25f);
        panelUpgradeCart.SetBool("down", true);
        panelUpgrades.SetBool("move", true);
        numOpenWindow = 1;
    }
    /// <summary>
    /// Waits 0.5 s for the close animation, then destroys every child of the four panelCart
    /// containers. Destroy takes effect at the end of the frame, so childCount and GetChild(j) stay
    /// valid through the loop.
    /// </summary>
    private IEnumerator RemoveCart() {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < panelCart[i].childCount; j++)
            {
                Destroy(panelCart[i].GetChild(j).gameObject);
            }
        }
    }
    /// <summary>
    /// For each line k, destroys the first N children of panelCart[k], where N is that line's
    /// prefab count for numChosenUpgr; each container needs at least N children.
    /// </summary>
    public void RemoveChosenCarts()
    {
        int curIterat = 0;
        for (int k = 0; k < 4; k++)
        {
            if (k == 0)
            {
                curIterat = prefabCarts[numChosenUpgr].prefCartMech.Length;
            }
            else if (k == 1)
            {
                curIterat = prefabCarts[numChosenUpgr].prefCartDamage.Length;
            }
            else if (k == 2)
            {
                curIterat = prefabCarts[numChosenUpgr].prefCartHp.Length;
            }
            else if (k == 3)
            {
                curIterat = prefabCarts[numChosenUpgr].prefCartOther.Length;
            }
            for (int i = 0; i < curIterat; i++)
            {
                Destroy(panelCart[k].GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// Back button for every overlay; backUpgrade picks what it closes. btn may be null, as
    /// BtnChoseGemsForCoins passes it.
    /// </summary>
    public void BtnCloseUpgradeCart(Animator btn)
    {
        // The same tutorial guard as PointerDown.
        if (ManagerTut.instance.tutStep == 3 || ManagerTut.instance.tutStep == 40 || ManagerTut.instance.tutStep > 28 && ManagerTut.instance.tutStep < 37) {
            return;
        }
        if (PlayerPrefs.GetString("TutorialEnd") != "yes")
        {
            ManagerTut.instance.NextTut();
        }
        AudioManager.instance.Play("Click2");
        if (btn != null)
        {
            btn.SetBool("click", false);
        }

        // blockMenu is cleared before the cooldown check, so even an ignored press frees the
        // right-hand menu.
        blockMenu = false;
        if (canBack) return;
        canBack = true;
        backTimeout = 0.8f;
        // Upgrades: slide everything out and destroy the carts after 0.5 s.
        if (backUpgrade == 0)
        {
            panelUpgradeCart.SetBool("down", false);
            panelUpgrades.SetBool("move", false);
            btnBack.SetBool("move", false);
            numOpenWindow = 0;
            StartCoroutine(RemoveCart());
        }
        else if (backUpgrade == 1)
        {
            // Mission panel: closing it also lifts the screenBlock that ClickFlag set.
            map.panelMission.SetBool("move", false);
            btnBack.SetBool("move", false);
            numOpenWindow = 0;
            screenBlock.SetActive(false);
        }
        else if (backUpgrade == 2)
        {
            // Shop: close all three shop panels, then reopen the overlay numOpenWindow still
            // records, or hide the back button if none was open.
            panelCoins.SetBool("move", false);
            panelGems.SetBool("move", false);
            panelBoost.SetBool("move", false);
            switch (numOpenWindow)
            {
                case 0:
                    btnBack.SetBool("move", false);
                    break;
                case 1:
                    StartCoroutine(MovingPanels(4));
                    break;
                case 2:
                    StartCoroutine(MovingPanels(5));
                    break;
                case 3:
                    StartCoroutine(MovingPanels(6));
                    break;
                case 4:
                    StartCoroutine(MovingPanels(7));
                    break;

            }
            // A sliding right-menu panel that the shop closed reopens; otherwise the screen block
            // lifts.
            if (memoryBtnMenu != -1 && memoryBtnMenu != 1)
            {
                StartCoroutine(MovingPanels(1));
            }
            else
            {
                screenBlock.SetActive(false);
            }
        }
        else if (backUpgrade == 3)
        {
            // From buy-coins back to upgrades.
            panelUpgrades.SetBool("move", true);
            panelBuyCoin.SetBool("move", false);
            backUpgrade = 0;
            numOpenWindow = 1;
        }
        else if (backUpgrade == 4)
        {
            // From buy-gems back to buy-coins, lowering buy-coins from its raised "up" state.
            panelBuyGem.SetBool("move", false);
            panelBuyCoin.SetBool("up", false);
            backUpgrade = 3;
            numOpenWindow = 2;
        }
    }
    /// <summary>
    /// Opens one panel after 0.2 s, so closing animations start first. Cases 4 to 7 also restore
    /// numOpenWindow and backUpgrade, so Back walks the chain buy-gems, buy-coins, upgrades in that
    /// order.
    /// </summary>
    private IEnumerator MovingPanels(byte num) {
        yield return new WaitForSeconds(0.2f);
        switch (num)
        {
            case 1:
                // memoryBtnMenu must be a valid panel index here. Callers check that it is
                // neither -1 nor 1.
                panelsRightMenu[memoryBtnMenu].SetBool("move", true);
                break;
            case 2:
                panelCoins.SetBool("move", true);
                break;
            case 3:
                panelGems.SetBool("move", true);
                break;
            case 4:
                panelUpgrades.SetBool("move", true);
                numOpenWindow = 1;
                backUpgrade = 0;
                break;
            case 5:
                panelBuyCoin.SetBool("move", true);
                numOpenWindow = 2;
                backUpgrade = 3;
                break;
            case 6:
                panelBuyGem.SetBool("move", true);
                numOpenWindow = 3;
                backUpgrade = 4;
                break;
            case 7:
                map.panelMission.SetBool("move", true);
                numOpenWindow = 4;
                backUpgrade = 1;
                break;
            case 8:
                panelBoost.SetBool("move", true);
                break;
        }
    }
    /// <summary>
    /// Springs each line's content back inside its bounds while it is not being scrolled: below
    /// posY[i] it eases up to posY[i], and above 10 it eases down to 10.
    /// </summary>
    private void ScrollingEdge() {
        if (isScrolling || !canScroll) return;
        for (int i = 0; i < 4; i++)
        {
            if (!isScrolling && contentRect[i].transform.localPosition.y < prefabCarts[numChosenUpgr].posY[i])
            {
                // SmoothStep clamps t to 0..1 and moves the fraction 3t² - 2t³ of the gap each
                // frame: speedScroll 5 at 0.02 s gives t 0.1, about 2.8%. contentPos.x is never
                // assigned, so x is set to 0.
                contentPos.y = Mathf.SmoothStep(contentRect[i].transform.localPosition.y, prefabCarts[numChosenUpgr].posY[i], speedScroll * Time.deltaTime);
                contentRect[i].anchoredPosition = contentPos;
            }
            else
            {
                if (!isScrolling && contentRect[i].transform.localPosition.y > 10)
                {
                    contentPos.y = Mathf.SmoothStep(contentRect[i].transform.localPosition.y, 10, speedScroll * Time.deltaTime);
                    contentRect[i].anchoredPosition = contentPos;
                }
            }
        }
    }
    public void CheckScroll(bool scroll) {
        isScrolling = scroll;
    }
    /// <summary>
    /// Builds the carts of unit num in all four lines. Each instance is parented to its line's
    /// content and tagged on CartUpgrade with unit, line and its PlayerPrefs key "unit/line/index".
    /// A key holding 1 marks it upgraded, then CheckDoneUpgrade styles it and it is stacked
    /// offsetCart above the previous cart.
    /// </summary>
    public void LoadUpgradeCarts(byte num) 
    {
        canScroll = true;
        // Must be set before the loop, because CheckDoneUpgrade reads numChosenUpgr.
        numChosenUpgr = num;
        titleCurUpgrade.text = prefabCarts[num].title;
        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                    {
                        prefabCarts[num].lenghtArrayPrefab[i] = prefabCarts[num].prefCartMech.Length;
                        // The pos arrays are replaced with fresh instances; RemoveCart, not this
                        // method, removes the earlier ones.
                        prefabCarts[num].posCartMech = new GameObject[prefabCarts[num].prefCartMech.Length];
                        for (int j = 0; j < prefabCarts[num].prefCartMech.Length; j++)
                        {
                            prefabCarts[num].posCartMech[j] = Instantiate(prefabCarts[num].prefCartMech[j],  contentRect[i], false);
                            prefabCarts[num].posCartMech[j].GetComponent<CartUpgrade>().numCart = num;
                            prefabCarts[num].posCartMech[j].GetComponent<CartUpgrade>().numCartInLine = 0;
                            prefabCarts[num].posCartMech[j].GetComponent<CartUpgrade>().nameMemory = num.ToString() + "/" + i.ToString()+"/"+j.ToString();
                            if (PlayerPrefs.GetInt(num.ToString()+ "/" + i.ToString() + "/" + j.ToString()) == 1) {
                                prefabCarts[num].posCartMech[j].GetComponent<CartUpgrade>().isUpgrade = true;
                            }
                            CheckDoneUpgrade(i, j, prefabCarts[num].posCartMech[j]);

                            // The first cart keeps its prefab position; cart j goes offsetCart
                            // above cart j-1.
                            if (j != 0) {
                                prefabCarts[num].posCartMech[j].transform.localPosition = new Vector2(prefabCarts[num].posCartMech[j].transform.localPosition.x, prefabCarts[num].posCartMech[j - 1].transform.localPosition.y + offsetCart);
                                if (j == prefabCarts[num].prefCartMech.Length - 1) {
                                    // posY is the negated height of the top cart plus 35: with
                                    // carts at 0, 435, 870 and 1305, posY[i] is -1270. A line with
                                    // a single cart leaves posY[i] unchanged.
                                    prefabCarts[num].posY[i] = -prefabCarts[num].posCartMech[j].transform.localPosition.y+35;
                                }
                            }
                        }
                        break;
                    }
                  case 1:
                    {
                        prefabCarts[num].lenghtArrayPrefab[i] = prefabCarts[num].prefCartDamage.Length;
                        prefabCarts[num].posCartDamage = new GameObject[prefabCarts[num].prefCartDamage.Length];
                        for (int j = 0; j < prefabCarts[num].prefCartDamage.Length; j++)
                        {
                            prefabCarts[num].posCartDamage[j] = Instantiate(prefabCarts[num].prefCartDamage[j], contentRect[i], false);
                            prefabCarts[num].posCartDamage[j].GetComponent<CartUpgrade>().numCart = num;
                            prefabCarts[num].posCartDamage[j].GetComponent<CartUpgrade>().numCartInLine = 1;
                            prefabCarts[num].posCartDamage[j].GetComponent<CartUpgrade>().nameMemory = num.ToString() + "/" + i.ToString() + "/" + j.ToString();
                            if (PlayerPrefs.GetInt(num.ToString() + "/" + i.ToString() + "/" + j.ToString()) == 1)
                            {
                                prefabCarts[num].posCartDamage[j].GetComponent<CartUpgrade>().isUpgrade = true;
                            }
                            CheckDoneUpgrade(i, j, prefabCarts[num].posCartDamage[j]);
                            if (j != 0)
                            {
                                prefabCarts[num].posCartDamage[j].transform.localPosition = new Vector2(prefabCarts[num].posCartDamage[j].transform.localPosition.x, prefabCarts[num].posCartDamage[j - 1].transform.localPosition.y + offsetCart);
                                if (j == prefabCarts[num].prefCartDamage.Length - 1)
                                {
                                    prefabCarts[num].posY[i] = -prefabCarts[num].posCartDamage[j].transform.localPosition.y + 35;
                                }
                            }
                        }
                        break;
                    }
                  case 2:
                    {
                        prefabCarts[num].lenghtArrayPrefab[i] = prefabCarts[num].prefCartHp.Length;
                        prefabCarts[num].posCartHp = new GameObject[prefabCarts[num].prefCartHp.Length];
                        for (int j = 0; j < prefabCarts[num].prefCartHp.Length; j++)
                        {
                            prefabCarts[num].posCartHp[j] = Instantiate(prefabCarts[num].prefCartHp[j], contentRect[i], false);
                            prefabCarts[num].posCartHp[j].GetComponent<CartUpgrade>().numCart = num;
                            prefabCarts[num].posCartHp[j].GetComponent<CartUpgrade>().numCartInLine = 2;
                            prefabCarts[num].posCartHp[j].GetComponent<CartUpgrade>().nameMemory = num.ToString() + "/" + i.ToString() + "/" + j.ToString();
                            if (PlayerPrefs.GetInt(num.ToString() + "/" + i.ToString() + "/" + j.ToString()) == 1)
                            {
                                prefabCarts[num].posCartHp[j].GetComponent<CartUpgrade>().isUpgrade = true;
                            }
                            CheckDoneUpgrade(i, j, prefabCarts[num].posCartHp[j]);
                            if (j != 0)
                            {
                                prefabCarts[num].posCartHp[j].transform.localPosition = new Vector2(prefabCarts[num].posCartHp[j].transform.localPosition.x, prefabCarts[num].posCartHp[j - 1].transform.localPosition.y + offsetCart);
                                if (j == prefabCarts[num].prefCartHp.Length - 1)
                                {
                                    prefabCarts[num].posY[i] = -prefabCarts[num].posCartHp[j].transform.localPosition.y + 35;
                                }
                            }
                        }
                        break;
                    }
                  case 3:
                    {
                        prefabCarts[num].lenghtArrayPrefab[i] = prefabCarts[num].prefCartOther.Length;
                        prefabCarts[num].posCartOther = new GameObject[prefabCarts[num].prefCartOther.Length];
                        for (int j = 0; j < prefabCarts[num].prefCartOther.Length; j++)
                        {
                            prefabCarts[num].posCartOther[j] = Instantiate(prefabCarts[num].prefCartOther[j], contentRect[i], false);
                            prefabCarts[num].posCartOther[j].GetComponent<CartUpgrade>().numCart = num;
                            prefabCarts[num].posCartOther[j].GetComponent<CartUpgrade>().numCartInLine = 3;
                            prefabCarts[num].posCartOther[j].GetComponent<CartUpgrade>().nameMemory = num.ToString() + "/" + i.ToString() + "/" + j.ToString();
                            if (PlayerPrefs.GetInt(num.ToString() + "/" + i.ToString() + "/" + j.ToString()) == 1) {
                                prefabCarts[num].posCartOther[j].GetComponent<CartUpgrade>().isUpgrade = true;
                            }
                            CheckDoneUpgrade(i, j, prefabCarts[num].posCartOther[j]);
                            if (j != 0)
                            {
                                prefabCarts[num].posCartOther[j].transform.localPosition = new Vector2(prefabCarts[num].posCartOther[j].transform.localPosition.x, prefabCarts[num].posCartOther[j - 1].transform.localPosition.y + offsetCart);
                                if (j == prefabCarts[num].prefCartOther.Length - 1)
                                {
                                    prefabCarts[num].posY[i] = -prefabCarts[num].posCartOther[j].transform.localPosition.y + 35;
                                }
                            }
                        }
                        break;
                    }
            }
        }
        // The chosen-line styling is applied 0.2 s later, over the colours CheckDoneUpgrade has
        // just set.
        StartCoroutine(Deferred(num));
    }
    private IEnumerator Deferred(byte n) {
        yield return new WaitForSeconds(0.2f);
        CheckUpgradeLine(n);
    }
    /// <summary>
    /// Styles cart n of line f by comparing n with numAccessUpgrCart[f]. With that value at 2,
    /// carts 0 and 1 are done, cart 2 is purchasable and carts 3 onward are locked. Child indexes
    /// 2, 3/1, 5 and 6 depend on the cart prefab's layout.
    /// </summary>
    public void CheckDoneUpgrade(int f, int n, GameObject cart)
    {
        // Done carts hide children 5 and 6.
        if (n < prefabCarts[numChosenUpgr].numAccessUpgrCart[f])
        {
            cart.transform.GetChild(2).GetComponent<Image>().color = statusCart[0];
            cart.transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[0];
            cart.transform.GetChild(5).gameObject.SetActive(false);
            cart.transform.GetChild(6).gameObject.SetActive(false);
        }
        else if (n == prefabCarts[numChosenUpgr].numAccessUpgrCart[f])
        {
            // The purchasable cart becomes the line's activeCart, its button works, and the
            // content scrolls it into view: n 2 with offsetCart 435 sets y to -870.
            cart.transform.GetChild(2).GetComponent<Image>().color = statusCart[1];
            cart.transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[1];
            prefabCarts[numChosenUpgr].activeCart[f] = cart;
            contentPos.y = -offsetCart * n;
            contentRect[f].anchoredPosition = contentPos;
            cart.GetComponent<CartUpgrade>().btnWork = true;
        }
        else if(n > prefabCarts[numChosenUpgr].numAccessUpgrCart[f])
        {
            // Locked carts hide child 6 and keep child 5.
            cart.transform.GetChild(2).GetComponent<Image>().color = statusCart[2];
            cart.transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[2];
            cart.transform.GetChild(6).gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Stores the chosen line, for example "2l", under "activeLine" plus the unit index. It then
    /// disables and recolours the purchasable cart of each other line; the chosen line's cart is
    /// not touched here.
    /// </summary>
    public void ChoseUpgrade(byte choseUpgr, byte choseLine)
    {
        PlayerPrefs.SetString("activeLine"  + choseUpgr, choseLine.ToString() + "l");
        for (int i = 0; i < 4; i++)
        {
            if (i != choseLine && prefabCarts[choseUpgr].activeCart[i] != null)
            {
                prefabCarts[choseUpgr].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                prefabCarts[choseUpgr].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[4];
                prefabCarts[choseUpgr].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[4];
            }
        }
    }

    /// <summary>
    /// Restyles unit numCart from its saved line; the four cases differ in the line index and
    /// nothing else. The chosen line's activeCart gets colour 3 on its frame and 2 inside, its
    /// button off and the remaining time shown, while other lines get colour 4 and buttons off.
    /// With no saved line no case matches, and CheckDoneUpgrade's colours stay.
    /// </summary>
    private void CheckUpgradeLine(byte numCart) {
        string activeLine = PlayerPrefs.GetString("activeLine" + numCart);
        switch (activeLine)
        {
            case "0l":
                {
                    for (int i = 0; i < 4; i++)
                    {
                        print(i + " i");
                        if (i != 0 && prefabCarts[numCart].activeCart[i] != null)
                        {
                            prefabCarts[numCart].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                            prefabCarts[numCart].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[4];
                            prefabCarts[numCart].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[4];
                        }
                        else if (i == 0 && prefabCarts[numCart].activeCart[i] != null)
                        {
                            print(prefabCarts[numCart].activeCart[i] + " num line" + i);
                            prefabCarts[numCart].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[3];
                            prefabCarts[numCart].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[2];
                            prefabCarts[numCart].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                            ShowLeftoverDate(prefabCarts[numCart].activeCart[i]);
                        }
                    }
                    break;
                }
            case "1l":
                {
                    for (int i = 0; i < 4; i++)
                    {
                        print(i+ " i");
                        if (i != 1 && prefabCarts[numCart].activeCart[i] != null)
                        {
                            prefabCarts[numCart].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                            prefabCarts[numCart].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[4];
                            prefabCarts[numCart].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[4];
                        }
                        else if (i == 1 && prefabCarts[numCart].activeCart[i] != null)
                        {
                            print(prefabCarts[numCart].activeCart[i]+" num line"+i);
                            prefabCarts[numCart].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[3];
                            prefabCarts[numCart].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[2];
                            prefabCarts[numCart].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                            ShowLeftoverDate(prefabCarts[numCart].activeCart[i]);
                        }
                    }
                    break;
                }
            case "2l":
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != 2 && prefabCarts[numCart].activeCart[i] != null)
                        {
                            prefabCarts[numCart].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                            prefabCarts[numCart].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[4];
                            prefabCarts[numCart].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[4];
                        }
                        else if (i == 2 && prefabCarts[numCart].activeCart[i] != null)
                        {
                            prefabCarts[numCart].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[3];
                            prefabCarts[numCart].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[2];
                            prefabCarts[numCart].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                            ShowLeftoverDate(prefabCarts[numCart].activeCart[i]);
                        }
                    }
                    break;
                }
            case "3l":
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != 3 && prefabCarts[numCart].activeCart[i] != null)
                        {
                            prefabCarts[numCart].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                            prefabCarts[numCart].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[4];
                            prefabCarts[numCart].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[4];
                        }
                        else if (i == 3 && prefabCarts[numCart].activeCart[i] != null)
                        {
                            print(prefabCarts[numCart].activeCart[i]);
                            prefabCarts[numCart].activeCart[i].transform.GetChild(2).GetComponent<Image>().color = statusCart[3];
                            prefabCarts[numCart].activeCart[i].transform.GetChild(3).GetChild(1).GetComponent<Image>().color = statusCart[2];
                            prefabCarts[numCart].activeCart[i].GetComponent<CartUpgrade>().btnWork = false;
                            ShowLeftoverDate(prefabCarts[numCart].activeCart[i]);
                        }
                    }
                    break;
                }
        }
        print(PlayerPrefs.GetInt("activeLine" + numCart));
    }
    /// <summary>
    /// Writes the remaining time of unit numChosenUpgr from CheckUpgrade into child 6/1, reading
    /// leftoverDate as [0] minutes, [1] hours, [2] days: {15, 3, 0} shows "3h 15min" and {15, 0, 0}
    /// shows "15min". It then marks the cart upgraded and calls TxtMinus.
    /// </summary>
    private void ShowLeftoverDate(GameObject cart) {
        if (CheckUpgrade.instance.date[numChosenUpgr].leftoverDate[2] > 0)
        {
            cart.transform.GetChild(6).GetChild(1).GetComponent<Text>().text = CheckUpgrade.instance.date[numChosenUpgr].leftoverDate[2] + "d " + CheckUpgrade.instance.date[numChosenUpgr].leftoverDate[1] + "h " + CheckUpgrade.instance.date[numChosenUpgr].leftoverDate[0] + "min";
        }
        else if (CheckUpgrade.instance.date[numChosenUpgr].leftoverDate[1] > 0)
        {
            cart.transform.GetChild(6).GetChild(1).GetComponent<Text>().text = CheckUpgrade.instance.date[numChosenUpgr].leftoverDate[1] + "h " + CheckUpgrade.instance.date[numChosenUpgr].leftoverDate[0] + "min";
        }
        else
        {
            cart.transform.GetChild(6).GetChild(1).GetComponent<Text>().text = CheckUpgrade.instance.date[numChosenUpgr].leftoverDate[0] + "min";
        }
        cart.GetComponent<CartUpgrade>().isUpgrade = true;
        cart.GetComponent<CartUpgrade>().TxtMinus();
    }
    /// <summary>
    /// Opens the mission panel for flag numFlag; during the tutorial, flag 1 is ignored.
    /// </summary>
    public void ClickFlag(int numFlag)
    {
        if (PlayerPrefs.GetString("TutorialEnd") != "yes" && numFlag == 1) {
            return;
        }
        screenBlock.SetActive(true);
        AudioManager.instance.Play("Click1");
        map.panelMission.SetBool("move", true);
        btnBack.SetBool("move", true);
        blockMenu = true;
        // backUpgrade 1 and numOpenWindow 4 let Back close the mission panel and let the shop
        // reopen it afterwards.
        backUpgrade = 1;
        numOpenWindow = 4;
        GameLevels.instance.playLvl = numFlag;
        GameLevels.instance.CheckMission();

        if (PlayerPrefs.GetString("TutorialEnd") != "yes") {
            ManagerTut.instance.NextTut();
        }
    }
    /// <summary>
    /// Child 4 marks passed levels and child 3 the current one; later flags show neither and are
    /// marked close on their FlagClick.
    /// </summary>
    private void CheckFlag(int i) {
        if (i < map.currentLvl)
        {
            print("open");
            flag[i].transform.GetChild(4).gameObject.SetActive(true);
            flag[i].transform.GetChild(3).gameObject.SetActive(false);
        }
        else if (i == map.currentLvl)
        {
            flag[i].transform.GetChild(3).gameObject.SetActive(true);
            flag[i].transform.GetChild(4).gameObject.SetActive(false);
        }
        else if (i > map.currentLvl)
        {
            flag[i].GetComponent<FlagClick>().close = true;
            flag[i].transform.GetChild(3).gameObject.SetActive(false);
            flag[i].transform.GetChild(4).gameObject.SetActive(false);
        }
    }
    private void ShowCoinsGems() {
        txtCoins.text = coinsVal.ToString();
        txtGems.text = gemsVal.ToString();
    }
    /// <summary>
    /// Writes pack quantities and prices into the shop buttons. btnGems and the gem arrays need
    /// four entries, btnCoins and the coin arrays three; coin prices get no "$" because they are
    /// paid in gems.
    /// </summary>
    private void LoadInfoGems() {
        for (int i = 0; i < 4; i++)
        {
            btnGems[i].transform.GetChild(3).transform.GetChild(0).GetComponent<Text>().text = quantityGems[i].ToString();
            btnGems[i].transform.GetChild(4).transform.GetChild(0).GetComponent<Text>().text = costGems[i].ToString() + "$";
        }
        for (int i = 0; i < 3; i++)
        {
            btnCoins[i].transform.GetChild(3).transform.GetChild(0).GetComponent<Text>().text = qCoins[i].ToString();
            btnCoins[i].transform.GetChild(4).transform.GetChild(0).GetComponent<Text>().text = costCoins[i].ToString();
        }
    }
    /// <summary>
    /// Opens the shop from any state: it closes the open overlay and any sliding right-menu panel,
    /// then after 0.2 s opens coins for btn 0 and gems otherwise. numOpenWindow is left as it was,
    /// so Back can reopen the overlay.
    /// </summary>
    public void BtnCoinsGems(int btn)
    {
        backUpgrade = 2;
        blockMenu = true;
        btnBack.SetBool("move", true);
        screenBlock.SetActive(true);
        AudioManager.instance.Play("Click1");
        switch (numOpenWindow)
        {
            case 1:
                {
                    panelUpgrades.SetBool("move", false);
                    break;
                }
            case 2:
                {
                    panelBuyCoin.SetBool("move", false);
                    break;
                }
            case 3:
                {
                    panelBuyGem.SetBool("move", false);
                    break;
                }
            case 4:
                {
                    map.panelMission.SetBool("move", false);
                    break;
                }
        }

        if (memoryBtnMenu != -1 && memoryBtnMenu != 1)
        {
            print(memoryBtnMenu + " memBTn");
            panelsRightMenu[memoryBtnMenu].SetBool("move", false);
        }
        if (btn == 0)
        {
            panelGems.SetBool("move", false);
            StartCoroutine(MovingPanels(2));
        }
        else
        {
            panelCoins.SetBool("move", false);
            StartCoroutine(MovingPanels(3));
        }
    }
    /// <summary>
    /// Works like BtnCoinsGems with a third choice: btn 2 opens the boost panel, and values above 2
    /// open nothing.
    /// </summary>
    public void ChoseShop(int btn)
    {
        AudioManager.instance.Play("Click1");
        backUpgrade = 2;
        blockMenu = true;
        btnBack.SetBool("move", true);
        screenBlock.SetActive(true);

        switch (numOpenWindow)
        {
            case 1:
                {
                    panelUpgrades.SetBool("move", false);
                    break;
                }
            case 2:
                {
                    panelBuyCoin.SetBool("move", false);
                    break;
                }
            case 3:
                {
                    panelBuyGem.SetBool("move", false);
                    break;
                }
            case 4:
                {
                    map.panelMission.SetBool("move", false);
                    break;
                }
        }

        if (memoryBtnMenu != -1 && memoryBtnMenu != 1)
        {
            print(memoryBtnMenu + " memBTn");
            panelsRightMenu[memoryBtnMenu].SetBool("move", false);
        }
        if (btn == 0)
        {
            panelGems.SetBool("move", false);
            StartCoroutine(MovingPanels(2));
        }
        else if (btn == 1)
        {
            panelCoins.SetBool("move", false);
            StartCoroutine(MovingPanels(3));
        }
        else if (btn == 2)
        {
            panelCoins.SetBool("move", false);
            StartCoroutine(MovingPanels(8));
        }
    }
    /// <summary>
    /// Opens buy-coins for a price of sum coins. It replaces the upgrades panel, and Back returns
    /// to upgrades because backUpgrade is 3.
    /// </summary>
    public void OpenWindowBuyCoins(int sum)
    {
        backUpgrade = 3;
        numOpenWindow = 2;
        panelBuyCoin.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = TextCoin(sum);
        panelUpgrades.SetBool("move", false);
        panelBuyCoin.SetBool("move", true);
        btnBack.SetBool("move", true);
        blockMenu = true;
        print("panel coins");
    }
    /// <summary>
    /// Works out the shortfall c = sum - coinsVal and its gem price, stores both, and shows child 1
    /// when c is at most costGem. For example, sum 2000 with 600 coins gives c 1400.
    /// </summary>
    private string TextCoin(int sum) {
        int c = sum - coinsVal;
        notCoins = c;
        // Whole gems, rounded up: a shortfall of 1400 coins with costGem 500 costs 3 gems.
        needAmountGem = Mathf.CeilToInt((float)c / costGem);
        // A shortfall of zero or less still costs 1 gem.
        if (needAmountGem <= 0)
        {
            needAmountGem = 1;
        }
        panelBuyCoin.transform.GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = needAmountGem.ToString();
        if (c <= costGem)
        {
            panelBuyCoin.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
        }
        else {
            panelBuyCoin.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
        return "Buy the missing " + c + " coins";
    }
    /// <summary>
    /// Pays a coin shortfall with gems. If the player has too few gems, it raises buy-coins and
    /// opens buy-gems with the pack TextGem picks. Otherwise it takes needAmountGem gems, adds
    /// exactly notCoins coins and, with backUpgrade 3, closes back to upgrades.
    /// </summary>
    public void BtnChoseGemsForCoins()
    {
        AudioManager.instance.Play("Click1");
        if (gemsVal < needAmountGem)
        {
            panelBuyGem.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = TextGem(needAmountGem);
            panelBuyCoin.SetBool("up", true);
            panelBuyGem.SetBool("move", true);
            backUpgrade = 4;
            numOpenWindow = 3;
            print("panel gems");
        }
        else
        {
            gemsVal -= needAmountGem;
            coinsVal += notCoins;
            SaveCoinsGems();
            BtnCloseUpgradeCart(null);
        }
    }
    /// <summary>
    /// Picks the smallest pack that holds at least qua gems, reading quantityGems as ascending:
    /// with {10, 50, 120, 300}, 30 picks index 1. A need above the last pack leaves numNeedGem from
    /// the previous call.
    /// </summary>
    private string TextGem(int qua)
    {
        if (qua <= quantityGems[0])
        {
            numNeedGem = 0;
        }
        else if (qua <= quantityGems[1] && qua > quantityGems[0])
        {
            numNeedGem = 1;
        }
        else if (qua <= quantityGems[2] && qua > quantityGems[1])
        {
            numNeedGem = 2;
        }
        else if (qua <= quantityGems[3] && qua > quantityGems[2])
        {
            numNeedGem = 3;
        }
        panelBuyGem.transform.GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = costGems[numNeedGem] + "$";
        return "Get " + quantityGems[numNeedGem] + " Gems for";
    }
    /// <summary>
    /// Buys coin pack num for costCoins[num] gems. Too few gems, or a click within 1.5 s of the
    /// last throttled action, opens the gems shop instead.
    /// </summary>
    public void BuyCoinForGems(int num)
    {
        string txt = "15000";
        if (costCoins[num] > gemsVal || wasBtn)
        {
            AudioManager.instance.Play("Click2");
            BtnCoinsGems(1);
            return;
        }
        AudioManager.instance.Play("Coin");
        alertBuyCoins.SetTrigger("go");
        gemsVal -= (int)costCoins[num];
        coinsVal += qCoins[num];
        wasBtn = true;
        SaveCoinsGems();
        if (num == 1) {
            txt = "100000";
        }
        else if (num == 2)
        {
            txt = "250000";
        }
        // The alert shows a fixed string per pack index, set above, rather than qCoins[num].
        alertBuyCoins.transform.GetChild(alertBuyCoins.transform.childCount-1).GetComponent<Text>().text = txt;
        StartCoroutine(OpenBtn());
    }
    /// <summary>
    /// Spends gems on the boost pack named by who. Cost sets boost, curCountBoost and txtB as side
    /// effects, so it must run first; an unknown name costs 0 and keeps the previous call's values.
    /// For example, "laser2" costs 20 gems, and with 3 stored, "boostLaser" becomes 8.
    /// </summary>
    public void BuyBoost(string who){
        int cost = Cost(who);
        if (cost > gemsVal || wasBtn) return;
        wasBtn = true;
        gemsVal -= cost;
        SaveCoinsGems();
        AudioManager.instance.Play("Coin");
        if (boost == 0)
        {
            curCountBoost += PlayerPrefs.GetInt("boostHp");
                PlayerPrefs.SetInt("boostHp", curCountBoost);
        }
        else if (boost == 1)
        {
            curCountBoost += PlayerPrefs.GetInt("boostLaser");
            PlayerPrefs.SetInt("boostLaser", curCountBoost);
        }
        else if (boost == 2)
        {
            curCountBoost += PlayerPrefs.GetInt("boostEnergy");
            PlayerPrefs.SetInt("boostEnergy", curCountBoost);
        }
        CarnivalWheel();
        StartCoroutine(OpenBtn());
    }
    /// <summary>
    /// Clears the click throttle 1.5 s after each use.
    /// </summary>
    private IEnumerator OpenBtn() {
        yield return new WaitForSeconds(1.5f);
        wasBtn = false;
    }
    /// <summary>
    /// Grants one boost of kind b with no gem cost and no throttle, then spins the wheel; a b
    /// outside 0 to 2 stores nothing but still spins.
    /// </summary>
    public void BuyBoost(int b)
    {
        boost = (byte)b;
        curCountBoost = 1;
        txtB = "x1";
        AudioManager.instance.Play("Coin");
        if (b == 0)
        {
            curCountBoost += PlayerPrefs.GetInt("boostHp");
            PlayerPrefs.SetInt("boostHp", curCountBoost);
        }
        else if (b == 1)
        {
            curCountBoost += PlayerPrefs.GetInt("boostLaser");
            PlayerPrefs.SetInt("boostLaser", curCountBoost);
        }
        else if (b == 2)
        {
            curCountBoost += PlayerPrefs.GetInt("boostEnergy");
            PlayerPrefs.SetInt("boostEnergy", curCountBoost);
        }
        CarnivalWheel();
    }
    /// <summary>
    /// Packs cost 5, 20 and 30 gems for 1, 5 and 10 boosts.
    /// </summary>
    private byte Cost(string who) {
        byte c = 0;
        switch (who)
        {
            case "restore1":
                c = 5; curCountBoost = 1; boost = 0;
                txtB = "x1";
                break;
            case "restore2":
                c = 20; curCountBoost = 5; boost = 0;
                txtB = "x5";
                break;
            case "restore3":
                c = 30; curCountBoost = 10; boost = 0;
                txtB = "x10";
                break;
            case "laser1":
                c = 5; curCountBoost = 1; boost = 1;
                txtB = "x1";
                break;
            case "laser2":
                c = 20; curCountBoost = 5; boost = 1;
                txtB = "x5";
                break;
            case "laser3":
                c = 30; curCountBoost = 10; boost = 1;
                txtB = "x10";
                break;
            case "energy1":
                c = 5; curCountBoost = 1; boost = 2;
                txtB = "x1";
                break;
            case "energy2":
                c = 20; curCountBoost = 5; boost = 2;
                txtB = "x5";
                break;
            case "energy3":
                c = 30; curCountBoost = 10; boost = 2;
                txtB = "x10";
                break;
        }
        return c;
    }
    /// <summary>
    /// Shows txtB and the sprite for boost, then triggers the wheel animation.
    /// </summary>
    private void CarnivalWheel() {
            txtBoost.text = txtB;
            if (boost == 0) {
                spriteBoost.sprite = bHp;
            }
            else if (boost == 1)
            {
                spriteBoost.sprite = bLs;
            }
            else if (boost == 2)
            {
                spriteBoost.sprite = bEn;
            }
            animWheel.SetTrigger("go");
        }
    /// <summary>
    /// Resets the "open" bool of the wheel and of the coin alert.
    /// </summary>
    public void CloseWheel()
    {
        animWheel.SetBool("open", false);
        alertBuyCoins.SetBool("open", false);
    }
    /// <summary>
    /// Random.Range with ints excludes the maximum, so b is 0, 1 or 2.
    /// </summary>
    public void RandomBoost() {
        BuyBoost(Random.Range(0, 3));
    }
    /// <summary>
    /// Focus changes are handled 0.5 s later.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        StartCoroutine(DeferredFocus(focusStatus));
    }
    private IEnumerator DeferredFocus(bool f) {
        yield return new WaitForSeconds(0.5f);
        // Skipped in the "MainMenu" scene alone; "MainMenuTut" and levels are handled.
        if (currentScene.name != "MainMenu") {
            ForFocus(f);
        }
    }
    /// <summary>
    /// Losing focus sets a deadline 60 s ahead; regaining focus after it sends the player to the
    /// menu and sets a new deadline 5 s ahead. Focus lost at 1000 s and back at 1100 s goes to the
    /// menu, but back at 1030 s does not. With no "SysTime" saved, GetFloat gives 0, which counts
    /// as past the deadline.
    /// </summary>
    private void ForFocus(bool f)
    {
        if (!f)
        {
            PlayerPrefs.SetFloat("SysTime", GetTime() + 60f);
            Debug.Log("<color=green>FOCUS LOSS</color>");
        }
        else
        {
            if (PlayerPrefs.GetFloat("SysTime") < GetTime())
            {
                Debug.Log("<color=green>FOCUS BEGIN</color>");
                ToMenu();
                PlayerPrefs.SetFloat("SysTime", GetTime()+5f);
            }
        }
    }
    /// <summary>
    /// Seconds since the start of the year, so a deadline holds across midnight (not across New
    /// Year).
    /// </summary>
    private float GetTime()
    {
        // Day 2 at 01:00:05 gives 172800 + 5 + 0 + 3600 = 176405.
        float b = System.DateTime.Now.DayOfYear * 86400f;

        b += System.DateTime.Now.Second;

        b += System.DateTime.Now.Minute * 60;

        b += System.DateTime.Now.Hour * 3600;

        return b;
    }
    private void OnApplicationPause(bool pauseStatus)
    {
    }
    private void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Opens an external page in the browser; n is not used.
    /// </summary>
    public void OpenLibrary(int n) {
        AudioManager.instance.Play("Click1");
        Application.OpenURL("https://games-studio.example/");
    }
    /// <summary>
    /// Shows library article n, one of six Resources prefabs loaded by fixed name for 0 to 5, under
    /// the library panel's first child. The current article is destroyed first, so any other n
    /// leaves no article shown.
    /// </summary>
    public void OpenArticleLibr(int n) {
        if (curLibrPanel)
        {
            Destroy(curLibrPanel);
        }
        switch (n)
        {
            case 0:
                curLibrPanel = Instantiate(Resources.Load("LibraryMg"), panelLibrary.transform.GetChild(0)) as GameObject;
                break;
            case 1:
                curLibrPanel = Instantiate(Resources.Load("LibraryCopter"), panelLibrary.transform.GetChild(0)) as GameObject;
                break;
            case 2:
                curLibrPanel = Instantiate(Resources.Load("LibraryCannon"), panelLibrary.transform.GetChild(0)) as GameObject;
                break;
            case 3:
                curLibrPanel = Instantiate(Resources.Load("LibraryAssist"), panelLibrary.transform.GetChild(0)) as GameObject;
                break;
            case 4:
                curLibrPanel = Instantiate(Resources.Load("LibraryArt"), panelLibrary.transform.GetChild(0)) as GameObject;
                break;
            case 5:
                curLibrPanel = Instantiate(Resources.Load("LibraryShock"), panelLibrary.transform.GetChild(0)) as GameObject;
                break;
            default:
                break;
        }
    }
    public void AddMoneyTest() {
    }
}
