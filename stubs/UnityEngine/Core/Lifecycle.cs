// Stand-in for the Unity engine: the scene's objects, script messages by reflection, destruction and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		/// <summary>Game objects of the scene (not prefab assets), in creation order.</summary>
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		/// <summary>Requested level loads: name, additive.</summary>
		internal static readonly List<KeyValuePair<string, bool>> s_Loads = new List<KeyValuePair<string, bool>>();
		internal static bool s_Loading;
		/// <summary>Above zero while a prefab is built: new objects are assets.</summary>
		internal static int s_AssetDepth;
		/// <summary>Components made while a scene is built wake when the build is over, as a loaded scene's.</summary>
		static List<Component> s_Deferred;

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		// ---- creation, activity, destruction ----

		internal static void Created(Component _Component)
		{
			if (_Component.m_GameObject.m_IsAsset)
				return;
			if (s_Deferred != null)
				s_Deferred.Add(_Component);
			else
				Awaken(_Component);
		}

		/// <summary>Awake (once) and OnEnable, when the component is on an active object of the scene.</summary>
		internal static void Awaken(Component _Component)
		{
			GameObject go = _Component.m_GameObject;
			if (_Component.m_Destroyed || go.m_IsAsset || !go.activeInHierarchy)
				return;
			MonoBehaviour behaviour = _Component as MonoBehaviour;
			if (!_Component.m_Awoken)
			{
				_Component.m_Awoken = true;
				_Component.OnAwaken();
				if (behaviour != null)
					Call(behaviour, "Awake");
			}
			if (behaviour != null)
				Enable(behaviour);
		}

		internal static void Enable(MonoBehaviour _Behaviour)
		{
			if (_Behaviour.m_OnEnabled || !_Behaviour.m_Awoken || _Behaviour.m_Destroyed || !_Behaviour.m_Enabled || !_Behaviour.m_GameObject.activeInHierarchy)
				return;
			_Behaviour.m_OnEnabled = true;
			Call(_Behaviour, "OnEnable");
		}

		internal static void Disable(MonoBehaviour _Behaviour)
		{
			if (!_Behaviour.m_OnEnabled)
				return;
			_Behaviour.m_OnEnabled = false;
			Call(_Behaviour, "OnDisable");
		}

		static void StopCoroutines(MonoBehaviour _Behaviour)
		{
			foreach (Coroutine c in _Behaviour.m_Coroutines)
				c.m_Done = true;
			_Behaviour.m_Coroutines.Clear();
		}

		/// <summary>Runs _Change (active flags or parent) and sends the messages for objects it turned on or off.</summary>
		internal static void ChangeActive(GameObject _Root, Action _Change)
		{
			List<GameObject> all = _Root.Hierarchy();
			bool[] before = all.Select(go => go.activeInHierarchy).ToArray();
			_Change();
			if (_Root.m_IsAsset)
				return;
			for (int i = 0; i < all.Count; i++)
			{
				if (before[i] && !all[i].activeInHierarchy)
				{
					foreach (MonoBehaviour behaviour in all[i].m_Components.OfType<MonoBehaviour>().ToArray())
					{
						StopCoroutines(behaviour);
						Disable(behaviour);
					}
				}
			}
			for (int i = 0; i < all.Count; i++)
			{
				if (!before[i] && all[i].activeInHierarchy)
				{
					foreach (Component c in all[i].m_Components.ToArray())
						Awaken(c);
				}
			}
		}

		/// <summary>The object and its children: OnDisable for all, then OnDestroy for all, then gone.</summary>
		internal static void DestroyGameObject(GameObject _Object)
		{
			if (_Object.m_Destroying)
				return;
			List<GameObject> all = _Object.Hierarchy();
			foreach (GameObject go in all)
				go.m_Destroying = true;
			foreach (GameObject go in all)
			{
				foreach (MonoBehaviour behaviour in go.m_Components.OfType<MonoBehaviour>().ToArray())
				{
					StopCoroutines(behaviour);
					Disable(behaviour);
				}
			}
			foreach (GameObject go in all)
			{
				foreach (MonoBehaviour behaviour in go.m_Components.OfType<MonoBehaviour>().ToArray())
				{
					if (behaviour.m_Awoken && !behaviour.m_Destroyed)
						Call(behaviour, "OnDestroy");
				}
			}
			Transform t = _Object.m_Transform;
			if (!ReferenceEquals(t.m_Parent, null))
				t.m_Parent.m_Children.Remove(t);
			t.m_Parent = null;
			foreach (GameObject go in all)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour behaviour = c as MonoBehaviour;
					if (behaviour != null)
						behaviour.m_Invokes.Clear();
				}
			}
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		internal static void DestroyComponent(Component _Component)
		{
			if (_Component is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + _Component.name + "'.");
				return;
			}
			if (_Component.m_Destroying)
				return;
			_Component.m_Destroying = true;
			MonoBehaviour behaviour = _Component as MonoBehaviour;
			if (behaviour != null)
			{
				StopCoroutines(behaviour);
				Disable(behaviour);
				if (behaviour.m_Awoken)
					Call(behaviour, "OnDestroy");
				behaviour.m_Invokes.Clear();
				s_Behaviours.Remove(behaviour);
			}
			_Component.m_GameObject.m_Components.Remove(_Component);
			_Component.m_Destroyed = true;
		}

		// ---- messages ----

		/// <summary>The parameterless method _Name of the script's class or a base class below MonoBehaviour.</summary>
		static MethodInfo Message(Type _Type, string _Name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(_Type, _Name);
			MethodInfo found;
			if (!s_Messages.TryGetValue(key, out found))
			{
				found = Methods(_Type, _Name).FirstOrDefault(m => m.GetParameters().Length == 0);
				s_Messages[key] = found;
			}
			return found;
		}

		static IEnumerable<MethodInfo> Methods(Type _Type, string _Name)
		{
			for (Type t = _Type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == _Name && !m.IsGenericMethodDefinition)
						yield return m;
				}
			}
		}

		internal static bool HasMessage(MonoBehaviour _Behaviour, string _Name) { return Message(_Behaviour.GetType(), _Name) != null; }

		/// <summary>Calls the message if the script has it; an exception is logged, as the engine does. A
		/// message written as a coroutine (IEnumerator Start) is started as one.</summary>
		internal static bool Call(MonoBehaviour _Behaviour, string _Name)
		{
			MethodInfo method = Message(_Behaviour.GetType(), _Name);
			if (method == null)
				return false;
			IEnumerator routine = Run(_Behaviour, method, null) as IEnumerator;
			if (routine != null)
				_Behaviour.StartCoroutine(routine);
			return true;
		}

		static object Run(object _Target, MethodInfo _Method, object[] _Args)
		{
			try
			{
				return _Method.Invoke(_Target, _Args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError((e.InnerException ?? e).ToString());
				return null;
			}
		}

		/// <summary>Every script on the object with a method _Name taking nothing or _Value; false when none has it.</summary>
		internal static bool SendMessage(GameObject _Object, string _Name, object _Value)
		{
			if (_Object.m_Destroyed || !_Object.activeInHierarchy)
				return false;
			bool received = false;
			foreach (MonoBehaviour behaviour in _Object.m_Components.OfType<MonoBehaviour>().ToArray())
			{
				if (behaviour.m_Destroyed)
					continue;
				MethodInfo method = Methods(behaviour.GetType(), _Name).FirstOrDefault(m =>
				{
					ParameterInfo[] p = m.GetParameters();
					return p.Length == 0 || (p.Length == 1 && (_Value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(_Value)));
				});
				if (method == null)
					continue;
				received = true;
				Run(behaviour, method, method.GetParameters().Length == 0 ? null : new[] { _Value });
			}
			return received;
		}

		// ---- the frame ----

		static MonoBehaviour[] Live() { return s_Behaviours.Where(b => b.m_OnEnabled && !b.m_Destroyed).ToArray(); }

		/// <summary>Start for each live script not started yet (also those made by a Start).</summary>
		internal static void StartPass()
		{
			bool started = true;
			while (started)
			{
				started = false;
				foreach (MonoBehaviour behaviour in Live())
				{
					if (behaviour.m_Started || !behaviour.m_OnEnabled)
						continue;
					behaviour.m_Started = true;
					started = true;
					Call(behaviour, "Start");
				}
			}
		}

		/// <summary>Update or LateUpdate for each started live script.</summary>
		internal static void UpdatePass(string _Message)
		{
			foreach (MonoBehaviour behaviour in Live())
			{
				if (behaviour.m_Started && behaviour.m_OnEnabled)
					Call(behaviour, _Message);
			}
		}

		/// <summary>Due invokes and resumable coroutines of the scripts on active objects.</summary>
		internal static void InvokePass()
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (behaviour.m_Destroyed || !behaviour.m_GameObject.activeInHierarchy)
					continue;
				foreach (KeyValuePair<string, float> invoke in behaviour.m_Invokes.Where(i => i.Value <= Time.time).OrderBy(i => i.Value).ToArray())
				{
					// An earlier call of this pass may have cancelled it, or destroyed the script.
					if (behaviour.m_Destroyed || !behaviour.m_Invokes.Remove(invoke))
						continue;
					if (!Call(behaviour, invoke.Key))
						Debug.LogError("Trying to Invoke method: " + behaviour.GetType().Name + "." + invoke.Key + " couldn't be called.");
				}
				foreach (Coroutine coroutine in behaviour.m_Coroutines.ToArray())
				{
					if (!coroutine.m_Done && coroutine.m_Frame != Time.frameCount && !behaviour.m_Destroyed && Ready(coroutine.m_Wait))
						Advance(behaviour, coroutine);
				}
			}
		}

		static bool Ready(object _Wait)
		{
			if (_Wait is WWW)
				return ((WWW)_Wait).isDone;
			if (_Wait is Coroutine)
				return ((Coroutine)_Wait).m_Done;
			return true;
		}

		internal static void Advance(MonoBehaviour _Behaviour, Coroutine _Coroutine)
		{
			_Coroutine.m_Frame = Time.frameCount;
			try
			{
				if (_Coroutine.m_Routine.MoveNext())
					_Coroutine.m_Wait = _Coroutine.m_Routine.Current;
				else
					_Coroutine.m_Done = true;
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				_Coroutine.m_Done = true;
			}
			if (_Coroutine.m_Done)
				_Behaviour.m_Coroutines.Remove(_Coroutine);
		}

		internal static void GUIPass()
		{
			List<MonoBehaviour> targets = Live().Where(b => b.m_Started && HasMessage(b, "OnGUI")).ToList();
			GUIRecord.RunGUI(targets, b =>
			{
				if (b.m_OnEnabled && !b.m_Destroyed)
					Call(b, "OnGUI");
			});
		}

		/// <summary>Destroys what Destroy marked and is due (including what OnDestroy marks meanwhile).</summary>
		internal static void DestroyPass()
		{
			while (true)
			{
				List<Object> due = s_PendingDestroy.Where(p => p.Value <= Time.time).Select(p => p.Key).ToList();
				if (due.Count == 0)
					return;
				s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
				foreach (Object o in due)
					Object.DestroyImmediate(o);
			}
		}

		internal static void SendToAll(string _Message)
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (!behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
					Call(behaviour, _Message);
			}
		}

		/// <summary>Destroys every root object of the scene; _KeepMarked spares hierarchies holding a DontDestroyOnLoad object.</summary>
		internal static void DestroyScene(bool _KeepMarked)
		{
			foreach (GameObject go in s_Objects.Where(o => ReferenceEquals(o.m_Transform.m_Parent, null)).ToArray())
			{
				if (!go.m_Destroyed && !(_KeepMarked && go.Hierarchy().Any(o => o.m_Kept)))
					go.DestroyNow();
			}
		}

		// ---- levels ----

		/// <summary>The level loads requested so far, in order; those requested meanwhile wait for the next frame.</summary>
		internal static void LoadPass()
		{
			if (s_Loads.Count == 0)
				return;
			KeyValuePair<string, bool>[] loads = s_Loads.ToArray();
			s_Loads.Clear();
			s_Loading = true;
			try
			{
				foreach (KeyValuePair<string, bool> load in loads)
				{
					Action build;
					if (!Engine.s_Scenes.TryGetValue(load.Key, out build))
					{
						Debug.LogError("Level '" + load.Key + "' (-1) couldn't be loaded because it has not been added to the build settings.");
						continue;
					}
					if (!load.Value)
					{
						DestroyScene(true);
						Application.loadedLevelName = load.Key;
					}
					BuildScene(build);
				}
			}
			finally
			{
				s_Loading = false;
			}
		}

		/// <summary>Runs _Build; the scripts it made get Awake and OnEnable afterwards, in creation order.</summary>
		internal static void BuildScene(Action _Build)
		{
			List<Component> outer = s_Deferred;
			List<Component> made = new List<Component>();
			s_Deferred = made;
			try
			{
				_Build();
			}
			finally
			{
				s_Deferred = outer;
			}
			foreach (Component c in made)
				Created(c);
		}

		internal static void Reset()
		{
			DestroyScene(false);
			s_PendingDestroy.Clear();
			s_Loads.Clear();
			s_Loading = false;
		}
	}
}
