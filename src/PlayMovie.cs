/*
 * Starts playback of the assigned movie texture when the component starts.
 */
using UnityEngine;

public class PlayMovie : MonoBehaviour {
	public MovieTexture tex;
	
	void Start() {
		tex.Play();
	}
	
	void Update() {
	}
}
