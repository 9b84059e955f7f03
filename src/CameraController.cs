/*
 * Editor helper that holds an array of child camera transforms. Reset moves the holder to the
 * world origin, and the Add Camera menu action creates a numbered child at the holder's pose and
 * appends its transform.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Camera/Camera Controller")]
public class CameraController : NPC
{
	public Transform[] cameras;
	
	private void Reset()
	{
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
	}
	
	[ContextMenu("Add Camera")]
	void AddCamera()
	{
		GameObject GO = new GameObject("Pos " + (cameras.Length+1));
		GO.AddComponent(typeof(CameraPosition));
		GO.transform.parent = transform;
		GO.transform.position = transform.position;
		GO.transform.rotation = transform.rotation;
		GO.camera.depth = 1;
		// Arrays cannot grow, so the entries are copied into an ArrayList, extended and converted
		// back into a new array that replaces the old one.
		System.Collections.ArrayList l = new System.Collections.ArrayList(cameras);
		l.Add(GO.transform);
		cameras = l.ToArray(typeof(Transform)) as Transform[];
	}
}
