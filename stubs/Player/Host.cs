// The console start that plays the engine player's part: boots the first scene, steps the frames
// and runs the typed commands. The console program and the tests share it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace ConsolePlayer
{
	/// <summary>
	/// The Player's settings, read from its command line.
	/// </summary>
	public class Options
	{
		public string ServerIP = "127.0.0.1";
		public int ServerPort = 45678;
		public string ConfigHost;
		public bool AIDebug;
		public string BundleIdentifier = "com.example.squadbattle";
		public string BundleVersion = "1.0";

		/// <summary>
		/// --server H:P, --config-host H:P, --ai-debug, --bundle-id ID, --bundle-version V.
		/// </summary>
		public static Options Parse(string[] _Args)
		{
			Options options = new Options();
			for(int i = 0; _Args != null && i < _Args.Length; ++i) {
				string arg = _Args[i];
				string value = i + 1 < _Args.Length ? _Args[i + 1] : null;
				if(value == null && (arg == "--server" || arg == "--config-host" || arg == "--bundle-id" || arg == "--bundle-version")) {
					throw new ArgumentException("missing value for " + arg);
				}
				switch(arg) {
				case "--server": {
					int colon = value.LastIndexOf(':');
					int port;
					if(colon <= 0 || !int.TryParse(value.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out port)) {
						throw new ArgumentException("--server takes HOST:PORT");
					}
					options.ServerIP = value.Substring(0, colon);
					options.ServerPort = port;
					++i;
					break;
				}
				case "--config-host":
					options.ConfigHost = value;
					++i;
					break;
				case "--ai-debug":
					options.AIDebug = true;
					break;
				case "--bundle-id":
					options.BundleIdentifier = value;
					++i;
					break;
				case "--bundle-version":
					options.BundleVersion = value;
					++i;
					break;
				default:
					throw new ArgumentException("unknown option " + arg);
				}
			}
			return options;
		}
	}

	/// <summary>
	/// The Player: Boot creates the first scene's object, Advance steps frames of 1/60 s, Execute
	/// runs one command line and returns what it prints.
	/// </summary>
	public static class Host
	{
		public const float FrameTime = 1.0f / 60.0f;
		/// <summary>
		/// A gesture or key that is still busy after this many frames is given up on.
		/// </summary>
		private const int MaxGestureFrames = 60 * 30;

		private static Stopwatch m_Clock;
		private static double m_NextFrame;

		public static Options Options { get; private set; }

		/// <summary>
		/// When set, each frame waits for its time on the wall clock (60 frames a second), as the
		/// console program runs; the tests leave it off and step simulated time.
		/// </summary>
		public static bool RealTime { get; set; }

		/// <summary>
		/// Set by the quit command or by the game's Application.Quit.
		/// </summary>
		public static bool Quitting { get { return m_Quit || Engine.QuitRequested; } }
		private static bool m_Quit;

		public static void Boot(string[] _Args)
		{
			Boot(Options.Parse(_Args));
		}

		/// <summary>
		/// A fresh game: every object gone, the screen set, the scenes, prefabs and placeholders
		/// registered, and the first scene's object created (its GameManager loads MenuLogin at the
		/// end of the first frame).
		/// </summary>
		public static void Boot(Options _Options)
		{
			Options = _Options;
			m_Quit = false;
			Engine.Reset();
			Engine.SetScreen(1024, 768, 132);
			Engine.ConfigHost = _Options.ConfigHost;
			LorbeTec.BundleIdentifier = _Options.BundleIdentifier;
			LorbeTec.BundleVersion = _Options.BundleVersion;
			LorbeTec.OpenAlert = null;
			// The game's static state that a new start of the program would not have.
			Account.m_instance = null;
			GameConfig.AIDebugConfig = _Options.AIDebug ? new AIDebugConfig { DrawUnitPath = true } : null;

			Assets.Register();
			Scenes.Register();
			Levels.Register();
			Scenes.CreateFirstObject(_Options);
		}

		/// <summary>
		/// Runs the frames of _Seconds (at least one frame when _Seconds is positive).
		/// </summary>
		public static void Advance(float _Seconds)
		{
			int frames = Mathf.Max(_Seconds > 0 ? 1 : 0, Mathf.RoundToInt(_Seconds / FrameTime));
			for(int i = 0; i < frames && !Quitting; ++i) {
				Step();
			}
		}

		/// <summary>
		/// One frame of 1/60 s; in real time it first waits for the frame's time.
		/// </summary>
		public static void Step()
		{
			if(RealTime) {
				if(m_Clock == null) {
					m_Clock = Stopwatch.StartNew();
					m_NextFrame = 0;
				}
				double now = m_Clock.Elapsed.TotalSeconds;
				if(m_NextFrame > now) {
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(m_NextFrame - now));
				} else if(now - m_NextFrame > 0.25) {
					// Far behind (a long command): start counting again from now.
					m_NextFrame = now;
				}
				m_NextFrame += FrameTime;
			}
			Engine.Step(FrameTime);
		}

		/// <summary>
		/// Runs one command line and returns its output (empty for most commands).
		/// </summary>
		public static string Execute(string _Line)
		{
			string line = _Line.Trim();
			if(line.Length == 0 || line.StartsWith("#")) {
				return string.Empty;
			}
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? string.Empty : line.Substring(space + 1);
			string[] args = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try {
				switch(command) {
				case "wait":
					Advance(Number(args, 0));
					return string.Empty;
				case "tap":
					Input.SimulateTap(Number(args, 0), Number(args, 1));
					WhileBusy();
					return string.Empty;
				case "drag":
					Input.SimulateDrag(Number(args, 0), Number(args, 1), Number(args, 2), Number(args, 3));
					WhileBusy();
					return string.Empty;
				case "type":
					Input.SimulateType(rest);
					Step();
					return string.Empty;
				case "screen":
					return Screen();
				case "world":
					return World();
				case "key":
					Input.SimulateKey(args[0], Number(args, 1));
					WhileBusy();
					return string.Empty;
				case "alert":
					if(!LorbeTec.PressAlertButton((int)Number(args, 0))) {
						return "no such alert button";
					}
					Step();
					return string.Empty;
				case "quit":
					Quit();
					return string.Empty;
				default:
					return "unknown command: " + command;
				}
			} catch(FormatException) {
				return "bad arguments: " + line;
			} catch(IndexOutOfRangeException) {
				return "missing arguments: " + line;
			}
		}

		/// <summary>
		/// What the GUI drew in the last frame.
		/// </summary>
		public static string Screen()
		{
			return GUIRecord.Describe();
		}

		/// <summary>
		/// The main camera and each object with a renderer or collider: name, world position and
		/// its point on the screen in tap coordinates (pixels from the top left).
		/// </summary>
		public static string World()
		{
			return WorldView.Describe();
		}

		/// <summary>
		/// Quits as the engine does: OnApplicationQuit to every behaviour.
		/// </summary>
		public static void Quit()
		{
			if(!m_Quit) {
				m_Quit = true;
				Engine.Quit();
			}
		}

		/// <summary>
		/// The gesture's first frame, the frames until it has ended, and one frame more, so that
		/// what it did (a level load, a window) is drawn before the next command.
		/// </summary>
		private static void WhileBusy()
		{
			Step();
			for(int i = 0; Input.Busy && i < MaxGestureFrames && !Quitting; ++i) {
				Step();
			}
			if(!Quitting) {
				Step();
			}
		}

		private static float Number(string[] _Args, int _Index)
		{
			return float.Parse(_Args[_Index], CultureInfo.InvariantCulture);
		}
	}
}
