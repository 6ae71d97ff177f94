/*
 * Fills the per-level stat tables of an OverallTechCannon from parallel arrays, each indexed by
 * vehicle 0..5 and, for the two-level tables, by level 0..6. Fill first builds the 6×7 grid of
 * weapon models, then builds seven records per vehicle type. Next come eight LvlUpgrade records,
 * each paired with a Research card line. Then it generates the in-battle upgrade buttons, with
 * sprites and texts built from UpgradeNames and UpgradeCost, and finally sets three colours.
 * Level.Create calls Fill right after adding the component, before any Start runs.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The level's balance data on OverallTechCannon, in arrays: the six vehicles' tables of seven
/// levels (0..3 the first weapon's levels, 5..6 the second weapon's, 4 unused), the research caps and
/// call times per vehicle, and the upgrades bought in battle with their energy costs.
/// </summary>
public static class Balance
{
    /// <summary>
    /// Every per-vehicle array here holds six entries in the order of VehicleNames, and Fill
    /// indexes them directly by vehicle number, so a new vehicle needs an entry in each one.
    /// </summary>
    public static readonly string[] VehicleNames = { "MG", "Copter", "Cannon", "Assist", "Artillery", "Shock" };
    public static readonly float[] Cost = { 100f, 150f, 200f, 120f, 250f, 180f };
    public static readonly float[] TimeCall = { 1f, 2f, 3f, 2f, 3f, 2f };
    /// <summary>
    /// Spin and TimeCall reach only LvlUpgrade records 0..5; records 6 and 7 get 0 for both.
    /// </summary>
    public static readonly float[] Spin = { 3f, 2f, 1.5f, 0.5f, 1.5f, 1f };

    // per vehicle, per level 0..6
    public static readonly float[][] Radius =
    {
        new[] { 8f, 9f, 10f, 10f, 10f, 9f, 10f },
        new[] { 10f, 11f, 12f, 12f, 12f, 12f, 13f },
        new[] { 9f, 10f, 11f, 11f, 11f, 11f, 12f },
        new[] { 8f, 9f, 10f, 10f, 10f, 10f, 11f },
        new[] { 14f, 15f, 16f, 16f, 16f, 16f, 17f },
        new[] { 6f, 7f, 8f, 8f, 8f, 7f, 8f }
    };
    /// <summary>
    /// Each row is one vehicle across levels 0..6; for example, vehicle 2 at level 6 deals 20. Fill
    /// never reads row 3, because LaserTank takes no damage field.
    /// </summary>
    public static readonly float[][] Damage =
    {
        new[] { 2f, 3f, 4f, 1f, 1f, 2f, 3f },
        new[] { 2f, 3f, 4f, 4f, 4f, 5f, 6f },
        new[] { 10f, 14f, 18f, 18f, 18f, 16f, 20f },
        new[] { 0f, 0f, 0f, 0f, 0f, 0f, 0f },
        new[] { 8f, 10f, 12f, 12f, 12f, 6f, 8f },
        new[] { 4f, 6f, 8f, 8f, 8f, 0f, 0f }
    };
    /// <summary>
    /// FireRate, MaxShell, ReloadRate and MaxHp hold one value per vehicle, which is copied
    /// unchanged into all seven levels.
    /// </summary>
    public static readonly float[] FireRate = { 0.3f, 0.5f, 2f, 1f, 3f, 1f };
    public static readonly float[] MaxShell = { 10f, 20f, 5f, 1f, 3f, 30f };
    public static readonly float[] ReloadRate = { 2f, 2f, 3f, 1f, 4f, 2f };
    /// <summary>
    /// Only index 4 is read, as Art's radiusDamage.
    /// </summary>
    public static readonly float[] RadiusDamage = { 0f, 0f, 0f, 0f, 3f, 0f };
    public static readonly float[] MaxHp = { 100f, 80f, 200f, 80f, 90f, 100f };
    /// <summary>
    /// These two arrays are read only through Type, and Type is never called for vehicle 3.
    /// </summary>
    public static readonly TypeDamage[] FirstWeapon = { TypeDamage.bullet, TypeDamage.bullet, TypeDamage.shellBB, TypeDamage.bullet, TypeDamage.shellOF, TypeDamage.laser };
    public static readonly TypeDamage[] SecondWeapon = { TypeDamage.bullet, TypeDamage.bullet, TypeDamage.shellBB, TypeDamage.bullet, TypeDamage.flame, TypeDamage.laser };

    /// <summary>Energy costs of the upgrades bought in battle: weapon 1, weapon 2, shield, armour.</summary>
    public static readonly int[][] UpgradeCost = { new[] { 100, 150, 200, 250 }, new[] { 200, 250 }, new[] { 80, 120, 160 }, new[] { 80, 120 } };
    /// <summary>
    /// Index u pairs with UpgradeCost[u]. The "Strength" entry of vhUpgr uses only u = 0 and 1.
    /// </summary>
    public static readonly string[] UpgradeNames = { "Weapon", "Second weapon", "Shield", "Acid armour" };

    /// <summary>
    /// Type picks the weapon kind for a vehicle at a level. Levels 5 and 6 use SecondWeapon.
    /// Otherwise, vehicle 0 at level 3 is a laser, and everything else uses FirstWeapon. Examples:
    /// Type(4, 5) gives flame, Type(4, 2) gives shellOF, Type(0, 3) gives laser, Type(0, 4) gives
    /// bullet.
    /// </summary>
    static TypeDamage Type(int vehicle, int level) => level >= 5 ? SecondWeapon[vehicle] : level == 3 && vehicle == 0 ? TypeDamage.laser : FirstWeapon[vehicle];

    public static void Fill(OverallTechCannon tech)
    {
        LayerMask enemies = LayerMask.Of(Level.EnemyLayer);
        LayerMask towers = LayerMask.Of(Level.TowerLayer);
        // models[v][l] is fetched once for all 42 vehicle and level pairs, so each record below
        // takes the model at the same level index as its stats.
        GameObject[][] models = Enumerable.Range(0, 6).Select(v => Enumerable.Range(0, 7).Select(l => Prefabs.Weapon(v, l)).ToArray()).ToArray();
        // veh01, veh02, veh05 and veh06 get a shield of 20 restored at 1. veh03 gets 40 restored
        // at 2. All of them except veh04 target the enemy layer.
        tech.veh01 = Enumerable.Range(0, 7).Select(l => new ApcLight { name = VehicleNames[0], radius = Radius[0][l], cost = Cost[0], mask = enemies, typeDamage = Type(0, l), prefab = models[0][l], damage = Damage[0][l], fireRate = FireRate[0], reloadRate = ReloadRate[0], maxShell = MaxShell[0], maxHp = MaxHp[0], maxShield = 20f, restoreShield = 1f }).ToArray();
        tech.veh02 = Enumerable.Range(0, 7).Select(l => new ApcHeavy { name = VehicleNames[1], radius = Radius[1][l], cost = Cost[1], mask = enemies, typeDamage = Type(1, l), prefab = models[1][l], damage = Damage[1][l], fireRate = FireRate[1], reloadRate = ReloadRate[1], maxShell = MaxShell[1], maxHp = MaxHp[1], maxShield = 20f, restoreShield = 1f }).ToArray();
        tech.veh03 = Enumerable.Range(0, 7).Select(l => new AssaultTank { name = VehicleNames[2], radius = Radius[2][l], cost = Cost[2], mask = enemies, typeDamage = Type(2, l), prefab = models[2][l], damage = Damage[2][l], fireRate = FireRate[2], reloadRate = ReloadRate[2], maxShell = MaxShell[2], maxHp = MaxHp[2], maxShield = 40f, restoreShield = 2f }).ToArray();
        // LaserTank targets the tower layer and has no weapon fields. Its addHp grows by 5 per
        // level: level 0 gives 20 and level 6 gives 50.
        tech.veh04 = Enumerable.Range(0, 7).Select(l => new LaserTank { name = VehicleNames[3], radius = Radius[3][l], cost = Cost[3], mask = towers, prefab = models[3][l], maxHp = MaxHp[3], maxShield = 20f, addHp = 20f + 5f * l, addShield = 10f, quResHp = 1f }).ToArray();
        tech.veh05 = Enumerable.Range(0, 7).Select(l => new Art { name = VehicleNames[4], radius = Radius[4][l], cost = Cost[4], mask = enemies, typeDamage = Type(4, l), prefab = models[4][l], damage = Damage[4][l], radiusDamage = RadiusDamage[4], fireRate = FireRate[4], reloadRate = ReloadRate[4], maxShell = MaxShell[4], maxHp = MaxHp[4], maxShield = 20f, restoreShield = 1f }).ToArray();
        tech.veh06 = Enumerable.Range(0, 7).Select(l => new Spider { name = VehicleNames[5], radius = Radius[5][l], cost = Cost[5], mask = enemies, typeDamage = Type(5, l), prefab = models[5][l], damage = Damage[5][l], fireRate = FireRate[5], reloadRate = ReloadRate[5], maxShell = MaxShell[5], maxHp = MaxHp[5], maxShield = 20f, restoreShield = 1f }).ToArray();

        // cards[v] is read for v = 0..7, so Research.Prefabs and Research.SetTitles must each
        // provide at least eight entries.
        Line[][] cards = Research.Prefabs();
        // All eight records start with weapon1, weapon2, shield and armor at 1 and dropDamage at
        // 10.
        tech.lvlUpgradeForMech = Enumerable.Range(0, 8).Select(v => new LvlUpgrade
        {
            name = Research.SetTitles[v], weapon1 = 1, weapon2 = 1, shield = 1, armor = 1,
            timeCall = v < 6 ? TimeCall[v] : 0f, spin = v < 6 ? Spin[v] : 0f, dropDamage = 10f, line = cards[v]
        }).ToArray();

        // Entries 0..5 are the vehicles, each with all four upgrades. Entry 6, "Strength", gets
        // only the first two. For vehicle 2 the info text reads "Cannon: costs 200 energy". Each
        // button gets one sprite and one description per cost level, so "Shield" gets three of
        // each, named Shield1..Shield3.
        tech.vhUpgr = Enumerable.Range(0, 7).Select(v => new OverallTechCannon.VehicleUpgrade
        {
            name = v < 6 ? VehicleNames[v] : "Strength",
            info = v < 6 ? VehicleNames[v] + ": costs " + Cost[v] + " energy" : "The base's strength",
            sprite = new Sprite(v < 6 ? VehicleNames[v] : "Strength"),
            upgrade = Enumerable.Range(0, v < 6 ? 4 : 2).Select(u => new OverallTechCannon.BtnUpgrade
            {
                name = UpgradeNames[u], cost = UpgradeCost[u],
                sprite = UpgradeCost[u].Select((_, l) => new Sprite(UpgradeNames[u] + (l + 1))).ToArray(),
                description = UpgradeCost[u].Select((c, l) => UpgradeNames[u] + " level " + (l + 1) + " for " + c + " energy").ToArray()
            }).ToArray()
        }).ToArray();

        // These three colours are set at the end of Fill and do not depend on any table above.
        tech.colGreen = Build.Rgb(0.2f, 0.8f, 0.2f);
        tech.colOrange = Build.Rgb(1f, 0.6f, 0.1f);
        tech.colRed = Build.Rgb(0.9f, 0.2f, 0.2f);
    }
}
