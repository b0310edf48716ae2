// Stand-in for the Unity engine: Time, Application (levels, quit), Screen, SystemInfo and Debug (printed to stdout).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Advanced by Engine.Step: deltaTime is the step scaled by timeScale, realtimeSinceStartup the plain steps.</summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float _DeltaTime)
		{
			frameCount++;
			deltaTime = _DeltaTime * timeScale;
			time += deltaTime;
			realtimeSinceStartup += _DeltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	/// <summary>The game runs as on a device: not in the editor.</summary>
	public static class Application
	{
		/// <summary>Builds the scene registered under _Name at the end of the frame, after destroying every
		/// object not kept with DontDestroyOnLoad.</summary>
		public static void LoadLevel(string _Name) { Lifecycle.s_Loads.Add(new KeyValuePair<string, bool>(_Name, false)); }

		/// <summary>Builds the scene registered under _Name at the end of the frame, keeping the present one.</summary>
		public static void LoadLevelAdditive(string _Name) { Lifecycle.s_Loads.Add(new KeyValuePair<string, bool>(_Name, true)); }

		public static bool isLoadingLevel { get { return Lifecycle.s_Loads.Count > 0 || Lifecycle.s_Loading; } }
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static bool isEditor { get { return false; } }
		/// <summary>As on a device: ".../Game.app/Data", here under the program's directory.</summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\') + "/Game.app/Data"; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string _Url) { Console.WriteLine("[open url] " + _Url); }

		public static void Quit() { Engine.QuitRequested = true; }
	}

	/// <summary>Set by Engine.SetScreen (the Player: 1024x768 at 132 dpi).</summary>
	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static float dpi { get; internal set; } = 132f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum DeviceType
	{
		Handheld = 1
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Console stand-in"; } }
		public static string deviceName { get { return "console"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceUniqueIdentifier { get { return "console-stand-in-0001"; } }
		public static string operatingSystem { get { return "Console stand-in (.NET)"; } }
	}

	/// <summary>One line per message on stdout; warnings and errors are prefixed "[warn] " and "[error] ".</summary>
	public static class Debug
	{
		public static void Log(object _Message) { Console.WriteLine(Text(_Message)); }
		public static void LogWarning(object _Message) { Console.WriteLine("[warn] " + Text(_Message)); }
		public static void LogError(object _Message) { Console.WriteLine("[error] " + Text(_Message)); }

		static string Text(object _Message) { return _Message == null ? "Null" : _Message.ToString(); }
	}
}
