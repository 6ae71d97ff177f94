using UnityEngine;

/// <summary>
/// Adds nothing to the base behaviour. The distinct type lets prefabs select it.
/// </summary>
public class RoachTut : EnemyScript {

	// Update is called once per frame
	protected override void Update()
    {
        base.Update();

	}
}
