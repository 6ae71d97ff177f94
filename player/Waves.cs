using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The enemies' side of a level: the enemy kinds as prefabs, each mission's spawners with their
/// lanes and wave counts, the control points, EnemyManager's three ways and the waypoint graph.
/// </summary>
public static class Waves
{
    /// <summary>Level 1 is the tutorial's level: six waves, so its battles run through their steps.</summary>
    public static int WaveCount(int number) => number == 1 ? 6 : 3;

    public struct Kind
    {
        public string name;
        public Type type, spawner;
        public float hp, damage, fireRate, radius, speed;
        public int energy;
        public TypeDamage damageType;
    }

    static Kind K(string name, Type type, Type spawner, float hp, float damage, float fireRate, float radius, float speed, int energy, TypeDamage damageType) =>
        new Kind { name = name, type = type, spawner = spawner, hp = hp, damage = damage, fireRate = fireRate, radius = radius, speed = speed, energy = energy, damageType = damageType };

    public static readonly Kind[] Kinds =
    {
        K("Roach", typeof(Roach), typeof(SpawnRoach), 20f, 2f, 1f, 6f, 3f, 5, TypeDamage.acid),
        K("RoachTut", typeof(RoachTut), typeof(SpawnRoach), 10f, 1f, 1f, 6f, 3f, 5, TypeDamage.acid),
        K("Bane", typeof(Bane), typeof(SpawnBane), 15f, 15f, 1f, 4f, 4f, 8, TypeDamage.acid),
        K("Larva", typeof(Larva), typeof(CreateEnemy), 10f, 5f, 1f, 3f, 4f, 3, TypeDamage.acid),
        K("Impuls", typeof(Impuls), typeof(CreateEnemy), 30f, 0f, 3f, 7f, 2.5f, 10, TypeDamage.bullet),
        K("Brain", typeof(Brain), typeof(CreateEnemy), 40f, 0f, 4f, 6f, 2.5f, 12, TypeDamage.bullet),
        K("Dragon", typeof(Dragon), typeof(CreateEnemy), 50f, 0.2f, 2f, 8f, 2f, 15, TypeDamage.laser),
        K("Bul", typeof(Bul), typeof(CreateEnemy), 60f, 6f, 2f, 9f, 2f, 15, TypeDamage.shellOF),
        K("Zerg", typeof(Zerg), typeof(ZergSpawn), 25f, 3f, 0.8f, 6f, 3.5f, 6, TypeDamage.acid)
    };

    /// <summary>The two enemy kinds of each level: level 1 is the tutorial's, the others cycle through every kind.</summary>
    static readonly string[][] Pairs =
    {
        new[] { "Roach", "Larva" }, new[] { "Roach", "Impuls" }, new[] { "Zerg", "Brain" }, new[] { "Roach", "Dragon" },
        new[] { "Zerg", "Bul" }, new[] { "Bane", "Larva" }, new[] { "Impuls", "Dragon" }, new[] { "Brain", "Bul" }
    };

    public static string[] LevelKinds(int number) => number == 1 ? new[] { "RoachTut", "Bane" } : Pairs[(number - 2) % Pairs.Length];

    /// <summary>
    /// An enemy: 0 the body's Animator, 1 the hp canvas with its bar at 1/0/0, 2 the shot effect, the
    /// last child the aiming helper; a collider on the enemy layer tagged Enemy, with Point player 0.
    /// </summary>
    public static GameObject Enemy(string name) => UnityEngine.StandIn.Engine.BuildAsset(() =>
    {
        Kind k = Kinds.First(x => x.name == name);
        GameObject go = Build.Go(name);
        go.layer = Level.EnemyLayer;
        go.tag = "Enemy";
        EnemyScript e = (EnemyScript)go.AddComponent(k.type);
        go.AddComponent<SphereCollider>().radius = 0.8f;
        go.AddComponent<Point>().player = 0;
        Build.Go("Body", go.transform).AddComponent<Animator>();
        Build.Img("Fill", Build.Ui("Hp", Build.Ui("Canvas", go.transform).transform).transform);
        e.fxShoot = Build.Go("Shoot", go.transform).AddComponent<ParticleSystem>();
        if (e is Dragon dragon)
        {
            dragon.ray = Build.Go("Ray", go.transform).AddComponent<LineRenderer>();
            dragon.fxHp = Build.Go("FxHp", go.transform).AddComponent<ParticleSystem>();
            dragon.restoreHp = true;
        }
        if (e is Bul bul) bul.impact = Build.Go("Impact", go.transform).AddComponent<ParticleSystem>();
        if (e is Larva larva) larva.acidLarva = true;
        if (e is Bul) e.visibleAngle = 60f;
        Build.Go("Aim", go.transform).transform.localPosition = new Vector3(0f, 0.5f, 0f);
        e.maxHp = k.hp;
        e.damage = k.damage;
        e.fireRate = k.fireRate;
        e.radiusBlast = k.radius;
        e.speed = k.speed;
        e.energy = k.energy;
        e.typeDamage = k.damageType;
        e.nameSound = name;
        e.mask = LayerMask.Of(e is Brain ? Level.EnemyLayer : Level.TowerLayer);
        e.obstacle = LayerMask.Of(Level.ObstacleLayer);
        e.fxDamage = Prefabs.Effect(name + "Hit");
        e.fxDes = Prefabs.Effect(name + "Death");
        e.posDes = 0.5f;
        return go;
    });

