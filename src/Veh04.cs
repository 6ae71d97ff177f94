/*
 * Runs a support vehicle that never targets enemies: it sweeps its rotator and raises the hp and
 * shield of towers in range. Assist runs from Start every half second. It adds towers on the mask
 * layer to mem and gives each the bonus once through Add, then takes the bonus back from towers
 * that moved out of range. Minus strips the bonus from every tracked tower before teardown, before
 * a system reload and on tower removal, so no bonus is left behind. Explosion heals nearby towers
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;


public class Veh04 : CannonType
{
    Collider[] towersInZone;
    /// <summary>
    /// Towers currently holding this vehicle's bonus; being in this list is what stops a tower from
    /// getting the bonus twice.
    /// </summary>
    private List<Collider> mem = new List<Collider>();
    Collider col;
    float dis;
    public LayerMask himself;
    /// <summary>
    /// Sweep direction; true turns toward higher yaw.
    /// </summary>
    bool left;
    #region Start
    protected override void Start()
    {
        base.Start();
        // Assist runs every 0.5 seconds starting at once, separate from Update.
        InvokeRepeating("Assist", 0f, 0.5f);
        col = GetComponent<Collider>();
        camouflage = true;
    }
    #endregion
    #region Update
    protected override void Update()
    {
        // base.Update isn't called here, so only the sweep runs each frame after landing.
        if (!dropDone) return;

        // Direction flips below 5 and above 355 degrees. Starting at 0, the rotator turns up past
        // 355, then back down under 5, sweeping about 350 degrees.
        if (rotator.transform.localEulerAngles.y < 5)
        {
            left = true;
        }
        else if (rotator.transform.localEulerAngles.y > 355)
        {
            left = false;
        }

        if (left)
        {
            rotator.transform.Rotate(Vector3.up * spin * Time.deltaTime);
        }
        else
        {
            rotator.transform.Rotate(-Vector3.up * spin * Time.deltaTime);
        }
    }
    #endregion
    /// <summary>
    /// Left empty, so this vehicle never picks a target.
    /// </summary>
    protected override void UpdateTarget()
    {


    }
    /// <summary>
    /// помощь башням (hp)
    /// </summary>
    private void Assist()
    {
        if (!dropDone) return;

        // массив объектов в радиусе от mech.
        towersInZone = Physics.OverlapSphere(transform.position, radius, mask);


        // массив если башн вшел в радиус
        for (int i = 0; i < towersInZone.Length; i++)
        {
            // A tower gets the bonus only when first seen, so repeated scans don't stack it.
            if (!mem.Contains(towersInZone[i]))
            {
                mem.Add(towersInZone[i]);
                Add(towersInZone[i]);
            }
        }


        //  проверка вышли башни из мех радиуса
        for (int i = 0; i < mem.Count; i++)
        {
            // A destroyed tower is dropped from the list with nothing to undo.
            if (mem[i] == null)
            {
                mem.Remove(mem[i]);
            }
            else
            {
                dis = Vector3.Distance(transform.position, mem[i].transform.position);
                // Release uses radius plus 1, so a tower at the edge isn't given and then stripped
                // the bonus on alternate scans.
                if (dis > radius + 1f)
                {
                    TowersHp t = mem[i].GetComponent<TowersHp>();

                    if (addHp > 0)
                    {
                        t.maxHp -= addHp;
                        t.curHp -= addHp;
                        t.lastHp -= addHp;
                        t.activeAssist.Stop();
                    }
                    if (addShield > 0)
                    {
                        t.maxShield -= addShield;
                        t.curShield -= addShield;
                        t.lastShield -= addShield;
                        t.activeAssist.Stop();
                    }
                    // mask 0 removes the setting that Add may have given the tower.
                    t.mask = 0;
                    mem.Remove(mem[i]);
                }
            }
        }

    }

    private void Add(Collider c)
    {
        TowersHp t = c.GetComponent<TowersHp>();

        // Max, current and last values rise by the same amount, and Minus takes back exactly that
        // amount.
        if (addHp > 0)
        {
            t.maxHp += addHp;
            t.curHp += addHp;
            t.lastHp += addHp;
            t.activeAssist.Play();
        }
        if (addShield > 0)
        {
            t.maxShield += addShield;
            t.curShield += addShield;
            t.lastShield += addShield;
            t.activeAssist.Play();
        }

        // The second upgrade's level 1 or 2 is copied into the tower's mask; any other level
        // leaves the mask unchanged.
        if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 1)
            t.mask = 1;
        else if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 2)
            t.mask = 2;
        else return;
    }

    /// <summary>
    /// Subtracts the bonus from every tracked tower but keeps the list. Callers clear it if needed.
    /// A tower destroyed since the last scan has nothing to give back and is skipped.
    /// </summary>
    private void Minus()
    {
        for (int i = 0; i < mem.Count; i++)
        {
            if (mem[i] == null) continue;
            TowersHp t = mem[i].GetComponent<TowersHp>();

            if (addHp > 0)
            {
                t.maxHp -= addHp;
                t.curHp -= addHp;
                t.lastHp -= addHp;
                t.activeAssist.Stop();
            }
            if (addShield > 0)
            {

                t.maxShield -= addShield;
                t.curShield -= addShield;
                t.lastShield -= addShield;
                t.activeAssist.Stop();
            }
            t.mask = 0;
        }
    }
    /// <summary>
    /// Уничтожение
    /// </summary>
    public override void Des()
    {
        // Bonuses are taken back before the base teardown so towers don't keep them.
        Minus();
        base.Des();
    }

    /// <summary>
    /// чистка перед магией
    /// </summary>
    protected override void LoadNewSystem()
    {
        // Clearing after Minus lets the next Assist scan reapply the bonus with the new system's
        // values.
        Minus();
        mem.Clear();
    }
    /// <summary>
    /// в радиус взрыва попадают все сих hp 
    /// </summary>
    protected override void Explosion()
    {
        // Without explosion damage nothing happens. Otherwise every TowersHp within 7 units, on
        // any layer, gains half its max hp, capped at max: max 100 and cur 70 ends at 100.
        if (damExpl <= 0) return;


        Collider[] col = Physics.OverlapSphere(transform.position, 7f);
        foreach (Collider c in col)
        {
            TowersHp h = c.GetComponent<TowersHp>();
            if (h)
            {
                h.curHp += h.maxHp * 0.5f;
                if (h.curHp > h.maxHp) h.curHp = h.maxHp;
            }
        }
    }

    /// <summary>
    /// в случае уничтожении башни раньше mech
    /// </summary>
    protected override void RemoveTower()
    {
        // Bonuses are returned before the base removal runs.
        Minus();
        base.RemoveTower();
    }
}
