/*
 * Preallocates inactive enemies for each spawn point, hands them out and takes them back. Start
 * numbers each CreateEnemy and sizes its pool to its largest wave, then creates that many enemies.
 * CallObject activates a free slot, where can true means in use. ReturnToPool hides the enemy at
 * once, then after 0.3 s resets its position, frees the slot and calls NullData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolEnemies : MonoBehaviour {

	public static PoolEnemies instance{get; set;}

	Transform parent;

	CreateEnemy[] spawn;
	int[] countObj;
    WaitForSeconds st = new WaitForSeconds(0.3f);

	public CountEnemy ce;

	// Use this for initialization
	void Start () {

		instance = this;

		parent = GameObject.Find("FolderEnemies").transform;
		spawn = FindObjectsOfType<CreateEnemy>();
		for (byte i = 0; i < spawn.Length; i++)
		{
			spawn[i].numSpawn = i;
		}
		countObj = new int[spawn.Length];
		ce.spawn = new SpawnPool[spawn.Length];

		CreateObjects();
	}

	void CreateObjects()
	{
		for (int i = 0; i < spawn.Length; i++)
		{
			countObj[i] = CountInSpawn(i);

			ce.spawn[i].count = new EnemyScript[countObj[i]];
			ce.spawn[i].can = new bool[countObj[i]];

			for (int k = 0; k < countObj[i]; k++)
			{
				GameObject g = Instantiate(spawn[i].prefab, parent.position, Quaternion.identity);
				ce.spawn[i].count[k] = g.GetComponent<EnemyScript>();
				ce.spawn[i].count[k].num = k;
				ce.spawn[i].count[k].spawn = i;
				ce.spawn[i].count[k].transform.parent = parent;
				ce.spawn[i].count[k].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns the largest entry in countInWave, so the pool can hold the biggest wave; at least
	/// one entry is required.
	/// </summary>
	int CountInSpawn(int s)
	{
		int i = spawn[s].countInWave[0];

		if(spawn[s].countInWave.Length > 1)
		{
			for (int a = 1; a < spawn[s].countInWave.Length; a++)
			{
				if (i < spawn[s].countInWave[a])
				{
					i = spawn[s].countInWave[a];
				}
			}
		}
		return i;
	}

	/// <summary>
	/// Takes the first free slot. If every slot is in use, the loop makes one pass and returns
	/// without spawning.
	/// </summary>
	public void CallObject(byte num, Transform pos, GameObject way)
	{
		byte i = 0;
		bool check = false;

		while (!check)
		{
			if(!ce.spawn[num].can[i])
			{
				ce.spawn[num].count[i].transform.position = pos.position;
				ce.spawn[num].count[i].wayPoint = way;
				ce.spawn[num].count[i].Go();
				ce.spawn[num].count[i].gameObject.SetActive(true);

				check = true;

				ce.spawn[num].can[i] = true;
			}

			i++;

			if(i >= ce.spawn[num].count.Length)
			{
				i = 0;
				check = true;
			}
		}
	}

	public void ReturnToPool(int n, int s)
	{
        ce.spawn[s].count[n].gameObject.SetActive(false);
        StartCoroutine(Ret(n, s));
	}

	IEnumerator Ret(int n, int s)
	{
        yield return st;
		ce.spawn[s].count[n].transform.position = parent.position;
        ce.spawn[s].can[n] = false;
        ce.spawn[s].count[n].NullData();
    }
}
