/*
 * Drives an artillery vehicle that turns toward the target and fires delayed shells that damage an
 * area. Attack counts the cooldown down and, once aligned, starts one of two Dam coroutines chosen
 * by the second upgrade's level. Each coroutine waits 0.3 seconds, places the impact effect on the
 * enemy, calls its area damage and stops the effect 1.5 seconds later.
 */
using UnityEngine;

public class Veh05 : CannonType
{
    byte quFire;
    #region Start/Update
    protected override void Start()
    {
        base.Start();
        // Read once at start from entry 4 of the shared upgrade table.
        quFire = OverallTechCannon.instance.lvlUpgradeForMech[4].quFire;
    }

    protected override void Update()
    {
        base.Update(); // базовые функции
        Attack();      // обстрел

    }
    #endregion
    private void Attack()
    {
        // cd bullet
        fr -= Time.deltaTime;

        // вращение
        if (target != null)
        {
            dir = target.position - rotator.position;
            lookRotate = Quaternion.LookRotation(dir);
            rot = Quaternion.RotateTowards(rotator.transform.rotation, lookRotate, Time.deltaTime * spin).eulerAngles;
            rotator.rotation = Quaternion.Euler(0f, rot.y, 0f);
        }

        //если есть цель        
        if (isReload || !target)
        {
            return;
        }

        // стрельба
        if (fr < 0f && Vector3.Angle(dir, rotator.forward) < angleFire)
        {
            fr = fireRate;

            // Second upgrade at level 0 uses the typed area damage; any other level uses the fire
            // variant.
            if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 0)
            {
                partSys[0].Play(); // эффект выстрела из дула
                AudioManager.instance.Play("Art");
                StartCoroutine(Dam());
            }
            else
            {
                AudioManager.instance.Play("Art");
                partSys[0].Play();
                // The float argument only selects the overload; its value is never read.
                StartCoroutine(Dam(0)); // bottle fire
            }
            bullCount--;
            countShell++;
        }
        else
        {
            PartSys();
        }
    }


    System.Collections.IEnumerator Dam()
    {
        yield return new WaitForSeconds(0.3f);


        if (Vector3.Angle(dir, rotator.forward) > angleFire) yield return null;

        // The enemy is checked again after the delay because it may have been destroyed in the
        // meantime.
        if (enemy)
        {
            impact.transform.position = enemy.transform.position; // позиция эффекта попадания
            impact.Play();

            enemy.DamageArea(damage, radiusDamage, mask, typeDamage);

            AudioManager.instance.Play("Imp");
        }
        yield return new WaitForSeconds(1.5f);

        impact.Stop();
    }

    System.Collections.IEnumerator Dam(float d)
    {
        yield return new WaitForSeconds(0.3f);

        if (Vector3.Angle(dir, rotator.forward) > angleFire || !enemy) yield return null;

        if (enemy)
        {
            impact.transform.position = enemy.transform.position; // позиция эффекта попадания
            impact.Play();

            enemy.DamageAreaFire(damage, radiusDamage, mask);

            AudioManager.instance.Play("Imp");
        }

        yield return new WaitForSeconds(1.5f);

        impact.Stop();
    }
}
