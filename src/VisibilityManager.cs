/*
 * Fades building geometry that hides the player from the main camera. In playing or cutscene mode,
 * Update casts rays from the player toward the camera each frame, gathers the building objects
 * they hit, fades out new ones through Obstruction and fades back in those that no longer block.
 * In any other mode every previous obstruction fades back in. The shader arrays pair each shader
 * with an alpha shader at the same index. Awake sets the static instance that get returns.
 */
using UnityEngine;
using System.Collections;


public class VisibilityManager : MonoBehaviour
{
	public Shader[] shaders;
	public Shader[] alphaShaders;
	TransparencyModifier currentObstruction = null;
	ArrayList lastObstructions;
	Hashtable modifiers; // List of modifiers (for performance) linked to shaders<key-input>
	
    static VisibilityManager instance;
    public static VisibilityManager get {
    	get {
			if( instance == null )
				Debug.LogError( "VisibilityManager not found" );
			
			return instance;
		}
    }

    void Awake() {
        instance = this;
        lastObstructions = new ArrayList();
        modifiers = new Hashtable();
        
        // A length mismatch is only logged; GetShader can then index past the end of shaders.
        if( shaders.Length != alphaShaders.Length )
        	Debug.LogError( "The shaders array dosn't have the same length as the alpha shaders arrey. Each shader must map to an alpha shader" );
    }

    void Update() {
    	if( MissionManager.gameMode == GameMode.PLAYING || MissionManager.gameMode == GameMode.CUTSCENE )
    	{
    		Vector3 origin = PersPlayer.get.transform.position;
	        Vector3 direction = Camera.main.transform.position - origin;
			float distance = direction.magnitude;
			
			// Create a list of all obstructions first
			ArrayList obstructions = new ArrayList();
			
			RaycastHit hit;
			// Each hit moves the origin just past the hit point and casts again, so one ray pass
			// finds every building surface up to the camera. The direction is not normalised, so
			// with the camera 10 units away the step is 0.01 units.
			while( Physics.Raycast(origin, direction, out hit, distance, (1 << Utilities.buildingLayer) ) )
	    	{			
			    
				Transform t = hit.transform;
				// Walks up the hit's ancestors and collects each one whose parent is named
				// "buildings", with or without a leading space, in any case. Contains stops a
				// building hit by several casts from being listed twice.
				for( t = hit.transform; t.parent != null; t = t.parent ) {
					if( t.parent.gameObject.name.ToLower() == " buildings"
			    	|| t.parent.gameObject.name.ToLower() == "buildings"	) {
			    	
			    		if( !obstructions.Contains( t.gameObject ) )
			    			obstructions.Add( t.gameObject );
			    	}
				}
				
				// Move the origin ahead and cast again
				origin = hit.point + direction * 0.001f;
				distance = (Camera.main.transform.position - origin).magnitude;
			}
			
			
			// Make them fade out if they were not there before
			foreach( GameObject obstruction in obstructions ) {
				// Objects still blocking are removed from last frame's list, leaving only those
				// that stopped blocking for the fade-in loop below.
				if( !lastObstructions.Contains( obstruction ) )
					Obstruction( obstruction );
				else
					lastObstructions.Remove( obstruction );
			}
			
			// Fade the remaining ones back in
			foreach( GameObject obstruction in lastObstructions ) {
				TransparencyModifier tm = obstruction.GetComponent( typeof( TransparencyModifier ) ) as TransparencyModifier;
				
				tm.FadeIn();
			}
			
			// This frame's list becomes the baseline for the next frame's comparison.
			lastObstructions = obstructions;
    	}
    	else
    	{
    		// In editor/paused mode we just clear the lastObstructions list
    		foreach( GameObject obstruction in lastObstructions ) {
				TransparencyModifier tm = obstruction.GetComponent( typeof( TransparencyModifier ) ) as TransparencyModifier;
				
				tm.FadeIn();
			}
			
			lastObstructions.Clear();
    	}
		
    }
    
    public void Obstruction( GameObject obstruction ) {
    	TransparencyModifier transparencyModifier = obstruction.GetComponent( typeof( TransparencyModifier ) ) as TransparencyModifier;
    	// A modifier marked deleted is replaced by a freshly added one before fading.
    	if( transparencyModifier == null || transparencyModifier.deleted )
    		transparencyModifier = obstruction.AddComponent( typeof( TransparencyModifier ) ) as TransparencyModifier;
    	
    	transparencyModifier.FadeOut( 0.4f );
    }
    
    public Shader GetAlphaShader( Shader s )
    {
    	Shader r = s;
    	
    	// Transparent shaders that are masked
    	int index = System.Array.IndexOf( shaders, s );
    	// When the shader has no pair, the input shader is returned unchanged.
    	if( index != -1 )
    		r = alphaShaders[index];
    	else if( Application.isEditor )
    		Debug.LogWarning( "Could not match " + s.name + " to an alpha shader" );
    	
    	return r;
    }
    
    public Shader GetShader( Shader s )
    {
    	Shader r = s;
    	
    	// Transparent shaders that are masked
    	int index = System.Array.IndexOf( alphaShaders, s );
    	if( index != -1 )
    		r = shaders[index];
    	else if( Application.isEditor )
    		Debug.LogWarning( "Could not match " + s.name + " to an non-alpha shader" );
    	
    	return r;
    }
    
    public bool IsFadeShader( Shader s )
    {
    	// True only for shaders listed in alphaShaders.
    	int index = System.Array.IndexOf( alphaShaders, s );
    	if( index != -1 )
    		return true;
    	
    	return false;
    }
}
