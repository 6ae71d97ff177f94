/*
 * Unity component that holds a float time field and an integer id, which starts at 1.
 */
using UnityEngine;

public class NotifyCntrl : MonoBehaviour{

	float curTime;

	int id = 1;

	public void TurnOnNotif(int time) 
	{
	}
}
