using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
		int m_Port;
		Relay m_Relay;
		Raw m_Peer;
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
			m_Peer = new Raw(m_Port, new Network.AccountRegister("peer", "peer@mail.com", "pass123"));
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
		/// The host's second unit steps from (-3, 0, -8) to (-4, 0, -9), and the host ends its turn.
		/// </summary>
		void HostMovesAndEndsTurn()
		{
			Play.TapOn("Tap to screen for play");
			Play.TapWorld("GridControl/Cell -4,-9 ");
			Play.TapWorld("GridControl/Dir 0,1 ");
			Assert.True(Play.Until(() => Unit("-4, 0, -9") != null));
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
			Network.PacketReader statistic = new Raw(m_Port, new Network.AccountLogin("host", "pass123")).Next(131);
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
			// The name is kept, the password is typed again.
			Play.Tap(549, 410);
			Play.Type("pass123");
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
	}
}
