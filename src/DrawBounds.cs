/*
 * Draws a wire gizmo box around the object's renderer bounds, or its mesh bounds when mesh is set,
 * and can log the box's centre and size.
 */
using UnityEngine;

public class DrawBounds : MonoBehaviour
{
	public bool mesh = false;

	void OnDrawGizmos() { 
		Bounds b = !mesh ? 
				Utilities.GetRendererBounds (gameObject) : 
				Utilities.GetMeshBounds (gameObject);
		
		Gizmos.DrawWireCube (b.center, b.size); 
	}

	[ContextMenu("Print bounds info")]
	void PrintBoundsInfo() { 
		Bounds b = !mesh ? 
				Utilities.GetRendererBounds (gameObject) : 
				Utilities.GetMeshBounds (gameObject);
		
		Debug.Log (b.center + " " + b.size); 
	}
}
