/*
 * Scene-view aid: with draw on, each object tagged StaticObstacles gets a flat filled rectangle at
 * the base of its renderer bounds, blue for the car layer and color otherwise, plus a black
 * outline 1.2 units wider and deeper, or 0.6 per side.
 */
using UnityEngine;

public class DrawStaticObstacles : MonoBehaviour {
	public bool draw = false;
	public Color color = new Color();
	
	void OnDrawGizmos()
	{
		if(draw)
		{
			GameObject[] g = GameObject.FindGameObjectsWithTag("StaticObstacles");
			foreach(GameObject go in g)
			{
				Bounds GObounds = Utilities.GetRendererBounds(go);
				Gizmos.color = go.layer == Utilities.carLayer ? Color.blue : color;
				// center.y minus extents.y is the bottom of the bounds, and a zero height makes
				// the box a flat rectangle.
				Gizmos.DrawCube(new Vector3(GObounds.center.x, GObounds.center.y - GObounds.extents.y, GObounds.center.z), new Vector3(GObounds.size.x, 0, GObounds.size.z));
				Gizmos.color = Color.black;
				Gizmos.DrawWireCube(new Vector3(GObounds.center.x, GObounds.center.y - GObounds.extents.y, GObounds.center.z), new Vector3(GObounds.size.x + 1.2f, 0f , GObounds.size.z +1.2f));
			}
		}
	}
	
	[ContextMenu("Toggle draw static obstacles")]
	void ToggleDraw()
	{
		draw = !draw;
	}
}
