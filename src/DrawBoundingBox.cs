using UnityEngine;

public class DrawBoundingBox : MonoBehaviour 
{
	//We can set it in the inspector
	public Color color = Color.white;
	
	//Draw the Box
	void OnDrawGizmos()
	{
		Gizmos.color = color; // Set the gizmo color.
		// Uses world-space renderer bounds, so the box is axis aligned.
		Bounds b = renderer.bounds; // Get the bounds.
		Gizmos.DrawWireCube(b.center, renderer.bounds.size); // Draw the bounds box!
	}
}
