// Stand-in for the Unity engine: GameObject (components, activity, layer, tag, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		/// <summary>Part of a prefab asset: not in the scene, gets no messages.</summary>
		internal readonly bool m_IsAsset;
		internal bool m_Kept;

		public GameObject(string _Name)
		{
			m_Name = _Name;
			m_IsAsset = Lifecycle.s_AssetDepth > 0;
			m_Transform = new Transform();
			Attach(m_Transform);
			if (!m_IsAsset)
				Lifecycle.s_Objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// The layer and tag setters keep any value here. Unity logs an error for a layer outside 0
		/// to 31, and throws for a tag that is not defined in its tag manager.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				}
				return true;
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool _Value)
		{
			Lifecycle.ChangeActive(this, () => m_ActiveSelf = _Value);
		}

		public void SetActiveRecursively(bool _State)
		{
			Lifecycle.ChangeActive(this, () =>
			{
				foreach (GameObject go in Hierarchy())
					go.m_ActiveSelf = _State;
			});
		}

		/// <summary>This object and its descendants, parents before children.</summary>
		internal List<GameObject> Hierarchy()
		{
			List<GameObject> list = new List<GameObject>();
			AddHierarchy(list);
			return list;
		}

		void AddHierarchy(List<GameObject> _List)
		{
			_List.Add(this);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.AddHierarchy(_List);
		}

		/// <summary>An active object by name, or by a path of names from a root ("A/B").</summary>
		public static GameObject Find(string _Name)
		{
			string[] path = _Name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Lifecycle.s_Objects)
			{
				if (go.m_Destroyed || go.m_Name != path[0] || (path.Length > 1 && go.m_Transform.m_Parent != null))
					continue;
				GameObject found = path.Length > 1 ? go.m_Transform.Find(path[1])?.m_GameObject : go;
				if (found != null && found.activeInHierarchy)
					return found;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type _Type)
		{
			Component c = (Component)Activator.CreateInstance(_Type, true);
			Attach(c);
			Lifecycle.Created(c);
			return c;
		}

		/// <summary>The class is looked up by name in the loaded assemblies (UnityEngine's too).</summary>
		public Component AddComponent(string _ClassName)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(_ClassName) ?? assembly.GetType("UnityEngine." + _ClassName);
				if (type != null && typeof(Component).IsAssignableFrom(type))
					return AddComponent(type);
			}
			Debug.LogError("AddComponent: no component class named '" + _ClassName + "'");
			return null;
		}

		internal void Attach(Component _Component)
		{
			_Component.m_GameObject = this;
			m_Components.Add(_Component);
			MonoBehaviour behaviour = _Component as MonoBehaviour;
			if (behaviour != null && !m_IsAsset)
				Lifecycle.s_Behaviours.Add(behaviour);
		}

		public Component GetComponent(Type _Type)
		{
			foreach (Component c in m_Components)
			{
				if (_Type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			}
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string _Type)
		{
			return m_Components.Find(c => c.GetType().Name == _Type && !c.m_Destroyed);
		}

		public Component[] GetComponents(Type _Type)
		{
			return m_Components.FindAll(c => _Type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
		}

		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

		/// <summary>Depth first over this object and its children; only active objects count.</summary>
		public Component GetComponentInChildren(Type _Type)
		{
			Component[] found = GetComponentsInChildren(_Type);
			return found.Length > 0 ? found[0] : null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type _Type, bool _IncludeInactive = false)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in Hierarchy())
			{
				if (_IncludeInactive || go.activeInHierarchy)
					found.AddRange(go.GetComponents(_Type));
			}
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool _IncludeInactive = false)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), _IncludeInactive), c => (T)(object)c);
		}

		/// <summary>Calls the method _MethodName (with no argument or with _Value) on every script of this object.</summary>
		public void SendMessage(string _MethodName, object _Value = null, SendMessageOptions _Options = SendMessageOptions.RequireReceiver)
		{
			if (!Lifecycle.SendMessage(this, _MethodName, _Value) && _Options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + _MethodName + " has no receiver!");
		}

		public void SendMessage(string _MethodName, SendMessageOptions _Options) { SendMessage(_MethodName, null, _Options); }

		/// <summary>SendMessage to this object and then to each of its parents.</summary>
		public void SendMessageUpwards(string _MethodName, object _Value = null, SendMessageOptions _Options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				received |= Lifecycle.SendMessage(t.m_GameObject, _MethodName, _Value);
			if (!received && _Options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + _MethodName + " has no receiver!");
		}

		public void SendMessageUpwards(string _MethodName, SendMessageOptions _Options) { SendMessageUpwards(_MethodName, null, _Options); }

		internal override void DestroyNow() { Lifecycle.DestroyGameObject(this); }
	}
}
