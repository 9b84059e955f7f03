using UnityEngine;

// Base class for image effects
[AddComponentMenu("")]
[RequireComponent (typeof(Camera))]
public class ImageEffectBase : MonoBehaviour
{
	/// Provides a shader property that is set in the inspector
	/// and a material instantiated from the shader
	public Shader shader;
	private Material m_Material;
	protected Material material {
		get {
			if (m_Material == null) {
				// The material is built lazily on first access and reused, so the shader must be
				// assigned before any subclass reads it.
				m_Material = new Material(shader);
			}
			return m_Material;
		}
	}

	protected void Start()
	{
		// An unsupported shader disables the component instead of rendering with a broken
		// material.
		if (!shader.isSupported)
			enabled = false;
	}
}
