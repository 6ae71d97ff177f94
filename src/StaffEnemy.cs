using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// Configure enemy waves for a mission
/// </summary>
public class StaffEnemy : MonoBehaviour
{
	public static StaffEnemy instance {get; set;}

    [Space]
    public byte mission;
    public GameObject first;//tutorial
    public GameObject pointFolder;
    public GameObject second;
    public GameObject third;

    void Start()
    {
        // The instance is set only here in Start, so StaffEnemy.instance is null until this
        // object's Start has run.
        instance = this;
        mission = (byte)PlayerPrefs.GetInt("MissionNum");
        // A Tut value of 40 forces mission 1, whatever MissionNum holds.
        if(PlayerPrefs.GetInt("Tut") == 40)
        {
            mission = 1;
        }
        // Missions other than 0, 1 and 2 keep spawnTime and maxWave as set in the inspector. For
        // missions 0 to 2, time needs at least three entries.
        if(mission == 0)
        {
            first.SetActive(true);
            spawnTime = time[0];
        }
        else if(mission == 1)
        {
            spawnTime = time[1];
            second.SetActive(true);
            pointFolder.SetActive(true);
        }
        else if(mission == 2)
        {
            spawnTime = time[2];
            third.SetActive(true);
            // Mission 2 has a single wave. Its preview shows "x?" and it never plays the
            // final-wave animation.
            maxWave = 1;
        }
        scr = FindObjectsOfType<CreateEnemy>();
		SystemInLevel.instance.cp.point = FindObjectsOfType<PointScore>();
        for (int a = 0; a < scr.Length; a++)
        {
            scrSpawn.Add(scr[a]);
			// Sums this wave's count over all spawners. Every countInWave array needs at least
			// maxWave entries, because numWave indexes it.
			allEnemyInWave += scr[a].countInWave[numWave];
        }
        //Настройка кнопки запуска волны:
        wave.titleBtn = wave.imgBtn.transform.GetChild(1).GetComponent<Text>();
		wave.titleBtn.text = "START";
		wave.panelWave.SetActive(false);
		wave.imgFill.fillAmount = timeNextWave;
        wave.waveT.text ="WAVE " + (numWave + 1) + "/" + maxWave;
        InfoEnemies();
    }
    /// <summary>
    /// Wave creation algorithm
    /// </summary>
    void Update()
    {
        if (SystemInLevel.instance.defeat)
            return;

        // Victory polling starts once the last wave is reached and maxEnemy has reached the wave
        // total. findStarted keeps it from starting again on later frames. The A key starts it
        // regardless of these conditions.
        if (((numWave >= maxWave - 1 && maxEnemy >= allEnemyInWave && (!findStarted)) && SystemInLevel.instance.economy.live > 0) || Input.GetKeyDown(KeyCode.A))
        {
                StartCoroutine(FindEnemy());
                findStarted = true;
        }
        if (maxEnemy >= allEnemyInWave && newWave && numWave + 1 < maxWave)
        {
            // Clearing newWave makes this block run once per wave. spawnTime shrinks each wave,
            // e.g. 5 with minusTimeSpawn 0.5 gives 4.5.
            newWave = false;
			spawnTime -= minusTimeSpawn;
			StartCoroutine(PrepareNextWave());
            //Пропуск волн в ручную:
            if (PlayerPrefs.GetString("TutorialEnd") != "yes")
            {
                if (ManagerTut.instance.tutStep == 49 || ManagerTut.instance.tutStep == 62 || ManagerTut.instance.tutStep == 65)
                {
                    ManagerTut.instance.NextTut();
                    // This stops every coroutine on this object, including the PrepareNextWave just
                    // started, so at these tutorial steps the wave does not advance on its own.
                    this.StopAllCoroutines();
                    wave.imgFill.fillAmount = timeNextWave;
                }
                if (ManagerTut.instance.tutStep == 20 || ManagerTut.instance.tutStep == 17)
                {
                    ManagerTut.instance.NextTut();
                }
            }
        }
        // st counts down every frame, but Pack only fires while newWave is true, once every
        // spawnTime seconds.
        st -= Time.deltaTime;
		if (st <= 0 && newWave)
        {
            st = spawnTime;
            Pack();
        }
	}
	public IEnumerator PrepareNextWave () {
		// Waits 2 seconds before re-enabling the button and advancing numWave. Setting st to 0
		// makes Pack fire on the first frame after newWave is set.
		yield return stepFind;
		ActBtn(true);
		NextWave();
		st = 0;
		ct = timeNextWave;
        stop = false;
		StartCoroutine(Fill());
	}

