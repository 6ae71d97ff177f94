/*
 * Enemy that latches onto a target once it is closer than radiusBlast minus 2 and keeps stop set
 * until that tower is farther than radiusBlast.
 */
using UnityEngine;

public class Roach : EnemyScript {

	// Update is called once per frame
	protected override void Update()
    {
        base.Update();

        if(target != null && lastTarget == null && 
            Vector3.Distance(target.position, transform.position) < radiusBlast - 2f)
        {
            lastTarget = target;
        }

        if(lastTarget != null)
        {
            stop = true;

            if(Vector3.Distance(lastTarget.position, transform.position) > radiusBlast)
            {
                lastTarget = null;
            }
        }
        else
        {
            stop = false;
        }
	}
}
