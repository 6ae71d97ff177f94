/*
 * Spawn point that adds nothing to CreateEnemy and is found by PoolEnemies like any CreateEnemy.
 */
using UnityEngine;

public class SpawnBane : CreateEnemy {

}
