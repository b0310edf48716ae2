// Stand-in for the Unity engine: the host API the Player and the tests drive the engine with (scenes, prefabs, assets, frames).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();

		/// <summary>Destroys every object now (OnDisable/OnDestroy run), drops pending destroys and loads,
		/// resets Time and the input/GUI state; registered scenes, prefabs and assets stay.</summary>
		public static void Reset()
		{
			Lifecycle.Reset();
			Time.Reset();
			Application.loadedLevelName = string.Empty;
			QuitRequested = false;
			Input.Reset();
			// A new start of the program draws the same random numbers again.
			Random.seed = 0;
		}

		/// <summary>Application.LoadLevel(_Name) runs _Build at the end of the frame; the objects it makes
		/// get Awake/OnEnable once it returns, as a loaded scene's.</summary>
		public static void RegisterScene(string _Name, Action _Build) { s_Scenes[_Name] = _Build; }

		/// <summary>Resources.Load(_Path) gives a prefab that _Build fills in (on first load), starting from an
		/// empty object named after the path's last part. Its objects are assets: not in the scene, no
		/// messages; Object.Instantiate makes live copies.</summary>
		public static void RegisterPrefab(string _Path, Action<GameObject> _Build)
		{
			Resources.s_Prefabs[_Path] = _Build;
			Resources.s_Assets.Remove(_Path);
		}

		public static void RegisterAsset(string _Path, Object _Asset) { Resources.s_Assets[_Path] = _Asset; }

		/// <summary>
		/// One frame: time advances; input; Start for new scripts; Update; due invokes and coroutines;
		/// LateUpdate; OnGUI for each GUI event; objects marked by Destroy go; a requested level loads.
		/// </summary>
		public static void Step(float _DeltaTime)
		{
			Time.Advance(_DeltaTime);
			Input.BeginFrame(_DeltaTime);
			Lifecycle.StartPass();
			Lifecycle.UpdatePass("Update");
			Lifecycle.InvokePass();
			Lifecycle.UpdatePass("LateUpdate");
			Lifecycle.GUIPass();
			Lifecycle.DestroyPass();
			Lifecycle.LoadPass();
			Input.EndFrame();
		}

		/// <summary>Set by Application.Quit().</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>OnApplicationQuit to every script on an active object.</summary>
		public static void Quit()
		{
			Lifecycle.SendToAll("OnApplicationQuit");
		}

		/// <summary>host:port that WWW requests for config.example go to over HTTP; null: they fail.</summary>
		public static string ConfigHost;

		public static void SetScreen(int _Width, int _Height, float _Dpi)
		{
			Screen.width = _Width;
			Screen.height = _Height;
			Screen.dpi = _Dpi;
		}
	}
}
