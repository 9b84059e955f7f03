/*
 * Relays mouse up and down from this object's collider to the components on the parent object via
 * SendMessage, so a child collider can trigger the parent's handlers; with DontRequireReceiver, a
 * parent without a handler raises no error.
 */
using UnityEngine;

[AddComponentMenu("Utils/Forward Mouse To Parent")]
public class ForwardMouseToParent : MonoBehaviour {

	public void OnMouseUp()
	{
		transform.parent.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
	}

	public void OnMouseDown()
	{
		transform.parent.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
	}
}
