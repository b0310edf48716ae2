// Stand-in for the Unity engine: Object (names, instance ids, destruction, Instantiate, finding objects) and attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A destroyed object compares equal to null and tests false, as in the engine; the C# reference
	/// itself stays valid.
	/// </summary>
	public class Object
	{
		static int s_NextID;

		// Objects made at run time get negative ids in the engine; they never clash with 1001+ ids the game makes.
		readonly int m_InstanceID = --s_NextID;
		internal string m_Name = string.Empty;
		internal bool m_Destroyed;
		internal bool m_Destroying;

		/// <summary>A component shares the name of its game object.</summary>
		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.m_Name : m_Name; }
			set { Component c = this as Component; if (c != null) c.gameObject.m_Name = value; else m_Name = value; }
		}

		public int GetInstanceID() { return m_InstanceID; }

		internal static bool Alive(Object _Object) { return !ReferenceEquals(_Object, null) && !_Object.m_Destroyed; }

		static bool Same(Object _A, Object _B)
		{
			if (ReferenceEquals(_B, null))
				return !Alive(_A);
			if (ReferenceEquals(_A, null))
				return !Alive(_B);
			return ReferenceEquals(_A, _B);
		}

		public static bool operator ==(Object _A, Object _B) { return Same(_A, _B); }
		public static bool operator !=(Object _A, Object _B) { return !Same(_A, _B); }
		public static implicit operator bool(Object _Object) { return Alive(_Object); }

		public override bool Equals(object _Other)
		{
			if (_Other != null && !(_Other is Object))
				return false;
			return Same(this, (Object)_Other);
		}

		public override int GetHashCode() { return m_InstanceID; }

		/// <summary>Destroyed at the end of the frame, or at the end of the first frame _Delay seconds (game time) on.</summary>
		public static void Destroy(Object _Object) { Destroy(_Object, 0f); }

		public static void Destroy(Object _Object, float _Delay)
		{
			if (Alive(_Object))
				Lifecycle.s_PendingDestroy.Add(new KeyValuePair<Object, float>(_Object, Time.time + _Delay));
		}

		public static void DestroyImmediate(Object _Object)
		{
			if (Alive(_Object))
				_Object.DestroyNow();
		}

		internal virtual void DestroyNow() { m_Destroyed = true; }

		/// <summary>A level load keeps the whole hierarchy that holds the object.</summary>
		public static void DontDestroyOnLoad(Object _Target)
		{
			GameObject go = _Target as GameObject;
			if (go == null && _Target is Component)
				go = ((Component)_Target).gameObject;
			if (go != null)
				go.m_Kept = true;
		}

		/// <summary>
		/// A deep copy of a game object's hierarchy (or of the one holding a component: its copy is
		/// returned) with its components and their serialized field values; references into the copied
		/// hierarchy point at the copies. The copy is at the root, named "...(Clone)".
		/// </summary>
		public static Object Instantiate(Object _Original)
		{
			return Cloner.Instantiate(_Original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object _Original, Vector3 _Position, Quaternion _Rotation)
		{
			return Cloner.Instantiate(_Original, true, _Position, _Rotation);
		}

		/// <summary>Game objects and components of active objects in the scene (not prefab assets).</summary>
		public static Object[] FindObjectsOfType(Type _Type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Lifecycle.s_Objects)
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
					continue;
				if (_Type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (_Type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			return found.ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string _MenuName) { }
	}

	/// <summary>Instantiate copies a non-public field that carries it.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
