/*
 * Moves a position toward a target like a damped spring. Each Update adds speed to position,
 * decays speed by damper times frame time, and pulls speed toward the target by spring times frame
 * time.
 */
using UnityEngine;
using System;

[Serializable]
public class SpringDamper {
	[NonSerialized]
	public Vector3 target;
	[NonSerialized]
	public Vector3 position;
	[NonSerialized]
	public Vector3 speed = Vector3.zero;
	public float spring = 1f;
	public float damper = 1f;

	public SpringDamper( float _spring, float _damper) {
		spring = _spring;
		damper = _damper;
	}
	public void Update() {
		position += speed;
		speed *= 1 - damper * Time.deltaTime;
		speed += ( target - position ) * spring * Time.deltaTime; 
	}
	public void Init (Vector3 val) {
		position = target = val;
	}
}
