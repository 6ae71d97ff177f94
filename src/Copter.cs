/*
 * Weapon system for a drone tower. It climbs until its local height reaches 5, then circles about
 * 5 units above the house transform and fires at the current enemy on a fireRate timer. The enemy,
 * house, up flag and damage values are inherited from WeaponSystem. Each shot also lowers the
 * owning cannon's bullCount, which ends CannonType's damage cut.
 */
using UnityEngine;

public class Copter : WeaponSystem {

	[System.Serializable]
	public class Cop
	{
		[HideInInspector]
		public Transform copter;
		public Transform height;
	
		public float step = 7;
		public float speed = 10f;
		public float spin = 3f;
	}
	[Header("Copter")]
	public Cop copter;
	private Vector3 dir;
    private EnemyScript curEnemy;
    private bool canFly;
    private float fr;
    private float dist;
	// Use this for initialization
	void Start () {
		copter.copter = transform;
		copter.height = transform.parent.parent.GetChild(6).transform;
        hpScr = GetComponent<TowersHp>();
		
	}
	void FixedUpdate()
	{
		Up();
        curEnemy = enemy;
		MoveOnCircle();
	}
	void Up()
	{
		if(up==false)
		{
			return;
		}
		copter.copter.Translate(0, copter.step * Time.deltaTime,0);
        canFly = true;
		if(copter.copter.localPosition.y>=5)
		{
			up = false;
		}
	}
	void MoveOnCircle()
	{
		// Orbiting starts at 4.5, half a unit before the climb stops.
		if (copter.copter.localPosition.y<4.5f || house == null)
		{
			return;
		}
        dir = house.position + new Vector3(0,5,0) - copter.copter.position;
        // Turning is capped at spin degrees per second while the drone always moves forward, so it
        // curves around the point instead of flying straight at it.
        copter.copter.rotation = Quaternion.RotateTowards(copter.copter.rotation, Quaternion.LookRotation(dir), Time.deltaTime * copter.spin);
        copter.copter.Translate(0, 0, copter.speed * Time.deltaTime);
		// fr keeps counting down without an enemy, so a new enemy can be hit at once. Both
		// branches below fire the same way; they differ only in the sound, chosen by upgrade[1]'s
		// level.
		fr -= Time.deltaTime;
        if (curEnemy == null)
        {
            fxAttack[0].Stop();
            return;
        }
        if (OverallTechCannon.instance.vhUpgr[typeVeh].upgrade[1].lvl == 0 && fr < 0)
        {
            fr = fireRate;
            fxAttack[0].Play();
            AudioManager.instance.DroneSound();
            curEnemy.Damage(damage, typeDamage, true, null);
            cannon.bullCount -= 1;
        }
        else if (OverallTechCannon.instance.vhUpgr[typeVeh].upgrade[1].lvl > 0 && fr < 0)
        {
            fr = fireRate;
            AudioManager.instance.Play("Drone2");
            fxAttack[0].Play();
            curEnemy.Damage(damage, typeDamage, true, null);
            cannon.bullCount -= 1;
        }
	}
}
