using UnityEngine;
using System.Collections;

/// <summary>
/// Swaps every child renderer's materials for per-object alpha copies so fading never touches
/// shared assets, and puts the originals back after a full fade-in.
/// </summary>
public class TransparencyModifier: MonoBehaviour {
	private FadeState state = FadeState.NONE;
	
	private float alpha = 0.0f;
	private float fadeSpeed = 1.0f;
	
	private bool _deleted;
	
	public bool deleted
	{
		get { return _deleted; }
	}
	
	/// <summary>
	/// Magic. Holds the original materials used by the mesh, and the materials that has the transparancy shader attached after Awake.
	/// </summary>
	private Hashtable materialToSharedMaterial = new Hashtable();
	private ArrayList materials = new ArrayList();
		
	void Awake()
	{
		Component[] renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
		
		foreach (Renderer r in renderers)
		{
			Material[] sharedMaterials = r.sharedMaterials;
			for (int i = 0; i < sharedMaterials.Length; ++i)
			{
				Material shared = sharedMaterials[i];
				
				Material perm = new Material(shared);
				
				perm.shader = VisibilityManager.get.GetAlphaShader(perm.shader);
				materialToSharedMaterial.Add(perm, shared);
				materials.Add(perm);
				
				sharedMaterials[i] = perm;
			}
			
			r.sharedMaterials = sharedMaterials;
		}
	}
	
	// Update is called once per frame
	void Update () {
		switch (state)
		{
		case FadeState.NONE :
			return;
		case FadeState.FADEOUT :
			bool done = true;
			foreach (Material material in materials)
			{
				// Materials whose shader has no fade support are skipped, and they do not hold up
				// the done check.
				if ( ! VisibilityManager.get.IsFadeShader(material.shader) )	// might not be set if shaders were activated after scene was loaded
					continue;
				
				float current = material.GetFloat("_Fadeout");

				if (current > alpha)
				{
					// Clamped so the value never drops below the target alpha.
					material.SetFloat("_Fadeout", Mathf.Max(current-(fadeSpeed*Time.deltaTime), alpha));
					done = false;
				}
			}
			
			if (done)
				state = FadeState.NONE;
			
			break;
		case FadeState.FADEIN :
done = true;
			foreach (Material material in materials)
			{
				if ( ! VisibilityManager.get.IsFadeShader(material.shader) )	// might not be set if shaders were activated after scene was loaded
					continue;

				float current = material.GetFloat("_Fadeout"); 
				if (current < 1.0f)
				{
					material.SetFloat("_Fadeout", Mathf.Min(current+(fadeSpeed*Time.deltaTime), 1.0f));
					done = false;
				}
			}
			if (done)
			{
				// A full fade-in restores the original materials and removes this component, so a
				// later fade needs a new one.
				Restore();
				_deleted = true;
				Destroy(this);
			}
			break;
		}
	}
	
	public void FadeOut(float alpha) {
		// Repeat calls during a fade-out keep the first target alpha.
		if (state != FadeState.FADEOUT)
		{
			this.alpha = alpha;
			state = FadeState.FADEOUT;
		}
	}
	
	public void FadeIn() {
		if (state != FadeState.FADEIN)
		{
			state = FadeState.FADEIN;
		}
	}
	
	private void Restore()
	{
		Component[] renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
		
		foreach (Renderer r in renderers)
		{
			Material[] sharedMaterials = r.sharedMaterials;
			
			for (int i = 0; i < r.sharedMaterials.Length; ++i)
			{
				// Materials that were never swapped are not in the map, so the lookup replaces
				// them with null.
				sharedMaterials[i] = (Material) materialToSharedMaterial[sharedMaterials[i]];
			}

			r.sharedMaterials = sharedMaterials;
		}
		// The alpha copies are this component's own and are no longer drawn.
		foreach (Material material in materials)
			Destroy(material);
	}
}
