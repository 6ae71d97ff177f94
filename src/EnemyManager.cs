/*
 * Runs the waves by instantiating enemies directly. After the call-wave button and a 2-second
 * delay, each frame it updates the timers of the first two Enemy entries of the current wave, then
 * lets First and Second spawn from them. Each entry spawns in packs with a fixed delay between
 * enemies and waits a random time between packs. It also adds a 15-second pause at two progress
 * points and grows its pack size at two enemy counts. Spawn sides rotate 0, 1, 2 per entry, and
 * each new enemy gets the path that matches its side.
 */
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    [System.Serializable]
    public class Enemy
    {
        public string title;
        public GameObject prefabEnemy;  // Префабы врагов.
        public byte quantityEnemy;      // Кол-во врагов в выводе.
        public int beginCreate;

        [Space]
        public byte spawn;              // Номер точки спавна.
        public int pack = 3;            // Количество врагов в паке.
        public float tInPackTime = 0.3f;// Сколько  задержка между вылетом врагов.
        public float nextPackTime = 8f; // Время для следующего пака
        public int pack02 = 15;         // 2ой пак.
        public int pack03 = 20;         // 3ий пак.
        public float timeHalfWave01 = 15f;
        public float timeHalfWave02 = 20;
        /// <summary>
        /// Total instances made for this entry. It drives the progress pauses, the pack growth and
        /// the stop at quantityEnemy.
        /// </summary>
        public int countMade;
        public int inPack;              // Счетчик врагов в текущем паке.
        [Space]
        public byte countEnemiesForNextPack01;    // Кол-во врагов при достижении которого следует 2ой пак.
        public byte countEnemiesForNextPack02;    // Кол-во врагов при достижении которого следует 3ий пак.
        public float tInPack;           // Время след врага.
        public float nextPack;          // Время следующего пака.
        public bool done = true, packDone; // Если уже выполнили пак, то запускаем отсчет таймера до след. пака и обратно.
        public bool canIncreasePack;    // Разрешение на смену пака.
        /// <summary>
        /// Records which progress pause has happened: 0 for none, 1 after the first, 2 after both.
        /// </summary>
        public byte half;
        public bool isStart;
    }
    public GameObject[] way;            // Пути врагов.
    [SerializeField] public Wave[] wave;
    [System.Serializable]public class Wave{ // Кол-во волн указываем в инспекторе(отдельно настраивается у каждого врага(в Classе Enemy))
        public Enemy[] enemy;               // Кол-во Enemy - для каждой волны.
    }
    /// <summary>
    /// Start fills this from the first child of the first three paths, so way needs at least three
    /// entries.
    /// </summary>
    Transform[] spawn = new Transform[3]; // 3 стороны.
    
    public byte currentWave;
    float bt = 2f;
    bool begin;
    public static EnemyManager instance { get; set; }
    
    void Start()
    {
        // Static access point. If several managers start, the last one to start is kept.
        instance = this;
        
        // Знаем путь к Спавну. 
        for (byte i = 0; i < 3; i++)
        {
            spawn[i] = way[i].transform.GetChild(0);
        }
    }

    void Update()
    {
        Manager();
    }
    
    public void BtnCallWave(){ // На Кнопке выполнения.
        begin = true;
     }
     
    void Manager(){
        if(!begin) return;

        bt -= Time.deltaTime;
        // bt is never reset, so the 2-second delay applies only after the first press.
        if(bt > 0) return;

        // ПЕРВЫЙ
            
        // Запуск следующего пака после паузы.
        if(wave[currentWave].enemy[0].packDone && wave[currentWave].enemy[0].countMade < wave[currentWave].enemy[0].quantityEnemy)
        {
            wave[currentWave].enemy[0].nextPack += Time.deltaTime;
            // A new random limit between 4 and nextPackTime is drawn every frame, so the pause
            // ends on the first frame the elapsed time beats that frame's draw. It tends to end
            // before nextPackTime.
            if(wave[currentWave].enemy[0].nextPack >= Random.Range(4f, wave[currentWave].enemy[0].nextPackTime ) )
             {
                wave[currentWave].enemy[0].packDone = false;
                wave[currentWave].enemy[0].nextPack = 0;
                wave[currentWave].enemy[0].done = true;
             }
        }
        // При достижении 50% и 75% — пауза перед следующими врагами.
        if(wave[currentWave].enemy[0].countMade >= wave[currentWave].enemy[0].quantityEnemy / 2 && wave[currentWave].enemy[0].half == 0)
        {
            // Integer division: with quantityEnemy 12, this fires at countMade 6.
            wave[currentWave].enemy[0].inPack = 0;
            // First counts tInPack down before spawning, so setting it to 15 delays the next enemy
            // by 15 seconds and restarts the pack count.
            wave[currentWave].enemy[0].tInPack = 15;
            wave[currentWave].enemy[0].half = 1;
            print("first 50%");
        }
        else if(wave[currentWave].enemy[0].countMade >= wave[currentWave].enemy[0].quantityEnemy / 1.2 && wave[currentWave].enemy[0].half == 1)
        {
            // Dividing by 1.2 gives a double, so with 12 enemies the second pause comes at
            // countMade 10.
            wave[currentWave].enemy[0].inPack = 0;
            wave[currentWave].enemy[0].tInPack = 15;
            wave[currentWave].enemy[0].half = 2;
            print("first 75%");
        }

        // Смена пака
        if(wave[currentWave].enemy[0].countMade >= wave[currentWave].enemy[0].countEnemiesForNextPack02 && wave[currentWave].enemy[0].canIncreasePack)
        {
            // The pack03 threshold is checked first, so once both counts are reached the third
            // pack size wins. With canIncreasePack off, the pack size never changes.
            wave[currentWave].enemy[0].pack = wave[currentWave].enemy[0].pack03;
        }
        else if(wave[currentWave].enemy[0].countMade >= wave[currentWave].enemy[0].countEnemiesForNextPack01 && wave[currentWave].enemy[0].canIncreasePack)
        {
            wave[currentWave].enemy[0].pack = wave[currentWave].enemy[0].pack02;
        }

        First();

        
        
// ВТОРОЙ
        
        if(wave[currentWave].enemy[0].countMade >= wave[currentWave].enemy[1].beginCreate && !wave[currentWave].enemy[1].isStart)
        {
            // Switches the second entry on once, when the first has made beginCreate enemies.
            // isStart keeps this from running again.
            wave[currentWave].enemy[1].done = true;
            wave[currentWave].enemy[1].isStart = true;
        }

        // Запуск следующего пака после паузы.
        if(wave[currentWave].enemy[1].packDone && wave[currentWave].enemy[1].countMade < wave[currentWave].enemy[1].quantityEnemy)
        {
            wave[currentWave].enemy[1].nextPack += Time.deltaTime;
            if(wave[currentWave].enemy[1].nextPack >= Random.Range(4f, wave[currentWave].enemy[1].nextPackTime ) )
             {
                wave[currentWave].enemy[1].packDone = false;
                wave[currentWave].enemy[1].nextPack = 0;
                wave[currentWave].enemy[1].done = true;
             }
        }

        if(wave[currentWave].enemy[1].countMade >= wave[currentWave].enemy[1].quantityEnemy / 2 && wave[currentWave].enemy[1].half == 0)
        {
            wave[currentWave].enemy[1].inPack = 0;
            wave[currentWave].enemy[1].tInPack = 15;
            wave[currentWave].enemy[1].half = 1;
        }
        else if(wave[currentWave].enemy[1].countMade >= wave[currentWave].enemy[1].quantityEnemy / 1.2 && wave[currentWave].enemy[1].half == 1)
        {
            wave[currentWave].enemy[1].inPack = 0;
            wave[currentWave].enemy[1].tInPack = 15;
            wave[currentWave].enemy[1].half = 2;
        }
        // Смена пака
        if(wave[currentWave].enemy[1].countMade >= wave[currentWave].enemy[1].countEnemiesForNextPack02 && wave[currentWave].enemy[1].canIncreasePack)
        {
            wave[currentWave].enemy[1].pack = wave[currentWave].enemy[1].pack03;
        }
        else if(wave[currentWave].enemy[1].countMade >= wave[currentWave].enemy[1].countEnemiesForNextPack01 && wave[currentWave].enemy[1].canIncreasePack)
        {
            wave[currentWave].enemy[1].pack = wave[currentWave].enemy[1].pack02;
        }

        Second();
    }
   
   /// <summary>
   /// Spawns one enemy of the first entry whenever its delay elapses while done is set. The pack
   /// ends when inPack reaches pack or all quantityEnemy have been made, and the between-pack timer
   /// in Manager takes over.
   /// </summary>
   void First(){
       // Спавн Врагов 1.
    if(!wave[currentWave].enemy[ 0].done) return;

       wave[ currentWave].enemy[ 0].tInPack -= Time.deltaTime;
       if(wave[ currentWave].enemy[ 0].tInPack > 0) return;

       wave[ currentWave].enemy[ 0].tInPack = wave[ currentWave].enemy[ 0].tInPackTime;
       // The spawn side indexes both spawn and way, so the enemy starts at the first child of the
       // path it will follow.
       GameObject enemy = Instantiate(wave[ currentWave].enemy[ 0].prefabEnemy, spawn[ wave[ currentWave].enemy[ 0].spawn].position, Quaternion.identity);
        EnemyScript es = enemy.GetComponent<EnemyScript>();
        es.wayPoint = way[ wave[ currentWave].enemy[ 0].spawn]; 
       
       wave[ currentWave].enemy[ 0].countMade ++;
        // The side advances after each enemy and wraps after 2, so consecutive enemies go to sides
        // 0, 1, 2, then 0 again.
        wave[ currentWave].enemy[ 0].spawn ++;
        wave[ currentWave].enemy[ 0].inPack ++;

        // Either limit ends the pack. Reaching quantityEnemy also keeps Manager's pause timer from
        // starting another pack.
        if(wave[ currentWave].enemy[ 0].inPack >= wave[ currentWave].enemy[ 0].pack || wave[currentWave].enemy[0].countMade >= wave[currentWave].enemy[0].quantityEnemy)
        {
            wave[ currentWave].enemy[ 0].done = false;
            wave[ currentWave].enemy[ 0].inPack = 0;
            wave[ currentWave].enemy[ 0].packDone = true;
        }
        
        if(wave[ currentWave].enemy[ 0].spawn > 2)
        {
            wave[ currentWave].enemy[ 0].spawn = 0;
        }
    }
  
    /// <summary>
    /// Same steps as First, for the second entry.
    /// </summary>
    void Second(){
        if(!wave[currentWave].enemy[1].done) return;

        wave[currentWave].enemy[1].tInPack -= Time.deltaTime;
       if(wave[currentWave].enemy[1].tInPack > 0) return;

       wave[currentWave].enemy[1].tInPack = wave[currentWave].enemy[1].tInPackTime;
       GameObject enemy = Instantiate(wave[currentWave].enemy[1].prefabEnemy, spawn[wave[currentWave].enemy[1].spawn].position, Quaternion.identity);
        EnemyScript es = enemy.GetComponent<EnemyScript>();
        es.wayPoint = way[wave[currentWave].enemy[1].spawn]; 
       
       wave[currentWave].enemy[1].countMade ++;
        wave[currentWave].enemy[1].spawn ++;
        wave[currentWave].enemy[1].inPack ++;

        if((wave[currentWave].enemy[1].inPack >= wave[currentWave].enemy[1].pack || wave[currentWave].enemy[1].countMade >= wave[currentWave].enemy[1].quantityEnemy))
        {
            wave[currentWave].enemy[1].done = false;
            wave[currentWave].enemy[1].inPack = 0;
            wave[currentWave].enemy[1].packDone = true;
        }
        
        if(wave[currentWave].enemy[1].spawn > 2)
        {
            wave[currentWave].enemy[1].spawn = 0;
        }
    }
}
