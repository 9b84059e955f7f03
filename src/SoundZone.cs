/*
 * Plays randomly chosen sounds from this object's position in an endless loop, fading their volume
 * by the player's distance. Start normalizes the element probabilities and fills unset radii and
 * times, then launches the RunZone coroutine. That coroutine sets the current element and
 * AudioSource, and Update reads them every frame to adjust volume while a sound exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Miscellaneous/SoundZone")]
public class SoundZone : MonoBehaviour {
	public float defaultRadius = 20;
	public float defaultMaxRadius = 40;
	public float defaultMinTime = 0;
	public float defaultMaxTime = 10;
	
	public AudioElement[] sounds;
	
	//Setup
	void Start() {
		SetupAudioElements();
		StartCoroutine("RunZone");
	}
	
	void Update() {
		if(currentSound!=null) {
			SetVolume();
		}
	}
	
	private void SetupAudioElements() {
		// Probabilities become weights: 1, 1, 2 become 0.25, 0.25, 0.5. A zero field counts as
		// unset, so an explicit 0 maxTime becomes defaultMaxTime.
		float sum = 0;
		foreach(AudioElement s in sounds) {
			sum+=s.probability;
		}
		for(int i=0;i<sounds.Length;i++) {//Normalize probabilities
			AudioElement s = sounds[i];
			s.probability /= sum;
			if(s.radius==0) s.radius = defaultRadius;
			if(s.maxRadius==0) s.maxRadius = defaultMaxRadius;
			if(s.minTime==0) s.minTime = defaultMinTime;
			if(s.maxTime==0) s.maxTime = defaultMaxTime;
		}
	}
	
	private IEnumerator RunZone() {
		while(true) {
			currentAudioElement = GetRandomAudioElement();
			// This pick only sets the wait before the sound; a second pick below chooses what
			// plays.
			if(currentAudioElement.maxTime>0) yield return new WaitForSeconds(Random.Range(currentAudioElement.minTime, currentAudioElement.maxTime));
			currentAudioElement = GetRandomAudioElement();
			currentSound = SoundManager.get.GetSound(currentAudioElement.soundName, this);
			if(currentSound!=null) {
				maxVolume = currentSound.volume;
				SetVolume();
				currentSound.Play();
				yield return new WaitForSeconds(currentSound.clip.length);
				// Destroys the source's object once its clip has run, then waits a random gap from
				// the element's time range.
				Destroy(currentSound.gameObject);
				if(currentAudioElement.maxTime>0) yield return new WaitForSeconds(Random.Range(currentAudioElement.minTime, currentAudioElement.maxTime));
			} else {
				Debug.Log("The sound "+currentAudioElement.soundName+" could not be found. Terminating SoundZone", this);
				break;
			}
		}
	}
	
	
	//Sound Settings and retrieval
	AudioSource currentSound;
	private float maxVolume;
	private AudioElement currentAudioElement;
	
	/// <summary>
	/// Walks cumulative probabilities: with 0.25 and 0.75, a Random.value of 0.6 passes 0.25 and
	/// returns the second element.
	/// </summary>
	private AudioElement GetRandomAudioElement() {
		float rnd = Random.value;
		float lowerBound = 0;
		foreach(AudioElement s in sounds) {
			lowerBound += s.probability;
			if(rnd<=lowerBound) {
				return s;
			}
		}
		Debug.LogError("This should not happen, perhaps this sound zone doesn't have any AudioElements", this);
		return new AudioElement();
	}
	
	private void SetVolume() {
		float distance = (PersPlayer.get.transform.position-transform.position).magnitude;
		if(distance<=currentAudioElement.radius) {
			currentSound.volume = maxVolume;
		} else {
			// Between radius and maxRadius the target falls linearly: radius 20, maxRadius 40 and
			// distance 30 give r 20, d 10 and a target of half maxVolume. Beyond maxRadius the
			// target clamps to 0, and volume moves 70% toward it per frame.
			float r = currentAudioElement.maxRadius - currentAudioElement.radius;
			float d = distance - currentAudioElement.radius;
			currentSound.volume = Mathf.Lerp(currentSound.volume, Mathf.Max(maxVolume*(1-(d/r)),0), 0.7f);
		}
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, defaultRadius);
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(transform.position, defaultMaxRadius);
	}
	
	
	[ContextMenu("Unfuck Array")]
	
	private void ArrayBugFix() {
		sounds = new AudioElement[1];
	}
	
	
}

[System.Serializable]
public class AudioElement {
	public string soundName;
	public float probability = 1;
	public float radius = 0;
	public float maxRadius = 0;
	public float minTime = 0;
	public float maxTime = 0;

}
