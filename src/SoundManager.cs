/*
 * Plays named sound clips as child objects of a caller, and cross-fades three looping ambience
 * tracks by the camera's x position. Awake indexes every AUXAudioSource on this object by
 * soundName and by correspondingAnimation. GetSound and GetSoundByAnimation look an entry up, and
 * SetupSound builds a fresh AudioSource tagged "Sound" under the caller. Start fetches the three
 * ambience sources, and Update sets their volumes each frame from the desert line fields.
 * StopAllSounds fades the listener out, halts zone coroutines and destroys every "Sound"-tagged
 * object.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour 
{
	private static SoundManager instance;
	
	public  AudioClip 	defaultClip;
	private AudioSource pca;
	/// <summary>
	/// Each max volume is the clip volume read in Start; Update scales it by a weight from 0 to 1.
	/// </summary>
	private float		pcaMaxVolume; 
	private AudioSource da;
	private float		daMaxVolume; 
	private AudioSource	ica;
	private float		icaMaxVolume; 
// CHANGE THESE VARIABLES TO THE X LOCATION OF THE RESPECTIVE LINES AND MIXING ZONE IF YOU MOVE THE TERRAIN IN THE EDITOR:
	public float		palestinianDesertLine = 0;
	public float		israeliDesertLine = 0;
	/// <summary>
	/// Half-width of each fade band: the volumes shift across the x range from line minus
	/// mixingZone to line plus mixingZone.
	/// </summary>
	public float		mixingZone = 50;
	/// <summary>
	/// zBorder and crossLines shape only the editor gizmo: zBorder is the z extent of the drawn
	/// lines and crossLines is the number of hatch strokes.
	/// </summary>
	private float		zBorder = 300;
	private int			crossLines = 30;
	
	private Hashtable	sounds;
	private Hashtable	animationSounds;
	
	/// <summary>
	/// Set in Awake, so it is null until a SoundManager has woken, and it points at the last one to
	/// wake.
	/// </summary>
	public static SoundManager get {get {return instance;}}
	
	private static SoundManager auxInstance;	
	/// <summary>
	/// Falls back on a scene search and caches the result; it stays null if no SoundManager exists.
	/// </summary>
	public static SoundManager auxGet {
	get {
			if (auxInstance == null) {
				auxInstance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			}

			return auxInstance;
		}
	}
		
	private void Awake()
	{
		instance = this;
		
		sounds = new Hashtable();
		animationSounds = new Hashtable();
		
		if(defaultClip == null)
		{
			Debug.LogWarning("Then default clip in the SoundManager is NULL!");
		}
		
		AUXAudioSource aas;
		foreach(AUXAudioSource aasInEditor in GetComponents(typeof(AUXAudioSource)))
		{
			aas = aasInEditor;
			
			// A sound without a soundName is found only by its animation. Duplicate names keep the
			// last component.
			if(aas.soundName != "")
			{
				sounds[aas.soundName] = aas;
			}
			if(aas.correspondingAnimation)
			{
				animationSounds[aas.correspondingAnimation] = aas;
			}
		}
	}
	
	private void Start()
    {
		// Make sure all sounds are playing!
		pca = GetSound("PalestinianCityAmbience", this);
		// Each ambience name must be registered in Awake. Its inspector volume becomes the
		// maximum, and it starts silent so that Update sets the real level.
		pcaMaxVolume = pca.volume;
		pca.volume = 0;
		pca.Play();
		
		da = GetSound("DesertAmbience", this);
		daMaxVolume = da.volume;
		da.volume = 0;
		da.Play();
		
		ica = GetSound("IsraeliCityAmbience", this);
		icaMaxVolume = ica.volume;
		ica.volume = 0;
		ica.Play();
    }
	
	public void Update() 
	{
		float pos = Camera.main.transform.position.x;
		// a weights the PalestinianCityAmbience source: it is 1 left of palestinianDesertLine
		// minus mixingZone and 0 right of the line plus mixingZone. With the line at 0 and
		// mixingZone 50, pos -50 gives 1, pos 0 gives 0.5 and pos 50 gives 0.
		float a = Mathf.Clamp01((palestinianDesertLine+mixingZone-pos) / (mixingZone*2f));
		pca.volume = a*pcaMaxVolume;
		// b rises the other way around israeliDesertLine: with that line at 0, pos -50 gives 0 and
		// pos 50 gives 1.
		float b = Mathf.Clamp01((pos-(israeliDesertLine-mixingZone)) / (mixingZone*2f));
		ica.volume = b*icaMaxVolume;
		
		// The desert takes whatever the louder city leaves: at pos 0 with both lines at 0, a and b
		// are both 0.5, so the desert plays at half its maximum.
		da.volume = (1-Mathf.Max(a,b))*daMaxVolume;
	}
	
	public void PlaySound(string soundName)
	{
		PlaySound(soundName, this);
	}
	
	public void PlaySound(string soundName, Component caller)
	{
		PlaySound(soundName, caller.gameObject);
	}
	
	public void PlaySound(string soundName, GameObject caller)
	{
		// The coroutine is started by name, which passes only one argument, so soundName and
		// caller travel bundled in a ParameterCollection.
		string methodName = "AUXPlaySound";
		ParameterCollection parameters = new ParameterCollection(soundName, caller);
		
		StartCoroutine(methodName, parameters);
	}
	
	private IEnumerator AUXPlaySound(ParameterCollection parameters)
	{
		AudioSource sound = GetSound(parameters.soundName, parameters.caller);
		
		if(sound != null)
		{
			sound.loop = false;
			sound.Play();
			// SetupSound builds the source looping, so loop is cleared here for a single pass;
			// after the clip length, the child object is removed.
			yield return new WaitForSeconds(sound.clip.length);
			
			// The Unity null check skips the destroy when the object is already gone, for example
			// with its caller or through StopAllSounds.
			if(sound)
			{
				Destroy(sound.gameObject);
			}
		}
	}

	
	public IEnumerator StopAllSounds(float time)
	{
		// Lower volume! 
		float originalVolume = AudioListener.volume;
		while(AudioListener.volume > 0)
		{
			// This is a linear fade that reaches zero after time seconds: from volume 1 with time
			// 2, it drops 0.5 per second. A time of zero or less uses a tiny divisor, so the
			// volume hits zero in one frame.
			AudioListener.volume = Mathf.Max(AudioListener.volume-(originalVolume/(time>0? time:0.00001f))*Time.deltaTime,0);
			yield return 0;
		}
		
		// Disabling stops Update from driving the ambience volumes; the ambience sources are then
		// destroyed with the other tagged objects.
		enabled = false; 
		// Remove all Sounds from all zones 
		Object[] allZones = FindObjectsOfType(typeof(SoundZone));
		for(int j=0, len = allZones.Length; j<len; j++)
		{
			((SoundZone)allZones[j]).StopAllCoroutines();
		}
		Object[] allRunes = FindObjectsOfType(typeof(SoundZoneRune));
		for(int j=0, len = allRunes.Length; j<len; j++)
		{
			((SoundZoneRune)allRunes[j]).StopAllCoroutines();
		}
		// Destroy all sound source objects
		GameObject[] soundObjects = GameObject.FindGameObjectsWithTag("Sound");
		for(int i=0; i<soundObjects.Length;i++)
		{
			Destroy(soundObjects[i]);
		}
		// The listener volume is put back for whatever plays next.
		AudioListener.volume = originalVolume;
	}
	
	public void DecreaseVolume(float interval)
	{
		AudioListener.volume = Mathf.Max(AudioListener.volume - interval, 0);
	}
	
	public void IncreaseVolume(float interval)
	{
		AudioListener.volume = Mathf.Min(AudioListener.volume + interval, 1);
	}
	
	public AudioSource GetSound(string soundName, Component caller)
	{
		return GetSound(soundName, caller.gameObject);
	}
	
	public AudioSource GetSound(string soundName, GameObject caller)
	{
		// A Hashtable gives null for a missing key, so an unknown name yields null instead of an
		// exception.
		AUXAudioSource aas = sounds[soundName] as AUXAudioSource;
		
		if(aas != null)
		{
			return SetupSound(aas, caller);
		}
		
		return null;
	}
	
	public AudioSource GetSoundByAnimation(AnimationClip animation, Component caller)
	{
		return GetSoundByAnimation(animation, caller.gameObject);
	}
	
	public AudioSource GetSoundByAnimation(AnimationClip animation, GameObject caller)
	{
		AUXAudioSource aas = animationSounds[animation] as AUXAudioSource;
		
		if(aas != null)
		{
			return SetupSound(aas, caller);
		}
		
		return null;
	}
	
	AudioSource SetupSound(AUXAudioSource aas, GameObject caller)
	{
		// Each call makes a new child object; it is removed by AUXPlaySound, by StopAllSounds or
		// by whoever else destroys it.
		GameObject soundGO = new GameObject();
		soundGO.name = aas.soundName;
		soundGO.tag = "Sound";
		
		soundGO.transform.parent = caller.transform;
		soundGO.transform.localPosition = Vector3.zero;
	
		AudioSource sound = soundGO.AddComponent(typeof(AudioSource)) as AudioSource;
		
		// A missing clip falls back to defaultClip. Loop is on by default, and one-shot playback
		// clears it.
		sound.clip = aas.clip != null ? aas.clip : defaultClip;
		sound.volume = aas.volume;
		sound.loop = true;
		
		return sound;
	}
	
	public float GetSoundLength(string soundName)
	{
		AUXAudioSource aas = null;		
		
		// Outside play mode the table is unfilled, so the child components are scanned directly;
		// with duplicate names, the last match wins.
		if(Application.isPlaying)
		{
			aas = sounds[soundName] as AUXAudioSource;
		}
		else
		{
			foreach(AUXAudioSource auxAac in GetComponentsInChildren(typeof(AUXAudioSource))) 
			{
				if(auxAac.soundName == soundName)
				{
					aas = auxAac;
				}
			}
		}
		
		if (aas != null) 
		{
			if(aas.clip)
			{
				return aas.clip.length;
			}
			else 
			{
				Debug.LogWarning(soundName + " doesn't have a clip");
			}
		}
		else
		{
			Debug.LogError(soundName + " could not be found");
		}
		
		// Returns 0 when the sound or its clip is missing, after logging why.
		return 0.0f;
	}
	
	public bool HasSound(string soundName)
	{
		if(sounds[soundName] != null)
		{
			return true;
		}

		return false;
	}
	
	void OnDrawGizmosSelected()
    {
		Color oldColour = Gizmos.color;
        Gizmos.color = Color.red;
		//Draw first red line segments
		Vector3 v1 = new Vector3(palestinianDesertLine-mixingZone,0,zBorder);
		Gizmos.DrawLine(v1, new Vector3(palestinianDesertLine-mixingZone,0,-zBorder));
		Gizmos.color = Color.white;
		v1 = new Vector3(palestinianDesertLine,0,zBorder);
		Gizmos.DrawLine(v1, new Vector3(palestinianDesertLine,0,-zBorder));
		Gizmos.color = Color.red;
		v1 = new Vector3(palestinianDesertLine+mixingZone,0,zBorder);
		Gizmos.DrawLine(v1, new Vector3(palestinianDesertLine+mixingZone,0,-zBorder));
		for(int i=0; i<crossLines; i++)
		{
			// Strokes step 2*zBorder/crossLines in z: with 300 and 30, z runs -300, -280 and so on
			// up to 280. Each stroke crosses the zone diagonally, rising 2*mixingZone in z.
			float z = -zBorder + i*(2*zBorder/crossLines); 
			Gizmos.DrawLine(new Vector3(palestinianDesertLine-mixingZone,0,z), new Vector3(palestinianDesertLine+mixingZone,0,z + mixingZone*2));
		}
		
		//Draw second red line segments
		Gizmos.color = Color.red;
		v1 = new Vector3(israeliDesertLine-mixingZone,0,zBorder);
		Gizmos.DrawLine(v1, new Vector3(israeliDesertLine-mixingZone,0,-zBorder));
		Gizmos.color = Color.white;
		v1 = new Vector3(israeliDesertLine,0,zBorder);
		Gizmos.DrawLine(v1, new Vector3(israeliDesertLine,0,-zBorder));
		Gizmos.color = Color.red;
		v1 = new Vector3(israeliDesertLine+mixingZone,0,zBorder);
		Gizmos.DrawLine(v1, new Vector3(israeliDesertLine+mixingZone,0,-zBorder));
		for(int i=0; i<crossLines; i++)
		{
			float z = -zBorder + i*(2*zBorder/crossLines); 
			Gizmos.DrawLine(new Vector3(israeliDesertLine-mixingZone,0,z), new Vector3(israeliDesertLine+mixingZone,0,z + mixingZone*2));
		}
		Gizmos.color = oldColour;
    }
	
	[ContextMenu ("Add Sound")]
	private void AddSoundToManager()
	{
		// Adds a blank AUXAudioSource for setup in the inspector; Awake registers it on the next
		// play.
		gameObject.AddComponent(typeof(AUXAudioSource));
	}
}
