/*
 * Describes a box around the object that collects navigation nodes and hands out random points on
 * them. The bounds are fixed in Awake, so later size or position changes are not seen.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnArea : MonoBehaviour
{
	public Vector3 size;
	public PersonAttributes requirements;

	private List<NavigationNode> navigationNodes;

	private Vector3 minPosition;
	private Vector3 maxPosition;

	// Use this for initialization
	void Awake ()
	{
		navigationNodes = new List<NavigationNode>();
		minPosition = transform.position  - (size * 0.5f);
		maxPosition = minPosition + size;
	}

	public void OnDrawGizmosSelected(){
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(transform.position, size);
	}

	public bool IsPointInside(Vector3 point){
		// Only x and z are tested, with strict bounds, so height is ignored and points on an edge
		// count as outside.
		if(point.x>minPosition.x && point.x < maxPosition.x && point.z > minPosition.z && point.z < maxPosition.z)
			return true;
		return false;
	}

	public bool IsNodeInside(NavigationNode node){
		if( IsPointInside(node.vertices[0]) && IsPointInside(node.vertices[1]) && IsPointInside(node.vertices[2]) )
			return true;
		return false;
	}

	public void AddNode(NavigationNode node){
		navigationNodes.Add (node);
	}

	public Vector3 RandomPoint(){
		// Returns the origin when no nodes were added; otherwise picks a node uniformly, whatever
		// its size.
		if(navigationNodes.Count==0)
			return Vector3.zero;
		return navigationNodes[Random.Range(0, navigationNodes.Count)].RandomPoint();
	}
}
