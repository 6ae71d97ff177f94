/*
 * A beam enemy. While it has a free, unblocked target inside its view cone and is off cooldown, it
 * draws a line to the target and damages the player every frame. If restoreHp is set, it also
 * heals itself by one point per frame. At all other times the beam is collapsed to the origin.
 */
using UnityEngine;

public class Dragon : EnemyScript
{
    public LineRenderer ray;
    public bool restoreHp;
    bool wasShot;
    public ParticleSystem fxHp;

    protected override void Update()
    {
        canvImgHp.transform.rotation =  camera.transform.rotation;
        Move();
        Attack();
    }

    protected override void Attack()
    {
        if(ft > 0)
        {
            ft -= Time.deltaTime;
        }
        // One boost charge is spent on every call, whether the beam fires or not.
        if(shot > 0)
        {
            shot--;
            curDam =  damage + damage * 0.25f; 
        }else
        {
            curDam =  damage;
        }

        // Потеря цели.
        if(!target || !laserFree || block || live)
        {
            if(wasShot)
            {
                ft = fireRate;
                wasShot = false;
            }

            ray.SetPosition(0, Vector3.zero);
            ray.SetPosition(1, Vector3.zero);
            return;
        }
        
        Vector3 shoot = player.transform.position - transform.position;
        if(ft <= 0 && Vector3.Angle(shoot, transform.forward) < visibleAngle)
        {
            ft -= Time.deltaTime;

            if (!wasShot) {
				AudioManager.instance.Play (nameSound);
			}
			wasShot = true;

            // A burst lasts until ft falls below -0.5, which is about half a second of firing
            // frames, then the cooldown restarts. With fireRate 2 the cycle is roughly 2 s off and
            // 0.5 s on.
            if(ft < -0.5f)
            {
                ft = fireRate;
            }

            ray.SetPosition(0, ray.transform.position);
            ray.SetPosition(1, target.position);

            player.Damage(curDam, typeDamage);
            RestoreHp();
        }
        else
        {
            ray.SetPosition(0, Vector3.zero);
            ray.SetPosition(1, Vector3.zero);

            if(wasShot)
            {
                ft = fireRate;
                wasShot = false;
            }
        }
    }
    void RestoreHp () {
		if(!restoreHp)return;
		fxHp.Play();

		curHp ++;
		if (curHp >= maxHp) {
			curHp = maxHp;
		}

		imgHp.color = ColorHP();
		imgHp.fillAmount = curHp/maxHp;
	}
}
