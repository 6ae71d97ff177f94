using UnityEngine;

/// <summary>
/// Support enemy that, every fireRate seconds, boosts nearby enemies instead of attacking towers.
/// </summary>
public class Brain : EnemyScript
{
    protected override void Update()
    {
        canvImgHp.transform.rotation =  camera.transform.rotation;
        Move();
        Attack();
    }

    /// <summary>
    /// Left empty so that the base targeting never runs for this enemy.
    /// </summary>
    protected override void RadiusSigh(){}

    protected override void Attack()
    {
        ft -= Time.deltaTime;
        if(ft > 0)
        {
            fxShoot.Stop();
            return;
        }
        ft = fireRate;
        AudioManager.instance.Play("Brain");
        obj = Physics.OverlapSphere(transform.position, radiusBlast, mask);
        if (obj.Length > 1){
            fxShoot.Play();
        }
        // The Brain's own collider is among the hits and is skipped, which is why the effect
        // needs more than one hit.
        for (int i = 0; i < obj.Length; i++) {
            EnemyScript  enemy = obj[i].GetComponent<EnemyScript>();
            if (enemy != this) enemy.IncreaseDamage();
        }
    }
}
