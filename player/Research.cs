using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Upgrade = CartUpgrade.Upgrade;

/// <summary>
/// The research cards: sets "0".."8" of four lines (mech, damage, hp, other), each card with its
/// price, research time and the upgrade it gives. The menu holds them as templates under an inactive
/// object (so a card's cost can open the buy-coins window); the level's OverallTechCannon holds the
/// same cards as prefabs, whose SetCart applies each finished research.
/// </summary>
public static class Research
{
    public static readonly string[] SetTitles = { "MG", "Copter", "Cannon", "Assist", "Artillery", "Shock", "Boosts", "Strength", "Base" };

    public struct Card
    {
        public string name, title, des;
        public int cost;
        public float minut, hour, day;
        public Upgrade upgrade;
    }

    static Card C(string name, string title, int cost, float minut, float hour, float day, Upgrade upgrade) =>
        new Card { name = name, title = title, des = title, cost = cost, minut = minut, hour = hour, day = day, upgrade = upgrade };

    /// <summary>The four lines of a vehicle set; the MG set's first mech and armour cards are the tutorial's.</summary>
    static Card[][] Vehicle(int set)
    {
        string p = "v" + set;
        return new[]
        {
            new[]
            {
                C(set == 0 ? "mech1Tut" : p + "mech1", "Weapon level 2", 500, 5, 0, 0, new Upgrade { weapon1Lvl = 1 }),
                C(p + "mech2", "Weapon level 3", 1500, 30, 0, 0, new Upgrade { weapon1Lvl = 1 }),
                C(p + "mech3", "Second weapon", 3000, 0, 2, 0, new Upgrade { weapon2Lvl = 1 }),
                C(p + "mech4", "Second weapon level 2", 6000, 0, 0, 1, new Upgrade { weapon2Lvl = 1 })
            },
            new[]
            {
                C(p + "dam1", "Damage +10%", 400, 10, 0, 0, new Upgrade { damage = 0.1f }),
                C(p + "dam2", "Damage +15%", 1200, 0, 1, 0, new Upgrade { damage = 0.15f }),
                C(p + "dam3", "Range +10%", 2500, 0, 3, 0, new Upgrade { radius = 0.1f })
            },
            new[]
            {
                C(set == 0 ? "1armor1Tut" : p + "armor1", "Acid armour", 600, 10, 0, 0, new Upgrade { armorLvl = 1 }),
                C(p + "hp1", "Health +20%", 1500, 0, 1, 0, new Upgrade { maxHp = 0.2f }),
                C(p + "shield1", "Shield", 3000, 0, 4, 0, new Upgrade { shieldLvl = 1, maxShield = 0.2f })
            },
            new[]
            {
                C(p + "cost1", "Cost -10%", 500, 20, 0, 0, new Upgrade { cost = 0.1f }),
                C(p + "call1", "Call time -20%", 1500, 0, 2, 0, new Upgrade { timeCall = 0.2f }),
                C(p + "skill1", "Special skill", 4000, 0, 6, 0, new Upgrade { skill1 = true, skill2 = true, skill3 = true, quFire = 1, lvlStop = 1 }),
                C(p + "drop1", "Landing blast", 5000, 0, 0, 1, new Upgrade { dropDamage = 20f, damExpl = 30f })
            }
        };
    }

    static Card[][] Boosts() => new[]
    {
        new[] { C("hp1", "Repair +10%", 500, 10, 0, 0, new Upgrade { numBoost = 0, boost = 0.1f }), C("hp2", "Repair area", 2000, 0, 2, 0, new Upgrade { numBoost = 0, numRadius = 1, rangeBoost = 2f }) },
        new[] { C("laser1", "Laser +10", 500, 10, 0, 0, new Upgrade { numBoost = 1, boost = 10f }), C("laser2", "Laser area", 2000, 0, 2, 0, new Upgrade { numBoost = 1, rangeBoost = 2f }) },
        new[] { C("energy1", "Energy +50", 500, 10, 0, 0, new Upgrade { numBoost = 2, boost = 50f }) },
        new[] { C("restore1", "Faster restore", 1500, 0, 1, 0, new Upgrade { numBoost = 0, timeRestore = 2f }) }
    };

