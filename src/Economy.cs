/*
 * Two serializable data holders with no behaviour: Economy groups HUD text fields, two colours and
 * the live, energy, priceVictoryLvl and money counters; EndScreen groups end-of-level animators,
 * three star images, their two colours and a button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[System.Serializable]
public class Economy
{
    public int live;
    public Text[] costTxt = new Text[7];
    public Text[] techCost = new Text[4];

    public Text energyTxt;
    public Text livesTxt;
    public Text moneyTxt;
    public Text globalMoneTxt;
    public Text globalMoneTxt1;
    public Text moneyTxt1;

    public Color colGreen;
    public Color colRed;

    public int energy;
    public int priceVictoryLvl;
    public int money;
}

[System.Serializable]
public class EndScreen
{
    public Animator victoryAnim;
    public Animator coinAnim;
    public Animator defeatAnim;
    public Animator animUI;
    public Animator animAlertDef;

    public Image st1;
    public Image st2;
    public Image st3;
    public Color stGold;
    public Color stDark;

    public Button btn;
}
