/*
 * Runs one level's economy and outcome. Start loads the mission's energy, reward and lives from
 * missionData, caches the price texts, loads saved coins, counts games and locks the end-screen
 * buttons. Two timers follow: AddEnergy() recolours prices every 0.5 s, and CheckPoint runs every
 * 2 s. Update shows energy and lives and starts defeat once lives reach 0. Victory and defeat both
 * end in TransMoney, which counts the AddGlobalMoney reward into the coin total and saves it.
 * After a victory, NextLvl also records progress. Building and upgrading spend energy, with prices
 * read from OverallTechCannon.instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SystemInLevel : MonoBehaviour
{
    public Economy economy;
    /// <summary>
    /// PointScore adds 1 for each green capture and subtracts 1 for each red one; CheckPoint ends
    /// mission 1 in defeat when this is 0 or less.
    /// </summary>
    public int point;
    public int maxLives = 20;
    int bufferEnergy;
    /// <summary>
    /// The last vehicle whose upgrade prices were coloured, so that the half-second timer can
    /// recolour the same set.
    /// </summary>
    int memoryVehicle;
    Animator animBoost;
    public ControlPoint cp;
    public EndScreen v;
    public static SystemInLevel instance {get; set;}
    [Space]
    [Header("Levels")]
    public int numLvl;
    public string nameLvl;
    /// <summary>
    /// Written by AddGlobalMoney; 0 is the best result, and AddStar and NextLvl read it.
    /// </summary>
    int starsLost = 0;
    /// <summary>
    /// Once true it keeps defeat from starting twice, switches AddGlobalMoney to the consolation
    /// reward and makes NextLvl save nothing.
    /// </summary>
    public bool defeat;
    /// <summary>
    /// typeLastAction and whyBtn are stored by CallAds and read back by LastAction to choose the
    /// action after the ad.
    /// </summary>
    byte typeLastAction;
    byte whyBtn;
    [System.Serializable]
    public struct Mission
    {
        public int energy;
        public int priceVictory;
        public int lives;
    }
    /// <summary>
    /// Indexed by StaffEnemy.instance.mission, so it needs an entry for every mission number in
    /// use.
    /// </summary>
    public Mission[] missionData;
    public string soundStar = "Remove";
    private void Awake() 
    {
        instance = this;
    }
    void Start () 
    {
        // All three values come from the current mission; economy.live starts full, which later
        // lets AddGlobalMoney award three stars.
        economy.energy = missionData[StaffEnemy.instance.mission].energy;
        economy.priceVictoryLvl = missionData[StaffEnemy.instance.mission].priceVictory;
        maxLives = missionData[StaffEnemy.instance.mission].lives;
        economy.live = maxLives;
        LoadCost();

        // Caches the Text under child 2, then child 0, of each of the six upgrade choice buttons
        // for LoadCostTech to fill.
        for (int i = 0; i < 6; i++)
        {
            economy.techCost[i] = LevelData.instance.techBtn.btChoseUpgrade[i].transform.GetChild(2).GetChild(0).GetComponent<Text>();
        }
        

        // This runs the parameterless AddEnergy, which only recolours prices against the current
        // energy and adds none.
        InvokeRepeating("AddEnergy", 0, 0.5f);

        //проверка пользовательских данных
        if (PlayerPrefs.GetInt("coins") > 0)
        {
            economy.money = PlayerPrefs.GetInt("coins");
            economy.globalMoneTxt.text = economy.money.ToString();
            economy.globalMoneTxt1.text = economy.money.ToString();
        }
        else
        {
            economy.money = 0;
            economy.globalMoneTxt.text = economy.money.ToString();
            economy.globalMoneTxt1.text = economy.money.ToString();
        }

        // The reward texts stay blank until the end screen fills them.
        economy.moneyTxt.text = string.Empty;
        economy.moneyTxt1.text = string.Empty;

        SaveAmountGame();
        // The end-screen buttons stay locked until Trans has finished counting coins;
        // RetryWithEnergy and CloseBtn lock them again.
        v.btn.interactable = false;
        v.defeatAnim.transform.GetChild(1).GetChild(2).GetComponent<Button>().interactable = false;
        v.defeatAnim.transform.GetChild(1).GetChild(3).GetComponent<Button>().interactable = false;
        v.defeatAnim.transform.GetChild(1).GetChild(4).GetComponent<Button>().interactable = false;
        // The boost animator that GiveEnergyAndRetry opens.
        animBoost = v.defeatAnim.transform.GetChild(2).GetComponent<Animator>();
        InvokeRepeating("CheckPoint", 4, 2);
        Debug.Log(PlayerPrefs.GetInt("starsMission_2_" + numLvl) + " num star");
    }
	    void Update()
    {
        ShowEconomy();
        // Update runs every frame, so the defeat check keeps DelayedDefeat from starting more than
        // once.
        if (economy.live <= 0 && !defeat)
        {
            GameMenu.instance.defeat = defeat = true;
            StartCoroutine(DelayedDefeat());
        }

        // Pressing B calls CallVictory directly, without checking lives or defeat.
        if(Input.GetKeyDown(KeyCode.B)) CallVictory();
    }

    void CheckPoint()
    {
        // Only mission 1 is judged by points, and defeat follows 1 s later through DelayedDefeat.
        if(StaffEnemy.instance.mission == 1 && point <= 0 && !defeat) 
        {
            GameMenu.instance.defeat = defeat = true;
            StartCoroutine(DelayedDefeat());
        }
    }

    IEnumerator DelayedDefeat()
    {
        yield return new WaitForSeconds(1);
        CallDefeat();
    }

    /// <summary>
    /// Stops at 0, so live never goes below zero through this method; the alert animation plays on
    /// each loss.
    /// </summary>
    public void MinusLive()
    {
        if(economy.live <= 0) return;
        economy.live--;
        v.animAlertDef.SetTrigger("open");
    }

    public void CallVictory()
    {
        v.animUI.SetTrigger("move");
        AudioManager.instance.Stop("M1");
        StartCoroutine(Vict());
        AudioManager.instance.ForDefV("Victory");
         if(PlayerPrefs.GetString("TutorialEnd") != "yes")ManagerTut.instance.NextTut();

         // SaveAmountGame sets this back to 0 at the start of each level.
         PlayerPrefs.SetInt("WasVictory", 1);
    }

    IEnumerator Vict()
    {
        yield return new WaitForSeconds(1);
        v.victoryAnim.SetBool("move", true);
        // This call is made for its side effect: it sets starsLost, which AddStar reads 1.5 s later
        // to pick the star sequence.
        AddGlobalMoney();
        yield return new WaitForSeconds(1.5f);
        AddStar();
    }


    /// <summary>
    /// starsLost 0 gives three stars, 1 gives two and 2 gives one; AddStar must run after
    /// AddGlobalMoney has set starsLost.
    /// </summary>
    void AddStar()
    {
        if(starsLost == 0)
        {
            StartCoroutine(AllStar());
        }
        else if(starsLost == 1)
        {
            StartCoroutine(TwoStar());
        }
        else if(starsLost == 2)
        {
            StartCoroutine(OneStar());
        }
    }

    IEnumerator AllStar()
    {
        v.st1.color = v.stGold;
        AudioManager.instance.PlayStar(soundStar);
        yield return new WaitForSeconds(1f);
        v.st2.color = v.stGold;
        AudioManager.instance.PlayStar(soundStar);
        yield return new WaitForSeconds(1f);
        v.st3.color = v.stGold;
        AudioManager.instance.PlayStar(soundStar);
        economy.moneyTxt.text = AddGlobalMoney().ToString();
        yield return new WaitForSeconds(0.9f);
        TransMoney();
    }

    IEnumerator TwoStar()
    {
        v.st1.color = v.stGold;
        AudioManager.instance.PlayStar(soundStar);
        yield return new WaitForSeconds(1f);
        v.st2.color = v.stGold;
        AudioManager.instance.PlayStar(soundStar);
        economy.moneyTxt.text = AddGlobalMoney().ToString();
        yield return new WaitForSeconds(0.9f);
        TransMoney();
    }

    IEnumerator OneStar()
    {
        v.st1.color = v.stGold;
        AudioManager.instance.PlayStar(soundStar);
        economy.moneyTxt.text = AddGlobalMoney().ToString();
        yield return new WaitForSeconds(0.9f);
        TransMoney();
    }
    /// <summary>
    /// This recomputes the reward on every call and also sets starsLost, which is why callers can
    /// call it repeatedly. Worked example: priceVictory 2000 with 12 of 20 lives left gives 2000 / 2 = 1000
    /// and two stars.
    /// </summary>
    int AddGlobalMoney()
    {
        int finalPrice = economy.priceVictoryLvl;

        // Three stars need full lives. Fewer lives but at least 10 halve the reward, and fewer
        // than 10 quarter it: a base of 2000 with 7 lives gives 500 and starsLost 2.
        if (economy.live == maxLives)
        {
            starsLost = 0;
        }
        else if (economy.live < maxLives && economy.live >= 10)
        {
            finalPrice /= 2;
            starsLost = 1;
        }
        else if (economy.live < 10)
        {
            finalPrice /= 4;
            starsLost = 2;
        }

        // Defeat replaces the star-based price with 10% of the base, capped at 300: a base of 5000
        // gives 300, and 2000 gives 200. starsLost still keeps the value set from the lives.
        if (defeat == true)
        {
            finalPrice = Mathf.RoundToInt(economy.priceVictoryLvl * 0.1f);
            if (finalPrice > 300) finalPrice = 300;
        }   

        Debug.Log("<color=yellow>Money 02</color> " + finalPrice);

        //проверка на то получили ли мы денег в этом уровне раньше
        if (StaffEnemy.instance.mission == 0)
        {
            // A replay discount applies only when this level is not the furthest one opened. A
            // saved numLvl of 1 takes off a quarter (1000 becomes 750), 2 takes off half, and 3 or
            // more leaves 10%.
            if (numLvl != PlayerPrefs.GetInt("lastOpenFlag"))
            {
                if (PlayerPrefs.GetInt("numLvl" + numLvl) < 3)
                {
                    if (PlayerPrefs.GetInt("numLvl" + numLvl) == 1)
                    {
                        finalPrice = finalPrice - (finalPrice / 4);
                    }
                    else if (PlayerPrefs.GetInt("numLvl" + numLvl) == 2)
                    {
                        finalPrice = finalPrice - (finalPrice / 2);
                    }
                }
                else
                {
                    finalPrice = Mathf.RoundToInt(finalPrice * 0.1f);
                }
            }
        }
        if (StaffEnemy.instance.mission == 1)
        {
            // For missions 1 and 2 the saved value is starsLost, where 0 means the best result. That
            // is why 0 leaves 10%, 2 takes off a quarter, 1 takes off half, and a missing key pays in
            // full.
            if (PlayerPrefs.HasKey("starsMission_2_" + numLvl))
            {
                if (PlayerPrefs.GetInt("starsMission_2_" + numLvl) > 0)
                {
                    if (PlayerPrefs.GetInt("starsMission_2_" + numLvl) == 2)
                        finalPrice = finalPrice - (finalPrice / 4);
                    else if (PlayerPrefs.GetInt("starsMission_2_" + numLvl) == 1)
                        finalPrice = finalPrice - (finalPrice / 2);
                }
                else
                    finalPrice = Mathf.RoundToInt(finalPrice * 0.1f);
            }
        }

        if (StaffEnemy.instance.mission == 2)
        {
            if (PlayerPrefs.HasKey("starsMission_3_" + numLvl))
            {
                if (PlayerPrefs.GetInt("starsMission_3_" + numLvl) > 0)
                {
                    if (PlayerPrefs.GetInt("starsMission_3_" + numLvl) == 2)
                        finalPrice = finalPrice - (finalPrice / 4);
                    else if (PlayerPrefs.GetInt("starsMission_3_" + numLvl) == 1)
                        finalPrice = finalPrice - (finalPrice / 2);
                }
                else
                    finalPrice = Mathf.RoundToInt(finalPrice * 0.1f);
            }
        }

        return finalPrice;
    }
    void TransMoney()
    {
        v.coinAnim.SetTrigger("up");
        StartCoroutine(Trans());
    }
    IEnumerator Trans() 
    {
        float sum = AddGlobalMoney();
        float sumGlob = economy.money;
        float minus = 0;

        // The coin animation step depends on the reward size; 8000 and more count in steps of 300.
        if(sum < 1500) 
            minus = 50;
        else if (sum < 4000 && sum >= 1500)
            minus = 100;
        else if (sum < 8000 && sum >= 4000)
            minus = 200;
        else if (sum >= 8000)
            minus = 300;
        

        // After a defeat with no lives left, the count steps by 10.
        if(economy.live <= 0) minus = 10;

        // Example: a reward of 1000 steps by 50, so the display counts down over 20 ticks while
        // the global figure rises by the same amounts.
        while(sum > 0)
        {
            yield return new WaitForSeconds(0.01f);
            sum -= minus;
            AudioManager.instance.PlayMoney("CoinUp");
            sumGlob += minus;
            economy.moneyTxt.text = sum.ToString();
            economy.globalMoneTxt.text = sumGlob.ToString();
            economy.moneyTxt1.text = sum.ToString();
            economy.globalMoneTxt1.text = sumGlob.ToString();
        }
        economy.moneyTxt.text = "0";
        economy.moneyTxt1.text = "0";
        // The saved total adds a freshly computed reward rather than the displayed running sum,
        // and the texts are then reset from it.
        economy.money += AddGlobalMoney();
        economy.globalMoneTxt.text = economy.money.ToString();
        economy.globalMoneTxt1.text = economy.money.ToString();
        // Start reads this key back as the player's money in the next level.
        PlayerPrefs.SetInt("coins", economy.money);
        yield return new WaitForSeconds(0.8f);
        v.btn.interactable = true;
        v.defeatAnim.transform.GetChild(1).GetChild(2).GetComponent<Button>().interactable = true;
        v.defeatAnim.transform.GetChild(1).GetChild(3).GetComponent<Button>().interactable = true;
        v.defeatAnim.transform.GetChild(1).GetChild(4).GetComponent<Button>().interactable = true;

        //вызов всех изменений в уровне с сохранением
        NextLvl();
    }
    public void CloseBtn()
    {
        v.defeatAnim.transform.GetChild(1).GetChild(2).GetComponent<Button>().interactable = false;
        v.defeatAnim.transform.GetChild(1).GetChild(3).GetComponent<Button>().interactable = false;
        v.defeatAnim.transform.GetChild(1).GetChild(4).GetComponent<Button>().interactable = false;
    }
    public void ToMenu()
    {
        // While the tutorial is unfinished, the menu is opened here, with no ad.
        if(PlayerPrefs.GetString("TutorialEnd") != "yes") { GameMenu.instance.ToMenu(); return; }

        // When CallAds shows an ad, it stores typeLastAction 0, for which LastAction opens the
        // menu, so this returns without opening it.
        if(CallAds(0, 0)) return;

        GameMenu.instance.ToMenu();
    }
 
    //energy and cost
    void LoadCost()
    {
        // Caches the Text under child 2, then child 0, of each of the six build buttons. A price
        // equal to the energy shows green.
        for (int i = 0; i < 6; i++)
        {
            economy.costTxt[i] = LevelData.instance.rightBtn[i].transform.GetChild(2).GetChild(0).GetComponent<Text>();

            economy.costTxt[i].text = Cost(i).ToString();
            if(Cost(i) > economy.energy) economy.costTxt[i].color = economy.colRed;
            else economy.costTxt[i].color = economy.colGreen;
        }
    }
    public void ShowLastCostMech()
    {
        float cost = 0;
        for (int i = 0; i < 6; i++)
        {
            // Requires LoadCost() to have cached costTxt. The int cast drops any fraction, so 99.7
            // shows as 99.
            cost = (int)Cost(i);
            economy.costTxt[i].text = cost.ToString();
            if(cost > economy.energy) economy.costTxt[i].color = economy.colRed;
            else economy.costTxt[i].color = economy.colGreen;
        }
    }
    public void LoadCost(int btn)
    {
        // Subtracts without checking; CheckEnergy(btn) is the check against the same price.
        int cost = (int)Cost(btn); //tower cost

        economy.energy -= cost; //first buy from towers

        CheckColor();
    }
    void CheckColor()
    {
        int cost = 0;
        for (int i = 0; i < 6; i++)
        {
            cost = (int)Cost(i); //tower cost
            economy.costTxt[i].color = cost > economy.energy ? economy.colRed : economy.colGreen;
        }
    }
    public bool CheckEnergy(int btn)
    {
        int cost = (int)Cost(btn); //tower cost
        // A price equal to the energy is affordable.
        if(cost > economy.energy) return false;

        return true;
    }
    float Cost(int num) //cost vehicles
    {
        float cost = 0;
        // Buttons 0 to 5 map to veh01 to veh06, always at element 0; any other number gives 0.
        switch(num)
        {
            case 0: cost = OverallTechCannon.instance.veh01[0].cost;
            break;
            case 1: cost = OverallTechCannon.instance.veh02[0].cost;
            break;
            case 2: cost = OverallTechCannon.instance.veh03[0].cost;
            break;
            case 3: cost = OverallTechCannon.instance.veh04[0].cost;
            break;
            case 4: cost = OverallTechCannon.instance.veh05[0].cost;
            break;
            case 5: cost = OverallTechCannon.instance.veh06[0].cost;
            break;
        }
        return cost;
    }
    void ShowEconomy()
    {
        economy.energyTxt.text = economy.energy.ToString();
        economy.livesTxt.text = economy.live.ToString();
    }

    //vehicle upgrades
    public void LoadCostTech(int btn) // tower
    {
        // Button 6 has only two upgrades, and the others have four. Upgrades past their cap show a
        // price of 0.
        if(btn != 6)
        {
            economy.techCost[0].text = Cost(btn, 0, OverallTechCannon.instance.vhUpgr[btn].upgrade[0].lvl).ToString();
            economy.techCost[1].text = Cost(btn, 1, OverallTechCannon.instance.vhUpgr[btn].upgrade[1].lvl).ToString();
            economy.techCost[2].text = Cost(btn, 2, OverallTechCannon.instance.vhUpgr[btn].upgrade[2].lvl).ToString();
            economy.techCost[3].text = Cost(btn, 3, OverallTechCannon.instance.vhUpgr[btn].upgrade[3].lvl).ToString();
            CheckColor(btn);
        }
        else // strenght
        {
            economy.techCost[0].text = Cost(btn, 0, OverallTechCannon.instance.vhUpgr[btn].upgrade[0].lvl).ToString();
            economy.techCost[1].text = Cost(btn, 1, OverallTechCannon.instance.vhUpgr[btn].upgrade[1].lvl).ToString();
            CheckColor(btn);
        }
    }
    public void LoadCostTech(int btn, int upgr) // tower and str
    {
        // The price is cost at the current lvl; lvl then rises by one. Example: cost {100, 200} at
        // lvl 0 charges 100 and leaves lvl 1. CheckEnergy(btn, upgr) refuses capped upgrades
        // through their price of 0.
        int cost = OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].cost[OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].lvl];
        
        economy.energy -= cost;
        OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].lvl++;
        print(OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].lvl + " lvl");
        CheckColor(btn);
    }

    void CheckColor(int btn)
    {
        memoryVehicle = btn; //save vehicle for correct repair color

        int amountUpgr = 4;
        if(btn == 6) amountUpgr = 2;
        for (int i = 0; i < amountUpgr; i++)
        {
            // Upgrades already at lvl cost.Length are skipped and keep their last colour.
            if(OverallTechCannon.instance.vhUpgr[btn].upgrade[i].lvl < OverallTechCannon.instance.vhUpgr[btn].upgrade[i].cost.Length)
            {
                if(economy.energy < OverallTechCannon.instance.vhUpgr[btn].upgrade[i].cost[OverallTechCannon.instance.vhUpgr[btn].upgrade[i].lvl]) 
                    economy.techCost[i].color = economy.colRed;
                else 
                    economy.techCost[i].color = economy.colGreen;
            }
        }
    }

    public bool CheckEnergy(int btn, int upgr)
    {
        int cost = 0;
        
        // Button 6 has only upgrades 0 and 1.
        if(btn == 6 && upgr > 1) return false;

        cost = (int)Cost(btn, upgr, OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].lvl); //tower cost
        // Cost gives 0 past the upgrade's cap, so a price of 0 is refused too.
        if(cost > economy.energy || cost == 0) return false;

        return true;
    }
    /// <summary>
    /// Callers pass the current lvl as lvlCost. For upgrades 2 and 3 the cap is the cost array
    /// length: with three prices, lvl 3 gives 0.
    /// </summary>
    float Cost(int btn, int upgr, int lvlCost)
    {
        float cost = 0;
        // Upgrade 0 is capped at level 4 and upgrade 1 at level 2, whatever the array length. Past
        // the cap the price is 0, which CheckEnergy refuses.
        if(OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].lvl < 4 && upgr == 0 ||
        OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].lvl < 2 && upgr == 1 ||
        OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].lvl < OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].cost.Length && upgr == 2 ||
        OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].lvl < OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].cost.Length && upgr == 3)
            cost = OverallTechCannon.instance.vhUpgr[btn].upgrade[upgr].cost[lvlCost];
        return cost;
    }

    public void AddEnergy(int energy)
    {
        // PointScore calls this with 50 on a green capture; price colours catch up at the next
        // half-second tick.
        economy.energy += energy;
    }
    void AddEnergy()
    {
        // Recolours the build prices, then the upgrade prices of the last vehicle shown.
        CheckColor();  
        CheckColor(memoryVehicle); 
    }

    void NextLvl()
    {
        // A defeat pays coins in Trans but saves no progress.
        if(defeat) return;

        if(StaffEnemy.instance.mission == 0)
        {
            // Winning the furthest opened level unlocks the next one by raising lastOpenFlag.
            if(numLvl == PlayerPrefs.GetInt("lastOpenFlag"))
            {
                int adder = PlayerPrefs.GetInt("lastOpenFlag");
                adder++;
                PlayerPrefs.SetInt("lastOpenFlag", adder);
                Debug.Log("<color=red>num level up</color>");
            }

            // While the saved value is below 3, it is replaced by this run's result: 3, 2 or 1 for
            // starsLost 0, 1 or 2. Once it is 3, it stays.
            if(PlayerPrefs.GetInt("numLvl" + numLvl) < 3)
            {
                if(starsLost == 0) 
                    PlayerPrefs.SetInt("numLvl" + numLvl, 3);
                else if(starsLost == 1) 
                    PlayerPrefs.SetInt("numLvl" + numLvl, 2);
                else if(starsLost == 2) 
                    PlayerPrefs.SetInt("numLvl" + numLvl, 1);
            }
        }
        else if(StaffEnemy.instance.mission == 1)
        {
            // Missions 1 and 2 overwrite numLvl with 4 or 5, and they save starsLost (0 being best)
            // as their own star record, which AddGlobalMoney reads back.
            PlayerPrefs.SetInt("numLvl" + numLvl, 4);
            PlayerPrefs.SetInt("starsMission_2_" + numLvl, starsLost);
        }
        else if(StaffEnemy.instance.mission == 2)
        {
            PlayerPrefs.SetInt("numLvl" + numLvl, 5);
            PlayerPrefs.SetInt("starsMission_3_" + numLvl, starsLost);
        }
    }
    void SaveAmountGame()
    {
        // amountGame counts level starts. amountForRate gets amountGame plus one only while that
        // is at most 8: amountGame 7 writes 8, and from 8 on nothing changes.
        int adder = PlayerPrefs.GetInt("amountGame");
        adder++;
        PlayerPrefs.SetInt("amountGame", adder);

        int ad = PlayerPrefs.GetInt("amountGame");
        ad++;
        if(ad <= 8)PlayerPrefs.SetInt("amountForRate", ad);

        PlayerPrefs.SetInt("WasVictory", 0);
        
        print(adder + " amount games");
    }

    void CallDefeat()
    {
        v.animUI.SetTrigger("move");
        AudioManager.instance.Stop("M1");
        AudioManager.instance.ForDefV("Defeat");
        StartCoroutine(Def());
    }

    IEnumerator Def() 
    {
        yield return new WaitForSeconds(1);
        v.defeatAnim.SetBool("move", true);
        // With defeat set, this sets starsLost and prices the defeat reward; the next line shows
        // the same value.
        AddGlobalMoney();
        economy.moneyTxt1.text = AddGlobalMoney().ToString();
        yield return new WaitForSeconds(1.5f);
        TransMoney();
    }
    
    public bool CallAds(byte who, byte n)
    {
        bool addResult = false;
        print("pre time ads");
        // An ad needs at least five started games and a purchase string of exactly "no"; a missing
        // key reads as an empty string, so no ad is shown. The true result tells the caller to
        // skip its own action.
        if(PlayerPrefs.GetInt("amountGame") >= 5 && PlayerPrefs.GetString("purchase") == "no")
        {
            addResult = true;
            typeLastAction = who;
            whyBtn = n;
            ShowAds.instance.AdsShow(2);
        }
        else addResult = false;

        return addResult;
    }

    public void LastAction()
    {
        // Type 0 opens the menu. Type 1 opens the menu for whyBtn 0 and reloads the level for 1.
        // Type 2 uses 1 for the menu and 2 for reloading. Other pairs do nothing.
        if(typeLastAction == 0) 
            GameMenu.instance.ToMenu();
        else if(typeLastAction == 1) 
        {
            if(whyBtn == 0) GameMenu.instance.ToMenu();
            if(whyBtn == 1) StartCoroutine(GameLoader.instance.Load(nameLvl));
        }
        else if(typeLastAction == 2) 
        {
            if(whyBtn == 1) GameMenu.instance.ToMenu();
            if(whyBtn == 2) StartCoroutine(GameLoader.instance.Load(nameLvl));
        }
    }

    public void RetryWithEnergy()
    {
        v.defeatAnim.transform.GetChild(1).GetChild(2).GetComponent<Button>().interactable = false;
        v.defeatAnim.transform.GetChild(1).GetChild(3).GetComponent<Button>().interactable = false;
        v.defeatAnim.transform.GetChild(1).GetChild(4).GetComponent<Button>().interactable = false;
        StartCoroutine(GiveEnergyAndRetry());
    }

    IEnumerator GiveEnergyAndRetry()
    {
        // The reload comes 2.5 s after the button press, once the saved boostEnergy count has been
        // raised and the boost animation and sound have played.
        yield return new WaitForSeconds(0.5f);
        int adder = PlayerPrefs.GetInt("boostEnergy");
        adder++;
        PlayerPrefs.SetInt("boostEnergy", adder);
        animBoost.SetTrigger("open");
        AudioManager.instance.Play("EnergyBoost");
        yield return new WaitForSeconds(2f);
        StartCoroutine(GameLoader.instance.Load(nameLvl));
    }
}
