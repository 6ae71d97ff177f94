/*
 * Drives a turret vehicle that picks one enemy in range with a clear line of sight, turns its
 * rotator toward it and fires in one of three modes chosen from the shared upgrade levels.
 * UpdateTarget fills obj with an OverlapSphere and keeps target, enemy and haveAim up to date.
 * Attack runs from Update every frame and reads those same fields plus obj to aim and shoot.
 * CheckRay both tests for obstacles and turns the laser child toward the tested point, and NullAim
 * undoes the per-target bookkeeping that UpdateTarget sets up.
 */
using UnityEngine;

public class Veh01 : CannonType
{
    float pt;
    /// <summary>
    /// Set after an idle reset of the cooldown so that reset happens only once; cleared while the
    /// beam fires.
    /// </summary>
    bool rd;
    /// <summary>
    /// Last target that received scrTower and the skill1 counter, so picking the same target again
    /// doesn't count it twice.
    /// </summary>
    private Transform mem;
    /// <summary>
    /// Countdown between beam damage ticks, reset to 0.2 seconds after each tick.
    /// </summary>
    private float dt = 0.2f;
    #region Start/Update
    protected override void Start()
    {
        base.Start();
        // The laser is found by child index 6, so the prefab's child order must keep it there.
        laser = transform.GetChild(6);
    }

    protected override void Update()
    {
        base.Update(); // базовые функции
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
        // Once a target is held, the next pass only validates it and returns. So the first
        // eligible collider is picked and checked on the following iteration; if it was the last
        // collider, it stays unchecked until the next call.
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
                // Dropping a target returns without searching, so a replacement is found on the
                // next UpdateTarget call.
                return;
            }
            else // если обхекта нет
            {
                // A collider qualifies when its live flag is clear and no obstacle lies between it
                // and the laser.
                if (!obj[i].GetComponent<EnemyScript>().live && !CheckRay(obj[i].transform))
                {
                    target = obj[i].transform; // цель

                    laserFree = true;
                    haveAim = true;
                    // Only a changed target registers this tower on the enemy and, with skill1,
                    // raises its amountTower count.
                    if (mem != target)
                    {
                        enemy = target.GetComponent<EnemyScript>(); // получаем скрипт

                        enemy.scrTower = this;
                        if (skill1)
                            enemy.amountTower++;
                        mem = target;
                    }
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Returns true when the held target is farther than radius, which makes UpdateTarget drop it.
    /// </summary>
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
    private bool CheckRay(Transform trg) // проверка луча
    {
        // Turns the laser toward trg as a side effect, then returns true when the obstacle mask is
        // hit before trg's distance.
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
        // With skill1, the count raised when the target was taken is given back before the
        // reference is cleared.
        if (enemy && skill1)
            enemy.amountTower--;
        haveAim = false;
        target = null;
        laserFree = false;
        enemy = null;
        mem = null;
    }
    #endregion
    #region Combat ===================================================
    void Attack()
    {
        // The cooldown only counts down to zero here; the beam branch drives it below zero itself.
        if (fr > 0) fr -= Time.deltaTime;

        // автовозврат аплинка, в положение покоя по истичению времени если target пуст
        if (fr < 0 && obj.Length == 0 && !rd)
        {
            // With nothing in range and fr below zero after a cut-short beam, one shell is counted
            // and the cooldown restarted; rd keeps this from repeating each frame.
            countShell++;
            rd = true;
            fr = fireRate;
        }

        // вращение
        if (target != null)
        {
            dir = target.position - rotator.position;
            lookRotate = Quaternion.LookRotation(dir);
            rot = Quaternion.RotateTowards(rotator.transform.rotation, lookRotate, Time.deltaTime * spin).eulerAngles;
            // Only the yaw is kept, so the rotator turns on the horizontal plane at spin degrees
            // per second.
            rotator.rotation = Quaternion.Euler(0f, rot.y, 0f);
        }

        //если есть цель        
        if (isReload || !target || !laserFree)
        {
            PartSys();
            return;
        }

        // стрельба
        if (fr <= 0f && Vector3.Angle(dir, rotator.forward) < angleFire && enemy)
        {
            // Second upgrade at level 0 with the first above 2 gives the beam; with the first
            // below 3 it gives the machine gun; any other combination gives the shotgun.
            if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 0 && OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[0].lvl > 2) // laser
            {
                // While the beam fires, fr keeps falling below zero and the beam ends at -2. So a
                // beam lasts about two seconds and, with dt at 0.2, deals damage about ten times.
                fr -= Time.deltaTime;
                partSys[0].Play(); // эффект лазера
                dt -= Time.deltaTime;
                rd = false;
                if (dt < 0)
                {
                    dt = 0.2f;
                    enemy.Damage(damage, typeDamage, true, this);
                    AudioManager.instance.Volcano();
                }
                if (fr < -2f)
                {
                    partSys[0].Stop(); countShell++; bullCount--;
                    fr = fireRate; isRotating = false; pt = 0.52f;
                }
            }
            // пулемёт
            else if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 0 && OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[0].lvl < 3)
            {
                AudioManager.instance.MgSound();
                enemy.Damage(damage, typeDamage, true, this);

                partSys[0].Play(); // эффект выстрела из дула

                countShell++;
                bullCount--;
                fr = fireRate;

            }
            else
            {
                fr = fireRate;
                partSys[0].Play();
                AudioManager.instance.Play("Shotgun");
                // The shotgun damages every enemy in the cone, not only the held target.
                Shotgun();

                countShell++;
                bullCount--;
            }
        }
        else
        {
            PartSys();
        }
    }
    public override void Des()
    {
        Destroy(partSys[0].gameObject);
        base.Des();
    }


    /// <summary>
    /// Шотган
    /// </summary>
    private void Shotgun()
    {
        // массив противников в радиусе
        Collider[] col = Physics.OverlapSphere(rotator.transform.position, radius, mask);

        // The cone is measured from the rotator's forward, so anything within radius and within
        // visibleAngle degrees is hit, with no line-of-sight test.
        foreach (Collider c in col)
        {
            dirPylon = c.transform.position - rotator.position;

            anglePylon = Vector3.Angle(dirPylon, rotator.forward);

            if (anglePylon < visibleAngle)
            {
                c.GetComponent<EnemyScript>().Damage(damage, typeDamage, true, this);
            }
        }
    }
    #endregion
}
