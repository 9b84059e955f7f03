// A plain stand-in for the game engine's audio: silent clips with lengths, sources that play them for
// that long (scaled time) unless looping, and the listener's global volume. Nothing is heard.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_Length;
		/// A silent placeholder clip of the given length in seconds.
		public AudioClip(string name, float length) { this.name = name; m_Length = length; }
		public float length { get { return m_Length; } }
	}

	public class AudioSource : Behaviour
	{
		float m_Volume = 1;
		internal bool m_Playing;
		internal float m_Time;

		public AudioClip clip { get; set; }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get; set; }
		public bool isPlaying { get { return m_Playing; } }

		/// Plays the clip from its start; with no clip it does nothing.
		public void Play() { if (!Object.Alive(clip)) return; m_Playing = true; m_Time = 0; }
		public void Stop() { m_Playing = false; m_Time = 0; }

		/// Each frame: advances every playing source that is enabled on a live object by the scaled frame time.
		internal static void StepAll(float dt)
		{
			foreach (AudioSource a in Player.Live<AudioSource>())
			{
				if (!a.m_Playing) continue;
				if (!Object.Alive(a.clip)) { a.Stop(); continue; }
				a.m_Time += dt;
				float len = a.clip.length;
				if (a.m_Time < len) continue;
				if (!a.loop) a.Stop();
				else a.m_Time = len > 0 ? a.m_Time % len : 0;
			}
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
	}
}
