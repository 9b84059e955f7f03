using UnityEngine;

public class StartDeactivated : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Runs in Awake, so the object is switched off before any Start on it.
		gameObject.active = false;
	}
	
}
