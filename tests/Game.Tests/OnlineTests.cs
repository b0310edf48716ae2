using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using ConsolePlayer;
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Online battles: the game client of the Player against a second account played by a raw socket
	/// client that speaks with the client's own packet classes, through the server stand-in.
	/// </summary>
	public class OnlineTests
	{
		/// <summary>
		/// The second account: sends the client's packets, reads the server's Huffman coded answers.
		/// </summary>
		class Peer : IDisposable
		{
			static readonly int[] DYNAMIC = { 134, 1, 16, 23, 221 };
			TcpClient m_Client;
			List<byte> m_Data = new List<byte>();
			List<byte[]> m_Got = new List<byte[]>();

			public Peer(int _Port, Network.Packet _Login)
			{
				m_Client = new TcpClient("127.0.0.1", _Port);
				Send(_Login);
				Next(134);
			}

			public void Send(Network.Packet _Packet)
			{
				byte[] bytes = _Packet.Stream.ToArray();
				m_Client.GetStream().Write(bytes, 0, bytes.Length);
			}

			public void Send(int _Id, bool _Value)
			{
				Network.Packet packet = new Network.Packet(_Id, 2);
				packet.Stream.Write(_Value);
				Send(packet);
			}

			public void Act(string _Json) { Send(new Network.MakeAction(_Json)); }

			void Poll()
			{
				while(m_Client.Available > 0) {
					byte[] buffer = new byte[m_Client.Available];
					m_Data.AddRange(buffer.Take(m_Client.GetStream().Read(buffer, 0, buffer.Length)));
				}
				byte[] src = m_Data.ToArray(), dest = new byte[64];
				int end = 0, length = 0;
				while(Network.Huffman.DecompressOnePacket(src, ref end, src.Length, ref dest, ref length)) {
					m_Got.Add(dest.Take(length).ToArray());
				}
				m_Data.RemoveRange(0, end);
			}

			/// <summary>
			/// Runs the game's frames until a packet _Id has come; takes it and those before it.
			/// </summary>
			public Network.PacketReader Next(int _Id)
			{
				int i = -1;
				Play.Until(() => { Poll(); return (i = m_Got.FindIndex(p => p[0] == _Id)) >= 0; });
				Assert.True(i >= 0, "no packet " + _Id);
				byte[] packet = m_Got[i];
				m_Got.RemoveRange(0, i + 1);
				return new Network.PacketReader(packet, packet.Length, !DYNAMIC.Contains(_Id));
			}

			public bool Got(int _Id) { Thread.Sleep(100); Poll(); return m_Got.Any(p => p[0] == _Id); }

			public void Dispose() { m_Client.Close(); }
		}

		/// <summary>
		/// Between the game client and the server: Cut drops its connections as a lost network does.
		/// </summary>
		class Relay
		{
			List<Socket> m_Open = new List<Socket>();
			public int Port;

			public Relay(int _To)
			{
				TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				Port = ((IPEndPoint)listener.LocalEndpoint).Port;
				Run(() => {
					while(true) {
						Socket client = listener.AcceptSocket(), server = new TcpClient("127.0.0.1", _To).Client;
						lock(m_Open) { m_Open.AddRange(new[] { client, server }); }
						Run(() => Pump(client, server));
						Run(() => Pump(server, client));
					}
				});
			}

			static void Run(ThreadStart _Start) { new Thread(_Start) { IsBackground = true }.Start(); }

			static void Pump(Socket _From, Socket _To)
			{
				byte[] buffer = new byte[4096];
				try {
					for(int n; (n = _From.Receive(buffer)) > 0; ) {
						_To.Send(buffer, n, SocketFlags.None);
					}
					_To.Shutdown(SocketShutdown.Both);
				} catch(Exception) { }
			}

			public void Cut()
			{
				lock(m_Open) { m_Open.ForEach(s => s.Shutdown(SocketShutdown.Both)); m_Open.Clear(); }
			}
		}

		int m_Port;
		Relay m_Relay;
		Peer m_Peer;
		string m_Prefs = Path.GetTempFileName();

		static void Shown(string _Text, float _Seconds = 30)
		{
			Assert.True(Play.UntilShown(_Text, _Seconds), "not shown: " + _Text + "\n" + Play.Screen);
		}

		/// <summary>
		/// The world line of the unit standing at _At, e.g. "-4, 0, -9", or null.
		/// </summary>
		static string Unit(string _At)
		{
			return Play.World.Split('\n').FirstOrDefault(l => l.Contains(" at (" + _At + ")") && l.Contains(" unit team "));
		}

		/// <summary>
		/// The server (a dropped player is waited for _Wait seconds), the game client registered as
		/// "host" through its screens, and the raw client registered as "peer".
		/// </summary>
		void Start(string _Wait)
		{
			m_Port = Server.Start("--dialog", "0", "--wait", _Wait);
			m_Relay = new Relay(m_Port);
			Play.BootWithPrefs(m_Prefs, "--server", "127.0.0.1:" + m_Relay.Port);
			Play.TapOn("\"REGISTER\"");
			Play.Wait(1);
			string[] fields = Play.Screen.Split('\n').Where(l => l.Contains("style=textfield")).ToArray();
			string[] text = { "host", "host@mail.com", "pass123", "pass123" };
			for(int i = 0; i < 4; ++i) {
				Play.TapOn(fields[i].Trim());
				Play.Type(text[i]);
			}
			Play.TapOn(Play.Screen.Split('\n').Last(l => l.Contains("button")).Trim());
			Shown("image=buttons_panel");
			Play.Wait(2);
			m_Peer = new Peer(m_Port, new Network.AccountRegister("peer", "peer@mail.com", "pass123"));
		}

		/// <summary>
		/// The host presses Start on the radar first (so it plays first), the peer searches too.
		/// </summary>
		JsonData Match()
		{
			Play.Tap(271, 54);
			Shown("\"Start\"");
			Play.TapOn("\"Start\"");
			Shown("\"Stop\"");
			m_Peer.Send(1, true);
			JsonData config = JsonMapper.ToObject(m_Peer.Next(1).ReadString());
			Shown("Tap to screen for play host team");
			return config;
		}

		/// <summary>
		/// The host's second unit steps from (-3, 0, -8) to (-4, 0, -9), and once it stands selected
		/// there (its move over) the host ends its turn.
		/// </summary>
		void HostMovesAndEndsTurn()
		{
			Play.TapOn("Tap to screen for play");
			Play.TapWorld("GridControl/Cell -4,-9 ");
			Play.TapWorld("GridControl/Dir 0,1 ");
			Assert.True(Play.Until(() => Play.World.Contains("GridControl/Unit -4,-9 ")), Play.World);
			Play.TapOn("style=button_change_turn");
			Shown("Waiting for peer team movements");
		}

		static string Move(JsonData _Mobile, string _To)
		{
			return "{\"Action\":\"MobileMove\",\"Mobile\":" + _Mobile["Serial"].ToJson() + ",\"DstPoint\":" + _To + ",\"DstView\":{\"x\":0,\"y\":0,\"z\":-1}}";
		}

		[Fact]
		public void RadarFollowsServerLeavingStopsItAndTwoSearchingAccountsGetOneBattle()
		{
			Start("30");
			Play.Tap(271, 54);
			Shown("\"Start\"");
			Play.TapOn("\"Start\"");
			Shown("\"Stop\"");
			Play.TapOn("\"Stop\"");
			Shown("\"Start\"");
			Play.TapOn("\"Start\"");
			Shown("\"Stop\"");
			// Leaving the panel stops the search: the peer searching now is not matched.
			Play.Tap(87, 54);
			Play.Until(() => false, 2);
			m_Peer.Send(1, true);
			m_Peer.Next(132);
			Assert.False(m_Peer.Got(1));
			m_Peer.Send(1, false);

			JsonData config = Match();
			Assert.Equal(LevelConfig.Levels[(int)config["Level"]].Scene, Application.loadedLevelName);
			string[] names = Regex.Matches(Play.World, "unit team \\d \"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(Enumerable.Range(0, 12).Select(i => (string)config["Players"][i / 6]["Mobiles"][i % 6]["Name"]), names);
		}

		[Fact]
		public void CommandsGoThroughServerNumberedAndReplayOnTheOtherSide()
		{
			Start("30");
			JsonData config = Match();
			HostMovesAndEndsTurn();
			Network.PacketReader move = m_Peer.Next(16);
			Assert.Equal(0, move.ReadInt32());
			Assert.Contains("\"DstPoint\":{\"x\":-4,\"y\":0,\"z\":-9}", move.ReadString());
			Assert.Equal(1, m_Peer.Next(16).ReadInt32());

			JsonData mobile = config["Players"][1]["Mobiles"][0];
			m_Peer.Act(Move(mobile, "{\"x\":-5,\"y\":0,\"z\":7}"));
			Assert.True(Play.Until(() => Unit("-5, 0, 7") != null && Unit("-5, 0, 7").Contains("AP 2/3")), Play.World);
			m_Peer.Act("{\"Action\":\"MobileUseItem\",\"Mobile\":" + mobile["Serial"].ToJson() + ",\"Item\":" + mobile["Items"][0]["Serial"].ToJson() + "}");
			Assert.True(Play.Until(() => Unit("-5, 0, 7").Contains("AP 3/3")), Play.World);
			m_Peer.Act("{\"Action\":\"ChangeTurn\"}");
			Shown("Tap to screen for play host team");
		}

		[Fact]
		public void PeerGoneInItsTurnShowsWaitingTimerThenHostWinsAndReports()
		{
			Start("1");
			Match();
			HostMovesAndEndsTurn();
			m_Peer.Dispose();
			Shown("Waiting players: 1 sec");
			Shown("image=you_won");
			Thread.Sleep(100);
			Network.PacketReader statistic = new Peer(m_Port, new Network.AccountLogin("host", "pass123")).Next(131);
			Assert.Equal(1, statistic.ReadInt32());
		}

		[Fact]
		public void LostConnectionCatchesUpFromLogAndQuitClosesTheBattle()
		{
			Start("30");
			JsonData config = Match();
			HostMovesAndEndsTurn();
			m_Relay.Cut();
			Shown("You was disconnected from server. Waiting connection ...");
			m_Peer.Next(3);
			m_Peer.Act(Move(config["Players"][1]["Mobiles"][0], "{\"x\":-5,\"y\":0,\"z\":7}"));
			Assert.True(Play.Until(() => Unit("-5, 0, 7") != null, 60), Play.World);
			Assert.DoesNotContain("You was disconnected", Play.Screen);

			m_Peer.Act("{\"Action\":\"ChangeTurn\"}");
			Shown("Tap to screen for play host team");
			Play.TapOn("Tap to screen for play host team");
			Play.TapOn("style=button_quit_to_menu");
			Shown("Are you sure you want to go to the main menu?");
			Play.TapOn("\"Yes\"");
			// Back in the menu, the battle the reconnection logged in to is offered, but it was closed.
			Shown("You have incomplete online battle. Do you want complete game?");
			Play.TapOn("\"Yes\"");
			Shown("You do not have unfinished games");
		}

		[Fact]
		public void RestartedClientContinuesTheBattleAndReplaysTheLog()
		{
			Start("30");
			JsonData config = Match();
			HostMovesAndEndsTurn();
			Host.Execute("quit");
			m_Peer.Next(3);
			m_Peer.Act(Move(config["Players"][1]["Mobiles"][0], "{\"x\":-5,\"y\":0,\"z\":7}"));

			Play.BootWithPrefs(m_Prefs, "--server", "127.0.0.1:" + m_Relay.Port);
			Shown("style=login_window");
			Play.Wait(1);
			Play.Tap(551, 485);
			Shown("You have incomplete online battle. Do you want complete game?");
			Play.TapOn("\"Yes\"");
			Assert.True(Play.Until(() => Unit("-4, 0, -9") != null && Unit("-5, 0, 7") != null, 60), Play.World);
		}

		class Recorded : Command.ICommand
		{
			public static List<string> Log = new List<string>();
			string m_Name;
			public Recorded(string _Name) { m_Name = _Name; }
			public bool Process(PlayerBase _Player) { Log.Add(m_Name); return true; }
		}

		[Fact]
		public void BufferRunsCommandsInNumberOrderOnceEach()
		{
			Recorded.Log.Clear();
			Command.Buffer.Reset();
			Command.Buffer.Add(1, new Recorded("b"));
			Assert.False(Command.Buffer.Process(null));
			Command.Buffer.Add(0, new Recorded("a"));
			Command.Buffer.Add(0, new Recorded("a twice"));
			while(Command.Buffer.Process(null)) { }
			// The command log from an old number resends what was run: only the new ones run.
			Assert.Equal(2, Command.Buffer.CommandID);
			foreach(string name in new[] { "a", "b", "c" }) {
				Command.Buffer.Add(name[0] - 'a', new Recorded(name + " again"));
			}
			while(Command.Buffer.Process(null)) { }
			Assert.Equal(new[] { "a", "b", "c again" }, Recorded.Log);
		}

		[Fact]
		public void ActionJsonKeepsAVector3()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PlayerHost).TypeHandle);
			Vector3 point = new Vector3(1.5f, 0.25f, -2.75f);
			JsonData data = new JsonData();
			data["DstPoint"] = JsonMapper.ToObject(JsonMapper.ToJson(point));
			JsonData read = JsonMapper.ToObject(data.ToJson());
			Assert.Equal(point, JsonMapper.ToObject<Vector3>(read["DstPoint"].ToJson()));
		}
	}
}
