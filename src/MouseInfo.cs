/*
 * Each frame, copies the mouse position into inspector fields, both in pixels and as main-camera
 * viewport coordinates, where 0 to 1 spans the view.
 */
using UnityEngine;

[AddComponentMenu("Debug/Print Mouse Info")]
public class MouseInfo : MonoBehaviour  {

	public float mouseX;
	public float mouseY;
	public float normX;
	public float normY;
	
	
	void  Start (){
	}
	
	
	void  Update (){
		mouseX = Input.mousePosition.x;
		mouseY = Input.mousePosition.y;
		
		normX = Camera.main.ScreenToViewportPoint( Input.mousePosition ).x;
		normY = Camera.main.ScreenToViewportPoint( Input.mousePosition ).y;
		
	}

}
