/*
 * Runs one pooled enemy that walks a chain of waypoints, looks for towers in range once per
 * second, shoots the tower it keeps, takes typed damage, and goes back to the pool when it dies or
 * passes its last waypoint. Awake caches child objects; Start reads the route and starts the
 * repeating scan. Each frame Update moves the enemy, applies burn damage and calls Attack when a
 * target is held. RadiusSigh sets target, player, haveAim and laserFree, and Attack reads them.
 * PoolEnemies assigns wayPoint and calls Go before reuse, and it calls NullData after a return.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyScript : MonoBehaviour {

	/// <summary>
	/// Resistance divisors read by ReturnDamage: incoming damage of the matching type is divided by
	/// the value, so 2 halves it.
	/// </summary>
	public byte damBull = 1;
	public byte damOF = 1;
	public byte damBB = 1;
	public byte damFlame = 1;
	public byte damLaser = 1;

	public int energy = 5;

	public float speed = 3f;
	/// <summary>
	/// Distance at which Move treats the current waypoint as reached and moves on to the next one.
	/// </summary>
	public float accuracy = 1.2f;
	public float spin = 5f;
	public string nameSound;

	/// <summary>
	/// radiusBlast is the tower search radius in RadiusSigh and CheckDistance, and the radius drawn
	/// by the gizmo.
	/// </summary>
	[Header("Move")]
	public float radiusBlast;

	public float maxHp;
	public float curHp;

	public float damage;

	protected Image imgHp;
	GameObject folderHp;

	Transform[] points;
	public GameObject wayPoint;
	/// <summary>
	/// Index into points of the waypoint the enemy is heading for.
	/// </summary>
	int curWp;

	Vector3 lookTarget;
	Vector3 dir;

	/// <summary>
	/// Set once curWp passes the final waypoint; the next Move call then returns the enemy to the
	/// pool.
	/// </summary>
	bool lastPoint;

	protected Transform target;
	protected Transform lastTarget;

	float curSpeed;

    Animator anim;

    protected bool stop;

    private WaitForSeconds wait = new WaitForSeconds(1f);

	[Space]
	public ParticleSystem fxShoot;
	public GameObject fxDamage;
	public GameObject fxDes;
	public float posDes;

	public float fireRate;
	public float reloadRate;
	public float visibleAngle = 180f;

	public byte maxBull;

	protected byte curBull;
	protected float ft;
	protected float rt;

	protected TowersHp player;

	[HideInInspector]
	public CannonType scrTower;

	public TypeDamage typeDamage;

	/// <summary>
	/// Above 1 this adds a flat 20% to each hit in Damage, which then caps it at 3.
	/// </summary>
	public byte amountTower;

	[HideInInspector]
	public int num, spawn;

	protected Transform parent;

	protected bool block;
	 public LayerMask mask;
    protected Collider[] obj;

    protected Vector3 dirLaser;
    protected Vector3 dirPylon;
    protected float anglePylon;
    protected Transform laser;
    public LayerMask obstacle;

    public Color colGreen, colOrange, colRed;
    protected Transform canvImgHp;
    protected Camera camera;

    /// <summary>
    /// live becomes true once the last leg starts, which stops Attack from running.
    /// </summary>
    public bool laserFree, haveAim, live, targeting;

    public bool dangerAim;

    public bool isFire;

    public bool addEnergy;

    private void Awake()
    {
        // The last child is the aiming pivot that CheckRay turns toward a tower.
        laser = transform.GetChild(transform.childCount - 1);
       
		// Child 1 is the HP canvas; the bar's parent folder stays hidden until the first hit.
		imgHp = transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>();
        imgHp.fillAmount = maxHp;

		folderHp = imgHp.transform.parent.gameObject;
		folderHp.SetActive(false);
        canvImgHp = transform.GetChild(1).transform;
        camera = FindObjectOfType<Camera>();
    }

    // Use this for initialization
    protected virtual void Start () {

        curHp = maxHp;

		parent = GameObject.Find("LevelParent").transform;

        anim = transform.GetChild(0).GetComponent<Animator>();

        // The scan runs once per second, not every frame.
        InvokeRepeating("RadiusSigh", 0f, 1f);

        points = new Transform[wayPoint.transform.childCount];
		for (int i = 0; i < wayPoint.transform.childCount; i++)
		{
			points[i] = wayPoint.transform.GetChild(i);
		}

		curSpeed = speed;
    }

	// Update is called once per frame
	protected virtual void Update()
    {
        canvImgHp.transform.rotation = camera.transform.rotation;
        Move();
        Fire();

        // Fires only while a target is held, no BlockFire is active and the enemy has not reached
        // its final leg.
        if(target && laserFree && !block && !live)
        {
            Attack();
        }     
    }

    /// <summary>
    /// Called by the pool after a return to reset the enemy for reuse. Resetting ft to fireRate
    /// makes the first shot wait a full interval, and clearing addEnergy lets the next death grant
    /// energy again.
    /// </summary>
    public void NullData()
    {
        curHp = maxHp;
        imgHp.fillAmount = maxHp;
        curSpeed = speed;

        wayPoint = null;

        imgHp.color = ColorHP();

        curWp = 0;
        block = false;
        amountTower = 0;
        lastPoint = false;
        live = false;
        ft = fireRate;
        isFire = false;

        addEnergy = false;
    }

	/// <summary>
	/// wayPoint must already be set, as CallObject does, because the points array is rebuilt from
	/// its children.
	/// </summary>
	public void Go()
	{
        points = new Transform[wayPoint.transform.childCount];
        for (int i = 0; i < wayPoint.transform.childCount; i++)
        {
            points[i] = wayPoint.transform.GetChild(i);
        }

		folderHp.SetActive(false);
	}

    protected void Move()
    {
        if(lastPoint)
        {
            PoolEnemies.instance.ReturnToPool(num, spawn);
            return;
        }

        // Costs one life, once, as the enemy starts toward the final waypoint. With 5 points, this
        // fires when curWp becomes 4, and reaching point 4 makes curWp 5, which sets lastPoint.
        if(curWp == points.Length - 1 && !live)
        {
            SystemInLevel.instance.MinusLive();
            live = true;
        }

        // Uses the enemy's own height so it only turns about the vertical axis.
        lookTarget = new Vector3(points[curWp].transform.position.x, transform.position.y, points[curWp].transform.position.z);
        dir = lookTarget - transform.position;

        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * spin);

        if(dir.magnitude < accuracy)
        {
            curWp++;

            if(curWp >= points.Length)
            {
                lastPoint = true;
            }
        }

        // Moves along local forward, so the route is followed by turning toward each point.
        transform.Translate(0f, 0f, Time.deltaTime * curSpeed);
    }

	/// <summary>
	/// Each call clears block when its own wait ends, so overlapping calls end at the earliest
	/// finish.
	/// </summary>
	public virtual void BlockFire(WaitForSeconds step)
	{
		block = true;
		StartCoroutine(Block(step));
	}

	IEnumerator Block(WaitForSeconds step)
	{
        print("block fire");
		yield return step;
		block = false;
        print("cancel block fire");
	}

    /// <summary>
    /// A held target is kept while it stays within radiusBlast and unblocked, and is dropped
    /// otherwise. With no target, colliders are scanned in order. Once one is picked, the next loop
    /// pass checks it and returns, so the first visible uncamouflaged tower is kept. Every collider
    /// on mask must carry CannonType.
    /// </summary>
    protected virtual void RadiusSigh()
    {
        targeting = true;
        int i = 0;
        obj = Physics.OverlapSphere(transform.position, radiusBlast, mask);

        if(obj.Length == 0)
        {
            NullAim();
        }

        while (targeting && obj.Length > 0 && i < obj.Length)
        {
            if (haveAim && target && player)
            {
                // CheckDistance is tested first; CheckRay runs only if the tower is still in
                // range.
                if (CheckDistance() || CheckRay(target))
                {
                    NullAim();
                }
                else
                {
                    targeting = false;
                }

                return;
            }
            else if (!CheckRay(obj[i].transform) && !obj[i].GetComponent<CannonType>().camouflage)
            {
                target = obj[i].transform;
                laserFree = true;
                haveAim = true;

                player = target.GetComponent<TowersHp>();
            }

            i++;
        }
    }

    private bool CheckDistance()
    {
        if (Vector3.Distance(target.position, transform.position) > radiusBlast)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Turns the pivot toward trg and casts from the enemy's position over the pivot-to-target
    /// distance against obstacle layers. True means something blocks the line.
    /// </summary>
    private bool CheckRay(Transform trg)
    {
        dirLaser = trg.transform.position - laser.position;
        laser.rotation = Quaternion.LookRotation(dirLaser);

        Debug.DrawRay(transform.position, laser.forward * Vector3.Distance(trg.transform.position, laser.position));

        RaycastHit hit;
        if(Physics.Raycast(transform.position, laser.forward, out hit, Vector3.Distance(trg.transform.position, laser.position), obstacle))
        {
            return true;
        }  
        else
        {
            return false;
        }
    }

    private void NullAim()
    {
        haveAim = false;
        target = null;
        player = null;
        laserFree = false;
    }

    /// <summary>
    /// ft counts down only while Attack runs. A shot fires when ft reaches zero and the tower lies
    /// within visibleAngle of forward. After IncreaseDamage, damage 4 becomes 5 for five shots.
    /// </summary>
    protected virtual void Attack()
    {
        ft -= Time.deltaTime;

        if(!player)
        {
            return;
        }

        Vector3 dir = player.transform.position - transform.position;

        if (ft > 0 || Vector3.Angle(dir, transform.forward) > visibleAngle)
        {
            fxShoot.Stop();
            return;
        }

        ft = fireRate;

        if(shot > 0)
        {
            shot--;
            curDam = damage + damage * 0.25f;
        }
        else
        {
            curDam = damage;
        }

        player.Damage(curDam, typeDamage);
       
        fxShoot.Play();

        AudioManager.instance.Play(nameSound);
    }

    private void Rotate()
    {
        if (!target)
        {
            return;
        }

        lookTarget = new Vector3(target.position.x, transform.position.y, target.position.z);
        dir = lookTarget - transform.position;

        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 200);
    }

    protected byte shot;
    protected float curDam;

    public void IncreaseDamage()
    {
        shot = 5;
    }

	/// <summary>
	/// Stores ct so Des can clear that tower's aim. Example: dam 10, amountTower 2, bullet with
	/// damBull 2 gives 12 / 2 = 6.
	/// </summary>
	public void Damage(float dam, TypeDamage type, bool needFx, CannonType ct)
    {
		scrTower = ct;

		if(amountTower > 1)
		{
			dam = dam + (dam * 0.2f);

			if(amountTower > 3)
			{
				amountTower = 3;
			}
		}

		curHp -= ReturnDamage(dam, type);
		imgHp.color = ColorHP();
		imgHp.fillAmount = curHp / maxHp;

        // Des returns the enemy to the pool, and the effect and bar below still run in the same
        // call.
        if(curHp <= 0 && gameObject)
        {
            Des();
        }

		if(needFx)
		{
			GameObject w = Instantiate(fxDamage, transform.position, Quaternion.Euler(90, 0, 0));
			w.transform.parent = transform;
			Destroy(w, 1.5f);
		}

		folderHp.SetActive(true);
    }

	/// <summary>
	/// Hits every EnemyScript within radiusDam on mask, this one included if its collider matches,
	/// and credits scrTower.
	/// </summary>
	public virtual void DamageArea(float dam, float radiusDam, LayerMask mask, TypeDamage type)
	{
		Collider[] objs = Physics.OverlapSphere(transform.position, radiusDam, mask);
		for (int i = 0; i < objs.Length; i++)
		{
			EnemyScript e = objs[i].GetComponent<EnemyScript>();
            e.Damage(dam, type, true, scrTower);
			
		}
	}

	/// <summary>
	/// Drop damage is not reduced, and any type without a case passes through unchanged.
	/// </summary>
	float ReturnDamage(float dam, TypeDamage type)
	{
		float d = dam;

		switch(type)
		{
			case TypeDamage.bullet:
				d = (dam / damBull); 
				break;

			case TypeDamage.shellOF:
				d = (dam / damOF);
				break;

			case TypeDamage.shellBB:
				d = (dam / damBB);
				break;

			case TypeDamage.flame:
				d = (dam / damFlame);
				break;

			case TypeDamage.laser:
				d = (dam / damLaser);
				break;

			case TypeDamage.drop:
				d = (dam / 1);
				break;

		}

		return d;
	}

	/// <summary>
	/// Skips resistances, the amountTower bonus and the hit effect.
	/// </summary>
	public void DropDamage(float dam)
	{
		print(dam + " damage drop");

		curHp -= dam;
		imgHp.color = ColorHP();
		imgHp.fillAmount = curHp / maxHp;

		if (curHp <= 0 && gameObject)
		{
			Des();
		}

		folderHp.SetActive(true);
	}

    /// <summary>
    /// Parents the death effect under LevelParent so it survives the enemy's deactivation. Energy
    /// is granted once per life.
    /// </summary>
    protected virtual void Des()
    {
		if(scrTower != null)
			scrTower.ClearAim();

		Vector3 pd = new Vector3(transform.position.x, transform.position.y + posDes, transform.position.z);
        GameObject g = Instantiate(fxDes, pd, Quaternion.Euler(90, 0, 0));
		g.transform.parent = parent;
		Destroy(g, 1.5f);

        if(!addEnergy)
        {
            addEnergy = true;
            SystemInLevel.instance.AddEnergy(energy);
        }
		 
		AudioManager.instance.Play("Des");

        PoolEnemies.instance.ReturnToPool(num, spawn);
    }

	/// <summary>
	/// Colours come from OverallTechCannon, not from this class's colour fields. With maxHp 100, a
	/// curHp of 50 gives orange.
	/// </summary>
	protected Color ColorHP()
	{
		Color curCol = OverallTechCannon.instance.colGreen;

		if (curHp > maxHp * 0.7f)
		{
			curCol = OverallTechCannon.instance.colGreen;
		}

		else if (curHp < maxHp * 0.7f && curHp > maxHp * 0.3f)
		{
			curCol = OverallTechCannon.instance.colOrange;
		}

		else if (curHp < maxHp * 0.3f)
		{
			curCol = OverallTechCannon.instance.colRed;
		}

		return curCol;
	}

	/// <summary>
	/// Halves speed for the wait; with overlapping calls, the first one to finish restores full
	/// speed.
	/// </summary>
	public void Stop(WaitForSeconds wait)
	{
		curSpeed = speed / 2f;
		StartCoroutine(StopMove(wait));
	}


	IEnumerator StopMove(WaitForSeconds wait)
	{
		yield return wait;
		curSpeed = speed;

	}

    /// <summary>
    /// Deals shellOF damage to each hit enemy, then sets it burning so its Fire applies flame
    /// damage of dam every second until NullData clears isFire.
    /// </summary>
    public virtual void DamageAreaFire(float dam, float radiusDam, LayerMask mask)
    {
        damFire = dam;
        Collider[] objs = Physics.OverlapSphere(transform.position, radiusDam, mask);
        for (int i = 0; i < objs.Length; i++)
        {
            EnemyScript e = objs[i].GetComponent<EnemyScript>();
            e.Damage(dam, TypeDamage.shellOF, true, scrTower);

            e.isFire = true;
            e.damFire = dam;
        }
    }

    protected float damFire;

    protected float fireTime;

    protected void Fire()
    {
        fireTime -= Time.deltaTime;

        if (fireTime > 0 || !isFire)
        {
            return;
        }

        print("fire");

        // Burn ticks once per second, and the damage effect shows on each tick.
        fireTime = 1;

        Damage(damFire, TypeDamage.flame, true, scrTower);


    }

    void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, radiusBlast);
	}
}