	/// <summary>
	/// Finding of Enemies when level settingsEnd
	/// </summary>
	IEnumerator FindEnemy()
	{
		bool done = false;
		// Polls every 2 seconds. Victory is called once, on the first poll that finds no
		// EnemyScript objects; a defeat ends the polling.
		while (!done && !SystemInLevel.instance.defeat)
		{
			EnemyScript[] en = FindObjectsOfType<EnemyScript>();
			if(en.Length <= 0) 
			{
				done = true;
				SystemInLevel.instance.CallVictory();
			}
			en = null;
			yield return stepFind;
		}
	}

	/// <summary>
	/// Filling of a button and a wave's interval.
	/// If tutorialBreak true then start new wave by a User button pressing else start it automatically
	/// </summary>
	public IEnumerator Fill()
	{
		// ct drops 0.02 per 0.05 s step, so the default 3 takes 150 steps, about 7.5 s or more.
		// fillAmount runs from 1 to 0.
		while (ct > 0 && !stop)
        {
			yield return step;
			ct -= 0.02f;
			wave.imgFill.fillAmount = ct /timeNextWave;
		}

		if (ct <= 0 || stop)
        {
			confirmShown = false;
			wave.panelWave.SetActive(false);
            wave.panelCancel.SetActive(false);
            // With tutorialBreak set, the countdown ending does not start the wave; only CallWave
            // does.
            if(!tutorialBreak)
			    newWave = true;
			ActBtn(false);
            if (numWave >= maxWave-1 && mission != 2)
                StartCoroutine(AnimFinalWave());
            if(PlayerPrefs.GetString("TutorialEnd") != "yes")
                ManagerTut.instance.NextTut();
        }
	}
	private int nS;
	private int numSignal;

    /// <summary>
    /// Next wave configuration by array (setting the number of Enemies)
    /// </summary>
    void NextWave()
    {
        allEnemyInWave = 0;
        // numWave is incremented before it indexes countInWave. Spawners are appended to scrSpawn
        // again, while Pack reads only its first scr.Length entries.
        numWave++;
        for (int a = 0; a < scr.Length; a++)
        {
            scrSpawn.Add(scr[a]);
            allEnemyInWave += scr[a].countInWave[numWave];
			scrSpawn[a].canSpawn = false;
			scrSpawn[a].currentCost = 0;
		}
		maxEnemy = 0;
		InfoEnemies();
	}
    /// <summary>
    /// Adding another type of Enemy to pack
    /// </summary>
    public void AddToTurn(CreateEnemy scr)
    {
        scrSpawn.Add(scr);
        print(scr.name + " was add to turn");
    }

