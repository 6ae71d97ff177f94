/*
 * Pools particle effects under the scene's "LevelParent" object. Start places a scaled ground
 * plane and prebuilds six destruction effects and three bullet-impact effects, and one second
 * later BoostD builds one health-boost effect and one laser effect. Destroy and ImpactBul claim a
 * slot through the CheckFree overloads and play the effect at the target; after 1.5 seconds a
 * coroutine stops it, moves it back to this object and frees the slot. HP and Laser reuse their
 * single effect for two seconds in the same way, so they rely on BoostD having run. Other scripts
 * reach the manager through the static instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FxManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start and used by other scripts to reach this manager.
    /// </summary>
    public static FxManager instance { get; set; }
    public GameObject destroyPrefab;
    private ParticleSystem[] destroy = new ParticleSystem[6];
    private ParticleSystem[] impBul = new ParticleSystem[3];
    private Transform parent;
    /// <summary>
    /// des[i] is true while destroy[i] is in use; Start sizes it to match the pool.
    /// </summary>
    private bool[] des;
    /// <summary>
    /// Busy flags for impBul, kept the same way as des.
    /// </summary>
    private bool[] imp;
    [Space]
    string nameHp;
    private ParticleSystem boostHp;
    private ParticleSystem laser;
    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        parent = GameObject.Find("LevelParent").transform;
        GameObject ground = Instantiate(Resources.Load("PlaneGround"), new Vector3(0f,0f,parent.position.z + 0.2f), Quaternion.identity) as GameObject;
        ground.transform.parent = parent;
        // This local position replaces the world position given at instantiation, putting the
        // plane 0.2 units along z from the parent.
        ground.transform.localPosition = new Vector3(0f, 0f, 0.2f);
        ground.transform.localScale = new Vector3(15f,15f,15f);
        for (int i = 0; i < destroy.Length; i++)
        {
            GameObject d = Instantiate(destroyPrefab, transform.position, Quaternion.Euler(90f, 0f, 0f));
            d.transform.parent = parent;
            destroy[i] = d.GetComponent<ParticleSystem>();
            destroy[i].Stop();
        }
        des = new bool[destroy.Length];
        for (int i = 0; i < impBul.Length; i++)
        {
            GameObject d = Instantiate(Resources.Load("impactBul"), transform.position, Quaternion.Euler(90f, 0f, 0f)) as GameObject;
            d.transform.parent = parent;
            impBul[i] = d.GetComponent<ParticleSystem>();
            impBul[i].Stop();
        }
        imp = new bool[impBul.Length];
        // HP and Laser depend on the effects that BoostD creates after this one-second delay.
        Invoke("BoostD", 1f);
    }
    void BoostD()
    {
        // Radius level 0, 1 or 2 selects the small, middle or big health effect.
        if (Boost.instance.boostHp.numRadius == 0)
        {
            nameHp = "smallHp";
        }
        else if (Boost.instance.boostHp.numRadius == 1)
        {
            nameHp = "middleHp";
        }
        else if (Boost.instance.boostHp.numRadius == 2)
        {
            nameHp = "bigHp";
        }
        GameObject hp = Instantiate(Resources.Load(nameHp), transform.position, Quaternion.Euler(-90f, 0f, 0f)) as GameObject;
        hp.transform.parent = parent;
        boostHp = hp.GetComponent<ParticleSystem>();
        boostHp.Stop();

        GameObject la = Instantiate(Resources.Load("boostLaser"), transform.position, Quaternion.Euler(-90f, 0f, 0f)) as GameObject;
        la.transform.parent = parent;
        laser = la.GetComponent<ParticleSystem>();
        laser.Stop();
    }
    public void Destroy(Transform pos)
    {
        int n = CheckFree();
        destroy[n].transform.position = pos.position;
        destroy[n].Play();
        StartCoroutine(Return(n));
    }
    IEnumerator Return(int n)
    {
        // Once the effect has played, it is parked back at this object's position and its flag is
        // cleared so CheckFree can hand the slot out again.
        yield return new WaitForSeconds(1.5f);
        destroy[n].Stop();
        destroy[n].transform.position = transform.position;
        des[n] = false;
    }
    /// <summary>
    /// Takes the first slot whose flag is false and marks it busy. For example, with slots 0 and 1
    /// busy it returns 2. If all six are busy, it prints a message and returns 0 without marking
    /// anything.
    /// </summary>
    int CheckFree()
    {
        int n = 0;
        bool free = false;
        for (int i = 0; i < destroy.Length; i++)
        {
            if (!free)
            {
                 if (des[i] == false)
                {
                    n = i;
                    des[i] = true;
                    free = true;
                }
                else 
                {
                    print("free fx non");
                }
            }
        }
        return n;
    }
    public void ImpactBul(Transform pos)
    {
        // The byte argument only selects the overload that scans the impact pool.
        int n = CheckFree(0);
        // The impact plays 2 units above the hit point on y.
        Vector3 v = new Vector3(pos.position.x, pos.position.y + 2f,pos.position.z);
        impBul[n].transform.position = v;
        impBul[n].Play();
        StartCoroutine(ReturnImp(n));
    }
    IEnumerator ReturnImp(int n)
    {
        yield return new WaitForSeconds(1.5f);
        impBul[n].Stop();
        impBul[n].transform.position = transform.position;
        imp[n] = false;
    }
    int CheckFree(byte v)
    {
        int n = 0;
        bool free = false;
        for (int i = 0; i < impBul.Length; i++)
        {
            if (!free)
            {
                if (imp[i] == false)
                {
                    n = i;
                    imp[i] = true;
                    free = true;
                }
                else
                {
                    print("free fx non");
                }
            }
        }
        return n;
    }

    public void HP(Vector3 pos)
    {
        boostHp.transform.position = pos;
        boostHp.Play();
        StartCoroutine(HpReturn());
    }
    IEnumerator HpReturn()
    {
        yield return new WaitForSeconds(2f);
        boostHp.Stop();
        boostHp.transform.position = transform.position;
    }
    //BoostLaser
    public void Laser(Vector3 pos)
    {
        laser.transform.position = pos;
        // Plays the "LaserBoost" sound together with the effect.
        AudioManager.instance.Play("LaserBoost");
        laser.Play();
        StartCoroutine(LaserReturn());
    }
    IEnumerator LaserReturn()
    {
        yield return new WaitForSeconds(2f);
        laser.Stop();
        laser.transform.position = transform.position;
    }
}
