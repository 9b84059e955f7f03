// Stands in for an outside noise library that the scripts call (SmoothRandom): a smooth
// multi-octave gradient noise, hybrid multifractal, written from its caller.
using System;

namespace UnityEngine
{
	public class FractalNoise
	{
		readonly int[] m_Perm = new int[512];
		readonly float m_Lacunarity, m_Octaves, m_Weight;

		/// h and lacunarity give each octave's weight, lacunarity^-h (the library's own weighting, which
		/// centres the values near 0.35 for an offset of 0.65); lacunarity is the step in frequency;
		/// octaves: how many (may be fractional).
		public FractalNoise(float h, float lacunarity, float octaves)
		{
			m_Lacunarity = lacunarity;
			m_Octaves = octaves;
			m_Weight = Mathf.Pow(lacunarity, -h);
			int[] p = new int[256];
			for (int i = 0; i < 256; i++) p[i] = i;
			System.Random r = new System.Random(1);
			for (int i = 255; i > 0; i--) { int j = r.Next(i + 1); int t = p[i]; p[i] = p[j]; p[j] = t; }
			for (int i = 0; i < 512; i++) m_Perm[i] = p[i & 255];
		}

		static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
		static float Grad(int hash, float x, float y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return x - y;
				case 2: return -x + y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		/// Gradient noise in about -1..1, smooth in x and y.
		float Noise(float x, float y)
		{
			int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
			float xf = x - xi, yf = y - yi;
			xi &= 255; yi &= 255;
			float u = Fade(xf), v = Fade(yf);
			int aa = m_Perm[m_Perm[xi] + yi], ab = m_Perm[m_Perm[xi] + yi + 1];
			int ba = m_Perm[m_Perm[xi + 1] + yi], bb = m_Perm[m_Perm[xi + 1] + yi + 1];
			float x1 = Mathf.Lerp(Grad(aa, xf, yf), Grad(ba, xf - 1, yf), u);
			float x2 = Mathf.Lerp(Grad(ab, xf, yf - 1), Grad(bb, xf - 1, yf - 1), u);
			return Mathf.Lerp(x1, x2, v);
		}

		/// Octaves weighted by the signal so far: smooth where low, rough where high; the higher octaves fade
		/// as the running weight shrinks.
		public float HybridMultifractal(float x, float y, float offset)
		{
			float result = (Noise(x, y) + offset) * m_Weight;
			float weight = result;
			x *= m_Lacunarity; y *= m_Lacunarity;
			int i = 1;
			for (; i < (int)m_Octaves; i++)
			{
				if (weight > 1) weight = 1;
				float signal = (Noise(x, y) + offset) * m_Weight;
				result += weight * signal;
				weight *= signal;
				x *= m_Lacunarity; y *= m_Lacunarity;
			}
			float remainder = m_Octaves - (int)m_Octaves;
			if (remainder > 0) result += remainder * Noise(x, y) * m_Weight;
			return result;
		}
	}
}
