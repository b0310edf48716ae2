extern alias Server;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using ConsolePlayer;
using Network;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Drives the game as the Player does, in simulated time.
	/// </summary>
	public static class Play
	{
		/// <summary>
		/// The game's socket callbacks run on the thread pool, which the test runner shares (a test
		/// holds one of its threads while it runs frames): with the few threads that a small machine
		/// starts with, a callback could wait for seconds, past the game's own network timeouts.
		/// </summary>
		static Play()
		{
			ThreadPool.SetMinThreads(16, 16);
		}

		/// <summary>
		/// A fresh start of the program with empty saved settings, run until the login screen.
		/// </summary>
		public static void Boot(params string[] _Args)
		{
			BootWithPrefs(Path.GetTempFileName(), _Args);
		}

		/// <summary>
		/// A fresh start with the saved settings of _Prefs (a restart keeps them).
		/// </summary>
		public static void BootWithPrefs(string _Prefs, params string[] _Args)
		{
			PlayerPrefs.FilePath = _Prefs;
			Host.Boot(_Args);
			Host.Advance(1);
		}

		public static string Screen { get { return Host.Screen(); } }
		public static string World { get { return Host.World(); } }

		public static void Wait(float _Seconds)
		{
			Host.Advance(_Seconds);
		}

		public static void Tap(float _X, float _Y)
		{
			Host.Execute(string.Format("tap {0} {1}", _X, _Y));
		}

		public static void Type(string _Text)
		{
			Host.Execute("type " + _Text);
		}

		/// <summary>
		/// The screen rect of the last control drawn whose line holds _Text, null when none.
		/// </summary>
		public static Rect? Find(string _Text)
		{
			string line = Screen.Split('\n').LastOrDefault(l => l.Contains(_Text));
			if(line == null) {
				return null;
			}
			Match m = Regex.Match(line, @"\[(-?[\d.]+),(-?[\d.]+),(-?[\d.]+),(-?[\d.]+)\]");
			Func<int, float> n = i => float.Parse(m.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture);
			return new Rect(n(1), n(2), n(3), n(4));
		}

		/// <summary>
		/// Taps the middle of the control whose line holds _Text.
		/// </summary>
		public static void TapOn(string _Text)
		{
			Rect? rect = Find(_Text);
			Assert.True(rect.HasValue, "not on screen: " + _Text + "\n" + Screen);
			Tap(rect.Value.x + rect.Value.width / 2, rect.Value.y + rect.Value.height / 2);
		}

		/// <summary>
		/// The trimmed lines drawn in the window after the last line holding _Text (its style or a
		/// line of it).
		/// </summary>
		public static string[] Window(string _Text)
		{
			string[] lines = Screen.Split('\n');
			int start = Array.FindLastIndex(lines, l => l.Contains(_Text));
			Assert.True(start >= 0, "not on screen: " + _Text + "\n" + Screen);
			return lines.Skip(start + 1).TakeWhile(l => l.StartsWith("  ")).Select(l => l.Trim()).ToArray();
		}

		/// <summary>
		/// The trimmed line of the _Index-th control drawn after the last line holding _Text.
		/// </summary>
		public static string LineAfter(string _Text, int _Index)
		{
			string[] lines = Screen.Split('\n');
			int at = Array.FindLastIndex(lines, l => l.Contains(_Text));
			Assert.True(at >= 0 && at + _Index < lines.Length, "not on screen: " + _Text + "\n" + Screen);
			return lines[at + _Index].Trim();
		}

		/// <summary>
		/// Taps the _Index-th control drawn after the last line holding _Text (the invisible hotspots
		/// over a panel's art).
		/// </summary>
		public static void TapAfter(string _Text, int _Index)
		{
			TapOn(LineAfter(_Text, _Index));
		}

		/// <summary>
		/// Taps the screen point of the first line of `world` that starts with _Prefix.
		/// </summary>
		public static void TapWorld(string _Prefix)
		{
			string line = World.Split('\n').FirstOrDefault(l => l.StartsWith(_Prefix));
			Assert.True(line != null, "not in the world: " + _Prefix + "\n" + World);
			Match m = Regex.Match(line, @"screen \((-?[\d.]+), (-?[\d.]+)\)");
			Func<int, float> n = i => float.Parse(m.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture);
			Tap(n(1), n(2));
		}

		/// <summary>
		/// Runs frames until _Condition holds, for _Seconds of game time; whether it held. Each tenth
		/// of a second of game time also lets a few real milliseconds pass for the network, and a
		/// busy machine gets up to ten real seconds in all (game time then runs at twice real time,
		/// so that the game's own network timeouts still hold).
		/// </summary>
		public static bool Until(Func<bool> _Condition, float _Seconds = 30)
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			for(float t = 0; t < _Seconds || clock.Elapsed.TotalSeconds < Math.Min(_Seconds, 10); t += 0.1f) {
				if(_Condition()) {
					return true;
				}
				Host.Advance(0.1f);
				Thread.Sleep(t < _Seconds ? 5 : 50);
			}
			return _Condition();
		}

		public static bool UntilShown(string _Text, float _Seconds)
		{
			return Until(() => Screen.Contains(_Text), _Seconds);
		}
	}

	/// <summary>
	/// The game server stand-in, started by the test on a free port of 127.0.0.1.
	/// </summary>
	public static class Server
	{
		public static int Start(params string[] _Args)
		{
			int port = FreePort();
			int http = FreePort();
			string[] args = new[] { "--port", port.ToString(), "--http-port", http.ToString() }.Concat(_Args).ToArray();
			Thread thread = new Thread(() => Server::ServerStandIn.Program.Main(args));
			thread.IsBackground = true;
			thread.Start();
			HttpPort = http;
			for(int i = 0; i < 100; ++i) {
				try {
					using(new TcpClient("127.0.0.1", port)) {
						return port;
					}
				} catch(SocketException) {
					Thread.Sleep(50);
				}
			}
			throw new InvalidOperationException("server stand-in did not start");
		}

		public static int HttpPort { get; private set; }

		static Dictionary<int, System.Diagnostics.Process> m_Processes = new Dictionary<int, System.Diagnostics.Process>();
		static Dictionary<int, string[]> m_ProcessArgs = new Dictionary<int, string[]>();

		/// <summary>
		/// The server stand-in in a process of its own on a free port, so that Stop takes it down as a
		/// server goes down (its connections close) and Restart brings it back on the same port.
		/// </summary>
		public static int StartProcess(params string[] _Args)
		{
			int port = FreePort();
			m_ProcessArgs[port] = new[] { "--port", port.ToString(), "--http-port", FreePort().ToString() }.Concat(_Args).ToArray();
			Restart(port);
			return port;
		}

		public static void Restart(int _Port)
		{
			System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
			foreach(string arg in m_ProcessArgs[_Port]) {
				info.ArgumentList.Add(arg);
			}
			m_Processes[_Port] = System.Diagnostics.Process.Start(info);
			for(int i = 0; i < 200; ++i) {
				try {
					using(new TcpClient("127.0.0.1", _Port)) {
						return;
					}
				} catch(SocketException) {
					Thread.Sleep(50);
				}
			}
			throw new InvalidOperationException("server stand-in did not start");
		}

		public static void Stop(int _Port)
		{
			System.Diagnostics.Process process;
			if(m_Processes.TryGetValue(_Port, out process)) {
				m_Processes.Remove(_Port);
				process.Kill();
				process.WaitForExit();
			}
		}

		static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	/// <summary>
	/// An account over a plain socket, made of the client's own packet classes: sends the client's
	/// packets, reads the server's Huffman coded answers with the client's Huffman and PacketReader.
	/// </summary>
	public sealed class Raw : IDisposable
	{
		TcpClient m_Client;
		List<byte> m_Data = new List<byte>();
		List<byte[]> m_Got = new List<byte[]>();

		public Raw(int _Port, Packet _Login)
		{
			m_Client = new TcpClient("127.0.0.1", _Port);
			Send(_Login);
			Next(134);
		}

		public void Send(Packet _Packet)
		{
			byte[] bytes = _Packet.Stream.ToArray();
			m_Client.GetStream().Write(bytes, 0, bytes.Length);
		}

		public void Send(int _Id, bool _Value)
		{
			Packet packet = new Packet(_Id, 2);
			packet.Stream.Write(_Value);
			Send(packet);
		}

		public void Act(string _Json) { Send(new MakeAction(_Json)); }

		void Poll()
		{
			while(m_Client.Available > 0) {
				byte[] buffer = new byte[m_Client.Available];
				m_Data.AddRange(buffer.Take(m_Client.GetStream().Read(buffer, 0, buffer.Length)));
			}
			byte[] src = m_Data.ToArray(), dest = new byte[64];
			int end = 0, length = 0;
			while(Huffman.DecompressOnePacket(src, ref end, src.Length, ref dest, ref length)) {
				m_Got.Add(dest.Take(length).ToArray());
			}
			m_Data.RemoveRange(0, end);
		}

		/// <summary>
		/// Runs the game's frames until a packet _Id has come; takes it and those before it. It is of
		/// fixed size unless the client's handler for _Id reads it as dynamic.
		/// </summary>
		public PacketReader Next(int _Id)
		{
			int i = -1;
			Play.Until(() => { Poll(); return (i = m_Got.FindIndex(p => p[0] == _Id)) >= 0; });
			Assert.True(i >= 0, "no packet " + _Id);
			byte[] packet = m_Got[i];
			m_Got.RemoveRange(0, i + 1);
			PacketHandler handler = PacketHandlers.GetHandler(_Id);
			return new PacketReader(packet, packet.Length, handler == null || handler.Length > 0);
		}

		public bool Got(int _Id) { Thread.Sleep(100); Poll(); return m_Got.Any(p => p[0] == _Id); }

		public void Dispose() { m_Client.Close(); }
	}

	/// <summary>
	/// Between the game client and the server: Cut drops its connections as a lost network does;
	/// once muted, what the server sends is dropped.
	/// </summary>
	public sealed class Relay
	{
		List<Socket> m_Open = new List<Socket>();
		public int Port;
		public volatile bool Mute;

		public Relay(int _To)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Run(() => {
				while(true) {
					Socket client = listener.AcceptSocket(), server = new TcpClient("127.0.0.1", _To).Client;
					lock(m_Open) { m_Open.AddRange(new[] { client, server }); }
					Run(() => Pump(client, server, false));
					Run(() => Pump(server, client, true));
				}
			});
		}

		static void Run(ThreadStart _Start) { new Thread(_Start) { IsBackground = true }.Start(); }

		void Pump(Socket _From, Socket _To, bool _FromServer)
		{
			byte[] buffer = new byte[4096];
			try {
				for(int n; (n = _From.Receive(buffer)) > 0; ) {
					if(!(_FromServer && Mute)) {
						_To.Send(buffer, n, SocketFlags.None);
					}
				}
				_To.Shutdown(SocketShutdown.Both);
			} catch(Exception) { }
		}

		public void Cut()
		{
			lock(m_Open) { m_Open.ForEach(s => s.Shutdown(SocketShutdown.Both)); m_Open.Clear(); }
		}
	}
}
