/*
 * An enemy that spins its body and, after it has had a target for a total of 1.2 seconds,
 * explodes. The explosion damages every tower collider in its blast radius, then the enemy
 * destroys itself through the base death routine. Until it explodes, it runs the base firing and
 * movement each frame.
 */
using UnityEngine;

public class Bane : EnemyScript
{
    public float speedRot = 40f;
    Transform body;
    /// <summary>
    /// Self-destruct countdown. It only runs down on frames that have a target, so losing the
    /// target pauses it.
    /// </summary>
    float at = 1.2f;

    protected override void Start()
    {
        base.Start();
        body =  transform.GetChild(0);
    }

    protected override void Update()
    {
        canvImgHp.transform.rotation =  camera.transform.rotation;
        RadiusSigh();
        body.Rotate( Vector3.right, speedRot * 10 * Time.deltaTime);

        if(target) at -= Time.deltaTime;
        if(at < 0)
        {
            Attack();
        }
        Fire();
        Move();
    }

    protected override void Des()
    {
        AudioManager.instance.Play("ExplCreeps");
        base.Des();
        at = 0.5f;
    }

    protected override void Attack()
    {
        DamageAreaTowers(damage,  radiusBlast,  mask,  typeDamage);
        Des();
    }
    
    public void DamageAreaTowers(float dam, float radiusDam, LayerMask mask, TypeDamage type) {
        Collider[] obj = Physics.OverlapSphere(transform.position, radiusDam, mask);
        // While boost charges remain, each blast uses one and adds a quarter to the damage: a
        // damage of 40 becomes 50.
        if(shot > 0)
        {
            shot--;
        curDam =  damage + damage * 0.25f; 
        }else
        {
            curDam =  damage;
        }
        for (int i = 0; i < obj.Length; i++) {
            TowersHp t = obj[i].GetComponent<TowersHp>();
            t.Damage(curDam, type);
        }	
    }

    public virtual void DamageArea(float dam, float radiusDam, LayerMask mask, TypeDamage type) {
        Collider[] obj = Physics.OverlapSphere(transform.position, radiusDam, mask);

        for (int i = 0; i < obj.Length; i++) {
            EnemyScript t = obj[i].GetComponent<EnemyScript>();
            t.Damage(dam, type, true, scrTower);
        }	
        // The caster takes the same damage as every enemy it finds.
        Damage(dam, type, true, scrTower);
    }
}
