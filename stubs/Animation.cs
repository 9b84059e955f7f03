// A plain stand-in for the game engine's legacy animation: clips are names and lengths, an Animation
// component keeps a state per clip (time, speed, weight, layer, modes) and advances it each frame.
// Nothing moves bones.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		float m_Length;
		public AnimationClip(string name, float length) { this.name = name; m_Length = length; }
		public float length { get { return m_Length; } }
	}

	public sealed class AnimationState
	{
		internal Animation m_Animation;
		internal AnimationClip m_Clip;
		internal string m_Name;
		internal List<Transform> m_Mixing = new List<Transform>();
		internal bool m_Fading, m_StopWhenFaded;
		internal float m_Weight, m_TargetWeight, m_FadeSpeed;

		public string name { get { return m_Name; } }
		public AnimationClip clip { get { return m_Clip; } }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		/// Setting the weight directly ends a fade in progress.
		public float weight { get { return m_Weight; } set { m_Weight = value; m_Fading = false; } }
		public float length { get { return Object.Alive(m_Clip) ? m_Clip.length : 0; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
		public void AddMixingTransform(Transform mix) { if (!m_Mixing.Contains(mix)) m_Mixing.Add(mix); }

		internal AnimationState Clone() { AnimationState c = (AnimationState)MemberwiseClone(); c.m_Mixing = new List<Transform>(m_Mixing); return c; }
		internal void Stop() { enabled = false; time = 0; m_Weight = 0; m_Fading = false; }
		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
		{
			m_StopWhenFaded = stopWhenFaded && target <= 0;
			if (fadeLength <= 0 || m_Weight == target) { m_Weight = target; m_Fading = false; if (m_StopWhenFaded) Stop(); return; }
			m_Fading = true; m_TargetWeight = target; m_FadeSpeed = Math.Abs(target - m_Weight) / fadeLength;
		}
		internal void Step(float dt)
		{
			time += dt * speed;
			float len = length;
			WrapMode mode = wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode;
			if (mode == WrapMode.ClampForever) time = Mathf.Clamp(time, 0, len);
			else if (mode == WrapMode.Once && (speed >= 0 ? time >= len : time <= 0)) { Stop(); return; }
			if (!m_Fading) return;
			float d = m_FadeSpeed * dt;
			if (Math.Abs(m_TargetWeight - m_Weight) <= d) { m_Weight = m_TargetWeight; m_Fading = false; if (m_StopWhenFaded) Stop(); }
			else m_Weight += m_TargetWeight > m_Weight ? d : -d;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		WrapMode m_WrapMode = WrapMode.Default;

		/// The default clip: Play() plays it.
		public AnimationClip clip { get; set; }
		/// Applies to every state and becomes the mode of states added later.
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; foreach (AnimationState s in m_States) s.wrapMode = value; } }
		public AnimationState this[string name] { get { return m_States.Find(s => s.m_Name == name); } }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
		public int GetClipCount() { return m_States.Count; }
		public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (!Object.Alive(clip)) { Debug.LogError("AddClip: the clip is null"); return; }
			AnimationState state = new AnimationState { m_Animation = this, m_Clip = clip, m_Name = newName, wrapMode = m_WrapMode };
			int i = m_States.FindIndex(s => s.m_Name == newName);
			if (i >= 0) m_States[i] = state; else m_States.Add(state);
		}
		public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.m_Clip == clip); }

		/// Plays the default clip (a state is made for it when the list lacks one).
		public bool Play()
		{
			if (!Object.Alive(clip)) return false;
			AnimationState s = m_States.Find(x => x.m_Clip == clip) ?? this[clip.name];
			if (s == null) { AddClip(clip, clip.name); s = this[clip.name]; }
			return Play(s.m_Name);
		}
		/// A playing state keeps its time; the others of its layer (or all) stop.
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[animation];
			if (state == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState s in m_States)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.Stop();
			state.enabled = true;
			state.weight = 1;
			return true;
		}
		/// The state fades in to weight 1 over fadeLength; the others of its layer (or all) fade out and stop.
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[animation];
			if (state == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return; }
			foreach (AnimationState s in m_States)
				if (s != state && s.enabled && (mode == PlayMode.StopAll || s.layer == state.layer)) s.FadeTo(0, fadeLength, true);
			state.enabled = true;
			state.FadeTo(1, fadeLength, false);
		}
		/// Moves one state's weight to the target over fadeLength, leaving the others alone.
		public void Blend(string animation, float targetWeight = 1, float fadeLength = 0.3f)
		{
			AnimationState state = this[animation];
			if (state == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return; }
			state.enabled = true;
			state.FadeTo(targetWeight, fadeLength, false);
		}
		public void Stop() { foreach (AnimationState s in m_States) s.Stop(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.Stop(); }
		public void Rewind() { foreach (AnimationState s in m_States) s.time = 0; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }

		internal override Component CloneComponent()
		{
			Animation c = (Animation)base.CloneComponent();
			c.m_States = new List<AnimationState>();
			foreach (AnimationState s in m_States)
			{
				AnimationState cs = s.Clone();
				cs.m_Animation = c;
				c.m_States.Add(cs);
			}
			return c;
		}
		internal override void RemapEngineReferences(Dictionary<Object, Object> map)
		{
			foreach (AnimationState s in m_States)
				for (int i = 0; i < s.m_Mixing.Count; i++) { Object m; if (s.m_Mixing[i] != null && map.TryGetValue(s.m_Mixing[i], out m)) s.m_Mixing[i] = (Transform)m; }
		}

		/// Each frame: advances the enabled states of every enabled Animation on a live object.
		internal static void StepAll(float dt)
		{
			foreach (Animation a in Player.Live<Animation>())
				foreach (AnimationState s in a.m_States.ToArray()) if (s.enabled) s.Step(dt);
		}
	}
}
