/*
 * Adds glow to the camera image. The frame is downsampled to quarter size, blurred with repeated
 * four-tap passes that alternate between two temporary textures, and composited over the source
 * using an intensity and exposure. Around each camera render it calls the scene's CubeLightManager
 * with Apply(true) before and Apply(false) after, and takes the exposure from it. It also keeps
 * the manager's hdr flag matched to whether this effect is enabled. The composite and blur
 * materials are static and shared by all instances.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Fake HDR + Glow")]
[RequireComponent(typeof(Camera))]
public class TelnovioGlowEffect : MonoBehaviour {
	private static Material m_CompositeMaterial = null;
	private Material m_DownsampleMaterial = null;
	private static Material m_BlurMaterial = null;
	
	public Shader compositeShader = null;
	public Shader downsampleShader = null;
	
	/// <summary>
	/// Inline source for the blur material. Its four texture stages each sample __RenderTex, the
	/// texture bound in FourTapCone, and add it to the previous stage.
	/// </summary>
	private static string blurMatString = 
	"Shader \"GlowConeTap\" {\n" +
	"	Properties { _Color (\"Blur Boost\", Color) = (0,0,0,0.25) }\n" +
	"	SubShader {\n" +
	"		Pass {\n" +
	"			ZTest Always Cull Off ZWrite Off\n" + 
	"			SetTexture [__RenderTex] {constantColor [_Color] combine texture * constant alpha}\n" +
	"			SetTexture [__RenderTex] {constantColor [_Color] combine texture * constant + previous}\n" +
	"			SetTexture [__RenderTex] {constantColor [_Color] combine texture * constant + previous}\n" +
	"			SetTexture [__RenderTex] {constantColor [_Color] combine texture * constant + previous}\n" +
	"		}\n" +
	"	}\n" +
	"	Fallback off\n" +
	"}";

	public float glowIntensity = 1.5f;
	public int blurIterations = 3;
	public float blurSpread = 0.7f;
	public float exposure = 0.1f;
	
	protected Material compositeMaterial {
		get {
			if (m_CompositeMaterial == null) {
				m_CompositeMaterial = new Material(compositeShader);
			}
			return m_CompositeMaterial;
		}
	}
	
	protected static Material blurMaterial {
		get {
			if (m_BlurMaterial == null) {
				m_BlurMaterial = new Material(blurMatString);
			}
			return m_BlurMaterial;
		}
	}
	
	protected Material downsampleMaterial {
		get {
			if (m_DownsampleMaterial == null) {
				m_DownsampleMaterial = new Material(downsampleShader);
			}
			return m_DownsampleMaterial;
		}
	}
	
	protected void Awake() {
		// Both shaders must be assigned. The effect is also disabled if any shader is unsupported
		// or a small temporary render texture cannot be obtained.
		if (downsampleShader == null || compositeShader == null)
		{
			Debug.Log("No downsample shader assigned! Disabling glow.");
			enabled = false;
		}
		else
		{
			if (!blurMaterial.shader.isSupported)
					enabled = false;

			if (!compositeMaterial.shader.isSupported)
					enabled = false;

			if (!downsampleMaterial.shader.isSupported)
					enabled = false;

			RenderTexture tex = RenderTexture.GetTemporary(17, 17, 0);
			if (tex == null)
				enabled = false;
			else
				RenderTexture.ReleaseTemporary(tex);
		}
	}

	public void OnEnable()
	{
		// hasStarted keeps OnEnable and OnDisable from touching the manager before Start has set
		// its hdr flag.
		if (hasStarted && CubeLightManager.get!=null)
			CubeLightManager.get.hdr = true;
	}

	public void OnDisable()
	{
		// The downsample material is this instance's own; the getter makes it again when needed.
		if (m_DownsampleMaterial)
			DestroyImmediate(m_DownsampleMaterial);
		if (hasStarted && CubeLightManager.get!=null)
			CubeLightManager.get.hdr = false;
	}

	CubeLightManager clm;
	void GetClm()
	{
		if (!clm)
			clm = (CubeLightManager)FindObjectOfType(typeof(CubeLightManager));
	}
	
	public void OnPreRender()
	{
		// The pre- and post-render calls bracket each render of this camera, so the manager's
		// Apply(true) state holds only during it.
		if (!enabled)
			return;

		GetClm();	
		if (clm)
		{
			clm.Apply(true);
			exposure = clm.hdrExposure();
		}
	}
	
	public void OnPostRender()
	{
		if (!enabled)
			return;

		GetClm();
		if (clm)
		{
			clm.Apply(false);
		}
	}

	private bool hasStarted=false;
	public void Start()
	{
		hasStarted = true;
		if (CubeLightManager.get!=null)
			CubeLightManager.get.hdr = enabled;
	}

	// performs one blur iteration
	public void FourTapCone (RenderTexture source, RenderTexture dest, int iteration) {
		RenderTexture.active = dest;
		source.SetGlobalShaderProperty ("__RenderTex");
		// The tap offset grows with each iteration. With blurSpread 0.7, iteration 2 gives 0.5 +
		// 1.4 = 1.9 texels, which on a 160-pixel-wide source is about 0.0119 in UV.
		float off = 0.5f + iteration*blurSpread;
		float offX = off / (float)source.width;
		float offY = off / (float)source.height;
		
		GL.PushMatrix ();		
		GL.LoadOrtho (); // Note: z value of vertices don't make a difference because we are using ortho projection

		for (int i = 0; i < blurMaterial.passCount; ++i)
		{
			blurMaterial.SetPass (i);
			Render4TapQuad (offX, offY);
		}
		
		GL.PopMatrix ();
	}

	// downsamples the texture to a quarter resolution
	private void DownSample4x (RenderTexture source, RenderTexture dest) {
		RenderTexture.active = dest;
		source.SetGlobalShaderProperty("__RenderTex");
		
		GL.PushMatrix ();		
		GL.LoadOrtho ();

		for (int i = 0; i < downsampleMaterial.passCount; ++i)
		{
			downsampleMaterial.SetPass (i);
			ImageEffects.DrawGrid (1, 1);
		}
		
		GL.PopMatrix ();
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{	
		// Inspector values are clamped every frame: intensity 0 to 10, iterations 0 to 30, spread
		// 0.5 to 1.
		glowIntensity = Mathf.Clamp (glowIntensity, 0.0f, 10.0f);
		blurIterations = Mathf.Clamp (blurIterations, 0, 30);
		blurSpread = Mathf.Clamp (blurSpread, 0.5f, 1.0f);
		
		// Integer division, so a 1280 by 720 source gives two 320 by 180 textures.
		RenderTexture rt = RenderTexture.GetTemporary (source.width/4, source.height/4, 0);
		RenderTexture rtDest = RenderTexture.GetTemporary (source.width/4, source.height/4, 0);

		DownSample4x (source, rt);
		
		blurMaterial.color = new Color(1,1,1,0.25f);
		
		// Passes ping-pong between rt and rtDest, and iterFlip is true while the latest result is
		// in rt. With 3 iterations, the writes go rt to rtDest, rtDest to rt, then rt to rtDest,
		// so the glow ends in rtDest. With 0 iterations, the downsampled rt is used directly.
		bool iterFlip = true;
		
		for (int i = 0; i < blurIterations; i++)
		{
			if (iterFlip)
				FourTapCone (rt, rtDest, i);
			else
				FourTapCone (rtDest, rt, i);
						
			iterFlip = !iterFlip;
		}
		
		if (iterFlip)
			BlitGlow (rt, source, destination);
		else
			BlitGlow (rtDest, source, destination);
		
		RenderTexture.ReleaseTemporary (rt);
		RenderTexture.ReleaseTemporary (rtDest);
	}	
	
	public void BlitGlow (RenderTexture glow, RenderTexture source, RenderTexture dest) {
		RenderTexture.active = dest;
		// The composite shader reads the frame as __Source and the blur as __Glow, with
		// glowIntensity passed in the color's alpha.
		source.SetGlobalShaderProperty("__Source");
		glow.SetGlobalShaderProperty ("__Glow");
		compositeMaterial.color = new Color(1,1,1,glowIntensity);
		compositeMaterial.SetFloat("_Exposure", exposure);

		GL.PushMatrix ();		
		GL.LoadOrtho ();
		
		for (int i = 0; i < compositeMaterial.passCount; i++) {
			compositeMaterial.SetPass (i);
			ImageEffects.DrawGrid (1, 1);
		}
		
		GL.PopMatrix ();
	}
	
	static void Render4TapQuad (float offsetX, float offsetY)
	{
		// Draws one quad over the 0 to 1 ortho viewport, with four texture coordinates at each
		// corner.
		GL.Begin (GL.QUADS);
		
		Set4TexCoords(0.0f, 0.0f, offsetX, offsetY);
		GL.Vertex3 (0.0f, 0.0f, 0.1f);
		
		Set4TexCoords(1.0f, 0.0f, offsetX, offsetY);
		GL.Vertex3 (1.0f, 0.0f, 0.1f);
		
		Set4TexCoords(1.0f, 1.0f, offsetX, offsetY);
		GL.Vertex3 (1.0f, 1.0f, 0.1f);
		
		Set4TexCoords(0.0f, 1.0f, offsetX, offsetY);
		GL.Vertex3 (0.0f, 1.0f, 0.1f);
		
		GL.End ();
	}

	static void Set4TexCoords(float x, float y, float offsetX, float offsetY)		
	{
		// The four units sample diagonally offset points around (x, y): lower-left, lower-right,
		// upper-right and upper-left.
		GL.MultiTexCoord2(0, x-offsetX, y-offsetY);
		GL.MultiTexCoord2(1, x+offsetX, y-offsetY);
		GL.MultiTexCoord2(2, x+offsetX, y+offsetY);
		GL.MultiTexCoord2(3, x-offsetX, y+offsetY);
	}
}
