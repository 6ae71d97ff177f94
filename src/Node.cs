/*
 * A graph vertex made from a GameObject. Its position is copied once at construction and is not
 * updated if the object moves. The f, g, h and cameFrom fields are left for other code to fill.
 */
using System.Collections.Generic;
using UnityEngine;

public class Node {

	public List<Edge> edgelist = new List<Edge>();
	public Node path;
	public GameObject id;
	public float xPos;
	public float yPos;
	public float zPos;
    public float f;
    public float g;
    public float h;
    public Node cameFrom;

	public Node(GameObject i){
		id = i;
		xPos = i.transform.position.x;
		yPos = i.transform.position.y;
		zPos = i.transform.position.z;
		path = null;
	}

	public GameObject getId(){
		return id;
	}

}
