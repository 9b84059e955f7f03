/*
 * Bakes lighting presets in the editor. For the selected entry of settings it turns on only that
 * entry's lights, renders six cubemaps and three lightmaps with this object's camera, and writes
 * them into the matching CubeLightManager.LightSettings slot. GrabAll walks every entry and then
 * restores the selection. OnDrawGizmos and OnValidate instead render a preview into the manager's
 * debug slot and debugLightMap.
 */
using UnityEngine;
using System;

public class CubeLightRenderer : MonoBehaviour {
	/// <summary>
	/// One lighting preset: the object whose child lights make it up, its ambient color, and the
	/// HDR exposure and boost used while its cubemaps render.
	/// </summary>
	[Serializable]
	public class LightSettings {
		public GameObject lights;
		public Color ambient;
		public float hdrExposure;
		public float hdrBoost;
	}

	public LightSettings[] settings;
	public int current;
	private CubeLightManager lightManager;

	public Material lightmapRender;
	public Rect lightmapRect0;
	public Rect lightmapRect1;
	public Rect lightmapRect2;
	public Texture2D sourceTex0;
	public Texture2D sourceTex1;
	public Texture2D sourceTex2;
	public Texture2D debugLightMap;
	
	public Camera shadowCamera;

	/// <summary>
	/// Forward and up vector pairs for the six cube faces, read by RenderProbe as fwdup[i*2] and
	/// fwdup[i*2+1] in CubemapFace order +X, -X, +Y, -Y, +Z, -Z.
	/// </summary>
	static Vector3[] fwdup = new Vector3[]{ 
		new Vector3 (1, 0, 0), new Vector3 (0, 1, 0),
		new Vector3 (-1, 0, 0), new Vector3 (0, 1, 0),
		new Vector3 (0, 1, 0), new Vector3 (0, 0, -1),
		new Vector3 (0, -1, 0), new Vector3 (0, 0, 1),
		new Vector3 (0, 0, 1), new Vector3 (0, 1, 0),
		new Vector3 (0, 0, -1), new Vector3 (0, 1, 0)
	};

	public void OnValidate() {
		current = Mathf.Clamp (current, 0, settings.Length - 1);
		SetupLights();

		if (lightManager != null && lightManager.debug != null)
			OnDrawGizmos();
	}

	private void SetupLights() {
		for (int i = 0; i < settings.Length; ++i) {
			if (!settings[i].lights)
				continue;

			Component[] components = settings[i].lights.GetComponentsInChildren (typeof(Light));
			foreach (Light light in components) {
				// Only the current preset's lights stay on. Active lights sit one unit back along
				// their facing direction, and the rest are moved out to x = 1000.
				light.enabled = i == current;
				light.transform.position = i == current ?
						-light.transform.forward : new Vector3(1000.0f, 0.0f, 0.0f);
			}
		}
	}

	private Light FindShadowLight() {
		LightSettings settings = this.settings [current];

		Component[] components = settings.lights.transform.GetComponentsInChildren (typeof(Light));
		float maxGrayscale = 0.0f;
		Light brightestLight = null;

		foreach (Light light in components) {
			// Because the test is strictly greater, lights with zero grayscale are never picked
			// and the first of equally bright lights wins. Null is returned when there are no
			// lights or all are black.
			if (light.color.grayscale > maxGrayscale) {
				brightestLight = light;
				maxGrayscale = light.color.grayscale;
			}
		}
		return brightestLight;
	}

	private void RenderLightmaps(bool forReal) {
		if (forReal)
		{
			CubeLightManager.LightSettings settings = GetLightSettings(forReal);
		
			// The lightmaps are rendered in the order 2, 0, 1, each from its own rect and source
			// texture.
			RenderLightmap(settings.lightMap2, lightmapRect2, sourceTex2, forReal);
	
			RenderLightmap(settings.lightMap0, lightmapRect0, sourceTex0, forReal);
	
			RenderLightmap(settings.lightMap1, lightmapRect1, sourceTex1, forReal);	
		}
		else
		{
			RenderLightmap(debugLightMap, lightmapRect1, sourceTex1, forReal);	
		}
	}

	private void RenderLightmap(Texture2D dest, Rect r, Texture2D source, bool forReal) {
		if (!dest)
		{
			Debug.Log("Error: destination lightmap not set");
			return;
		}

		// The culling mask, target and projection are restored at the end, but position and
		// rotation keep the values set here.
		int originalcullingmask = camera.cullingMask;
		RenderTexture target = camera.targetTexture;
		RenderTexture targetsrc = RenderTexture.GetTemporary(dest.width*4, dest.height*4, 16);

		// The ortho view spans the rect, with the camera at height 40 looking down -Y (up +Z) over
		// its centre. Depth 0 to 50 therefore covers heights 40 down to -10.
		Matrix4x4 ortho = Matrix4x4.Ortho (-r.width * 0.5f, r.width * 0.5f, -r.height * 0.5f, r.height * 0.5f, 0.0f, 50.0f);		
		camera.projectionMatrix = ortho;
		camera.transform.rotation = Quaternion.LookRotation (new Vector3 (0, -1, 0), new Vector3 (0, 0, 1));
		camera.transform.position = new Vector3 (r.xMin + r.width * 0.5f, 40.0f, r.yMin + r.height * 0.5f);
		
		camera.cullingMask = 258;
		camera.targetTexture = targetsrc;
		
		// A slope is the horizontal shift per unit of drop along the light. For forward (0.5, -1,
		// 0.25), slopeU = 0.5 and slopeV = 0.25. With no shadow light, 0.2 and -0.1 are used.
		float slopeU = 0.2f, slopeV = -0.1f;
		Light shadowLight = FindShadowLight ();
		if (shadowLight) {
			Vector3 fwd = shadowLight.transform.forward;
			slopeU = -fwd.x / fwd.y;
			slopeV = -fwd.z / fwd.y;
		}
		ShadowRenderer.SetupMatrix (r, shadowCamera, camera, slopeU, slopeV);
		
		// The shadow camera renders first, then the main camera draws with lightmapRender sampling
		// the source. The main camera is enabled only around its own Render call.
		shadowCamera.Render ();
		lightmapRender.mainTexture = source;

		camera.enabled = true;
		camera.Render ();
		camera.enabled = false;
		
		// The 4x image is downsampled to dest size and then blurred back into targetsrc's
		// lower-left quarter, which is exactly dest.width by dest.height. ReadPixels copies that
		// region.
		RenderTexture.active = targetsrc;
		RenderTexture blurredTexture = RenderTexture.GetTemporary(dest.width, dest.height, 0);
		ShadowBlurEffect.DownSample4x (targetsrc, new Rect(0.0f, 0.0f, 1.0f, 1.0f), blurredTexture, new Rect(0.0f, 0.0f, 1.0f, 1.0f)); 
		ShadowBlurEffect.FourTapCone (blurredTexture, new Rect(0.0f, 0.0f, 1.0f, 1.0f), targetsrc, new Rect(0.0f, 0.0f, 0.25f, 0.25f));
		dest.ReadPixels (new Rect(0,0, dest.width, dest.height), 0, 0, true);
		dest.Apply();

		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(targetsrc);
		RenderTexture.ReleaseTemporary(blurredTexture);

		camera.targetTexture = target;
		camera.ResetProjectionMatrix();
		camera.cullingMask = originalcullingmask;
	}