    /// <summary>A path of three lanes from the far end to the base; a lane's child 0 is its spawn point.</summary>
    public static Transform Path(string name, Transform parent, float[] lanes)
    {
        Transform path = Build.Go(name, parent).transform;
        for (int l = 0; l < lanes.Length; l++)
        {
            Transform lane = Build.Go("Lane" + l, path).transform;
            float[] z = { 45f, 25f, 5f, -15f, -35f };
            for (int w = 0; w < z.Length; w++) Build.Go("Wp" + w, lane).transform.position = new Vector3(lanes[l], 0f, z[w]);
        }
        return path;
    }

    /// <summary>A mission's two spawners: the level's first kind from wave 1, its second from wave 2.</summary>
    public static void Spawners(int number, Transform mission, int missionIndex)
    {
        Transform path = Path("Path", mission, new[] { -3f, 0f, 3f });
        string[] kinds = LevelKinds(number);
        int extra = (number - 1) / 5;
        int[][] counts = number == 1
            ? new[] { new[] { 3, 3, 3, 3, 3, 3 }, new[] { 0, 1, 1, 1, 1, 1 } }
            : new[] { new[] { 3 + extra, 4 + extra, 5 + extra }, new[] { 0, 2 + extra, 3 + extra } };
        for (int s = 0; s < 2; s++)
        {
            Kind k = Kinds.First(x => x.name == kinds[s]);
            GameObject go = Build.Go("Spawner" + s + kinds[s], mission);
            CreateEnemy spawner = (CreateEnemy)go.AddComponent(k.spawner);
            spawner.prefab = Enemy(kinds[s]);
            spawner.wayList = new CreateEnemy.WayList { way = new[] { path } };
            spawner.countInWave = counts[s];
            spawner.pack = new Pack { pack1 = 2, pack2 = 3, pack3 = 2, pack4 = 3 };
            spawner.costCall = (byte)s;
            spawner.countForChangeWay = 3;
            spawner.sprite = new Sprite(kinds[s]);
        }
    }

    /// <summary>A control point: 0..2 its white, green and red effects, 5 the animator that pops on a capture.</summary>
    public static void ControlPoint(int i, Transform parent)
    {
        GameObject go = Build.Go("Point" + i, parent);
        go.transform.position = new Vector3(new[] { 0f, -6f, 6f }[i], 0f, new[] { 10f, -5f, -20f }[i]);
        PointScore point = go.AddComponent<PointScore>();
        point.radius = 5f;
        point.mask = LayerMask.Of(Level.TowerLayer, Level.EnemyLayer);
        point.psWhite = Build.Go("White", go.transform).AddComponent<ParticleSystem>();
        point.psGreen = Build.Go("Green", go.transform).AddComponent<ParticleSystem>();
        point.psRed = Build.Go("Red", go.transform).AddComponent<ParticleSystem>();
        Build.Go("Ring", go.transform);
        Build.Go("Flag", go.transform);
        Build.Go("Up", go.transform).AddComponent<Animator>();
    }

    /// <summary>EnemyManager on its three ways (a way's child 0 is its spawn point), two kinds a wave, and its button.</summary>
    public static void Manager(int number, Transform hud)
    {
        GameObject go = Build.Go("EnemyManager");
        Transform ways = Path("Ways", go.transform, new[] { -6f, 0f, 6f });
        EnemyManager manager = go.AddComponent<EnemyManager>();
        manager.way = Enumerable.Range(0, 3).Select(i => ways.GetChild(i).gameObject).ToArray();
        string[] kinds = LevelKinds(number);
        manager.wave = new[]
        {
            new EnemyManager.Wave
            {
                enemy = kinds.Select((kind, i) => new EnemyManager.Enemy
                {
                    title = kind, prefabEnemy = Enemy(kind), quantityEnemy = 4, beginCreate = 2, spawn = (byte)i,
                    pack = 2, tInPackTime = 0.5f, nextPackTime = 6f, pack02 = 3, pack03 = 4,
                    countEnemiesForNextPack01 = 2, countEnemiesForNextPack02 = 3, canIncreasePack = true, done = i == 0
                }).ToArray()
            }
        };
        Build.Btn("BtnEnemyWave", hud).Click(manager, "BtnCallWave");
    }

    /// <summary>WPManager over PanelHex's hexes (their children are the waypoints), neighbours linked both ways, and a FollowPath reading its graph.</summary>
    public static void WaypointGraph(Transform panelHex)
    {
        GameObject go = Build.Go("WPManager");
        WPManager manager = go.AddComponent<WPManager>();
        int count = panelHex.Cast<Transform>().Sum(hex => hex.childCount);
        manager.waypoints = new GameObject[count];
        var links = new List<Link>();
        for (int i = 0; i + 2 < panelHex.childCount; i++)
            links.Add(new Link { node1 = panelHex.GetChild(i).GetChild(1).gameObject, node2 = panelHex.GetChild(i + 2).GetChild(1).gameObject, dir = Link.direction.BI });
        for (int i = 0; i + 1 < panelHex.childCount; i += 2)
            links.Add(new Link { node1 = panelHex.GetChild(i).GetChild(1).gameObject, node2 = panelHex.GetChild(i + 1).GetChild(1).gameObject, dir = Link.direction.UNI });
        manager.links = links.ToArray();
        FollowPath walker = Build.Go("Walker").AddComponent<FollowPath>();
        walker.wpManager = go;
        walker.hexBorn = 1;
        walker.canGo = true;
    }
}
