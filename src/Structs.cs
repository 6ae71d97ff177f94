using System;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Хранилище структур
/// </summary>

#region Control Point

[Serializable]
public struct ControlPoint
{
    public PointScore[] point;

    [HideInInspector]
    public byte playerCP;
    [HideInInspector]
    public byte enemyCP;
}
#endregion
/// <summary>
/// Характеристики техник
/// </summary>
[Serializable]
public struct LvlUpgrade
{
    public string name;
    public byte weapon1;
    public byte weapon2;
    public byte shield;
    public byte armor;
    /// <summary>
    /// Veh06 reads index 5: 1 gives a 3 s stop, 2 gives 4 s, and any other value gives 2 s.
    /// </summary>
    public byte lvlStop;
    /// <summary>
    /// Read by Veh05 from index 4.
    /// </summary>
    public byte quFire; // сколько оторвётся коптеров

    public float timeCall;//время вызова
    public float dropDamage;//урон при десантировании

    public float damExpl; // урон при разрыве

    public float spin; //разворот
    public Line[] line;
    public bool skill1;
    public bool skill2;
    public bool skill3;
}
/// <summary>
/// Интерфейс для вкладки технологий
/// </summary>
[Serializable]
public struct TechBtn
{
    public Color colIdle; // для кнопки обычный цвет
    public Color colGreen;  // для зелёной кнопки обычный цвет
    public Color colIdleBlack; // для кнопки обычный цвет
    public Color colGreenBlack;  // для зелёной кнопки обычный цвет

    public Image btTech;// изображение кнопки открытия панели технологий
    public Image panelTech; // кнопка открытия панелей

    public bool btTechPush; // нажата ли кнопка технологий

    public GameObject[] btChoseUpgrade; // кнопка способности, поведения

    [HideInInspector]
    public Image[] imgIcon; // иконка способности / поведения
}

/// <summary>
/// panel sideBar
/// </summary>
[Serializable]
public struct InfoVhicel
{
    public GameObject panelInfo;// панель
    public Sprite spriteBlock; // иконка
    public Sprite tech; // спрайт в случае открытия технологии    
    [HideInInspector]
    public Text title;          // title
    [HideInInspector]
    public Text des;            // des
}

[Serializable]
public struct ActiveMech
{
    public Tower[] tower;
    public bool[] upgrade;
}
[Serializable]
public struct Tower
{
    /// <summary>
    /// Per-tower flags, one per mech.
    /// </summary>
    public bool[] mech;
}
/// <summary>
/// Links
/// </summary>
[Serializable]
public struct Link
{
    public GameObject node1;
    public GameObject node2;
    public direction dir;

    public enum direction
    {
        BI,
        UNI
    }
}

[Serializable]
public struct Pack
{
    public byte pack1;
    public byte pack2;
    public byte pack3;
    public byte pack4;

}


[Serializable]
public struct CountEnemy
{
    public SpawnPool[] spawn;


}
[Serializable]
public struct SpawnPool
{
    public EnemyScript[] count;
    public bool[] can;
}
[Serializable]
public struct Damage
{
    public byte damBull;
    public byte damOF;
    public byte damBB;
    public byte damFlame;
    public byte damLaser;
    public byte damAcid;

}

[Serializable]
public struct MainMenu
{
    public Text[] menu;
}
/// <summary>
/// Damage kinds passed to EnemyScript.Damage. Reordering them changes serialized values.
/// </summary>
public enum TypeDamage
{
    bullet,
    shellBB,
    shellOF,
    flame,
    laser,
    acid,
    drop

}
[Serializable]
public struct SignalWay
{
    public Animator[] signal;
}
