/*
 * When an object carrying a PersPlayer component enters this car's trigger, the car starts a
 * looping coroutine of escalating horn sounds. It only does so if no other car is already honking.
 * Leaving the trigger stops the coroutine and silences all three sounds. The sounds are fetched
 * once in Start, so they must be loaded before the player can trigger the car.
 */
using UnityEngine;
using System.Collections;

public class PlayerBlocksCar : MonoBehaviour {
	
	public string carName;
	
	AudioSource currentSound = null;
	/// <summary>
	/// Shared by every car, so at most one car honks at a time. The first car the player enters
	/// claims it, and only that same car releases it on exit.
	/// </summary>
	static PlayerBlocksCar blockedCar = null;
	
	AudioSource annoyed = null;
	AudioSource angry = null;
	AudioSource rage = null;
	
	void Start () {
		// Sound keys are carName plus a suffix; for example, carName "taxi" looks up
		// "taxiannoyed", "taxiangry" and "taxirage".
		annoyed = SoundManager.get.GetSound( carName + "annoyed", this );
		angry   = SoundManager.get.GetSound( carName + "angry", this );
		rage    = SoundManager.get.GetSound( carName + "rage", this );
		
		if (!annoyed) {
			Debug.LogWarning("Annoyed sound not found for CarName: " + carName, this);
		}
		if (!angry) {
			Debug.LogWarning("Angry sound not found for CarName: " + carName, this);
		}
		if (!rage) {
			Debug.LogWarning("Rage sound not found for CarName: " + carName, this);
		}
	}
	
	void OnTriggerEnter (Collider other)
	{
		if( other.GetComponent(typeof(PersPlayer)) != null && blockedCar == null )
		{
			blockedCar = this;

			this.StartCoroutine("PlayHorn");
		}
	}
	
	void OnTriggerExit (Collider other)
	{
		if( other.GetComponent(typeof(PersPlayer)) != null && blockedCar == this )
		{
			// The coroutine was started by name, so it has to be stopped by the same name.
			this.StopCoroutine("PlayHorn");
			blockedCar = null;
			
			// Stopping the coroutine leaves a clip already playing on its source, so each sound is
			// stopped explicitly.
			if (annoyed) {
				annoyed.Stop();
			}
			
			if (angry) {
				angry.Stop();
			}
			
			if (rage) {
				rage.Stop();
			}
		}
	}
	
	/// <summary>
	/// Each cycle plays annoyed twice, angry once and rage twice, skipping any sound that wasn't
	/// found. It then waits before repeating, until OnTriggerExit stops it.
	/// </summary>
	IEnumerator PlayHorn()
	{
		while ( true ) {
			if (annoyed != null) {
				for (int i = 0; i  < 2; i++) {
					annoyed.Play();
					yield return new WaitForSeconds(annoyed.clip.length);
					
					annoyed.Stop();
					// The integer overload of Random.Range excludes its max, so the gap is 1 or 2
					// seconds.
					yield return new WaitForSeconds(Random.Range(1,3));
				}
				
				annoyed.Stop();
			}
			
			if (angry != null) {
				for (int i = 0; i  < 1; i++) {
					angry.Play();
					yield return new WaitForSeconds(angry.clip.length);
					
					angry.Stop();
					yield return new WaitForSeconds(Random.Range(1,2));
				}
				
				angry.Stop();
			}
			
			if (rage != null) {
				for (int i = 0; i  < 2; i++) {
					rage.Play();
					yield return new WaitForSeconds(rage.clip.length);
					
					rage.Stop();
					yield return new WaitForSeconds(Random.Range(2,4));
				}
				
				rage.Stop();
			}
			
			// Integer range again, giving a pause of 5 to 9 seconds between cycles.
			yield return new WaitForSeconds(Random.Range(5,10));
		}
	}
}
