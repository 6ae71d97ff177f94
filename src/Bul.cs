/*
 * A ranged enemy. When its cooldown has ended and the player is inside its view angle, it plays
 * its shot effect and damages every tower collider within 4 units of the player.
 */
using UnityEngine;

public class Bul : EnemyScript
{
    public ParticleSystem impact;
    WaitForSeconds impWait = new WaitForSeconds(1.5f);

    protected override void Attack()
    {
        ft -= Time.deltaTime;

        if(!player)return;

        Vector3 shoot = player.transform.position - transform.position;
        // The cooldown keeps ticking while the player is out of view, so a shot fires on the first
        // frame the player is inside the cone.
        if(ft > 0 ||  Vector3.Angle(shoot, transform.forward) > visibleAngle )
        {
            fxShoot.Stop();
            return;
        }
        ft = fireRate;

        if(shot > 0)
        {
            shot--;
            curDam =  damage + damage * 0.25f; 
        }else
        {
            curDam =  damage;
        }
        fxShoot.Play();
        FxManager.instance.ImpactBul(player.transform);
        DamForPlayer(player.transform);
    }
    
    void DamForPlayer(Transform pos){
        Collider[] obj = Physics.OverlapSphere(pos.position, 4, mask);
        for (int i = 0; i < obj.Length; i++) {
            TowersHp t = obj[i].GetComponent<TowersHp>();
            t.Damage(curDam, typeDamage);
        }
    }
}
