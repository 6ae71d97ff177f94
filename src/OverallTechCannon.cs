/*
 * Holds the Inspector-set data for six vehicle types and their upgrades, behind a static instance
 * that other scripts read. The arrays veh01 to veh06 each describe one vehicle type, and
 * SystemInLevel takes each build price from element 0 of these arrays. vhUpgr gives every vehicle
 * a set of upgrade buttons. In each button, lvl counts purchases and indexes that button's cost
 * array. On Start, LoadUpgrade reads saved counts from PlayerPrefs and calls SetCart on that many
 * carts in each line of lvlUpgradeForMech.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Serializable lets Unity show and save this plain class as a nested field in the Inspector, which
/// is how the veh arrays get their values.
/// </summary>
[System.Serializable]
public class ApcLight 
{
    public string name;
    public float radius;
    public float deadRadius;
    public float cost;
    public LayerMask mask;
    public TypeDamage typeDamage;

    [Header("Shot")]
    public string description;
    public GameObject prefab;
    public float damage;
    public float radiusDamage;
    public float fireForce;
    public float lifeShell;
    public float fireRate;
    public float reloadRate;
    public float maxShell;

    public float maxHp;
    public float maxShield;
    public float restoreShield;
}

[System.Serializable]
public class ApcHeavy
{
    public string name;
    public float radius;
    public float deadRadius;
    public float cost;
    public LayerMask mask;
    public TypeDamage typeDamage;

    [Header("Shot")]
    public string description;
    public GameObject prefab;
    public float damage;
    public float radiusDamage;
    public float fireForce;
    public float lifeShell;
    public float fireRate;
    public float reloadRate;
    public float maxShell;

    public float maxHp;
    public float maxShield;
    public float restoreShield;

}

[System.Serializable]
public class AssaultTank
{
    public string name;
    public float radius;
    public float deadRadius;
    public float cost;
    public LayerMask mask;
    public TypeDamage typeDamage;

    [Header("Shot")]
    public string description;
    public GameObject prefab;
    public float damage;
    public float radiusDamage;
    public float fireForce;
    public float lifeShell;
    public float fireRate;
    public float reloadRate;
    public float maxShell;

    public float maxHp;
    public float maxShield;
    public float restoreShield;
}

/// <summary>
/// Unlike the other vehicle classes it has no shot or damage fields, and SystemInLevel reads its
/// cost through veh04[0].
/// </summary>
[System.Serializable]
public class LaserTank
{
    public string name;
    public float radius;
    public float cost;
    public LayerMask mask;

    public float maxHp;
    public float maxShield;
    public float addHp;
    public float addShield;
    public float quResHp;

    public GameObject prefab;
}

[System.Serializable]
public class Art
{
    public string name;
    public float radius;
    public float deadRadius;
    public float cost;
    public LayerMask mask;
    public TypeDamage typeDamage;

    [Header("Shot")]
    public string description;
    public GameObject prefab;
    public float damage;
    public float radiusDamage;
    public float fireForce;
    public float lifeShell;
    public float fireRate;
    public float reloadRate;
    public float maxShell;

    public float maxHp;
    public float maxShield;
    public float restoreShield;
}

[System.Serializable]
public class Spider
{
    public string name;
    public float radius;
    public float deadRadius;
    public float cost;
    public LayerMask mask;
    public TypeDamage typeDamage;

    [Header("Shot")]
    public string description;
    public GameObject prefab;
    public float damage;
    public float radiusDamage;
    public float fireForce;
    public float lifeShell;
    public float fireRate;
    public float reloadRate;
    public float maxShell;

    public float maxHp;
    public float maxShield;
    public float restoreShield;
}

[System.Serializable]
public class BoostHp
{
    public LayerMask mask;
    public Image fill;
    public Text qu;
    public byte numRadius;
    public int amount;
    public float radiusHp;
    public float percentHp;
    public float timeRestore;
    public float curT;
}

[System.Serializable]
public class BoostLaser
{
    public LayerMask mask;
    public Image fill;
    public Text qu;
    public int amount;
    public float radius;
    public float dam;
    public float timeRestore;
    public float curT;
}

[System.Serializable]
public class BoostEnergy
{
    public Image fill;
    public Text qu;
    public Animator animText;
    public int amount;
    public int energy;
    public float timeRestore;
    public float curT;
}

public class OverallTechCannon : MonoBehaviour
{
    #region Instance  
    /// <summary>
    /// Assigned in Awake. SystemInLevel's Start already reads it for prices, which works because
    /// Unity runs Awake on the scene's active objects before any Start.
    /// </summary>
    public static OverallTechCannon instance { get; set; }
    #endregion Instance 

    private Scene currentScene;


    public ApcLight[] veh01;
    public ApcHeavy[] veh02;
    public AssaultTank[] veh03;
    public LaserTank[] veh04;
    public Art[] veh05;
    public Spider[] veh06;

    [Space]
    public LvlUpgrade[] lvlUpgradeForMech;

    private bool canBtn;

    public Color colGreen;
    public Color colOrange;
    public Color colRed;
    private GameObject[] btnUpgrade = new GameObject[4];
    private bool[] btnUpgradeFalse = new bool[4];

    /// <summary>
    /// lvl counts the levels bought and cost[lvl] is the price of the next one;
    /// SystemInLevel.LoadCostTech raises lvl after charging that price. Example: cost {100, 250,
    /// 400} with lvl 1 means the next level costs 250.
    /// </summary>
    [System.Serializable]
    public struct BtnUpgrade
    {
        public string name;
        public Sprite[] sprite;
        public string[] description;
        public byte lvl;
        public int[] cost;
    }

    [System.Serializable]
    public struct VehicleUpgrade
    {
        public string name;
        public string info;
        public Sprite sprite;

        /// <summary>
        /// SystemInLevel uses four entries of this array for vehicles 0 to 5 and two for entry 6,
        /// so vhUpgr needs at least seven elements.
        /// </summary>
        public BtnUpgrade[] upgrade;
    }

    public VehicleUpgrade[] vhUpgr;

    void Awake()
    {
        instance = this;

        currentScene = SceneManager.GetActiveScene();
    }

    // Start is called before the first frame update
    void Start()
    {
        LoadUpgrade();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Keys look like numAccessUpgrCart3/2 for x 3 and y 2, and a missing key reads as 0, so no
    /// cart is set for it. lvlUpgradeForMech needs eight entries, each with four lines holding at
    /// least as many carts as the saved count.
    /// </summary>
    public void LoadUpgrade()
    {
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                for (int i = 0; i < PlayerPrefs.GetInt("numAccessUpgrCart" + x + "/" + y); i++)
                {
                    // Each cart gets the mech index x, not its own position in the line, and carts
                    // are set in order from index 0.
                    lvlUpgradeForMech[x].line[y].cart[i].SetCart(x);
                }
            }
        }
    }
}

/// <summary>
/// One row of upgrade carts, indexed by LoadUpgrade as lvlUpgradeForMech[x].line[y].
/// </summary>
[System.Serializable]
public class Line
{
    public CartUpgrade[] cart;
}
