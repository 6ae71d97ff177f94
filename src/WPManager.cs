/*
 * Builds a waypoint graph at start from the grandchildren of the PanelHex object and draws it
 * every frame. Every grandchild becomes a node. Each Link adds an edge from node1 to node2, plus
 * the reverse edge when it is BI.
 */
using UnityEngine;

public class WPManager : MonoBehaviour {

    public Transform panelHex;
    public GameObject[] waypoints;
    public Link[] links;
    public Graph graph = new Graph();
    private int hexId = 0;
	// Use this for initialization
	void Start () {
        // panel has gameobjects of hexes
        panelHex = GameObject.Find("PanelHex").transform;

        // filling waypoints
        for (int i = 0; i < panelHex.childCount; i++)
        {
            for (int j = 0; j < panelHex.GetChild(i).childCount; j++)
            {
                // waypoints must already be sized for every grandchild; a shorter array throws
                // IndexOutOfRangeException.
                waypoints[hexId] = panelHex.GetChild(i).GetChild(j).gameObject;
                hexId++;
            }
        }

        if (waypoints.Length > 0)
        {
            foreach (GameObject wp in waypoints)
            {
                graph.AddNode(wp, true, true, true);
            }
            foreach (Link l in links)
            {
                graph.AddEdge(l.node1, l.node2);
                if (l.dir == Link.direction.BI)
                {
                    graph.AddEdge(l.node2, l.node1);
                }
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
        graph.debugDraw();
	}

}
