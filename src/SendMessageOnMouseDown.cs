using UnityEngine;

/// <summary>
/// The name says mouse down, but the message goes out on every drag frame.
/// </summary>
public class SendMessageOnMouseDown : MonoBehaviour
{
    //This script sends a message to the target GameObject while this object's collider is dragged with the mouse.
    public GameObject target;
    public string messageName;
	
	public void OnMouseDrag()
	{
        if ( target ){
			// Nothing is sent while no target is assigned.
			target.SendMessage(messageName);
		}
	}
	
	public void OnMouseEnter()
	{
		// Requires a GUITexture on the same object; hover dims it and exit restores gray.
		GUITexture guiTexture = ((GUITexture)GetComponent (typeof ( GUITexture )));
		Color newColor = new Color(0.6f, 0.6f, 0.6f, 0.5f);
		
		guiTexture.color = newColor;
	}
	
	public void OnMouseExit()
	{
		GUITexture guiTexture = ((GUITexture)GetComponent (typeof ( GUITexture )));
		
		guiTexture.color = Color.gray;
	}
	
}
