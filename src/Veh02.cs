/*
 * Runs a vehicle whose attack lives in a separate WeaponSystem component: this class picks the
 * enemy and pushes settings into that system, which does the firing. Data copies damage, mask,
 * rate, range and owner into the system, and LoadSystem reruns it after swapping in a new system
 * prefab. UpdateTarget writes system.enemy and system.dangerAim, while memDangerAim remembers the
 * chosen enemy so it can be released once it leaves range. Update adds a lift request for the
 * system after the drop, and Check scales the system's damage.
 */
using UnityEngine;

public class Veh02 : CannonType
{
    private EnemyScript memDangerAim; // враг который поразил таёрет 
    private float dist;
    #region Start/Update
    protected override void Start()
    {
        base.Start();
        Data();
        camouflage = true;
    }


    /// <summary>
    /// перепись в системе
    /// </summary>
    private void Data()
    {
        // The system keeps its own values, so later changes to these fields don't reach it until
        // Data runs again.
        system.typeDamage = typeDamage;
        system.mask = mask;
        system.damage = damage;
        system.cannon = this;
        system.fireRate = fireRate;
        system.house = transform;
        system.typeVeh = typeVehicle;
        system.range = radius;
    }
    #endregion
    #region Auto Aim
    protected override void UpdateTarget()
    {
        // массив противников в радиусе
        obj = Physics.OverlapSphere(transform.position, radius, mask);

        system.house = transform;

        if (obj.Length == 0)
        {
            // An empty scan clears the system's enemy and its danger mode at once.
            target = null;
            system.enemy = null;
            system.dangerAim = false;
        }
        for (int i = 0; i < obj.Length; i++)
        {
            // чистка если враг оторван от объекта
            // проверка дистанции
            if (target && Vector3.Distance(target.position, transform.position) > radius)
            {
                target = null;
                isAim = false;
                enemy = null;
            }

            // чистка если враг погиб
            if (obj[i].GetComponent<EnemyScript>().live)
            {
                // A collider whose live flag is set clears the base target only if the held enemy
                // has that flag too.
                if (enemy && enemy.live)
                {
                    target = null;
                    isAim = false;
                    enemy = null;
                }
            }
            else // если живой
            {
                // если враг который поразил таёрет
                if (obj[i].GetComponent<EnemyScript>().dangerAim && !system.dangerAim && skill1)
                {
                    // With skill1, the first enemy carrying dangerAim switches the system into
                    // danger mode and takes priority over ordinary picks.
                    system.dangerAim = true; // режим опасности
                    system.enemy = obj[i].transform.GetComponent<EnemyScript>();
                    memDangerAim = system.enemy;
                }
                else if (!system.dangerAim && i >= obj.Length - 1 && !system.enemy) // поиск  обычной цели
                {
                    // An ordinary pick happens only at the last collider and only when the system
                    // has no enemy, so an existing choice is kept.
                    print("me aim");
                    system.enemy = obj[i].transform.GetComponent<EnemyScript>();
                    system.dangerAim = false;
                    memDangerAim = system.enemy;
                }

                // поиск врага с самым низким hp
                if (!system.dangerAim && skill3)
                {
                    print("less hp target" + obj[i].transform.GetComponent<EnemyScript>().curHp);
                    // With skill3 and no danger mode, any enemy at 2 hp or less replaces the
                    // choice; if there are several, the last one in the array wins.
                    if (obj[i].transform.GetComponent<EnemyScript>().curHp <= 2)
                    {
                        system.enemy = obj[i].transform.GetComponent<EnemyScript>(); // получаем скрипт
                        memDangerAim = system.enemy;
                        print("new aim");
                    }
                }
            }
        }

        // если нет цели фолс режим опасности
        if (memDangerAim == null)
        {
            // No remembered enemy means nothing to fire at, so the system's choice is cleared.
            system.dangerAim = false;
            system.enemy = null;
        }
        else
        {
            dist = Vector3.Distance(memDangerAim.transform.position, transform.position);
            if (dist > radius)
            {
                // An enemy out of range is forgotten here. The system itself is cleared on the
                // next scan, unless the loop picks a new enemy first.
                memDangerAim = null;
            }
        }
    }


    protected override void Update()
    {
        base.Update(); // базовые фукции
        ActiveCopter();
    }
    #endregion
    #region load

    /// <summary>
    /// Задать систему
    /// </summary>
    public override void LoadSystem(int vehicle)
    {
        // Only the vehicle type being upgraded reloads its system.
        if (vehicle != typeVehicle) return;
        byte lvl = 0;
        LoadNewSystem(); // почистить
        // With the second upgrade at level 0, the prefab is chosen by the first upgrade's level.
        // Otherwise it is the second level plus 4, so level 2 maps to prefab 6.
        if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 0)
        {
            print("version 1");
            lvl = OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[0].lvl;
            Destroy(currentModel);
            // The new system spawns at the old system's position and rotation, is parented to the
            // rotator and gets unit local scale.
            GameObject syst = Instantiate(ChosePrefab(lvl), system.transform.position, system.transform.rotation);
            syst.transform.parent = rotator;
            syst.transform.localScale = new Vector3(1f, 1f, 1f);
            currentModel = syst;
            system = syst.GetComponent<WeaponSystem>();

            partSys = system.fxAttack;
            line1 = system.line1;
            desPath = rotator.GetComponent<DestroyPath>();
        }
        else
        {

            print("version 2");
            lvl = OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl;
            Destroy(currentModel);
            lvl += 4;
            print(lvl);
            GameObject sys = Instantiate(ChosePrefab(lvl), system.transform.position, system.transform.rotation);
            sys.transform.parent = rotator;
            sys.transform.localScale = new Vector3(1f, 1f, 1f);
            currentModel = sys;
            system = sys.GetComponent<WeaponSystem>();

            partSys = system.fxAttack;

            // Only this variant passes an AddCannon reference into addCannon.
            addCannon = system.scr;
            line1 = system.line1;
            desPath = rotator.GetComponent<DestroyPath>();
        }
        // Settings are pushed again because the fresh system instance holds only its prefab
        // values.
        Data();
        StartCoroutine(Imp());
    }
    #endregion
    #region Active
    void ActiveCopter()
    {
        if (dropDone)
        {
            // After landing, the system is asked to rise until its local height reaches 4.5.
            if (system.transform.localPosition.y < 4.5)
            {
                system.up = true;
            }
        }
    }

    protected override void Check()
    {
        // While bullCount is above zero or the dur timer is running, the system deals half of
        // memDamage (10 becomes 5). Otherwise full damage returns and the lessDamage effect stops.
        if (bullCount > 0 || dur > 0)
        {
            dur -= Time.deltaTime;
            system.damage = memDamage * 0.5f;
        }
        else
        {
            system.damage = memDamage;
            if (lessDamage)
            {
                lessDamage.Stop();
            }
        }

    }
    #endregion
}
