/*
 * Tracks a unit's health and shield, shows both on world-space fill bars, and hands death off to
 * the linked cannon. Start reads the bar images, then applies the vehicle's upgrade levels after
 * 0.3 seconds and refills the shield every 5 seconds. Incoming damage is first divided by a
 * per-type resistance, soaked by the shield when one is active (except acid), and the rest is
 * taken from health. The public ActiveShield and AddArmor overloads let a broadcast apply an
 * upgrade only to the matching vehicle type.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowersHp : MonoBehaviour //move for Canvas
{
    [HideInInspector]
    public int typeVehicle;
    public Damage damageType;
    Image imgHp;
    Image imgShield;
    Transform canvImgHp;
    new Camera camera;
    [HideInInspector]
    public CannonType cannon;
    public float maxHp;
    public float curHp;
    public float lastHp;
    public float maxShield;
    public float curShield;
    public float lastShield;
    public float restoreShield;
    public float dropDamage;
    public float damExpl;
    public byte mask;
    bool isShield = false;
    public ParticleSystem activeAssist;
    public bool mgTut = false;

    protected virtual void Start() 
    {
        // The delay runs the upgrade lookups after the other components have started, while
        // ImgCanvas needs the bars right away.
        Invoke("Deffered", 0.3f);
        ImgCanvas();
        InvokeRepeating("RestoreShield", 0, 5);
        if(mgTut) Invoke("MgTut", 3);
    }

    void Deffered()
    {
        ActiveShield();
        AddArmor();
    }

    void MgTut()
    {
        maxHp = curHp = 50;
    }

    void Update() => RotCanvas(); 

    public void ActiveShield(int vehicle)
    {
        if(vehicle != typeVehicle) return;
        isShield = true;
        // Upgrade level 2 sets regeneration to 2 and level 3 sets it to 3; other levels keep the
        // loaded value.
        if(OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[2].lvl == 2) restoreShield = 2;
        else if(OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[2].lvl == 3) restoreShield = 3;

        StartCoroutine(cannon.Imp());
    }

    void ActiveShield()
    {
        // Below level 1 the shield stays off, so Damage routes every hit straight to health.
        if(OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[2].lvl < 1) return;
        
        
        isShield = true;
        if(OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[2].lvl == 2) restoreShield = 2;
        else if(OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[2].lvl == 3) restoreShield = 3;
    }

    public void AddArmor(int vehicle)
    {
        print("acid armor " + vehicle +" "+ typeVehicle);
        if(vehicle != typeVehicle) return;
            damageType.damAcid++;
            StartCoroutine(cannon.Imp());
    }

    void AddArmor()
    {
        // Acid damage is divided by damAcid, so level 1 halves and level 2 thirds acid hits.
        if(OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[3].lvl == 1)
            damageType.damAcid = 2;
        else if(OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[3].lvl == 2)
            damageType.damAcid = 3;
    }

    protected virtual void ImgCanvas()
    {
        // Child 0 is the bar canvas; its child 0 holds the health bar and its child 1 holds the
        // shield bar, and both stay hidden until the first hit.
        imgHp = transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>(); //определяем шкалу
        // Unity clamps fillAmount to 0–1, so any positive maxHp shows a full bar.
        imgHp.fillAmount = maxHp;
        imgHp.transform.parent.gameObject.SetActive(false);
        curHp = maxHp;
        imgShield = transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Image>(); //определяем шкалу
        imgShield.fillAmount = maxShield;
        imgShield.transform.parent.gameObject.SetActive(false);
        curShield = maxShield;
        canvImgHp = transform.GetChild(0).transform;
        camera = FindObjectOfType<Camera>();     
    }

    protected virtual void RotCanvas()
    {
        // Copying the camera's rotation keeps the bars facing the view every frame.
        canvImgHp.transform.rotation = camera.transform.rotation; 
    }

    public void LoadSystem(float hp, float shield, float restore, int type)
    {
        maxHp = curHp = hp; //read data for vehicle
        maxShield = curShield = shield;
        restoreShield = restore;
        typeVehicle = type;
    }   
    //add expert hp system
    public void HpBoost(float percent)
    {
        // percent is a fraction: 0.2 with maxHp 100 heals 20.
        float num = maxHp * percent;
        curHp += num;
        if(curHp > maxHp)
        {
            imgHp.transform.parent.gameObject.SetActive(false);
            curHp = maxHp;
        }
        imgHp.color = ColorHP();

        imgHp.fillAmount = curHp / maxHp;
    }
    //Add basic SKill Strength
    public void StrengthPlus()
    {
        // The flag on the cannon lets the 25% bonus apply only once.
        if(cannon.addHpSkill) return;
        cannon.addHpSkill = true;

        float num = maxHp * 0.25F; //add 25 % hp
        maxHp = maxHp + num;
        curHp = curHp + num;
        if(curHp > 0) curHp = maxHp;

        print("was increase hp cannon on => " + num);
    }
    //damage
    public virtual void Damage(float dam, TypeDamage type)//Наносим урон системе
    {
        float num = ReturnDamage(dam, type);
        imgHp.transform.parent.gameObject.SetActive(true);
        //Shield
        if(type != TypeDamage.acid && isShield && curShield > 0)
        {
            imgShield.transform.parent.gameObject.SetActive(true);
            // num becomes the overflow past the shield: shield 10 and damage 15 give -5, so health
            // loses 5; damage 4 gives 6, clamped to 0, so health loses nothing.
            num = curShield - ReturnDamage(dam, type);
            curShield -= ReturnDamage(dam, type);
            if(curShield <= 0) curShield = 0;
            imgShield.fillAmount = curShield/maxShield;
            if(num > 0) num = 0; 
        }
        // Without a shield num is the full reduced damage, which Abs leaves positive.
        curHp -= Mathf.Abs(num);


        imgHp.color = ColorHP();

        imgHp.fillAmount = curHp / maxHp;
        if (curHp <= 0)
        {
            Des();
        }
    }

    public void NewHp()
    {
        imgHp.color = ColorHP();

        imgHp.fillAmount = curHp / maxHp;
    }
    
    protected virtual void Des()
    {
        cannon.Des();
    }

    float ReturnDamage(float dam, TypeDamage type)
    {
        float addDam = dam;
        // Example: 30 bullet damage with damBull 2 deals 15; types not listed pass through
        // unchanged.
        switch(type) 
        {
            case TypeDamage.bullet:
                addDam = dam / damageType.damBull;
            break;
            case TypeDamage.shellOF:
                addDam = dam / damageType.damOF;
            break;
            case TypeDamage.shellBB:
                addDam = dam / damageType.damBB;
            break;
            case TypeDamage.flame:
                addDam = dam / damageType.damFlame;
            break;
            case TypeDamage.laser:
                addDam = dam / damageType.damLaser;
            break;
            case TypeDamage.acid:
                addDam = dam / damageType.damAcid;
            break;
        }
        return addDam;
    }

    //color hp
    Color ColorHP()
    {
        Color col = OverallTechCannon.instance.colGreen;
        // With maxHp 100, health 80 is green, 50 orange and 20 red.
        if(curHp > maxHp * 0.7f) col = OverallTechCannon.instance.colGreen;
        else if(curHp < maxHp * 0.7f && curHp > maxHp * 0.3f) col = OverallTechCannon.instance.colOrange;
        else if(curHp < maxHp * 0.3f) col = OverallTechCannon.instance.colRed;
        return col;
    }

    //shield
    void RestoreShield()
    {
        if(!isShield) return;
        // Runs every 5 seconds from Start and adds restoreShield per tick.
        if (curShield < maxShield) curShield += restoreShield;
        else if (curShield >= maxShield) curShield = maxShield;
        imgShield.fillAmount = curShield/maxShield;
    }
}
