/*
 * Represents one build tile. Clicks and hover are forwarded to LevelData unless close is set.
 * CallTower spawns a tower of the chosen vehicle 80 units above the launch child and marks the
 * tile closed. Update then runs two phases that share the timer t: Timer fills the tile image over
 * timeCall seconds, and after that DownTower lowers the tower for 1.42 s and performs the landing.
 * The tower's Des or RemoveTower sets close back to false.
 */
using UnityEngine;
using UnityEngine.UI;
using EZCameraShake;

public class ClickHex : MonoBehaviour
{

    public int num;
    public bool close;
    public bool hidden;

    public bool tut;

    Image imgCall;
    private float dis;
    GameObject model;
    private CameraCtrl shake;

    [HideInInspector]
    public Transform launch;
    public float step = 15;
    public BlueprintModel blueprint;

    float timeCall;
    float t;
    bool call;
    bool down;
    CannonType cannon;


    // Start is called before the first frame update
    void Start()
    {
        imgCall = GetComponent<Image>();
        // The second child is the landing point for spawned towers.
        launch = transform.GetChild(1);
        shake = FindObjectOfType<CameraCtrl>();

    }
    private void Update()
    {
        Timer();
        DownTower();
    }
    public void Click()
    {
        if (close == true)
        {
            return;
        }
        LevelData.instance.ClickHex(num, this);//hide button build

    }
    /// <summary>
    /// Hovering registers the tile and also acts as a click.
    /// </summary>
    public void EnterHex()
    {
        if (close == true)
        {
            return;
        }
        LevelData.instance.HexData(num, this);
        LevelData.instance.ClickHex(num, this);//hide button build
    }
    /// <summary>
    /// Index -1 with null clears the hovered tile.
    /// </summary>
    public void ExitHex()
    {
        LevelData.instance.HexData(-1, null);
    }


    /// <summary>
    /// The same index chooses the prefab and the call time, and becomes the tower's typeVehicle.
    /// </summary>
    public void CallTower(int chosePrefab, BlueprintModel blue)
    {
        AudioManager.instance.Play("Build");
        model = Instantiate(LevelData.instance.prefab[chosePrefab], new Vector3(launch.position.x, launch.position.y + 80, launch.position.z), launch.rotation);
        model.transform.parent = launch;
        model.transform.localScale = new Vector3(1, 1, 1);


        timeCall = OverallTechCannon.instance.lvlUpgradeForMech[chosePrefab].timeCall;
        cannon = model.GetComponent<CannonType>();
        cannon.hex = this;
        cannon.typeVehicle = chosePrefab;
        cannon.drop = true;
        call = true;
        close = true;
        blueprint = blue;

        LevelData.instance.Tut();
    }
    void Timer()
    {
        if (call == false)
        {
            return;
        }
        

        t += Time.deltaTime;
        // With timeCall 4, the fill is 0.25 after 1 s.
        imgCall.fillAmount = t / timeCall;
        if (t >= timeCall)
        {
            call = false;
            t = 0;
            imgCall.fillAmount = 0;
            down = true;
            AudioManager.instance.Play("PreDrope");
        }
    }
    void DownTower()
    {
        if (down == false)
        {
            return;
        }
        t += Time.deltaTime;
        if (model == null)
        {
           
            return;
        }
        model.transform.position = Vector3.MoveTowards(model.transform.position, launch.transform.position, step * Time.deltaTime);
        // With the default step of 15, the tower travels at most 21.3 units in this 1.42 s window.
        if (t > 1.42f)
        {
            

            // Landing: t is reset for the next call and down is cleared, so this block runs once
            // per drop.
            t = 0;
            down = false;
            blueprint.Des();
            cannon.anim1.SetBool("down", true);
            cannon.dropDone = true;
            cannon.DropDamage();
            model.transform.GetChild(5).GetComponent<ParticleSystem>().Stop();
            model.transform.GetChild(2).GetComponent<Animator>().SetBool("open", true);
            AudioManager.instance.Play("Drop");
            // The camera shakes only when GameMenu.sh is 0.
            if (GameMenu.instance.sh == 0)
            {
                CameraShaker.Instance.ShakeOnce(4f, 7f, .1f, .5f);
            }
        }


    }

}
