/*
 * Relays Unity's visibility callbacks to delegates, calling each one only while the component is
 * enabled and a handler is assigned.
 */
using UnityEngine;

public class VisibilityNotifier : MonoBehaviour
{
	public OnBecameVisibleDelegate becameVisible;
	public OnBecameInvisibleDelegate becameInvisible;

    void OnBecameVisible()
    {
		if (enabled && becameVisible != null)
		{
			becameVisible();
		}
	}
         
	void OnBecameInvisible() 
    {
		if (enabled && becameInvisible != null)
		{
			becameInvisible();
		}
	}
}
