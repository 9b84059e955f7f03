/*
 * Plays ambient sound around this object: an optional repeating main sound, plus a sequence of
 * sounds picked at random by weight from sounds. Start first normalizes weights and fills in
 * defaults, then launches one coroutine per part. Update rescales both volumes every frame from
 * the player's distance. Each source's own volume at fetch time is the ceiling for that scaling.
 */
using UnityEngine;
using System.Collections;
using System;

public class SoundZoneRune : MonoBehaviour {
	
	public float defaultRadius    = 10.0f;     // Radius plays at main volume
	/// <summary>
	/// Distance at which volume reaches zero; between defaultRadius and this, volume falls
	/// linearly.
	/// </summary>
	public float defaultMaxRadius = 20.0f;
	public float defaultMaxTime   = 10.0f;     // The maximum waiting time between sounds.
	public float defaultMinTime   = 0.0f;      // The Minimum waiting time between sounds.

	/// <summary>
	/// Multiplier applied to every picked sound, as mainSoundVolume is for the main sound.
	/// </summary>
	public float masterVolume = 1.0f;
	public string mainSoundName;
	public float mainSoundVolume = 1.0f;
	/// <summary>
	/// Pause range after each main-sound play; with both at 0 it restarts at once.
	/// </summary>
	public float mainSoundMinPause = 0;
	public float mainSoundMaxPause = 0f;

	
	public AudioElementRune[] sounds;
	
	/// <summary>
	/// Update only adjusts the volume while this is non-null, and a destroyed source compares equal
	/// to null in Unity.
	/// </summary>
	AudioSource currentSound = null;
	AudioSource mainSound = null;
	
	float maxVolume = 0.0f;
	float maxMainVolume = 0.0f;
	
	AudioElementRune currentAudioElement = null;

	
	void Start() {
		SetupAudioElementRunes();
		
		if (mainSound != null) {
			StartCoroutine("RunZoneMainSound");
		} else if ( mainSoundName != "" ) {
			// Makes sure that the Main Sound is found if it is defined.
			Debug.Log( "The main sound " + mainSoundName + " could not be found. No Main sound will be played", this);
		}

		// If there is atleast 1 sound defined start it
		AudioElementRune sound = sounds.Length > 0 ? sounds[0] : null;
		if( sound != null && sound.soundName != "" ) {
			StartCoroutine("RunZone");
		}
	}
	
	void Update () {
		if (currentSound != null) {
			SetVolume();
    	}

		if (mainSound != null) {
			SetMainVolume();
		}
	}

	void SetupAudioElementRunes() {
		// Looked up here so that Start can decide whether to run the main-sound coroutine.
		mainSound = SoundManager.get.GetSound( mainSoundName, this );
		
		
		// Calculate the total probability.
		float totalProb = 0.0f;
		foreach ( AudioElementRune sound in sounds) {
			totalProb += sound.probability;
		}
		
		// Normalize the probability and initialize the other values if not allready set individually
		for ( int i=0; i<sounds.Length; i++ ) {
			AudioElementRune sound = sounds[i];
			// Weights become fractions summing to 1; for example, weights 1, 1, 2 become 0.25,
			// 0.25, 0.5.
			sound.probability = sound.probability / totalProb;
			
			// A zero field counts as unset and takes the zone default.
			if ( sound.radius == 0.0f ) {
				sound.radius = defaultRadius;
			}
			if ( sound.maxRadius == 0.0f ){
				sound.maxRadius = defaultMaxRadius;
			}
			if ( sound.minTime == 0.0f ){
				sound.minTime = defaultMinTime;
			}
			if ( sound.maxTime == 0.0f ){
				sound.maxTime = defaultMaxTime;
			}
		}
	}
	
