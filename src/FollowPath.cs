/*
 * Moves the object along the path held by the WPManager's Graph. Awake caches the waypoints and
 * graph so that Start can set the starting node from hexBorn. While canGo is set, LateUpdate
 * advances currentWP whenever the object comes within accuracy of the current point. It turns
 * toward the next point on the horizontal plane and moves forward only when it faces that point
 * within angle degrees. An empty or finished path clears moving and removes the blueprint.
 */
using UnityEngine;

public class FollowPath : MonoBehaviour {

	private Transform goal;
	public GameObject wpManager;
	private GameObject[] wps;
	public GameObject currentNode;
	private int currentWP = 0;
	public float speed = 5.0f;
	public float accuracy = 1.0f;
	public float rotSpeed = 2.0f;
	public float angle = 10.0f;
	public int hexBorn;
    private Graph g;
	public int lastHex;
	[HideInInspector]
	public BlueprintModel blueprint;
	public bool moving;
    [HideInInspector]
    public CannonType vehicleScr;
	public bool canGo;
	// Use this for initialization

	void Awake()
	{
		wps = wpManager.GetComponent<WPManager>().waypoints;
		g = wpManager.GetComponent<WPManager>().graph;
	}
	void Start () {
        vehicleScr = GetComponent<CannonType>();
      
        currentNode = wps[hexBorn];
      
        
       
		
	}
    
	public bool tutStop;
	void OnMouseUpAsButton()
	{
		if (LevelData.instance.curBluprint != null)
		{
			return;
		}
		if (moving==false && tutStop == false)
		{

		}


	}
    
    // Update is called once per frame
    void LateUpdate () {
		if (canGo == false)
		{
			return;
		}
		if(g.getPathLength()==0 || currentWP == g.getPathLength())
		{
			moving = false;
			if(blueprint)
			{
				blueprint.Des();
			}

			return;
		}
		moving = true;
		currentNode = g.getPathPoint(currentWP);
		if(Vector3.Distance(g.getPathPoint(currentWP).transform.position,transform.position)<accuracy)
		{
			currentWP++;
		}
		if(currentWP<g.getPathLength())
		{
			goal = g.getPathPoint(currentWP).transform;
			Vector3 lookAtGoal = new Vector3(goal.position.x, this.transform.position.y, goal.position.z);
			Vector3 direction = lookAtGoal - this.transform.position;
			this.transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * rotSpeed);

			// With angle 10, a goal 15 degrees off to the side makes the object turn in place
			// without advancing.
			if(Vector3.Angle(goal.position-transform.position,transform.forward)<angle)
			{
				transform.Translate(0, 0, speed * Time.deltaTime);
			}
		}

	}
}
