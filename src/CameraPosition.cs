/*
 * Renders a disabled camera's view into an off-screen texture and draws it as a small preview
 * window from a scene GUI callback. A static list of per-camera caches, shared by every instance,
 * keeps one RenderTexture per camera. A camera is re-rendered only when it has moved or turned, or
 * when a larger size is asked for. Disabling any instance destroys every cached texture and drops
 * the list.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class CameraPosition : MonoBehaviour {
	/// <summary>
	/// Pairs a camera with its last rendered texture, size and pose. Width starts at 0, so the
	/// first Update with a positive width always renders.
	/// </summary>
	class CameraCache {
		public Camera camera;
		public int width;
		public int height = 9;
		public Vector3 position;
		public Quaternion rotation;
		public RenderTexture texture;

		public CameraCache (Camera camera, int width, int height) {
			this.camera = camera;
			this.position = camera.transform.position;
			this.rotation = camera.transform.rotation;
			Update (width, height);
		}
		public void Clear () {
			DestroyImmediate (texture);
		}
		public void Update (int width, int height) {
			// An unmoved camera given a smaller size reuses its existing, larger texture. A moved
			// camera whose size changed gets a new texture of exactly that size.
			if (position != camera.transform.position || rotation.x != camera.transform.rotation.x || rotation.y != camera.transform.rotation.y || rotation.z != camera.transform.rotation.z || rotation.w != camera.transform.rotation.w || this.width < width || this.height  < height) {
				if (this.width != width || this.height != height) {
					if (texture)
						DestroyImmediate (texture);
					texture = new RenderTexture (width, height, 16);
					this.width = width;
					this.height = height;
				}
				// The camera's own target is restored after rendering, so only this call draws
				// into the cached texture.
				var backup = camera.targetTexture;
				camera.targetTexture = texture;
				camera.Render ();
				GL.LoadPixelMatrix ();
				camera.targetTexture = backup;
				position = camera.transform.position;
				rotation = camera.transform.rotation;
			}
		}
	}

	static Material blit = new Material("Shader \"\" { Properties { _MainTex ( \"\", ANY) = \"\" } SubShader { Pass { SetTexture [_MainTex] } }}");

	static ArrayList s_Cameras;

	static Texture GetCameraTexture (Camera cam, int width, int height) {
		if (s_Cameras == null)
			s_Cameras = new ArrayList();
		
		foreach (CameraCache cache in s_Cameras) {
			if (cache.camera == cam) {
				cache.Update (width, height);
				return cache.texture;
			}
		}
		
		CameraCache newCache = new CameraCache (cam, width, height);
		s_Cameras.Add (newCache);
		return newCache.texture;
	}

	void OnDisable () {
		if (s_Cameras != null) {
			foreach (CameraCache cache in s_Cameras) {
				cache.Clear();
			}
			s_Cameras.Clear();
			s_Cameras = null;
		}
	}

	void Reset () {
		// The camera is kept disabled here and in Start and OnDrawGizmos, so it draws only when
		// the cache calls Render.
		camera.enabled = false;
		camera.fieldOfView = 47f;
	}

	void Start () {
		camera.enabled = false;
	}

	void OnDrawGizmos () {
		camera.enabled = false;
	}

    public bool OnSceneEvent(Event e)
    {
		// The preview is 30% of the screen width at 16:9; a 1280-pixel screen gives 384 by 216.
		int width = (int)(Screen.width * .3f);
		int height = width * 9 / 16;
        Texture tex = GetCameraTexture(camera, width, height);
        Rect r = new Rect(
			GUI.skin.window.layout.padding.left, 
			GUI.skin.window.layout.padding.bottom,
			width + GUI.skin.window.layout.padding.horizontal,
			height + GUI.skin.window.layout.padding.vertical);
		GUI.BeginWindow(r, name);
		Rect texr = new Rect(
			GUI.skin.window.layout.padding.left, 
			GUI.skin.window.layout.padding.bottom,
			width,
			height);
		Handles.DrawGUITexture(texr,tex,blit);
		GUI.EndWindow( );
        return false;
    }
}