    /// <summary>
    /// If another type of Enemy is added after NextWave() then in Pack() is error
    /// </summary>
	void CheckTurn()
    {
        int a = 0;
        bool searching = true;
        while (searching)
        {
            // Walks scrSpawn, raising costs until one spawner reaches costCall, then flags that
            // spawner and removes it from the list.
            if (scrSpawn[a].countInWave[numWave] > 0 && scrSpawn[a].currentCost >= scrSpawn[a].costCall)
            {
                scrSpawn[a].currentCost = 0;
                scrSpawn[a].canSpawn = true;
                searching = false;
                print("spawn");
                scrSpawn.Remove(scrSpawn[a]);
            }
            else
            {
                scrSpawn[a].currentCost++;
            }
            a++;
            if (a >= scrSpawn.Count)
            {
                searching = false;
            }

        }
    }
    /// <summary>
    /// Spawn by cost
    /// </summary>
    void Pack()
    {
        for (int a = 0; a < scr.Length; a++)
        {
            // scr and scrSpawn are read at the same index. With costCall 3, currentCost goes 0, 1,
            // 2, 3, so the spawner fires on every 4th Pack call, e.g. every 20 s at spawnTime 5.
            if (scr[a].countInWave[numWave] > 0 && scr[a].currentCost >= scrSpawn[a].costCall)
            {
                scrSpawn[a].currentCost = 0;
                scrSpawn[a].canSpawn = true;
            }
            else
            {
                scrSpawn[a].currentCost++;
            }
        }
    }
    /// <summary>
    /// Overview configuring
    /// </summary>
    void InfoEnemies()
    {
        byte n = 0;
        // There are six preview slots, so imgEnemy and qEnemy need six entries each. n packs the
        // spawners that have enemies toward the front.
        for (int a = 0; a < 6; a++)
        {
            if (a < scr.Length)
            {
                // Slot a is cleared first and a spawner with enemies fills packed slot n (n <= a),
                // so no slot after the packed ones keeps an earlier wave's enemy.
                wave.imgEnemy[a].sprite = wave.spriteNone;
                wave.qEnemy[a].text = string.Empty;
                if (scr[a].countInWave[numWave] > 0)
                {
                    wave.imgEnemy[n].sprite = scr[a].sprite;
                    wave.qEnemy[n].text = "x" + scr[a].countInWave[numWave].ToString();
                    if (mission == 2)
                        wave.qEnemy[n].text = "x?";
                    n += 1;
                }
            }
            else
            {
                wave.imgEnemy[a].sprite = wave.spriteNone;
                wave.qEnemy[a].text = string.Empty;
            }
        }
    }
    /// <summary>
    /// Creation of new wave
    /// </summary>
    public void CallWave()
    {
		// btnBlocked stops presses while the button is inactive. The first press opens the
		// confirm panel and the second launches the wave.
		if (btnBlocked)
			return;
        if (!confirmShown)
        {
            wave.panelWave.SetActive(true);
            wave.panelCancel.SetActive(true);
            confirmShown = true;
            AudioManager.instance.Play("Click");
        }
        else
        {
            stop = true;
            confirmShown = false;
            wave.panelWave.SetActive(false);
            wave.panelCancel.SetActive(false);
            newWave = true;
            wave.titleBtn.text = "NEXT WAVE";
            ActBtn(false);
            AudioManager.instance.Play("Wave");
            if (numWave > 0)
            {
                // Calling early pays more. With priceVictoryLvl 1000: above 75% gives 50, 50–75%
                // gives 35, 25–50% gives 25, below 25% gives 10. A ct exactly on a quarter mark
                // pays nothing, and wave 0 never pays.
                if (ct > timeNextWave * 0.75f)
                    AnimNextWave((int)(SystemInLevel.instance.economy.priceVictoryLvl * 0.05f));
                else if (ct < timeNextWave * 0.75f && ct > timeNextWave * 0.5f)
                    AnimNextWave((int)(SystemInLevel.instance.economy.priceVictoryLvl * 0.035f));
                else if (ct < timeNextWave * 0.5f && ct > timeNextWave * 0.25f)
                    AnimNextWave((int)(SystemInLevel.instance.economy.priceVictoryLvl * 0.025f));
                else if(ct < timeNextWave * 0.25f)
                    AnimNextWave((int)(SystemInLevel.instance.economy.priceVictoryLvl * 0.01f));
            }
            if (numWave >= maxWave-1 && mission != 2)
            {
                StartCoroutine(AnimFinalWave());
            }
            //Пропуск волн в ручную:
            if (PlayerPrefs.GetString("TutorialEnd") != "yes")
            {
                if (ManagerTut.instance.tutStep == 6 || ManagerTut.instance.tutStep == 48 || ManagerTut.instance.tutStep == 62 || ManagerTut.instance.tutStep == 62)
                {
                    ManagerTut.instance.NextTut();
                }
            }
        }
    }
    /// <summary>
    /// Not used no not delete
    /// </summary>
    void Btn()
    {
    }
	/// <summary>
	/// Set the specified btn [0/1] on/off
	/// </summary>
	public void ActBtn(bool b)
	{
		if(b)
		{
			// Image clamps fillAmount to 0..1, so timeNextWave shows a full bar. btnBlocked false
			// lets CallWave respond.
			wave.imgFill.fillAmount = timeNextWave;
			btnBlocked = false;
		}
		else
		{
			wave.imgFill.fillAmount = 0;
			btnBlocked = true;
		}
		wave.waveT.text = "WAVE " + (numWave + 1) + "/" + maxWave;
	}
    /// <summary>
    /// Do not start a new wave
    /// </summary>
    public void CancelWave()
    {
        confirmShown = false;
        wave.panelWave.SetActive(false);
        wave.panelCancel.SetActive(false);
        AudioManager.instance.Play("Click2");
    }
    /// <summary>
    /// Show animation for getting additional energy and add this energy to an economy
    /// </summary>
    void AnimNextWave(int enrg)
    {
        wave.animNextWave.SetTrigger("move");
        wave.txtCost.text = enrg.ToString();
        // The energy is added immediately, independent of the animation.
        SystemInLevel.instance.economy.energy += enrg;
    }

