/*
 * Two seconds after start, pauses the editor and pushes every Rigidbody under each ExplosionObject
 * in the scene with one explosion. If wakeLatentRigidBodies is set, kinematic bodies are first
 * made dynamic.
 */
using UnityEngine;
using System.Collections;

public class ExplosionTest : MonoBehaviour {

	public bool wakeLatentRigidBodies;
	public  float  force = 2000;
	public  float  radius = 25;
	public  Vector3  position = Vector3.zero;
	public  float  upwardsModifier = 2;
	
	void  Start (){
		StartCoroutine("Boom");
	}
	
	
	IEnumerator  Boom (){
		yield return new WaitForSeconds(2);
		Debug.Break();
		Component[] rigidBodies;
		foreach (ExplosionObject e in FindObjectsOfType(typeof(ExplosionObject))) {
			rigidBodies = e.GetComponentsInChildren(typeof(Rigidbody));
			foreach (Rigidbody r in rigidBodies) {
				if (wakeLatentRigidBodies) r.isKinematic = false;
				// ForceMode.Acceleration ignores mass, so light and heavy bodies at the same spot
				// get the same push.
				r.AddExplosionForce(force, position, radius, upwardsModifier, ForceMode.Acceleration);
			}
		}
	}
	
}
