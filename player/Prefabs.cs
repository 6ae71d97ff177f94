using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// The level's prefabs, built as assets: vehicles Veh01..Veh06 and their weapon models, blueprints,
/// the enemy kinds, effects, and the Resources the scripts load by name.
/// </summary>
public static class Prefabs
{
    static readonly Type[] VehicleTypes = { typeof(Veh01), typeof(Veh02), typeof(Veh03), typeof(Veh04), typeof(Veh05), typeof(Veh06) };

    static GameObject Asset(Func<GameObject> build) => Engine.BuildAsset(build);

    /// <summary>A blank effect: an object with a stopped particle system.</summary>
    public static GameObject Effect(string name) => Asset(() =>
    {
        GameObject go = Build.Go(name);
        go.AddComponent<ParticleSystem>();
        return go;
    });

    public static void RegisterResources()
    {
        Resources.Register("PlaneGround", Asset(() =>
        {
            GameObject ground = Build.Go("ground");
            ground.layer = Level.GroundLayer;
            ground.AddComponent<BoxCollider>().size = new Vector3(10f, 0.02f, 10f);
            return ground;
        }));
        foreach (string name in new[] { "impactBul", "smallHp", "middleHp", "bigHp", "boostLaser" }) Resources.Register(name, Effect(name));
    }

    static ParticleSystem Particles(string name, Transform parent) => Build.Go(name, parent).AddComponent<ParticleSystem>();

    /// <summary>
    /// A vehicle: 0 hp and shield bars (0/0/0, 0/1/0), 1 the rotator with DestroyPath, Rigidbody and
    /// a placeholder model, 2 the radius animator, 3 the upgrade effect, 4 the assist effect, 5 the drop
    /// particles, 6 the probe, 7 the impact, 8 the weakened effect; a collider on the tower layer with Point player 1.
    /// </summary>
    static GameObject Vehicle(int type) => Asset(() =>
    {
        GameObject go = Build.Go("Veh0" + (type + 1));
        go.layer = Level.TowerLayer;
        CannonType cannon = (CannonType)go.AddComponent(VehicleTypes[type]);
        TowersHp hp = go.AddComponent<TowersHp>();
        go.AddComponent<SphereCollider>().radius = 1.5f;
        go.AddComponent<Point>().player = 1;
        cannon.anim1 = go.AddComponent<Animator>();
        go.AddComponent<Button>().Click(cannon, "UpAsButton");
        Transform canvas = Build.Ui("Canvas", go.transform).transform;
        Build.Img("Fill", Build.Ui("Hp", canvas).transform);
        Build.Img("Fill", Build.Ui("Shield", canvas).transform);
        GameObject rotator = Build.Go("Rotator", go.transform);
        rotator.AddComponent<DestroyPath>();
        rotator.AddComponent<Rigidbody>().useGravity = false;
        Build.Go("Model", rotator.transform);
        cannon.rotator = rotator.transform;
        cannon.imgRadius = Build.Go("Radius", go.transform).AddComponent<Animator>();
        Build.Go("Circle", cannon.imgRadius.transform);
        cannon.fxUpgrade = Particles("FxUpgrade", go.transform);
        hp.activeAssist = Particles("FxAssist", go.transform);
        Particles("Drop", go.transform);
        Build.Go("Probe", go.transform).transform.localPosition = new Vector3(0f, 1f, 0f);
        cannon.impact = Particles("Impact", go.transform);
        cannon.lessDamage = Particles("LessDamage", go.transform);
        cannon.obstacle = LayerMask.Of(Level.ObstacleLayer);
        cannon.maskDrop = LayerMask.Of(Level.EnemyLayer);
        if (cannon is Veh04 assist) assist.himself = LayerMask.Of(Level.TowerLayer);
        hp.damageType = new Damage { damBull = 1, damOF = 1, damBB = 1, damFlame = 1, damLaser = 1, damAcid = 1 };
        return go;
    });

    public static GameObject[] Vehicles() => Enumerable.Range(0, 6).Select(Vehicle).ToArray();

    public static GameObject[] Blueprints() => Enumerable.Range(0, 6).Select(i => Asset(() =>
    {
        GameObject go = Build.Go("Blueprint0" + (i + 1));
        go.AddComponent<BlueprintModel>();
        return go;
    })).ToArray();

    static readonly string[][] WeaponNames =
    {
        new[] { "Mg1", "Mg2", "Mg3", "Laser", "Unused", "Shotgun1", "Shotgun2" },
        new[] { "Drone1", "Drone2", "Drone3", "Drone4", "Unused", "Gunship1", "Gunship2" },
        new[] { "Cannon1", "Cannon2", "Cannon3", "Cannon4", "Unused", "Railgun1", "Railgun2" },
        new[] { "Dish1", "Dish2", "Dish3", "Dish4", "Unused", "Shield1", "Shield2" },
        new[] { "Mortar1", "Mortar2", "Mortar3", "Mortar4", "Unused", "Napalm1", "Napalm2" },
        new[] { "Coil1", "Coil2", "Coil3", "Coil4", "Unused", "Jammer1", "Jammer2" }
    };

    /// <summary>A weapon model: WeaponSystem (a Copter for the second vehicle) with its muzzle effect and line.</summary>
    public static GameObject Weapon(int vehicle, int level) => Asset(() =>
    {
        GameObject go = Build.Go(WeaponNames[vehicle][level]);
        WeaponSystem system = vehicle == 1 ? go.AddComponent<Copter>() : go.AddComponent<WeaponSystem>();
        system.fxAttack = new[] { Particles("Muzzle", go.transform) };
        system.line1 = Build.Go("Line", go.transform).AddComponent<LineRenderer>();
        system.anim = go.AddComponent<Animator>();
        system.aim = Build.Go("Aim", go.transform).transform;
        if (system is Copter copter) copter.copter = new Copter.Cop { spin = 120f };
        return go;
    });
}
