// Stand-in for the Unity engine: Resources (assets and prefabs the Player registered under their path).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>();

		/// <summary>The asset registered under _Path, or the prefab (built on first load); null with a warning if none.</summary>
		public static Object Load(string _Path)
		{
			Object found = Find(_Path);
			if (found == null)
				Debug.LogWarning("Resources.Load: nothing at '" + _Path + "'");
			return found;
		}

		/// <summary>As Load(_Path), but a missing asset (or one of another type) gives a blank placeholder of
		/// _Type named _Path (a 2x2 texture for textures), with a warning.</summary>
		public static Object Load(string _Path, Type _Type)
		{
			Object found = Find(_Path);
			if (found != null && _Type.IsInstanceOfType(found))
				return found;
			Debug.LogWarning("Resources.Load: no " + _Type.Name + " at '" + _Path + "', using a blank one");
			Object placeholder;
			if (_Type == typeof(Texture) || _Type == typeof(Texture2D))
				placeholder = new Texture2D(2, 2);
			else if (_Type == typeof(GameObject))
			{
				Lifecycle.s_AssetDepth++;
				placeholder = new GameObject(_Path);
				Lifecycle.s_AssetDepth--;
			}
			else if (typeof(Object).IsAssignableFrom(_Type) && !_Type.IsAbstract && !typeof(Component).IsAssignableFrom(_Type))
				placeholder = (Object)Activator.CreateInstance(_Type, true);
			else
				return null;
			placeholder.name = _Path;
			return placeholder;
		}

		static Object Find(string _Path)
		{
			Object asset;
			if (s_Assets.TryGetValue(_Path, out asset))
				return asset;
			Action<GameObject> build;
			if (!s_Prefabs.TryGetValue(_Path, out build))
				return null;
			// Built as an asset: not in the scene, no messages; Instantiate makes live copies.
			Lifecycle.s_AssetDepth++;
			try
			{
				GameObject prefab = new GameObject(_Path.Substring(_Path.LastIndexOf('/') + 1));
				s_Assets[_Path] = prefab;
				build(prefab);
				return prefab;
			}
			finally
			{
				Lifecycle.s_AssetDepth--;
			}
		}

		public static void UnloadUnusedAssets() { }
	}
}
