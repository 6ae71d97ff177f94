/*
 * Enemy variant that disrupts towers instead of shooting one. Each one-second scan sets aim if any
 * uncamouflaged tower is in range, then calls Attack. When the cooldown has elapsed, Attack calls
 * LessDamage on every uncamouflaged tower found.
 */
using UnityEngine;

public class Impuls : EnemyScript {

    bool aim;

    // Update is called once per frame
    protected override void Update()
    {
        canvImgHp.transform.rotation = camera.transform.rotation;
        Move();
        Fire();
        // ft ticks here every frame because Attack runs only from the once-per-second scan.
        ft -= Time.deltaTime;
	}

    protected override void RadiusSigh()
    {
        obj = Physics.OverlapSphere(transform.position, radiusBlast, mask);

        // Each scan starts with no aim; only an uncamouflaged tower in range sets it.
        aim = false;

        for(int i = 0; i < obj.Length; i++)
        {
            if(!obj[i].GetComponent<CannonType>().camouflage)
            {
                aim = true;
            }
        }

        Attack();
    }

    protected override void Attack()
    {
        if(!aim)
        {
            return;
        }

        if(ft > 0)
        {
            fxShoot.Stop();
            return;
        }

        ft = fireRate;

        fxShoot.Play();

        AudioManager.instance.Play("Impuls");

        for(int i = 0; i < obj.Length; i++)
        {
            if(!obj[i].GetComponent<CannonType>().camouflage)
            {
                obj[i].GetComponent<CannonType>().LessDamage();
            }
        }
    }
}
