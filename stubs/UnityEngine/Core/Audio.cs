// Stand-in for the Unity engine: AudioClip, AudioSource, AudioListener (state only, nothing is heard).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float m_Length;

		internal AudioClip() { }

		/// <summary>Seconds.</summary>
		public float length { get { return m_Length; } }

		public static AudioClip Create(string _Name, int _LengthSamples, int _Channels, int _Frequency, bool _3D, bool _Stream)
		{
			AudioClip clip = new AudioClip();
			clip.m_Name = _Name;
			clip.m_Length = _Frequency > 0 ? (float)_LengthSamples / _Frequency : 0f;
			return clip;
		}
	}

	/// <summary>Plays for its clip's length (real time), or until stopped when it loops.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }

		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_Start;

		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && (clip == null || Time.realtimeSinceStartup - m_Start >= clip.length))
					m_Playing = false;
				return m_Playing;
			}
		}

		public void Play()
		{
			m_Playing = clip != null;
			m_Start = Time.realtimeSinceStartup;
		}

		public void Stop() { m_Playing = false; }

		/// <summary>A temporary object "One shot audio" at _Position that plays _Clip and goes when it ends.</summary>
		public static void PlayClipAtPoint(AudioClip _Clip, Vector3 _Position)
		{
			if (_Clip == null)
				return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = _Position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = _Clip;
			source.Play();
			Object.Destroy(go, _Clip.length);
		}

		internal override void OnAwaken()
		{
			if (playOnAwake && clip != null)
				Play();
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
