using UnityEngine;

/// <summary>
/// Fits a 16:9 viewport inside the screen, with bars at the top and bottom or at the sides.
/// </summary>
public class Letterboxer : MonoBehaviour {
	
	// Letterbox columns or rows to keep fullscreen content at an exact aspect ratio regardless of the user's screen size
	// Attach this script to every camera that you want to have letterboxing
	
	const float aspect = 16.0f/9.0f;
	
	Color color;
	static float screenAspect;
	Rect cameraRect;
	
	public void OnEnable() {
		// Not all devices allow you to check their supported resolutions, so we just go with whatever's reported back
		float width = Screen.width;
		float height = Screen.height;
		screenAspect = width / height;
		
		// The rect from before letterboxing is kept so OnDisable can restore it.
		cameraRect = camera.rect;
		
		float wa, wb, ha, hb;
		
		// A screen narrower than 16:9 gets bars above and below; at 1280x1024, ha = 720 / 1024 ≈
		// 0.70, which leaves about 0.15 at the top and at the bottom.
		if (aspect > screenAspect) {
			wa = Screen.width / aspect;
			ha = wa / Screen.height;
			camera.rect = new Rect(0,(1 - ha) * 0.5f,1,ha);
		} else if (aspect < screenAspect) {
			wb = Screen.height * aspect;
			hb = wb / Screen.width;
			camera.rect = new Rect((1 - hb) * 0.5f,0,hb,1);
		}
	}
	
	public void OnDisable() {
		camera.rect = cameraRect;
	}
	
	public void Start() {
		// Exists for the enabled checkbox
	}
	
	public void OnPreCull() {
		if (!enabled) return;
		
		// Resolution or Aspect Ratio might have changed if in a web player or Mac under Windows Parallels
		float width = Screen.width;
		float height = Screen.height;
		screenAspect = width / height;
		
		float wa, wb, ha, hb;
		
		if (aspect > screenAspect) {
			wa = Screen.width / aspect;
			ha = wa / Screen.height;
			camera.rect = new Rect(0,(1 - ha) * 0.5f,1,ha);
		} else if (aspect < screenAspect) {
			wb = Screen.height * aspect;
			hb = wb / Screen.width;
			camera.rect = new Rect((1 - hb) * 0.5f,0,hb,1);
		}
	}
}