	/// <summary>
	/// Common info about waves '(0-1)/4','x?' and sprites of Enemies
	/// </summary>
	[Serializable]
	public struct BtnWave
    {
        public GameObject panelWave;
        public GameObject panelCancel;
        public Image imgBtn;
        public Image imgFill;
        public Text waveT;
        public Text titleBtn;
        public Color on;
        public Color off;
        public Image[] imgEnemy;
        public Text[] qEnemy;
        public Sprite spriteNone;
        [Space]
        public Animator animNextWave;
        public Text txtCost;
	}

    public BtnWave wave;

    /// <summary>
    /// Animation when all enemies are created
    /// </summary>
    public Animator animFinalWave;

    private bool findStarted;

    /// <summary>
    /// Анимация после создания всех противников
    /// </summary>
    IEnumerator AnimFinalWave()
    {
        animFinalWave.SetBool("open", true);
        yield return new WaitForSeconds(2f);
        animFinalWave.SetBool("open", false);
    }

    /// <summary>
    /// Ref to various prefabs
    /// </summary>
    CreateEnemy[] scr;

    private List<CreateEnemy> scrSpawn = new List<CreateEnemy>();
    /// <summary>
    /// =true if a new wave began
    /// </summary>
    [HideInInspector]
    public bool newWave;
    /// <summary>
    /// A wave creation interval
    /// </summary>
	public float spawnTime = 5f;
    /// <summary>
    /// Decrease of spawn interval by every wave
    /// </summary>
	public float minusTimeSpawn;
    /// <summary>
    /// Preparation time before wave starts 
    /// </summary>
	private WaitForSeconds step = new WaitForSeconds(0.05f);
	private float st;
	/// <summary>
	/// =true if tutorial-mission and wave creation stoped
	/// </summary>
	[HideInInspector]
	public bool tutorialBreak;
	private float timeNextWave = 3;
	private float ct;
	/// <summary>
	/// =false if xML music created the level
	/// </summary>
    public bool test;
	private bool confirmShown;
	public float[] time;
	private WaitForSeconds stepFind = new WaitForSeconds(2);
	bool btnBlocked;
	private int allEnemyInWave;
	/// <summary>
	/// Limit for enemies in current wave
	/// </summary>
	public int maxEnemy;

	public byte numWave;
	public byte maxWave;
	[HideInInspector]
	public bool stop;
}