	private CubeLightManager.LightSettings GetLightSettings(bool forReal)
	{
		CubeLightManager.LightSettings s = null;
		// The preview uses the debug slot. Otherwise current 0 to 3 selects dawn, sunshine, night
		// or cloudy, and any other value returns null.
		if (!forReal)
			s = lightManager.debug;
		else
		{
			switch (current) {
			case 0: s = lightManager.dawn;break;
			case 1: s = lightManager.sunshine;break;
			case 2: s = lightManager.night;break;
			case 3: s = lightManager.cloudy; break;
			}
		}
		return s;
	}
	private void RenderCubemaps(bool forReal) {
		Camera cam = camera;

		if (!lightManager || cam == null)
			return;
		
		CubeLightManager.LightSettings settings = GetLightSettings(forReal);
		for (int i=0;i<6;i++)
		{
			Cubemap dest = null;
			switch (i)
			{
			case 0: dest = settings.diffuseCubemap; break;
			case 1: dest = settings.specularCubemap; break;
			case 2: dest = settings.skinCubemap; break;
			case 3: dest = settings.diffuseHDRCubemap; break;
			case 4: dest = settings.specularHDRCubemap; break;
			case 5: dest = settings.skinHDRCubemap; break;
			}
			
			// Slots 0 to 2 use normal range and plain ambient. Slots 3 to 5 are their HDR
			// versions, with _HDRFac and ambient scaled by hdrBoost.
			if (i<3) {
				Shader.SetGlobalFloat("_HDRFac", 1);
				RenderSettings.ambientLight = this.settings[current].ambient;
			}
			else {
				Shader.SetGlobalFloat("_HDRFac", this.settings[current].hdrBoost);
				RenderSettings.ambientLight = this.settings[current].ambient * this.settings[current].hdrBoost;
			}

			// Each HDR cubemap is shot from the same spot as its normal one; for example, i = 1
			// and i = 4 both place the camera at x = 2.
			cam.transform.position = new Vector3 ((i%3)*2,0,0);
			settings.hdrExposure = this.settings[current].hdrExposure;
			RenderProbe (cam, dest);
			dest.Apply ();
		}
	}

	public static void RenderProbe(Camera cam, Cubemap dest)
	{
		if (!cam)
			Debug.LogError("Unable to do it");
	
		RenderTexture target = RenderTexture.GetTemporary (dest.width, dest.width, 0);
		cam.targetTexture = target;
		cam.pixelRect = new Rect (0, 0, dest.width, dest.width);		
		RenderTexture.active = target;

		for (int i = 0; i < 6; ++i) {						
			// The camera looks along each face's vector, and the result is copied into that
			// CubemapFace from the active square target.
			cam.transform.LookAt (cam.transform.position + fwdup [i * 2], fwdup [i * 2 + 1]);
			cam.Render ();
			
			RenderTexture.active = target;
			dest.ReadPixels ((CubemapFace)i, 0, 0, dest.width, dest.width, 0, 0, false);
		}		
		
		dest.Apply ();
		cam.targetTexture = null;
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary (target);

		cam.rect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);
	}

	public void OnDrawGizmos() {
		if (lightManager == null)
			lightManager = (CubeLightManager)FindObjectOfType (typeof(CubeLightManager));

		// The preview renders only while the manager's lighting mode is None.
		if (lightManager.lighting != CubeLightManager.Lighting.None)
		{
			return;
		}
		RenderCubemaps (false);
		RenderLightmaps(false);	
	}

	[ContextMenu("Grab All cubemaps")]
	public void GrabAll() {
		if (lightManager == null)
			lightManager = (CubeLightManager)FindObjectOfType (typeof(CubeLightManager));

		int current = this.current;
		for (int i = 0; i < settings.Length; ++i) {
			this.current = i;
			SetupLights();
			RenderCubemaps(true);
			// Each preset's manager settings are applied before its lightmaps render.
			GetLightSettings(true).Apply(lightManager, false);
			RenderLightmaps(true);
		}

		this.current = current;
		SetupLights();
		// The restored preset is rendered once more into the debug slot.
		RenderCubemaps(false);
	}
}
