// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (invokes, coroutines), Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		/// <summary>Set once the component first sat on an active object of the scene (Awake for scripts).</summary>
		internal bool m_Awoken;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Component GetComponent(Type _Type) { return m_GameObject.GetComponent(_Type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type _Type) { return m_GameObject.GetComponents(_Type); }
		public Component GetComponentInChildren(Type _Type) { return m_GameObject.GetComponentInChildren(_Type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type _Type, bool _IncludeInactive = false) { return m_GameObject.GetComponentsInChildren(_Type, _IncludeInactive); }
		public T[] GetComponentsInChildren<T>(bool _IncludeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(_IncludeInactive); }

		public void SendMessage(string _MethodName, object _Value = null, SendMessageOptions _Options = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.SendMessage(_MethodName, _Value, _Options);
		}

		public void SendMessageUpwards(string _MethodName, object _Value = null, SendMessageOptions _Options = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.SendMessageUpwards(_MethodName, _Value, _Options);
		}

		/// <summary>Engine components' own start (e.g. play on awake), when first on an active scene object.</summary>
		internal virtual void OnAwaken() { }

		internal override void DestroyNow() { Lifecycle.DestroyComponent(this); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>Scripts get OnEnable/OnDisable when this changes on an active object.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour behaviour = this as MonoBehaviour;
				if (behaviour == null)
					return;
				if (value)
					Lifecycle.Enable(behaviour);
				else
					Lifecycle.Disable(behaviour);
			}
		}
	}

	/// <summary>
	/// A script. Its messages (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy,
	/// OnApplicationQuit) are found by name, any access level, inherited too.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;
		/// <summary>OnEnable was sent and OnDisable not since: the script is live (enabled on an active object).</summary>
		internal bool m_OnEnabled;
		internal readonly List<KeyValuePair<string, float>> m_Invokes = new List<KeyValuePair<string, float>>();
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		/// <summary>Calls the method _MethodName after _Time seconds of game time (after Update).</summary>
		public void Invoke(string _MethodName, float _Time)
		{
			m_Invokes.Add(new KeyValuePair<string, float>(_MethodName, Time.time + _Time));
		}

		public void CancelInvoke(string _MethodName)
		{
			m_Invokes.RemoveAll(i => i.Key == _MethodName);
		}

		public bool IsInvoking(string _MethodName)
		{
			return m_Invokes.Exists(i => i.Key == _MethodName);
		}

		/// <summary>
		/// Runs the routine up to its first yield now; it resumes after Update of a later frame: after
		/// `yield return null` the next one, after `yield return www` once the download is done, after a
		/// Coroutine once that one has finished.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator _Routine)
		{
			if (!m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(_Routine);
			m_Coroutines.Add(coroutine);
			Lifecycle.Advance(this, coroutine);
			return coroutine;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly IEnumerator m_Routine;
		internal object m_Wait;
		internal bool m_Done;
		internal int m_Frame;

		internal Coroutine(IEnumerator _Routine) { m_Routine = _Routine; }
	}
}