	IEnumerator RunZone () {
		// This pick only sets the first delay; the loop picks again before playing.
		currentAudioElement = GetRandomAudioElementRune();
		
		// Wait before the first sound if there is a time delay
		if (currentAudioElement.maxTime > 0)
		{
			yield return new WaitForSeconds( UnityEngine.Random.Range(currentAudioElement.minTime, currentAudioElement.maxTime) );
		}
		
		while ( true ) {
			// Play the sound
			currentAudioElement = GetRandomAudioElementRune();
			// The source's GameObject is destroyed after its clip ends, so a source is fetched
			// again on every play.
			currentSound = SoundManager.get.GetSound( currentAudioElement.soundName, this );
			
			if (currentSound != null) {
				maxVolume = currentSound.volume;
				
				SetVolume();
				currentSound.Play();
				yield return new WaitForSeconds( currentSound.clip.length );

				Destroy(currentSound.gameObject);
				
				// If there is a time delay wait before starting the loop again
				if (currentAudioElement.maxTime > 0)
				{
					yield return new WaitForSeconds( UnityEngine.Random.Range(currentAudioElement.minTime, currentAudioElement.maxTime) );
				}
			}
			else
			{
				Debug.Log( "The sound " + currentAudioElement.soundName + " could not be found. Termination SoundZone", this);
				yield break;
			}
		} // while ( true )
	}
	
	IEnumerator RunZoneMainSound () {
		maxMainVolume = mainSound.volume;

		while ( true ) {
			SetMainVolume();
			mainSound.Play();
			
			yield return new WaitForSeconds( mainSound.clip.length );
			
			mainSound.Stop();
			
			yield return new WaitForSeconds( UnityEngine.Random.Range(mainSoundMinPause, mainSoundMaxPause) );
		}
	}

	AudioElementRune GetRandomAudioElementRune () {
		// Apply the probability
		float random = UnityEngine.Random.value;
		float sum = 0.0f;
		
		foreach ( AudioElementRune sound in sounds) {
			sum+= sound.probability;
			if ( random <= sum ) {
				return sound;
			}
		}
		
		// This should never happen
		Debug.LogError( "This should not happen, perhaps this sound zone doesn't have any AudioElementRunes", this);
		// The fallback element has default field values and a null soundName.
		return new AudioElementRune();
	}
	
	void SetMainVolume () {
		float dist = (PersPlayer.get.transform.position - transform.position).magnitude;
		
		if( dist <= defaultRadius )
		{
			mainSound.volume = maxMainVolume * mainSoundVolume;
		}else{
			// With the defaults 10 and 20, a player at 15 gives 5 over 10, which is half volume.
			// Beyond 20, the value is clamped to 0.
			float range = defaultMaxRadius - defaultRadius;
			float distInRange = dist - defaultRadius;
			mainSound.volume = Mathf.Max(maxMainVolume * (1-distInRange/range), 0) * mainSoundVolume;
		}
	}

	void SetVolume () {
		float dist = (PersPlayer.get.transform.position - transform.position).magnitude;
		
		if( dist <= currentAudioElement.radius )
		{
			currentSound.volume = maxVolume * masterVolume;
		}else{
			// Same fade as the main sound, but using the element's own radii and masterVolume.
			float range = currentAudioElement.maxRadius - currentAudioElement.radius;
			float distInRange = dist - currentAudioElement.radius;
			currentSound.volume = Mathf.Max(maxVolume * (1-distInRange/range), 0) * masterVolume;
		}
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// Red marks the full-volume radius and white the silent one, using the zone defaults
		// rather than per-element radii.
		Gizmos.DrawWireSphere (transform.position, defaultRadius);
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere (transform.position, defaultMaxRadius);
	}
		
	// Hacky fix for an array bug.
	[ContextMenu("Unfuck Array")]
	void ArrayBugFix () {
		// Replaces sounds with a one-slot array.
		sounds = new AudioElementRune[1];
	}
}

/// <summary>
/// Serializable so that it can be edited inside the sounds array. Probability is a relative weight
/// until Start normalizes it.
/// </summary>
[Serializable]
public class AudioElementRune
{
	public string soundName;
	public float probability = 1.0f;
	public float radius    = 0.0f;
	public float maxRadius = 0.0f;
	public float minTime = 0.0f;
	public float maxTime = 0.0f;
}
