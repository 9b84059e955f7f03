/*
 * Clicking this object's collider loads the level at build index 0.
 */
using UnityEngine;

public class FullScreen : MonoBehaviour {

	void OnMouseDown()
	{
		Application.LoadLevel(0);
	}
}
