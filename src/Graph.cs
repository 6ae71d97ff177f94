using System.Collections.Generic;
using UnityEngine;

public class Graph {

	List<Node> nodes = new List<Node>();
	List<Node> pathList = new List<Node>();

	/// <summary>
	/// Only the node is added; the three flags the callers pass are not stored.
	/// </summary>
	public void AddNode(GameObject id, bool first, bool second, bool third){
		nodes.Add(new Node(id));
	}

	/// <summary>
	/// Puts one Edge from the start node to the end node on the start node's edgelist.
	/// </summary>
	public void AddEdge(GameObject fromNode, GameObject toNode){
		Node from = findNode(fromNode);
		Node to = findNode(toNode);
		if (from != null && to != null){
			from.edgelist.Add(new Edge(from, to));
		}
	}

	Node findNode(GameObject id){
		foreach (Node n in nodes){
			if (n.getId() == id)
				return n;
		}
		return null;
	}

	public int getPathLength(){
		return pathList.Count;
	}

	public GameObject getPathPoint(int index){
		return pathList[index].id;
	}

	public void debugDraw(){
		foreach (Node n in nodes){
			foreach (Edge e in n.edgelist){
				Debug.DrawLine(e.startNode.id.transform.position, e.endNode.id.transform.position);
			}
		}
	}

}
