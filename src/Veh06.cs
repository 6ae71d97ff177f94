/*
 * Drives a shock vehicle that hits every enemy in radius at once, each frame it has a target and
 * isn't reloading. With the second upgrade at level 0 it stuns and damages them; otherwise it
 * blocks their fire. The stun length is fixed in Start.
 */
using UnityEngine;

public class Veh06 : CannonType
{
    #region Start/Update
    /// <summary>
    /// The waits are built once and shared. Start swaps stun for the 3 or 4 second wait when
    /// lvlStop of entry 5 is 1 or 2; otherwise it stays at 2 seconds.
    /// </summary>
    WaitForSeconds stun = new WaitForSeconds(2);
    WaitForSeconds stun3 = new WaitForSeconds(3);
    WaitForSeconds stun4 = new WaitForSeconds(4);
    protected override void Start()
    {
        base.Start();

        if (OverallTechCannon.instance.lvlUpgradeForMech[5].lvlStop == 1)
            stun = stun3;
        if (OverallTechCannon.instance.lvlUpgradeForMech[5].lvlStop == 2)
            stun = stun4;

        camouflage = true;
    }

    protected override void Update()
    {
        base.Update(); // базовые функции
        Attack();      // обстрел

    }
    #endregion
    private void Attack()
    {
        // No cooldown is checked, so only target and isReload limit how often a pulse fires; each
        // pulse counts one shell.
        if (!target || isReload) return;

        if (OverallTechCannon.instance.vhUpgr[typeVehicle].upgrade[1].lvl == 0)
        {
            AudioManager.instance.Play("Shock");
            partSys[0].Play(); // эффект

            Collider[] col = Physics.OverlapSphere(transform.position, radius, mask);
            foreach (Collider c in col)
            {
                EnemyScript scr = c.GetComponent<EnemyScript>();
                scr.Stop(stun);
                scr.Damage(damage, typeDamage, true, this);
            }
        }
        else
        {
            AudioManager.instance.Play("Shock");
            partSys[0].Play(); // эффект
            Collider[] col = Physics.OverlapSphere(transform.position, radius, mask);
            foreach (Collider c in col)
            {
                EnemyScript scr = c.GetComponent<EnemyScript>();
                scr.BlockFire(stun);
            }
        }
        countShell++;
    }
}
