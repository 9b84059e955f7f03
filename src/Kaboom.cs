/*
 * Plays a staged explosion each time the component is enabled. Bursts come from p1 and p2, then a
 * ring from p3, then p4 along with continuous p5, then five flame shrapnel bodies, each stage 0.03
 * seconds apart. Disabling stops the sequence and p5.
 */
using UnityEngine;
using System.Collections;

public class Kaboom : MonoBehaviour {

	public ParticleEmitter p1;
	public ParticleEmitter p2;

	public ParticleEmitter p3;
	
	public ParticleEmitter p4;
	public ParticleEmitter p5;

	public Rigidbody flameShrapnel;

	void EmitSpherical(ParticleEmitter e) {
		for(int j = 0; j < e.minEmission; j++) {
			// Spreads minEmission particles evenly round a horizontal circle, with a small random
			// vertical tilt; for example, 4 particles get angles of 0, 90, 180 and 270 degrees.
			float angle = j / (float)e.minEmission * Mathf.PI * 2;
			Vector3 emitDir = new Vector3(Mathf.Cos(angle), Random.Range(-0.3f,0.3f), Mathf.Sin(angle));
			e.Emit(Random.onUnitSphere * 0.3f,
				emitDir * e.localVelocity.magnitude,
				Random.Range(e.minSize, e.maxSize),
				Random.Range(e.minEnergy, e.maxEnergy),
				Color.white
			);
		}
	}
	
	IEnumerator Detonate() {
		if (p1) p1.Emit();
		if (p2) p2.Emit();
		yield return new WaitForSeconds(0.03f);

		EmitSpherical(p3);
		yield return new WaitForSeconds(0.03f);

		if (p4) p4.Emit();
		if (p5) p5.emit = true;
		yield return new WaitForSeconds(0.03f);
		
		if (flameShrapnel) {
			for (int i = 0; i < 5; i++) {
				Rigidbody clone;
				clone = (Rigidbody)Instantiate(flameShrapnel, transform.position, transform.rotation);
				Vector3 veloc = Random.onUnitSphere * Random.Range(1f, 2f);
				// Flipping y and then adding 1 always throws shrapnel upward.
				if (veloc.y < 0) veloc.y = -veloc.y;
				veloc.y += 1f;
				clone.velocity = veloc;
			}
		}
		yield return new WaitForSeconds(0.1f);
	}
	
	void OnEnable() {
		StartCoroutine("Detonate");
	}
	
	void OnDisable() {
		StopCoroutine("Detonate");
		if (p5) p5.emit = false;
	}

}
