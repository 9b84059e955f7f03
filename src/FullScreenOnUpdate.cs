using UnityEngine;

public class FullScreenOnUpdate : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		// Forces fullscreen only in the Windows standalone player. Other platforms are left alone.
		if (!Screen.fullScreen && Application.platform == RuntimePlatform.WindowsPlayer)
		{
			Screen.fullScreen = true;
		}
	}
}
