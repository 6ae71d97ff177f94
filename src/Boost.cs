/*
 * Manages three consumable boosts, HP, laser and energy, whose charge counts are stored in
 * PlayerPrefs. HP and laser take two steps: GoBoost arms one, shows btnBoost and swaps its icon to
 * the cancel sprite, then TapToField raycasts from the pointer and applies the effect at the hit
 * point. Energy is applied as soon as it is chosen. Each use starts a cooldown that Update counts
 * down, with the fill image showing the fraction left, and a boost can't be chosen again while its
 * cooldown runs. Other code reaches the component through the static instance set in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Boost : MonoBehaviour
{
    [Header("Boost")]
    public GameObject btnBoost;
    public BoostHp boostHp;
    public BoostLaser boostLaser;
    public BoostEnergy boostEnergy;
    /// <summary>
    /// -1 means nothing is armed, 0 is HP and 1 is laser. Energy sets 2, but it never waits for a
    /// tap.
    /// </summary>
    int nBoost = -1;
    public Sprite cancelSprite;
    public Sprite lastSprite;
    public Image img1, img2, img3;
    bool fieldBoost;
    bool wasHp;
    bool wasLaser;
    bool wasEnergy;
    bool btnCancel;
    float dist;
    /// <summary>
    /// Records which icon is showing the cancel sprite: 0 none, 1 HP, 2 laser.
    /// </summary>
    byte lastBtn;

    public static Boost instance { get; set; }

    void Start()
    {
        instance = this;

        // Both radii are forced to 5 at start, replacing any Inspector values.
        boostHp.radiusHp = 5;
        boostLaser.radius = 5;

        LoadDataBoost();
    }

    void Update()
    {
        TimerHP();
        TimerLaser();
        TimerEnergy();
    }

    /// <summary>
    /// The request is ignored while that boost is cooling down or has no charges. Choosing the
    /// armed boost a second time goes through ChangeBtn, which restores the icon and disarms.
    /// </summary>
    public void GoBoost(int n)
    {

        if (n == 0 && !wasHp && boostHp.amount > 0)
        {
            fieldBoost = true;
            nBoost = n;
            btnBoost.SetActive(true);
            ChangeBtn(1);
        }
        else if (n == 1 && !wasLaser && boostLaser.amount > 0)
        {
            fieldBoost = true;
            nBoost = n;
            btnBoost.SetActive(true);
            ChangeBtn(2);
        }
        else if (n == 2 && !wasEnergy && boostEnergy.amount > 0)
        {
            nBoost = n;
            Energy();
        }
    }
    /// <summary>
    /// With nothing armed this only resets the button state.
    /// </summary>
    public void TapToField()
    {
        btnBoost.SetActive(false);
        fieldBoost = false;
        if (nBoost == 0)
        {
            AddHp();
        }
        else if (nBoost == 1)
        {
            Laser();

        }
        ReturnBtn();
    }
    void AddHp()
    {
        // Starting curT at timeRestore makes the fill begin full.
        boostHp.curT = boostHp.timeRestore;
        boostHp.fill.fillAmount = boostHp.curT / boostHp.timeRestore;
        wasHp = true;
        img1.sprite = lastSprite;
        AudioManager.instance.Play("HpBoost");
        
        RaycastHit hit;
        // If the ray hits nothing, no effect is applied, but the charge is still spent and the
        // cooldown still starts.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            FxManager.instance.HP(new Vector3(hit.point.x, hit.point.y + .1f, hit.point.z));
          
            // The point is raised 0.1 above the hit. Every TowersHp in radiusHp on the mask gets
            // percentHp.
            Collider[] towers = Physics.OverlapSphere(new Vector3(hit.point.x, hit.point.y + .1f, hit.point.z), boostHp.radiusHp, boostHp.mask);
            for (int i = 0; i < towers.Length; i++)
            {
                TowersHp tw = towers[i].GetComponent<TowersHp>();
                if (tw)
                {
                    tw.HpBoost(boostHp.percentHp);
                }
            }
        }

      
        boostHp.amount -= 1;
        // The new count is saved at once, and the icon turns grey when no charges remain.
        PlayerPrefs.SetInt("boostHp", boostHp.amount);
        boostHp.qu.text = boostHp.amount.ToString();
        if (boostHp.amount <= 0)
        {
            img1.color = Color.grey;
        }
       

    }
    void TimerHP()
    {
        if (!wasHp)
            return;

        // With timeRestore 10, after 4 s curT is 6 and the fill is 0.6. The boost becomes usable
        // again once curT reaches 0.
        boostHp.curT -= Time.deltaTime;
        boostHp.fill.fillAmount = boostHp.curT / boostHp.timeRestore;
        if (boostHp.curT <= 0)
        {
            wasHp = false;
        }
    }

    void Laser()
    {
        boostLaser.curT = boostLaser.timeRestore;
        boostLaser.fill.fillAmount = boostLaser.curT / boostLaser.timeRestore;
        wasLaser = true;
        img2.sprite = lastSprite;

        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            FxManager.instance.Laser(new Vector3(hit.point.x, hit.point.y + .1f, hit.point.z));

            Collider[] enemies = Physics.OverlapSphere(new Vector3(hit.point.x, hit.point.y + .1f, hit.point.z), boostLaser.radius, boostLaser.mask);
            for (int i = 0; i < enemies.Length; i++)
            {
                EnemyScript tw = enemies[i].GetComponent<EnemyScript>();
                if (tw)
                {
                    // The laser passes null as the cannon type, unlike the cannons, which pass
                    // their own.
                    tw.Damage(boostLaser.dam, TypeDamage.laser, true, null);
                }
            }
        }



        boostLaser.amount -= 1;
        PlayerPrefs.SetInt("boostLaser", boostLaser.amount);
        boostLaser.qu.text = boostLaser.amount.ToString();
        if (boostLaser.amount <= 0)
        {
            img2.color = Color.grey;
        }
    }
    void TimerLaser()
    {
        if (!wasLaser)
            return;

        boostLaser.curT -= Time.deltaTime;
        boostLaser.fill.fillAmount = boostLaser.curT / boostLaser.timeRestore;
        if (boostLaser.curT <= 0)
        {
            wasLaser = false;
        }
    }

    void Energy()
    {
        boostEnergy.curT = boostEnergy.timeRestore;
        boostEnergy.fill.fillAmount = boostEnergy.curT / boostEnergy.timeRestore;
        wasEnergy = true;
        StartCoroutine(EnergyAnim());

        boostEnergy.amount -= 1;
        PlayerPrefs.SetInt("boostEnergy", boostEnergy.amount);
        boostEnergy.qu.text = boostEnergy.amount.ToString();
        if (boostEnergy.amount <= 0)
        {
            img3.color = Color.grey;
        }
    }
    void TimerEnergy()
    {
        if (!wasEnergy)
            return;

        boostEnergy.curT -= Time.deltaTime;
        boostEnergy.fill.fillAmount = boostEnergy.curT / boostEnergy.timeRestore;
        if (boostEnergy.curT <= 0)
        {
            wasEnergy = false;
        }
    }
    IEnumerator EnergyAnim()
    {
        // Adds 50 per second while the remainder is positive, so 120 gives three steps
        // (120→70→20→-30), 150 in total.
        int enrg = boostEnergy.energy;
        while (enrg > 0)
        {
            AudioManager.instance.Play("EnergyBoost");
            SystemInLevel.instance.economy.energy += 50;
            enrg -= 50;
            boostEnergy.animText.SetTrigger("boost");
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Swaps the pressed icon to the cancel sprite and keeps its old sprite in the one shared
    /// lastSprite. If the other boost was armed, its icon is restored first. Pressing the armed
    /// icon again restores it and disarms.
    /// </summary>
    void ChangeBtn(byte n)
    {
        if (n == 1)
        {
            if (lastBtn == 1)
            {
                img1.sprite = lastSprite;
                ReturnBtn();
                return;
            }

            if (btnCancel)
            {
                img2.sprite = lastSprite;
            }
            lastSprite = img1.sprite;
            img1.sprite = cancelSprite;
            lastBtn = 1;
        }
        else if (n == 2)
        {
            if (lastBtn == 2)
            {
                img2.sprite = lastSprite;
                ReturnBtn();
                return;
            }

            if (btnCancel)
            {
                img1.sprite = lastSprite;
            }

            lastSprite = img2.sprite;
            img2.sprite = cancelSprite;
            lastBtn = 2;
        }



        btnCancel = true;
    }
    /// <summary>
    /// Clears all arming state. TapToField calls this after every use.
    /// </summary>
    void ReturnBtn()
    {
        fieldBoost = false;
        nBoost = -1;
        btnBoost.SetActive(false);
        lastBtn = 0;
        btnCancel = false;
    }
    void LoadDataBoost()
    {
        // GetInt returns 0 for a missing key, so a first run starts with no charges and grey
        // icons.
        boostHp.amount = PlayerPrefs.GetInt("boostHp");
        boostHp.qu.text = boostHp.amount.ToString();
        if (boostHp.amount <= 0)
        {
            img1.color = Color.grey;
        }

        boostLaser.amount = PlayerPrefs.GetInt("boostLaser");
        boostLaser.qu.text = boostLaser.amount.ToString();
        if (boostLaser.amount <= 0)
        {
            img2.color = Color.grey;
        }

        boostEnergy.amount = PlayerPrefs.GetInt("boostEnergy");
        boostEnergy.qu.text = boostEnergy.amount.ToString();
        if (boostEnergy.amount <= 0)
        {
            img3.color = Color.grey;
        }
    }
}
