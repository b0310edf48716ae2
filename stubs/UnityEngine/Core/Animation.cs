// Stand-in for the Unity engine: Animation, AnimationState, AnimationClip, WrapMode (state only, nothing moves).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		/// <summary>Seconds. (Settable here: the engine takes it from the clip's curves.)</summary>
		public float length { get; set; }
	}

	/// <summary>
	/// One clip of an Animation. Its time runs with game time times speed while enabled (playing); in
	/// Once (or Default) mode it stops and rewinds when the time leaves the clip (below 0 when playing
	/// backwards); Loop, PingPong and ClampForever play until stopped.
	/// </summary>
	public sealed class AnimationState
	{
		internal Animation m_Animation;
		readonly string m_Name;
		readonly AnimationClip m_Clip;
		float m_Time;
		float m_Stamp;
		float m_Speed = 1f;
		bool m_Enabled;
		WrapMode m_WrapMode;

		internal AnimationState(Animation _Animation, AnimationClip _Clip, string _Name)
		{
			m_Animation = _Animation;
			m_Clip = _Clip;
			m_Name = _Name;
		}

		public string name { get { return m_Name; } }
		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
		public float weight { get; set; }
		public int layer { get; set; }
		/// <summary>Default: the Animation's wrap mode.</summary>
		public WrapMode wrapMode
		{
			get { return m_WrapMode == WrapMode.Default ? m_Animation.wrapMode : m_WrapMode; }
			set { Rebase(); m_WrapMode = value; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { Rebase(); m_Speed = value; }
		}

		public float time
		{
			get { Refresh(); return Current; }
			set { m_Time = value; m_Stamp = Time.time; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public bool enabled
		{
			get { Refresh(); return m_Enabled; }
			set { Rebase(); m_Enabled = value; }
		}

		float Current { get { return m_Enabled ? m_Time + (Time.time - m_Stamp) * m_Speed : m_Time; } }

		void Rebase()
		{
			Refresh();
			m_Time = Current;
			m_Stamp = Time.time;
		}

		void Refresh()
		{
			if (!m_Enabled)
				return;
			WrapMode mode = wrapMode;
			float t = Current;
			if ((mode == WrapMode.Once || mode == WrapMode.Default) && (t > length || t < 0f))
			{
				m_Enabled = false;
				m_Time = 0f;
				weight = 0f;
			}
		}

		internal void Play()
		{
			Rebase();
			m_Enabled = true;
			weight = 1f;
		}

		internal void Stop()
		{
			m_Enabled = false;
			m_Time = 0f;
			weight = 0f;
		}
	}

	/// <summary>Clips by name; playing one stops the others of its layer. Plays its clip when it wakes if playAutomatically.</summary>
	public class Animation : Behaviour
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string _Name] { get { return m_States.Find(s => s.name == _Name); } }

		public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

		public bool IsPlaying(string _Name)
		{
			AnimationState state = this[_Name];
			return state != null && state.enabled;
		}

		public void AddClip(AnimationClip _Clip, string _NewName)
		{
			m_States.RemoveAll(s => s.name == _NewName);
			m_States.Add(new AnimationState(this, _Clip, _NewName));
		}

		/// <summary>The default clip.</summary>
		public bool Play()
		{
			if (clip == null)
				return false;
			if (!m_States.Exists(s => s.clip == clip))
				AddClip(clip, clip.name);
			return Play(m_States.Find(s => s.clip == clip).name);
		}

		/// <summary>An already playing clip goes on from where it is.</summary>
		public bool Play(string _Name)
		{
			AnimationState state = this[_Name];
			if (state == null)
				return false;
			foreach (AnimationState other in m_States)
			{
				if (other != state && other.layer == state.layer)
					other.Stop();
			}
			state.Play();
			return true;
		}

		/// <summary>As Play: the fade is not modelled.</summary>
		public void CrossFade(string _Name, float _FadeLength = 0.3f) { Play(_Name); }

		public void Stop()
		{
			foreach (AnimationState state in m_States)
				state.Stop();
		}

		public void Stop(string _Name)
		{
			AnimationState state = this[_Name];
			if (state != null)
				state.Stop();
		}

		internal override void OnAwaken()
		{
			if (playAutomatically)
				Play();
		}
	}
}
