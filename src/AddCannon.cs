/*
 * Tracks one target inside a sphere and damages enemies in two ways. AreaDamage hits every
 * EnemyScript inside an oriented box, and Flame hits the enemies currently inside this object's
 * trigger. The target is rechecked on a half-second timer, and a random spin value is rerolled
 * every five seconds. The trigger callbacks keep the list that Flame reads. The gizmos show both
 * the box and the sphere.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AddCannon : MonoBehaviour
{
    /// <summary>
    /// OverlapBox treats this as half-extents, which is why the gizmo doubles it: (1,1,2) covers a
    /// 2×2×4 box.
    /// </summary>
    public Vector3 areaSize;
    [HideInInspector] public float damage;
    [HideInInspector] public float radius;
    [HideInInspector] public float fireRate;
    [HideInInspector] public float fireForce;
    [HideInInspector] public float radiusDamage;
    [HideInInspector] public float lifeShell;
    [HideInInspector] public float spin;
    public CannonType ct;
    public Transform target;
    public bool canHit;
    [HideInInspector] public LayerMask mask;

    float rdSpin;
    float fr;
    float rt;
    public bool isReload;
    public bool fireAct;
    float damFlame = 10;
    List<GameObject> objCollider = new List<GameObject>();

    void Start()
    {
        InvokeRepeating("UpdateTarget", 0f, .5f);
        InvokeRepeating("RdSpin", 0f, 5);
    }

    void RdSpin()
    {
        // With int arguments the upper bound is excluded, so this gives a whole number from -360
        // to 359.
        rdSpin = Random.Range(-360, 360);
    }

    void UpdateTarget()
    {
       
        Collider[] objects = Physics.OverlapSphere(transform.position, radius, mask);

        foreach (var item in objects)
        {
            // Once target is set inside the loop, the rest of the colliders are skipped, so the
            // first match wins. Colliders named "ground" are never chosen.
            if (item != null && target == null && item.name != "ground")
            {
                target = item.transform;
            }
        }

        if (target == null)
            return;

        // Clearing the target once it leaves the radius lets the next tick pick a new one.
        if (Vector3.Distance(transform.position, target.position) > radius)
        {
            target = null;
        }

    }
    public void AreaDamage(float damage, LayerMask mask, TypeDamage type)
    {
        // Colliders in the mask without an EnemyScript are ignored.
        Collider[] objects = Physics.OverlapBox(transform.position, areaSize, transform.rotation, mask);
        foreach (var item in objects)
        {
            EnemyScript oneMans = item.GetComponent<EnemyScript>();
            if (oneMans)
            {
                oneMans.Damage(damage, type, true, ct);
            }
        }
    }


    void Update()
    {
       
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only objects tagged "Enemy" are tracked. Exit removes any object, and removing one that
        // isn't in the list does nothing.
        if (other.tag == "Enemy")
        {
            objCollider.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        objCollider.Remove(other.gameObject);
    }

    public void Flame(float dam, TypeDamage type)
    {
        if (objCollider.Count == 0)
            return;

        foreach (var item in objCollider)
        {
           print("flame");
            // Destroyed objects stay in the list but test false here, so they are skipped.
            if (item)
            {
                print("flame01");
                EnemyScript e = item.GetComponent<EnemyScript>();
                e.Damage(dam, type, false, ct);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(transform.position, areaSize * 2);
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