    static Card[][] Strength() => new[]
    {
        new[] { C("str1", "Base armour", 800, 30, 0, 0, new Upgrade()) },
        new[] { C("str2", "Base guns", 800, 30, 0, 0, new Upgrade()) },
        new[] { C("str3", "Base repair", 800, 30, 0, 0, new Upgrade()) },
        new[] { C("str4", "Base radar", 800, 30, 0, 0, new Upgrade()) }
    };

    /// <summary>Set 8 has no cards: CheckUpgrade keeps eight research slots, for sets 0..7.</summary>
    public static Card[][] Lines(int set) =>
        set < 6 ? Vehicle(set) : set == 6 ? Boosts() : set == 7 ? Strength() : new[] { new Card[0], new Card[0], new Card[0], new Card[0] };

    /// <summary>
    /// One card: 0 back, 1 title, 2 status, 3 bar (1 fill, 2 tech: 0 icon, 1 gem mark, 2 gem price),
    /// 4 description, 5 cost, 6 time (1 text), 7 the ad's minus-hours button. A tap presses it down and
    /// begins the research; with a menu, its cost opens the buy-coins window for that sum.
    /// </summary>
    public static GameObject Make(Card card, Transform parent, GameMenu menu)
    {
        GameObject go = Build.Ui(card.name, parent);
        go.AddComponent<Image>();
        CartUpgrade cart = go.AddComponent<CartUpgrade>();
        Animator anim = go.AddComponent<Animator>();
        go.AddComponent<Button>().Click(cart, "BtnBeginUpgrade", anim);
        Build.On(go, EventTriggerType.PointerDown).AddPersistent(cart, "PointerDown", anim);
        cart.cost = card.cost;
        cart.minut = card.minut;
        cart.hour = card.hour;
        cart.day = card.day;
        cart.upgrade = card.upgrade;
        cart.title = card.title;
        cart.des = card.des;
        cart.spriteOpen = new Sprite(card.name + "Open");
        cart.spriteClose = new Sprite(card.name + "Close");
        Build.Img("Back", go.transform);
        Build.Label("Title", go.transform);
        Build.Img("Status", go.transform);
        Transform bar = Build.Ui("Bar", go.transform).transform;
        Build.Img("Back", bar);
        Build.Img("Fill", bar);
        Transform tech = Build.Ui("Tech", bar).transform;
        Build.Img("Icon", tech);
        Build.Img("Gem", tech);
        Build.Label("GemPrice", tech);
        Build.Label("Description", go.transform);
        Text cost = Build.Label("Cost", go.transform);
        if (menu != null) cost.gameObject.AddComponent<Button>().Click(menu, "OpenWindowBuyCoins", card.cost);
        Transform time = Build.Ui("Time", go.transform).transform;
        Build.Img("Clock", time);
        Build.Label("Text", time);
        Button minus = Build.Btn("Minus", go.transform, false).Click(cart, "Ads");
        Build.Label("Text", minus.transform);
        return go;
    }

    /// <summary>GameMenu.prefabCarts: for each set, its four lines of card templates.</summary>
    public static GameMenu.PrefabCarts[] Sets(Transform templates, GameMenu menu) =>
        SetTitles.Select((title, set) =>
        {
            GameObject[][] lines = Lines(set).Select(line => line.Select(card => Make(card, templates, menu)).ToArray()).ToArray();
            return new GameMenu.PrefabCarts
            {
                title = title, prefCartMech = lines[0], prefCartDamage = lines[1], prefCartHp = lines[2], prefCartOther = lines[3], posY = new float[4]
            };
        }).ToArray();

    /// <summary>The level's tables: for sets 0..7, line y's card prefabs.</summary>
    public static Line[][] Prefabs() =>
        Enumerable.Range(0, 8).Select(set => Lines(set).Select(line => new Line
        {
            cart = line.Select(card => Engine.BuildAsset(() => Make(card, null, null)).GetComponent<CartUpgrade>()).ToArray()
        }).ToArray()).ToArray();
}
