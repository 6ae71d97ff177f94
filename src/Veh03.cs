/*
 * Drives a single-barrel vehicle that locks one enemy with a clear line of sight and fires when
 * the rotator is aligned. UpdateTarget fills obj and sets target, enemy and haveAim, while
 * CheckRay and CheckDistance decide when a held target must be released. Each Update runs CheckHp
 * first to set curDamage, then Attack, which uses curDamage for every hit. With the second upgrade
 * taken, a shot also damages other enemies from the last scan that lie along the barrel.
 */
using UnityEngine;

public class Veh03 : CannonType
{
    Vector3 aim;
    /// <summary>
    /// Damage dealt this frame; CheckHp sets it before Attack reads it.
    /// </summary>
    private float curDamage;
    #region Start/Update
    protected override void Start()
    {
        base.Start();
        // The laser child is found by index 6, so the prefab's child order matters.
        laser = transform.GetChild(6);
    }

    protected override void Update()
    {
        base.Update(); // базовые функции
        CheckHp();     // проверка hp
        Attack();      // обстрел

    }
    #endregion
    #region Auto Aim
    Vector3 dirLaser;
    bool laserFree;
    bool targeting;
    protected override void UpdateTarget()
    {
        targeting = true;
        // массив противников в радиусе
        int i = 0;
        obj = Physics.OverlapSphere(transform.position, radius, mask);
        if (obj.Length == 0)
        {
            NullAim();
        }
        // After a pick, the next pass validates the held target and returns, so the first eligible
        // collider is effectively chosen.
        while (targeting && obj.Length > 0 && i < obj.Length) // ищем среди массива подходящий под цели
        {
            // если есть те цели и есть ссылка на скрипт с объектом
            if (haveAim && target && enemy)
            {
                // если объект может быть целью
                if (CheckDistance() || CheckRay(target) || enemy.live) // если наша цель больше не существует или вышла за радиус
                {
                    NullAim();
                }
                else
                {
                    targeting = false;
                }
                return;
            }
            else // если обхекта нет
            {
                // A collider is eligible when its live flag is clear and nothing on the obstacle
                // mask blocks the ray; scrTower is set on every pick.
                if (!obj[i].GetComponent<EnemyScript>().live && !CheckRay(obj[i].transform))
                {
                    target = obj[i].transform; // цель
                    laserFree = true;
                    haveAim = true;
                    enemy = target.GetComponent<EnemyScript>(); // получаем скрипт
                    enemy.scrTower = this;
                }
            }
            i++;
        }
    }

    private bool CheckDistance() // проверка
    {
        if (Vector3.Distance(target.position, transform.position) > radius) // если наша цель больше не существует или вышла за радиус
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Aims the laser at trg as a side effect and returns true when an obstacle lies within trg's
    /// distance.
    /// </summary>
    private bool CheckRay(Transform trg) // проверка луча
    {
        dirLaser = trg.transform.position - laser.position; // расчитываем ориентацию

        laser.rotation = Quaternion.LookRotation(dirLaser); // поворачиваем лазер
        Debug.DrawRay(transform.position, laser.forward * Vector3.Distance(trg.transform.position, laser.position));
        RaycastHit hit;
        if (Physics.Raycast(transform.position, laser.forward, out hit, Vector3.Distance(trg.transform.position, laser.position), obstacle))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    private void NullAim() // уничтожаем цель
    {
        haveAim = false;
        target = null;
        laserFree = false;
        enemy = null;
    }
    #endregion
    #region Combat ===================================================
    void Attack()
    {
        // cd bullet
        fr -= Time.deltaTime;

        // вращение
        if (target != null)
        {
            dir = target.position - rotator.position;
            lookRotate = Quaternion.LookRotation(dir);
            rot = Quaternion.RotateTowards(rotator.transform.rotation, lookRotate, Time.deltaTime * spin).eulerAngles;
            // Only the yaw is kept, turning at spin degrees per second.
            rotator.rotation = Quaternion.Euler(0f, rot.y, 0f);
        }

        //если есть цель        
        if (!target || isReload || !laserFree)
        {
            return;
        }

        // стрельба
        if (fr < 0f && Vector3.Angle(rotator.forward, dir) < angleFire)
        {
            // fr keeps falling while idle, so a newly held and aligned target is fired on at once.
            fr = fireRate;

            // Second upgrade at level 0 hits only the held enemy; any other level uses
            // ThroughAttack.
            if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 0)
            {
                partSys[0].Play(); // эффект пушки
                enemy.Damage(curDamage, typeDamage, true, this);
                AudioManager.instance.Cannon();
            }
            else
            {
                partSys[0].Play();
                AudioManager.instance.Cannon();
                ThroughAttack();
            }
            countShell++;
            bullCount--;
        }


    }
    private void ThroughAttack() // выстрел на двоих
    {
        foreach (Collider c in obj)
        {
            // Colliders from the last scan may have been destroyed since, and Unity's null check
            // skips them.
            if (c == null) continue;
            aim = c.transform.position - rotator.position;
            // The cone is 2 degrees wider than angleFire, so enemies just off the firing line are
            // hit as well.
            if (Vector3.Angle(aim, rotator.forward) < angleFire + 2f)
            {
                c.GetComponent<EnemyScript>().Damage(curDamage, typeDamage, true, this);
            }
        }
    }
    /// <summary>
    /// Изменения параметров при заполняемости hp
    /// </summary>
    void CheckHp()
    {
        if (skill1)
        {
            // With skill1, damage doubles at or below 20% of max hp: with maxHp 100, curHp 20
            // gives double damage and curHp 21 gives normal damage.
            if (hpScr.curHp <= hpScr.maxHp * 0.2)
            {
                curDamage = damage * 2f;

            }
            else
            {
                curDamage = damage;
            }
        }
        else
        {
            curDamage = damage;
        }
    }
    /// <summary>
    /// Попадание(покраска и позиция цели)
    /// </summary>
    private void Impact()
    {
        // Needs a held target, since the impact effect is moved there before it plays.
        impact.transform.position = target.transform.position; // позиция эффекта попадания

        impact.Play();
    }

    #endregion
}
