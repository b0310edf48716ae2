// Stand-in for the Unity engine: the deep copy behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Copies fields as the engine's serialization does: of scripts, the public and [SerializeField]
	/// fields of serializable types (numbers, strings, enums, engine value types, object references,
	/// arrays and Lists of those, [Serializable] classes), deep; other fields keep what the constructor
	/// gave. Engine components (this assembly's) copy all their state. References to objects of the
	/// copied hierarchy are remapped to the copies; other objects are shared.
	/// </summary>
	internal static class Cloner
	{
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static Object Instantiate(Object _Original, bool _Place, Vector3 _Position, Quaternion _Rotation)
		{
			if (ReferenceEquals(_Original, null))
				throw new ArgumentException("The thing you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Component component = _Original as Component;
			GameObject source = component != null ? component.gameObject : _Original as GameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(_Original.GetType(), true);
				CopyFields(_Original, copy, typeof(Object), true, map);
				copy.m_Name = _Original.m_Name + "(Clone)";
				return copy;
			}

			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, null, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				Component from = pair.Key;
				Type stop = from is MonoBehaviour ? typeof(MonoBehaviour) : from is Behaviour ? typeof(Behaviour) : typeof(Component);
				CopyFields(from, pair.Value, stop, from.GetType().Assembly == s_Engine, map);
				if (from is Behaviour)
					((Behaviour)pair.Value).m_Enabled = ((Behaviour)from).m_Enabled;
			}
			root.m_Name = source.m_Name + "(Clone)";
			Transform t = root.m_Transform;
			t.m_LocalPosition = _Place ? _Position : source.m_Transform.position;
			t.localRotation = _Place ? _Rotation : source.m_Transform.rotation;
			t.m_LocalScale = source.m_Transform.m_LocalScale;
			foreach (KeyValuePair<Component, Component> pair in pairs)
				Lifecycle.Created(pair.Value);
			return component != null ? (Object)map[component] : root;
		}

		static GameObject CloneTree(GameObject _Source, Transform _Parent, Dictionary<object, object> _Map, List<KeyValuePair<Component, Component>> _Pairs)
		{
			GameObject copy = new GameObject(_Source.m_Name);
			copy.m_ActiveSelf = _Source.m_ActiveSelf;
			copy.layer = _Source.layer;
			copy.tag = _Source.tag;
			_Map[_Source] = copy;
			Transform from = _Source.m_Transform, to = copy.m_Transform;
			_Map[from] = to;
			to.m_LocalPosition = from.m_LocalPosition;
			to.m_LocalRotation = from.m_LocalRotation;
			to.m_LocalScale = from.m_LocalScale;
			if (_Parent != null)
			{
				to.m_Parent = _Parent;
				_Parent.m_Children.Add(to);
			}
			foreach (Component c in _Source.m_Components)
			{
				if (c is Transform)
					continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(made);
				_Map[c] = made;
				_Pairs.Add(new KeyValuePair<Component, Component>(c, made));
			}
			foreach (Transform child in from.m_Children)
				CloneTree(child.m_GameObject, to, _Map, _Pairs);
			return copy;
		}

		/// <summary>Fields declared from the object's class down to (not including) _Stop.</summary>
		static void CopyFields(object _From, object _To, Type _Stop, bool _All, Dictionary<object, object> _Map)
		{
			for (Type t = _From.GetType(); t != null && t != _Stop && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!_All && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType)))
						continue;
					f.SetValue(_To, CopyValue(f.GetValue(_From), _All, _Map));
				}
			}
		}

		static object CopyValue(object _Value, bool _All, Dictionary<object, object> _Map)
		{
			// A null value stays null in this stub, whereas Unity's serializer gives a null field
			// of a [Serializable] class a new instance of that class.
			if (_Value == null)
				return null;
			object done;
			if (_Value is Object)
				return _Map.TryGetValue(_Value, out done) ? done : _Value;
			// The copy is made as the value's own runtime type, whereas Unity builds a script's
			// [Serializable] field as the field's declared type, so a derived instance loses its
			// derived part there.
			Type type = _Value.GetType();
			if (type.IsValueType || _Value is string || _Value is Delegate || _Value is Type)
				return _Value;
			// One copy per original is kept here, so two fields that share a plain object still
			// share its copy; Unity's serializer instead gives each such field of a script its own
			// copy and shares only Object references.
			if (_Map.TryGetValue(_Value, out done))
				return done;
			Array array = _Value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
					return array.Clone();
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				_Map[_Value] = copy;
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), _All, _Map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				_Map[_Value] = copy;
				foreach (object item in (IList)_Value)
					copy.Add(CopyValue(item, _All, _Map));
				return copy;
			}
			// A script's [Serializable] class is made with its constructor (as the engine does), then filled.
			object clone = !_All && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			_Map[_Value] = clone;
			CopyFields(_Value, clone, typeof(object), _All || type.Assembly == s_Engine, _Map);
			return clone;
		}

		static bool Serializable(Type _Type)
		{
			if (_Type.IsPrimitive || _Type.IsEnum || _Type == typeof(string) || typeof(Object).IsAssignableFrom(_Type))
				return true;
			if (_Type.IsArray)
				return _Type.GetArrayRank() == 1 && Serializable(_Type.GetElementType());
			if (_Type.IsGenericType)
				return _Type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(_Type.GetGenericArguments()[0]);
			if (_Type.Assembly == s_Engine)
				return true;
			return _Type.IsDefined(typeof(SerializableAttribute), false) && !_Type.IsAbstract && !typeof(Delegate).IsAssignableFrom(_Type) && _Type.Assembly != typeof(object).Assembly;
		}
	}
}
