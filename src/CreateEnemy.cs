/*
 * Spawns pooled enemies in packs. When spawning is enabled and the current wave still has enemies
 * left, a pack size is drawn from four presets. One enemy is then taken from the pool every
 * createRate seconds until the pack or the wave count runs out. Spawn points rotate through the
 * child lines of the current path, and the path advances after countForChangeWay enemies, wrapping
 * back to the first.
 */
using UnityEngine;

public class CreateEnemy : MonoBehaviour
{
    [Space]
    public float createRate = 0.5f;  // Задержка выхода врагов.
    public GameObject prefab;
    public bool canSpawn;
    [HideInInspector] public byte currentCost;
    public byte costCall;
    public byte numSpawn = 0;          // Номер врага для спавна.
    GameObject folderEnemies;          // Папка врагов.
    [System.Serializable] public struct WayList{
        public Transform[] way;        // Пути спавна врагов (м.б. несколько).
    }

    public WayList wayList;
    public int[] countInWave;
    public Pack pack;
    public Sprite sprite;
    int numLine = 0;          // Оффсет для пути врагов.
    int packEnemy = 0;
    public byte countForChangeWay;   // Кол-во врагов перед сменой пути.
    byte count = 0;
    int rdWay = 0;                     // Путь врагов.
    int memoryPack;
    float cr = 0;
    bool isPack;                       

    void Start()
    {
         folderEnemies = GameObject.Find("LevelParent").transform.GetChild(1).gameObject;
    }

    void Update()
    {
        if(countInWave[ StaffEnemy.instance.numWave] <= 0 || !canSpawn) {
            // Clearing this flag makes the next enabled run draw a fresh pack size.
            isPack = false;    
            return;
        }
      
        if(!isPack) 
        {
            isPack = true;
            Pack();
        }

        Spawn();
    }
    void Spawn(){
        cr -=Time.deltaTime;
        if(cr > 0) return;
        
        cr = createRate;
        InstEnemy(0);
    }

    void InstEnemy(byte v)
    {
        if(count >= countForChangeWay)
        {
            rdWay++;
            count = 0;
        }
        if(rdWay >= wayList.way.Length)
        {
            rdWay = 0;
        }
        if(numLine >= wayList.way[rdWay].childCount)
        {
            numLine = 0;
        }
        // Each line's first child gives the spawn transform, and the line object itself is passed
        // as well.
        PoolEnemies.instance.CallObject(numSpawn, wayList.way[rdWay].GetChild(numLine).GetChild(0),wayList.way[rdWay].GetChild(numLine).gameObject );
        countInWave[StaffEnemy.instance.numWave]--;
        count++;
        packEnemy--;
        if(packEnemy <= 0) 
        {
            // The pack is finished. Nothing in this class sets canSpawn to true again.
            canSpawn = false;
        }
        numLine++;
        StaffEnemy.instance.maxEnemy++;
    }

    void Pack()
    {
        // The integer overload excludes the upper bound, so rd is 0 to 3 and one of the four
        // presets is always chosen.
        int rd = Random.Range(0,4);
        if(rd == 0) packEnemy = pack.pack1;
        else if(rd == 1) packEnemy = pack.pack2;
        else if(rd == 2) packEnemy = pack.pack3;
        else if(rd == 3) packEnemy = pack.pack4;

        memoryPack = packEnemy;
    }
}
