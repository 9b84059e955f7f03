using UnityEngine;

public class AUXAudioSource : MonoBehaviour {
	public AudioClip clip; 										// The audio clip this points points to
	public AnimationClip correspondingAnimation;				// The animation clip this points corresponds to
	public string soundName = "";								// The soundName, either used in SoundFlow or as a direct trigger of sound in SoundDirector
	/// <summary>
	/// Range [0,1] as a multiplier on the clip volume.
	/// </summary>
	public float volume = 1.0f;									// The volume of the audio [0,1]
}
