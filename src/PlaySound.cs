/*
 * Plays a named looping sound whose volume falls off linearly with distance to the player. For
 * example, with radius 20 and the player 5 units away, volume is 0.75 of the source's original
 * volume. At 20 units or more it is silent.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	
	public string soundName = "";
	private AudioSource sound;
	
	public float radius = 20;
	private float maxVolume;
	
	void Start () {
		sound = SoundManager.get.GetSound (soundName, this);
		if (sound != null) {
			maxVolume = sound.volume;
			sound.Play ();
		}
	}
	
	void Update () {
		if (sound){
			float dist = (PersPlayer.get.transform.position - transform.position).magnitude;
			if (radius>0){
				sound.volume = maxVolume * Mathf.Clamp01 ((radius - dist)/radius);
			}else {
				sound.volume = 1;
			}
		}
	}
	
	void OnDrawGizmosSelected(){
		Color col = Gizmos.color;
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position, radius);
		Gizmos.color = col;
	}
}
