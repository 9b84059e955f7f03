/*
 * Samples one lazily created FractalNoise at a coordinate that advances with game time, giving
 * slowly changing values. The three vector components read the noise with different second
 * arguments.
 */
using UnityEngine;

public class SmoothRandom {
	static FractalNoise s_Noise;

	static public Vector3 GetVector3 (float speed, float offset) {
		float x = Time.time * 0.01f * speed + offset;
		Vector3 v = new Vector3(
		Get().HybridMultifractal(x,15.73f,0.65f),
		Get().HybridMultifractal(x,63.94f,0.65f),
		Get().HybridMultifractal(x,0.2f,0.65f));
		return v;
	}

	static public float Get (float speed) {
		float t = Time.time * 0.01f * speed;
		return Get().HybridMultifractal(t * .01f,15.7f,0.65f);
	}

	static FractalNoise Get () {
		if (s_Noise == null)
			s_Noise = new FractalNoise(1.27f,2.06f,8.36f);
		return s_Noise;
	}
}
