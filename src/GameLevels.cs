/*
 * Drives the level map and the mission picker. Start colours five star sprites per level flag from
 * that level's saved count and keeps the count in nm. CheckMission turns the chosen level's count
 * into the highest open mission, BtnMission picks any open mission, and PlayLvl saves the pick and
 * loads the level's scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class GameLevels : MonoBehaviour
{
    [Serializable]
    public struct Lvl
    {
        public string missoin;
        public SpriteRenderer[] stars;
        public int nm;
        public string name;
    }
    public static GameLevels instance { get; set; }
    public GameObject flagFolder;
    public int playLvl;


    public Lvl[] lvl;

    public Color open;
    public Color close;

    [Space(15)]
    public Image[] btnMis;

    public Color green;
    public Color gold;
    public Color grey;

    public Text des;
    public Text title;

    public string[] desT;
    public string[] titleT;

    public GameObject[] stars;

    int memBtn = -1;
    public byte openNum;

    public Color colMem;
    private void Start()
    {
        instance = this;
        // Needs 30 entries in lvl, each holding five stars, and 30 flag children whose third child
        // holds the star sprites. With a saved count of 2, stars 0 and 1 get the open colour and
        // the rest get close.
        for (int u = 0; u < 30; u++)
        {
            for (int i = 0; i < 5; i++)
            {
                lvl[u].stars[i] = flagFolder.transform.GetChild(u).transform.GetChild(2).GetChild(i).GetComponent<SpriteRenderer>();
                print(PlayerPrefs.GetInt("numLvl" + 1) + " mission");
                if (i < PlayerPrefs.GetInt("numLvl" + u))
                {
                    lvl[u].stars[i].color = open;
                }
                else
                {
                    lvl[u].stars[i].color = close;
                }
                lvl[u].nm = PlayerPrefs.GetInt("numLvl" + u);
            }
        }
    }

    /// <summary>
    /// Any name other than "1" or "2" gives mission 0.
    /// </summary>
    private byte NumBtn(Animator btn)
    {
        byte numBtn = 0;
        switch (btn.name)
        {
            case "0":
                numBtn = 0;
                break;
            case "1":
                numBtn = 1;
                break;
            case "2":
                numBtn = 2;
                break;
            default: numBtn = 0; break;
        }

        return numBtn;
    }
    public void PlayLvl()
    {
        AudioManager.instance.Play("Start");
        GameMenu.instance.PlayBack(false);
        // Saves the current pick, as set by CheckMission or BtnMission.
        PlayerPrefs.SetInt("MissionNum", memBtn);
        AudioManager.instance.game = true;
        StartCoroutine(GameLoader.instance.Load(lvl[playLvl].missoin));
        if (PlayerPrefs.GetString("TutorialEnd") != "yes")
        {
            ManagerTut.instance.NextTut();
        }
    }
    /// <summary>
    /// A count under 3 opens only mission 0, exactly 3 opens mission 1, and 4 or more opens mission
    /// 2. The open mission turns gold, earlier ones green, later ones grey.
    /// </summary>
    public void CheckMission()
    {
        if (lvl[playLvl].nm < 3)
        {
            btnMis[0].color = gold;
            btnMis[1].color = grey;
            btnMis[2].color = grey;
            openNum = 0;
        }
        else if (lvl[playLvl].nm == 3)
        {
            btnMis[0].color = green;
            btnMis[1].color = gold;
            btnMis[2].color = grey;
            openNum = 1;
        }
        else if (lvl[playLvl].nm >= 4)
        {
            btnMis[0].color = green;
            btnMis[1].color = green;
            btnMis[2].color = gold;
            openNum = 2;
        }
        memBtn = openNum;
        Txt(openNum);
    }

    public void BtnMission(Animator btn)
    {
        byte numBtn = NumBtn(btn);
        print(numBtn + " num");
        AudioManager.instance.Play("Click1");
        // The animator flag is reset before the lock check, so a press on a mission above openNum
        // still clears it and is then ignored.
        btn.SetBool("click",false);
        if (numBtn > openNum) return;
        // The previous pick goes back to green before the new one turns gold; memBtn is -1 only
        // until CheckMission first sets it.
        if (memBtn != -1)
            btnMis[memBtn].color = green;
        else
            btnMis[openNum].color = green;
        colMem = btnMis[numBtn].color;
        btnMis[numBtn].color = gold;
        memBtn = numBtn;
        Txt(numBtn);
    }

    private void Txt(int n)
    {
        des.text = desT[n];
        title.text = lvl[playLvl].name;
        // Mission 0 shows three star icons and missions 1 and 2 show one; any other value leaves
        // them unchanged.
        if (n == 0)
        {
            stars[0].SetActive(true);
            stars[1].SetActive(true);
            stars[2].SetActive(true);
        }
        else if (n == 1 || n == 2)
        {
            stars[0].SetActive(true);
            stars[1].SetActive(false);
            stars[2].SetActive(false);
        }
    }
}
