/*
 * A link between two Node objects, from startNode to endNode.
 */
using UnityEngine;

public class Edge
{
	public Node startNode;
	public Node endNode;

	public Edge(Node from , Node to)
	{
		startNode = from;
		endNode = to;
	}
		
}
