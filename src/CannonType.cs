/*
 * Drives one placed defence tower: it builds its weapon model from upgrade data, picks a target,
 * runs the reload timer, applies a temporary damage cut, and handles selling and destruction.
 * Start caches the tech data and health component, schedules UpdateTarget every 0.3 s and calls
 * LoadSystem. LoadSystem, through ChosePrefab, swaps the model under rotator and copies range,
 * damage, rates, health and skills for the current typeVehicle and level. The WeaponSystem on that
 * model receives the same aim and enemy as this tower, and its particle and line references are
 * cached here. Each frame Update zeroes spin when no target is held, then runs Check before
 * Reload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZCameraShake;


public class CannonType : MonoBehaviour {

    /// <summary>
    /// Each Start overwrites this, so it refers to the most recently started tower, not to any
    /// particular one.
    /// </summary>
    public static CannonType instance
    {
        get; set;
    }
    public LayerMask obstacle;

    public float angleFire = 2;
    /// <summary>
    /// Set true on spawn by ClickHex.CallTower and again whenever a reload finishes.
    /// </summary>
    [HideInInspector]
    public bool drop = true;
    public float visibleAngle = 50f;

    /// <summary>
    /// Vehicle kind: it picks the stats table in ChosePrefab (cases 0 to 5) and the upgrade entry
    /// in OverallTechCannon.
    /// </summary>
    [HideInInspector]
    public int typeVehicle;
    //for upgrade
    protected int lvlTower;
    /// <summary>
    /// Build cost of the current level, read in ChosePrefab; RemoveTower refunds a fifth of it.
    /// </summary>
    private float costCurTower;
    public float radius;
    public float deadRadius;
    public float damage;
    public float radiusDamage;
    public float fireForce;
    public float lifeShell;
    public float fireRate;
    public float reloadRate;
    public float maxShell;
    public float spin;
	/// <summary>
	/// addHp, addShield and quResHp are filled only for typeVehicle 3.
	/// </summary>
	protected float addHp;
	protected float addShield;
	protected float quResHp;
    /// <summary>
    /// Scaled spin, kept so Update can restore spin after zeroing it while no target is held.
    /// </summary>
    protected float lastSpin;
    public Transform target;
	protected Transform memoryTarget;
	//-----------------
	[HideInInspector]
	public OverallTechCannon tech;
    [HideInInspector]
    public LayerMask mask;
    [HideInInspector]
    public bool tutStop;
    [HideInInspector]
    public ClickHex hex;
    [HideInInspector]
    public bool dropDone;
    /// <summary>
    /// One cached 0.7 s wait, reused by Imp so each upgrade effect does not allocate a new
    /// WaitForSeconds.
    /// </summary>
    private WaitForSeconds tU = new WaitForSeconds(0.7f);

    public Transform rotator;
    protected Transform body;
    protected ParticleSystem[] partSys;
    public Animator imgRadius;
    protected LineRenderer line1;
    public float rdSpin;
    public float fr;
    public float rt;
    /// <summary>
    /// Shots in the current magazine; once it reaches maxShell, Reload starts the reload timer.
    /// </summary>
    public float countShell;
    protected byte numBar;
    protected bool isReload;
    protected bool isRotating;
    protected bool fire;
    protected Transform laser;
    public ParticleSystem impact;
    public ParticleSystem fxUpgrade;
    [HideInInspector]
    public bool addHpSkill;



    protected Collider[] obj;
    private Collider[] deadZone;
    public TypeDamage typeDamage;
    protected EnemyScript enemy;
    protected AddCannon addCannon;
    [HideInInspector]
    public TowersHp hpScr;
    protected GameObject currentModel;
    protected Vector3 dir;
    protected Vector3 rot;
    protected Vector3 newDir;
    protected Vector3 dir_;
    protected Vector3 rot_;
    protected Quaternion lookRotate;
    protected Quaternion lookRotate_;
    protected Vector3 dirPylon;
    protected WeaponSystem system;
    protected float anglePylon;
    protected bool isAim;
    public Animator anim1;
    protected DestroyPath desPath;
    protected float dropDamage;
    protected float damExpl;
    protected bool skill1, skill2, skill3;
    public bool camouflage;
    protected bool dangerAim;
    protected bool haveAim;
    public LayerMask maskDrop;
    /// <summary>
    /// Shots left under the damage cut started by LessDamage; Copter lowers it by one per shot.
    /// </summary>
    [HideInInspector]
    public int bullCount;
    /// <summary>
    /// Seconds left of the damage cut; Check counts it down.
    /// </summary>
    protected float dur;
    /// <summary>
    /// Undiminished damage, restored by Check when the cut ends.
    /// </summary>
    protected float memDamage;
    public ParticleSystem lessDamage;
    public bool linkHp;

    

    protected virtual void Start()
    {
        instance = this;
        tech = GameObject.Find("MotherShip").GetComponent<OverallTechCannon>();

        body = transform;
        hpScr = GetComponent<TowersHp>();
        // Targeting runs on a 0.3 s timer instead of every frame.
        InvokeRepeating("UpdateTarget", 0f, 0.3f);
        // Must be set before LoadSystem, which destroys this model and replaces it.
        currentModel = rotator.GetChild(0).gameObject;
        LoadSystem();
        if (imgRadius != null)
        {
            // The radius marker is scaled by radius / 3.5, so a radius of 14 gives a scale of 4 on
            // x and y.
            imgRadius.transform.GetChild(0).localScale = new Vector3(radius / 3.5f, radius / 3.5f, 0);
        }

        // Copied only after LoadSystem, because ChosePrefab overwrites damage.
        memDamage = damage;
    }
    protected virtual void Update()
    {
        // Without a target the turret stops turning; lastSpin keeps the configured rate to return
        // to.
        if (target == null || enemy == null)
        {
            spin = 0;
        }
        else
        {
            spin = lastSpin;
        }
        Check();
        Reload();

    }
    /// <summary>
    /// Collects colliders on mask within radius and clears the aim when there are none. If a target
    /// is already held, the first loop pass decides: the aim is cleared when the target has left
    /// radius or its EnemyScript.live is true, and the method returns either way. Otherwise every
    /// collider whose live flag is false is taken in turn, so the last such collider in the array
    /// ends up as the target. Every collider found must carry an EnemyScript.
    /// </summary>
    protected virtual void UpdateTarget()
	{

		obj = Physics.OverlapSphere(transform.position, radius, mask);
        if (obj.Length == 0)
        {
			NullAim();
        }
		foreach (Collider collider in obj)
		{
			if (haveAim == true && target != null && enemy != null)
			{
				if (CheckDistance() == true || enemy.live == true)
				{
					NullAim();
				}
				return;

			}
			if (!collider.GetComponent<EnemyScript>().live)
			{
				target = collider.transform;
				haveAim = true;
				enemy = target.GetComponent<EnemyScript>();
                enemy.scrTower = this;
                system.aim = target;
                system.enemy = enemy;
			}

		}
		return;
	}
    public void ClearAim()
    {
        NullAim();
    }
	/// <summary>
	/// True when the target is farther away than radius, e.g. radius 10 and distance 10.5.
	/// </summary>
	private bool CheckDistance()
	{
		if (Vector3.Distance(target.position, transform.position) > radius)
		{
			return true;
		}
		return false;

	}
	/// <summary>
	/// Clears the aim here and on the model's WeaponSystem together, so the two keep the same aim
	/// and enemy.
	/// </summary>
	private void NullAim()
	{
		haveAim = false;
		target = null;
		enemy = null;
        system.aim = target;
        system.enemy = enemy;
	}
    public void ShowRadius(bool act)
    {
        imgRadius.SetBool("open", act);
    }
   
    /// <summary>
    /// Stops each attack particle system taken from the current WeaponSystem's fxAttack.
    /// </summary>
    protected void PartSys()
    {
        for(int a = 0; a < partSys.Length; a++)
        {
            partSys[a].Stop();
        }
    }
    /// <summary>
    /// With maxShell 6 and reloadRate 2, the sixth shot starts a countdown in rt. About 2 s later
    /// countShell returns to 0, rt is rearmed and drop is set true. Below maxShell, isReload stays
    /// false.
    /// </summary>
    protected virtual void Reload()
    {
        if (countShell>= maxShell)
        {
            isReload = true;
            rt -= Time.deltaTime;
            if (rt < 0)
            {
                
                isReload = false;
                countShell = 0;
                rt = reloadRate;
                drop = true;
                
            }
        }
        else
        {
            isReload = false;
        }

    }

   

    /// <summary>
    /// Empty hook for subclasses; LoadSystem(int) calls it before the model is rebuilt.
    /// </summary>
    protected virtual void LoadNewSystem()
    {
       
    }

    /// <summary>
    /// Picks the model by upgrade levels. While upgrade[1] is at level 0, the prefab index is
    /// upgrade[0]'s level; otherwise it is upgrade[1]'s level plus 4, so level 2 gives index 6. The
    /// old model is destroyed, the new one is parented to rotator at unit scale, and its
    /// WeaponSystem references are cached. Only the second branch reads addCannon.
    /// </summary>
    private void LoadSystem()
    {
        
        byte curVersion = 0;
        if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 0)
        {
            print("version 1");
            curVersion = OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[0].lvl;

            Destroy(currentModel);
            // ChosePrefab runs before Instantiate, so stats and health are already updated when
            // the model appears.
            GameObject model = Instantiate(ChosePrefab(curVersion), rotator.position, rotator.rotation);
            model.transform.parent = rotator.transform;
            model.transform.localScale = new Vector3(1, 1, 1);
            currentModel = model;

            system = model.GetComponent<WeaponSystem>();
            partSys = system.fxAttack;
            line1 = system.line1;
            desPath = rotator.GetComponent<DestroyPath>();

           
        }
        else
        {
            print("version 2");
            curVersion = OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl;

            Destroy(currentModel);
            curVersion += 4;
            GameObject model = Instantiate(ChosePrefab(curVersion), rotator.position, rotator.rotation);
            model.transform.parent = rotator.transform;
            model.transform.localScale = new Vector3(1, 1, 1);
            currentModel = model;

            system = model.GetComponent<WeaponSystem>();
            partSys = system.fxAttack;
            addCannon = system.scr;
            line1 = system.line1;
            desPath = rotator.GetComponent<DestroyPath>();
        }
    }
    /// <summary>
    /// Same rebuild as the private overload, but callable for any vehicle. A tower of another
    /// typeVehicle returns at once, and a matching tower also plays the upgrade effect through Imp.
    /// </summary>
    public virtual void LoadSystem(int vehicle)
    {
       
        if(vehicle != typeVehicle)
        {
            return;
        }
        byte curVersion = 0;
        LoadNewSystem();
        if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 0)
        {
            print("version 1");
            curVersion = OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[0].lvl;

            Destroy(currentModel);
            GameObject model = Instantiate(ChosePrefab(curVersion), rotator.position, rotator.rotation);
            model.transform.parent = rotator.transform;
            model.transform.localScale = new Vector3(1, 1, 1);
            currentModel = model;

            system = model.GetComponent<WeaponSystem>();
            partSys = system.fxAttack;
            line1 = system.line1;
            desPath = rotator.GetComponent<DestroyPath>();

            
        }
        else
        {
            print("version 2");
            curVersion = OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl;

            Destroy(currentModel);
            curVersion += 4;
            print(curVersion);
            GameObject model = Instantiate(ChosePrefab(curVersion), rotator.position, rotator.rotation);
            model.transform.parent = rotator.transform;
            model.transform.localScale = new Vector3(1, 1, 1);
            currentModel = model;

            system = model.GetComponent<WeaponSystem>();
            partSys = system.fxAttack;
            addCannon = system.scr;
            line1 = system.line1;
            desPath = rotator.GetComponent<DestroyPath>();
        }

        StartCoroutine(Imp());

    }
    /// <summary>
    /// Refreshes health through hpScr.NewHp and shows the upgrade particles for 0.7 s.
    /// </summary>
    public IEnumerator Imp()
    {
        hpScr.NewHp();
        fxUpgrade.Play();

        yield return tU;
        fxUpgrade.Stop();
    }
    /// <summary>
    /// Sets max and current health to hp and adds hpScr.lastHp when it is positive, e.g. hp 100 and
    /// lastHp 30 give 130. Shield follows the same rule with lastShield. It also links hpScr back
    /// to this tower and its vehicle type.
    /// </summary>
    private void LoadHp(float hp,float shield,float resShield)
    {
        hpScr.maxHp = hpScr.curHp = hp;
        if (hpScr.lastHp > 0)
        {
            hpScr.maxHp = hpScr.curHp = hpScr.curHp + hpScr.lastHp;
        }
        hpScr.maxShield = hpScr.curShield = shield;
        if (hpScr.lastShield > 0)
        {
            hpScr.maxShield = hpScr.curShield = hpScr.curShield + hpScr.lastShield;
        }
        hpScr.typeVehicle = typeVehicle;
        hpScr.restoreShield = resShield;
        hpScr.cannon = this;
        
    }
    private void LoadSkill(bool a, bool b, bool c)
    {
        skill1 = a;
        skill2 = b;
        skill3 = c;
    }
    /// <summary>
    /// Copies the stats of level lvl for the current typeVehicle from tech into this tower and
    /// returns that level's prefab. A typeVehicle outside 0 to 5 returns null. Mechanic data (spin,
    /// drop and explosion damage, skills) is read from lvlUpgradeForMech at the vehicle index, not
    /// at lvl.
    /// </summary>
    protected GameObject ChosePrefab(byte lvl)
    {
        GameObject model = null;
        lvlTower = lvl;
        switch (typeVehicle)
        {
            case 0:
                model = tech.veh01[lvl].prefab;
                typeDamage = tech.veh01[lvl].typeDamage;
                radius = tech.veh01[lvl].radius;
                radiusDamage = tech.veh01[lvl].radiusDamage;
                damage = tech.veh01[lvl].damage;
                fireRate = tech.veh01[lvl].fireRate;
                reloadRate = tech.veh01[lvl].reloadRate;
                
                maxShell = tech.veh01[lvl].maxShell;
                spin = tech.lvlUpgradeForMech[0].spin;
                mask= tech.veh01[lvl].mask;
                rt = reloadRate;
                numBar = 0;
                dropDamage = tech.lvlUpgradeForMech[0].dropDamage;
                damExpl = tech.lvlUpgradeForMech[0].damExpl;

                LoadHp(tech.veh01[lvl].maxHp, tech.veh01[lvl].maxShield, tech.veh01[lvl].restoreShield);
                LoadSkill(tech.lvlUpgradeForMech[0].skill1,false,false);
                costCurTower = tech.veh01[lvl].cost;
                break;
            case 1:
                model = tech.veh02[lvl].prefab;
                typeDamage = tech.veh02[lvl].typeDamage;
                radius = tech.veh02[lvl].radius;
                radiusDamage = tech.veh02[lvl].radiusDamage;
                damage = tech.veh02[lvl].damage;
                fireRate = tech.veh02[lvl].fireRate;
                reloadRate = tech.veh02[lvl].reloadRate;
                maxShell = tech.veh02[lvl].maxShell;
                spin = tech.lvlUpgradeForMech[1].spin;
                mask = tech.veh02[lvl].mask;
                rt = reloadRate;
                numBar = 0;
                dropDamage = tech.lvlUpgradeForMech[1].dropDamage;
                damExpl = tech.lvlUpgradeForMech[1].damExpl;
                LoadHp(tech.veh02[lvl].maxHp, tech.veh02[lvl].maxShield, tech.veh02[lvl].restoreShield);
                LoadSkill(tech.lvlUpgradeForMech[1].skill1, tech.lvlUpgradeForMech[1].skill2, tech.lvlUpgradeForMech[1].skill3);
                costCurTower = tech.veh02[lvl].cost;
                break;
            case 2:
                model = tech.veh03[lvl].prefab;
                typeDamage = tech.veh03[lvl].typeDamage;
                radius = tech.veh03[lvl].radius;
                radiusDamage = tech.veh03[lvl].radiusDamage;
                damage = tech.veh03[lvl].damage;
                fireRate = tech.veh03[lvl].fireRate;
                reloadRate = tech.veh03[lvl].reloadRate;
                maxShell = tech.veh03[lvl].maxShell;
                spin = tech.lvlUpgradeForMech[2].spin;
                mask = tech.veh03[lvl].mask;
                rt = reloadRate;
                numBar = 0;
                dropDamage = tech.lvlUpgradeForMech[2].dropDamage;
                damExpl = tech.lvlUpgradeForMech[2].damExpl;
                LoadHp(tech.veh03[lvl].maxHp, tech.veh03[lvl].maxShield, tech.veh03[lvl].restoreShield);
                LoadSkill(tech.lvlUpgradeForMech[2].skill1, tech.lvlUpgradeForMech[2].skill2, false);
                costCurTower = tech.veh03[lvl].cost;
                break;
			// Vehicle 3 sets no damage, damage type, radiusDamage or rate values; instead it loads
			// addHp, addShield and quResHp.
			case 3:
				model = tech.veh04[lvl].prefab;
				radius = tech.veh04[lvl].radius;
				spin = tech.lvlUpgradeForMech[3].spin;
				mask = tech.veh04[lvl].mask;
                numBar = 0;
                dropDamage = tech.lvlUpgradeForMech[3].dropDamage;
                rt = reloadRate;
                damExpl = tech.lvlUpgradeForMech[3].damExpl;

                LoadHp(tech.veh01[lvl].maxHp, tech.veh01[lvl].maxShield, tech.veh01[lvl].restoreShield);
                LoadSkill(tech.lvlUpgradeForMech[3].skill1, false, false);
                addHp = tech.veh04[lvl].addHp;
                addShield = tech.veh04[lvl].addShield;
                quResHp = tech.veh04[lvl].quResHp;
                costCurTower = tech.veh04[lvl].cost;
                break;
            case 4:
                model = tech.veh05[lvl].prefab;
                typeDamage = tech.veh05[lvl].typeDamage;
                radius = tech.veh05[lvl].radius;
                radiusDamage = tech.veh05[lvl].radiusDamage;
                damage = tech.veh05[lvl].damage;
                // For this vehicle, fr also starts equal to fireRate.
                fr = fireRate = tech.veh05[lvl].fireRate;
                reloadRate = tech.veh05[lvl].reloadRate;
                maxShell = tech.veh05[lvl].maxShell;
                spin = tech.lvlUpgradeForMech[4].spin;
                mask = tech.veh05[lvl].mask;
                numBar = 0;
                rt = reloadRate;
                dropDamage = tech.lvlUpgradeForMech[4].dropDamage;
                damExpl = tech.lvlUpgradeForMech[4].damExpl;
                LoadHp(tech.veh05[lvl].maxHp, tech.veh05[lvl].maxShield, tech.veh05[lvl].restoreShield);
                LoadSkill(tech.lvlUpgradeForMech[4].skill1, false, false);
                costCurTower = tech.veh05[lvl].cost;
                break;
            case 5:
                model = tech.veh06[lvl].prefab;
                typeDamage = tech.veh06[lvl].typeDamage;
                radius = tech.veh06[lvl].radius;
                radiusDamage = tech.veh06[lvl].radiusDamage;
                // Vehicle 5 gets a quarter of the table damage, e.g. 40 becomes 10.
                damage = tech.veh06[lvl].damage/4;
                fr = fireRate = tech.veh06[lvl].fireRate;
                reloadRate = tech.veh06[lvl].reloadRate;
                maxShell = tech.veh06[lvl].maxShell;
                spin = tech.lvlUpgradeForMech[5].spin;
                mask = tech.veh06[lvl].mask;
                numBar = 0;
                rt = reloadRate;
                dropDamage = tech.lvlUpgradeForMech[5].dropDamage;
                damExpl = tech.lvlUpgradeForMech[5].damExpl;

                LoadHp(tech.veh01[lvl].maxHp, tech.veh01[lvl].maxShield, tech.veh01[lvl].restoreShield);
                LoadSkill(tech.lvlUpgradeForMech[5].skill1, false, false);
                costCurTower = tech.veh06[lvl].cost;
                break;

        }
        // Spin is scaled by 100 and saved in lastSpin, so 1.5 from the table becomes 150.
        lastSpin = spin = spin * 100f;
        imgRadius.transform.GetChild(0).localScale = new Vector3(radius / 3.5f, radius / 3.5f, 0);
        // Resets the base that Check restores, so an upgrade made during a damage cut returns to
        // the new value.
        memDamage = damage;

        return model;
    }
    /// <summary>
    /// Hits each enemy within 7 units on maskDrop with dropDamage; ClickHex calls it when the tower
    /// lands. A value of zero or less skips the search.
    /// </summary>
    public void DropDamage()
    {
        if(dropDamage<=0)
        {
            return;
        }
        Collider[] obj = Physics.OverlapSphere(transform.position, 7f, maskDrop);
        foreach (Collider collider in obj)
        {
            EnemyScript enemy = collider.GetComponent<EnemyScript>();
            enemy.DropDamage(dropDamage);
        }
    }
    /// <summary>
    /// Deals damExpl as shellOF damage to enemies on the targeting mask within 7 units. Des runs it
    /// on destruction, and it is skipped when damExpl is zero or less.
    /// </summary>
    protected virtual void Explosion()
    {
        if (damExpl <= 0)
        {
            return;
        }

        Collider[] obj = Physics.OverlapSphere(transform.position, 7f, mask);
        foreach (Collider collider in obj)
        {
            EnemyScript enemy = collider.GetComponent<EnemyScript>();
            enemy.Damage(damExpl, TypeDamage.shellOF, true, null);
            print("dam expl");
        }
    }

	/// <summary>
	/// Tears the tower down: it advances the tutorial when the tutorial is unfinished and at step
	/// 9, reopens the hex for building, throws off the DestroyPath part, applies Explosion, then
	/// destroys the object.
	/// </summary>
	public virtual void Des()
	{

        if (PlayerPrefs.GetString("TutorialEnd") != "yes" && ManagerTut.instance.tutStep == 9)
        {
            ManagerTut.instance.NextTut();
        }

        transform.parent = hex.transform;
        LevelData.instance.hex[hex.num].scrHex.close = false;
        if(LevelData.instance.clickRightBtn)
        {
            LevelData.instance.ShowBuildHex();
        }
        FxManager.instance.Destroy(transform);
        desPath.Destroy();
        Explosion();
        AudioManager.instance.Play("Explosion");
        Destroy(gameObject);

	}
	/// <summary>
	/// A first click selects this tower and shows its radius in place of the previously shown one;
	/// a click on the already selected tower sells it. Clicks are ignored in right-button mode and
	/// until the tutorial has ended.
	/// </summary>
	public void UpAsButton()
    {
        if (LevelData.instance.clickRightBtn || PlayerPrefs.GetString("TutorialEnd") != "yes")
        {
            return;
        }
        if (LevelData.instance.showRadius != null) {
			LevelData.instance.showRadius.ShowRadius(false);
		}
		ShowRadius(true);

        if (LevelData.instance.scrFollof == this)
        {
            RemoveTower();
            return;
        }
        LevelData.instance.showRadius = this;
        LevelData.instance.scrFollof = this;
        LevelData.instance.btnTower = true;
        LevelData.instance.btnCancel.SetActive(true);
	}
    /// <summary>
    /// Refunds 20% of costCurTower truncated to int, so a cost of 99 returns 19 energy, then frees
    /// the hex and destroys the tower.
    /// </summary>
    protected virtual void RemoveTower()
    {
        SystemInLevel.instance.AddEnergy((int)(costCurTower * 0.2f));
        LevelData.instance.hex[hex.num].scrHex.close = false;
        AudioManager.instance.Play("Remove");
        LevelData.instance.btnTower = false;
        Destroy(gameObject); 
    }
    /// <summary>
    /// Starts a damage cut lasting at least 5 s and while 2 shots remain. Calling it again resets
    /// both counters instead of adding to them.
    /// </summary>
    public virtual void LessDamage()
    {
        bullCount = 2;
        dur = 5f;
        if(lessDamage)
        {
            lessDamage.Play();
        }
        
    }
    /// <summary>
    /// While bullCount or dur is positive, damage is half of memDamage, e.g. 40 becomes 20. Full
    /// damage returns, and the lessDamage effect stops, only once both have run out.
    /// </summary>
    protected virtual void Check()
    {
        if (bullCount > 0 || dur>0)
        {    
            dur -= Time.deltaTime;
            damage = memDamage *0.5f;
        }
        else
        {
            damage = memDamage;
            if (lessDamage)
            {
                lessDamage.Stop();
            }
        }
    }
	/// <summary>
	/// Editor view of the targeting radius in blue and deadRadius in yellow.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, radius);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, deadRadius);
    }

   

}
