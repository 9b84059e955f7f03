/*
 * Keeps a single MouseManager and answers whether the pointer is over something that should block
 * clicks. That is either a GUILayer element on any camera or the screen area of a camera
 * registered with AddBlockingCamera.
 */
using UnityEngine;
using System.Collections;

public class MouseEventArgs  
{
	private enum Type
	{
		ButtonUp = 1,
		ButtonDown = 0,
		DblClick = 3,
		Click = 2
	}

}

public class MouseManager : MonoBehaviour 
{
	
	//----------------------------------------------------------------------------------------------------
	//  EVENTS
	//----------------------------------------------------------------------------------------------------
	delegate void MouseEventHandler(object source, MouseEventArgs e);

	public static MouseManager get;

	ArrayList m_BlockingCameras = new ArrayList ();

	void Awake ()
	{
		get = this;
	}

	void  Update ()
	{
		if (Input.GetMouseButtonDown (0)) {
		}
	}

	public bool IsBlocked ()
	{
		Vector3 mousePos = Input.mousePosition;
		
		foreach (Camera c in Camera.allCameras) {
			GUILayer gui = c.GetComponent (typeof(GUILayer)) as GUILayer;
			if (gui != null) {
				if (gui.HitTest (mousePos) != null)
					return true;
			}
		}
		
		foreach (Camera camera in m_BlockingCameras) {
			Vector3 viewportPoint = camera.ScreenToViewportPoint (mousePos);
			Debug.Log (viewportPoint);
			// Viewport coordinates run from 0 to 1 across a camera's rect, so only points inside
			// that rect block; a point on the rect's far edge at exactly 1 does not.
			if (viewportPoint.x >= 0 && viewportPoint.x < 1 && viewportPoint.y >= 0 && viewportPoint.y < 1)
				return true;
		}
		
		return false;
	}
	
	public void AddBlockingCamera (Camera c)
	{
		m_BlockingCameras.Add (c); 
	}
	
	/// <summary>
	/// ArrayList.Remove drops only the first match.
	/// </summary>
	public void RemoveBlockingCamera (Camera c)
	{
		m_BlockingCameras.Remove (c); 
	}
}
