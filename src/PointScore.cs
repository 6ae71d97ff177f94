/*
 * Decides who holds a capture point. Every 0.5 s, CheckCapture counts the Point units inside the
 * radius. When only one side is present and the point is not already theirs, ownership switches.
 * ChangeColor then flashes the particles between the old and new colour for 0.6 s and moves
 * SystemInLevel.point by one, up for green and down for red. A green capture also grants 50 energy
 * at once and fires the child animator's up trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointScore : MonoBehaviour
{
    public float radius;
    public LayerMask mask;

    public ParticleSystem psWhite;
    public ParticleSystem psGreen;
    public ParticleSystem psRed;
    public byte numCol; //0 - white, 1 - green, 2 - red

    [HideInInspector]
    public byte memoryCol;
    [HideInInspector]
    public byte teamGreen;
    [HideInInspector]
    public byte teamRed;

    Collider[] obj;
    public bool t;

    Animator animUp;

    /// <summary>
    /// Cached once and reused by every flash rather than created on each yield.
    /// </summary>
    WaitForSeconds sc1 = new WaitForSeconds(0.1f);
    WaitForSeconds sc2 = new WaitForSeconds(0.2f);

    // Start is called before the first frame update
    void Start()
    {
        psWhite.Play();
        psGreen.Stop();
        psRed.Stop();

        // Needs at least six children, and the sixth must carry the Animator.
        animUp = transform.GetChild(5).GetComponent<Animator>();

        InvokeRepeating("CheckCapture", 0f, 0.5f);
        // memoryCol starts at 0, so this flashes white and green, leaves the point green and adds
        // 1 to SystemInLevel.point.
        CallColor(1);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void CallColor(byte n)
    {
       StartCoroutine(ChangeColor(n));        
    }

    IEnumerator ChangeColor(byte n)
    {
        // CheckCapture stores the new owner right after this starts, so the previous one is kept here.
        byte last = memoryCol;
        CapturePointScore(n);
        yield return sc1;
        CapturePointScore(last);
        yield return sc2;
        CapturePointScore(n);

        yield return sc1;
        CapturePointScore(last);
        yield return sc2;
        CapturePointScore(n);

        memoryCol = n;

        if (n == 1)
        {
            SystemInLevel.instance.point++;
        }
        else if (n == 2)
        {
            SystemInLevel.instance.point--;
        }
    }

    /// <summary>
    /// Values other than 0, 1 and 2 leave the particles as they are.
    /// </summary>
    void CapturePointScore(byte col)
    {
        if (col == 0)
        {
            psWhite.Play();
            psGreen.Stop();
            psRed.Stop();
        }
        else if (col == 1)
        {
            psWhite.Stop();
            psGreen.Play();
            psRed.Stop();
        }
        else if (col == 2)
        {
            psWhite.Stop();
            psGreen.Stop();
            psRed.Play();
        }
    }

    void CheckCapture()
    {
        // With no collider found the loop never runs, so the counters and the owner stay
        // unchanged.
        obj = Physics.OverlapSphere(transform.position, radius, mask);

        for (int i = 0; i < obj.Length; i++)
        {
            Point point = obj[i].GetComponent<Point>();

            if (point.player == 1)
            {
                teamGreen++;
            }
            else
            {
                teamRed++;
            }

            // The decision waits for the last collider so that both teams are fully counted first.
            if (i >= obj.Length - 1)
            {
                print("capture");

                // Contested: with 3 green and 1 red nothing changes, and the counters are cleared
                // for the next check.
                if (teamGreen > 0 && teamRed > 0)
                {
                    teamGreen = 0;
                    teamRed = 0;
                    return;
                }

                if (teamGreen > 0 && memoryCol != 1)
                {
                    CallColor(1);
                    // Set now rather than when ChangeColor ends, so the check 0.5 s later does not
                    // start a second capture.
                    memoryCol = 1;
                    SystemInLevel.instance.AddEnergy(50);
                    animUp.SetTrigger("up");
                }
                else if (teamRed > 0 && memoryCol != 2)
                {
                    CallColor(2);
                    memoryCol = 2;
                }

                teamGreen = 0;
                teamRed = 0;
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

}
