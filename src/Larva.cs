/*
 * Enemy variant that moves and burns but never calls Attack. Each frame its Update applies any
 * IncreaseDamage boost to curDam. An acid larva uses curDam on death to damage towers within
 * radiusBlast.
 */
using UnityEngine;

public class Larva : EnemyScript {

	public bool acidLarva;

	// Use this for initialization
	protected override void Start () {
        base.Start();
	}

	// Update is called once per frame
	protected override void Update()
    {
        canvImgHp.transform.rotation = camera.transform.rotation;

        // shot is used up one per frame here, so a boost lasts five frames.
        if(shot > 0)
        {
            shot--;
            curDam = damage + (damage * 0.25f);
        }
        else
        {
            curDam = damage;
        }

        Fire();

        Move();
    }

	/// <summary>
	/// Declared virtual rather than override, so calls through an EnemyScript reference run the
	/// base version. This one also damages the larva itself.
	/// </summary>
	public virtual void DamageArea(float dam, float radiusDam, LayerMask mask, TypeDamage type)
	{
		Collider[] objs = Physics.OverlapSphere(transform.position, radiusDam, mask);
		for (int i = 0; i < objs.Length; i++)
		{
			EnemyScript e = objs[i].GetComponent<EnemyScript>();
            e.Damage(dam, type, true, scrTower);

		}

        Damage(dam, type, true, scrTower);
	}

    public void DamageAreaTowers(float dam, float radiusDam, LayerMask mask, TypeDamage type)
    {
        Collider[] objs = Physics.OverlapSphere(transform.position, radiusDam, mask);
        for (int i = 0; i < objs.Length; i++)
        {
            TowersHp e = objs[i].GetComponent<TowersHp>();
            e.Damage(dam, type);

        }
    }

    protected override void Des()
    {
        if (acidLarva)
        {
            AudioManager.instance.Play("ExplCreeps");
            DamageAreaTowers(curDam, radiusBlast, mask, typeDamage);
        }
        
        base.Des();
    }
}
