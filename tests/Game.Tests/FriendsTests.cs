using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ConsolePlayer;
using Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Friends and the server dialog: the game logged in as alice; the others are raw socket clients
	// made of the client's own packet classes.
	public class FriendsTests
	{
		const string PASS = "secret";
		static readonly Regex BUTTON = new Regex("\"\\d+\\(\\d+\\)\"");

		static Raw Register(int _Port, string _Name) { return new Raw(_Port, new AccountRegister(_Name, _Name + "@example.com", PASS)); }

		// The server stand-in with the account alice.
		static int Start(params string[] _Args)
		{
			int port = Server.Start(_Args);
			Register(port, "alice").Dispose();
			return port;
		}

		// The game against _Port, logged in as alice on the login screen, in the main menu.
		static void LogIn(int _Port)
		{
			Play.BootWithPrefs(Path.GetTempFileName(), "--server", "127.0.0.1:" + _Port);
			string[] window = Play.Window("style=login_window");
			string[] fields = window.Where(l => l.Contains("style=textfield")).ToArray();
			for(int i = 0; i < 2; ++i) {
				Play.TapOn(fields[i]);
				Play.Type(i == 0 ? "alice" : PASS);
			}
			Play.TapOn(window.Last(l => l.StartsWith("button")));
			Assert.True(Play.Until(() => BUTTON.IsMatch(Play.Screen), 20), Play.Screen);
		}

		// Game time: the server's answers come in real time.
		static bool Shown(string _Text, float _Seconds = 20) { return Play.UntilShown(_Text, _Seconds); }

		static bool Gone(string _Text) { return Play.Until(() => !Play.Screen.Contains(_Text), 20); }

		static void TapFriends() { Play.TapOn(BUTTON.Match(Play.Screen).Value); }

		static void AddFriend(string _Name)
		{
			Play.TapOn("\"ADD FRIENDS\"");
			Play.TapOn(Play.Window("Enter your friend name to submit request").First(l => l.StartsWith("textfield")));
			Play.Type(_Name);
			Play.TapOn("\"Submit\"");
			Assert.DoesNotContain("Enter your friend name", Play.Screen);
		}

		[Fact]
		public void FriendsButtonCountsAndOpensTheListWithInvitations()
		{
			int port = Start("--dialog", "0");
			using(Raw bob = Register(port, "bob"))
			using(Raw carol = Register(port, "carol")) {
				bob.Send(new FriendRequest("alice"));
				carol.Send(new FriendRequest("alice"));
				LogIn(port);
				Assert.True(Shown("\"0(2)\""), Play.Screen);

				TapFriends();
				// The accept and reject buttons of a row are on its name's line.
				Func<string, string, string> row = (name, image) =>
					Play.Window("\"Friends\"").Single(l => l.Contains(image) && l.Contains("," + Play.Find("\"" + name + "\"").Value.y + ","));
				// Each tap once the list of the last answer is drawn (a new list between the touch's
				// frames would take the tap).
				Play.TapOn(row("bob", "image=accept"));
				Assert.True(Shown("\"Online\""), Play.Screen);
				Play.TapOn(row("carol", "image=reject"));
				Assert.True(Shown("\"1(0)\""), Play.Screen);
				Assert.DoesNotContain("carol", Play.Screen);
				Assert.DoesNotContain("image=accept", Play.Screen);
			}
		}

		[Fact]
		public void FriendRequestAnswersAreShown()
		{
			int port = Start("--dialog", "0");
			using(Raw bob = Register(port, "bob")) {
				LogIn(port);
				TapFriends();
				AddFriend("nobody");
				Assert.True(Shown("\"User nobody not found\""), Play.Screen);
				Play.TapOn("\"OK\"");
				AddFriend("bob");
				// bob's list: no friends, one invitation, from alice, to answer (0).
				PacketReader list = bob.Next(23);
				Assert.Equal(new object[] { 0, 1, "alice", (byte)0 },
					new object[] { list.ReadInt32(), list.ReadInt32(), list.ReadStringSafe(30), list.ReadByte() });
				Assert.True(Shown("\"Wait\""), Play.Screen);
				Assert.Contains("\"0(1)\"", Play.Screen);
				Assert.DoesNotContain("image=accept", Play.Screen);
				AddFriend("bob");
				Assert.True(Shown("\"You already sent invitation to bob\""), Play.Screen);
				Play.TapOn("\"OK\"");
				bob.Send(new AcceptFriendInvitation("alice"));
				Assert.True(Shown("\"1(0)\""), Play.Screen);
				AddFriend("bob");
				Assert.True(Shown("\"You already friends with bob\""), Play.Screen);
				Play.TapOn("\"OK\"");
				Assert.DoesNotContain("style=dialog_message", Play.Screen);
			}
		}

		[Fact]
		public void FriendsGoOnlineAndOfflineAsTheyLogInAndOut()
		{
			int port = Start("--dialog", "0");
			using(Raw bob = Register(port, "bob")) {
				bob.Send(new FriendRequest("alice"));
				bob.Next(22);
			}
			using(Raw alice = new Raw(port, new AccountLogin("alice", PASS))) {
				alice.Send(new AcceptFriendInvitation("bob"));
				alice.Next(23);
			}
			LogIn(port);
			TapFriends();
			Assert.True(Shown("\"Offline\""), Play.Screen);

			Raw again = new Raw(port, new AccountLogin("bob", PASS));
			Assert.True(Shown("\"Online\""), Play.Screen);
			again.Dispose();
			Assert.True(Shown("\"Offline\""), Play.Screen);
		}

		// Next shows the page with the field; the reply sends it and shows "sending" until the server
		// closes the dialog.
		[Fact]
		public void ServerDialogPagesFieldAndReply()
		{
			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try {
				int port = Start();
				LogIn(port);
				Assert.True(Shown("\"Message from the server\""), Play.Screen);
				Play.TapOn("\"Next\"");
				Play.TapOn(Play.Window("\"Your opinion:\"").First(l => l.StartsWith("textfield")));
				Play.Type("fine game");

				// The frame of the click draws "sending"; the close comes in a later one.
				Rect send = Play.Find("\"Send\"").Value;
				UnityEngine.Input.SimulateTap(send.x + send.width / 2, send.y + send.height / 2);
				for(int i = 0; i < 10 && !Play.Screen.Contains("\"sending\""); ++i) {
					Host.Step();
				}
				Assert.Contains("\"sending\"", Play.Screen);
				Assert.True(Gone("Your opinion:"), Play.Screen);
				Assert.Contains("entries=[1=\"fine game\"]", printed.ToString());
			} finally {
				Console.SetOut(console);
			}
		}

		[Fact]
		public void LostConnectionClosesTheServerDialog()
		{
			int port = Start();
			LogIn(port);
			Assert.True(Shown("\"Message from the server\""), Play.Screen);
			// alice logs in elsewhere: the server closes the game's connection.
			new Raw(port, new AccountLogin("alice", PASS)).Dispose();
			Assert.True(Gone("Message from the server"), Play.Screen);
		}

		// The server stops answering: two pings later (120 s apart in the menu) the game is offline, the
		// reply only says so, and OK closes the dialog.
		[Fact]
		public void OfflineReplySaysCantConnectAndOkClosesTheDialog()
		{
			int port = Start();
			Relay relay = new Relay(port);
			LogIn(relay.Port);
			Assert.True(Shown("\"Message from the server\""), Play.Screen);
			Play.TapOn("\"Next\"");
			relay.Mute = true;
			Play.Wait(235);
			Assert.True(Shown("\"Disconnect from server\"", 10), Play.Screen);

			Play.TapOn("\"Send\"");
			Assert.Contains("\"Cant connect to server\"", Play.Screen);
			Assert.Contains("\"Your opinion:\"", Play.Screen);
			Play.TapOn("\"OK\"");
			Assert.DoesNotContain("Cant connect to server", Play.Screen);
			Assert.DoesNotContain("Your opinion:", Play.Screen);
		}

		// A packet from the server handed to the client's handler for its id.
		static void Receive(int _Id, Action<PacketWriter> _Body)
		{
			bool fixedSize = PacketHandlers.GetHandler(_Id).Length > 0;
			PacketWriter writer = new PacketWriter(64);
			writer.Write((byte)_Id);
			if(!fixedSize) {
				writer.Write((ushort)0);
			}
			_Body(writer);
			byte[] data = writer.ToArray();
			PacketHandlers.GetHandler(_Id).OnReceive(new PacketReader(data, data.Length, fixedSize));
			Play.Wait(0.1f);
		}

		static void Gump(uint _Type, string _Layout, params string[] _Lines)
		{
			Receive(221, w => {
				foreach(uint n in new uint[] { 5, _Type, 100, 100, 400, 100, (uint)_Layout.Length }) {
					w.Write(n);
				}
				w.WriteAsciiFixed(_Layout, _Layout.Length);
				w.Write((uint)_Lines.Length);
				w.Write((uint)0);
				foreach(string line in _Lines) {
					w.Write((ushort)line.Length);
					w.WriteAsciiFixed(line, line.Length);
				}
			});
		}

		// The layout: centred by its size, unknown entries skipped, page buttons and the fields they
		// reset, modal unless {nomodal}, replaced by a dialog of its type, closed by its type.
		[Fact]
		public void GumpLayoutPagesModalityReplaceAndClose()
		{
			Play.Boot();
			Gump(7, "{noclose}{nomove}{name x}{Page 0}{Html 0 0 9 9 0}{Label 5 5 200 20 0 255 3}"
				+ "{TextField 5 30 200 20 0 9 1 12}{Button 5 60 90 30 2 0 2 0}"
				+ "{Page 2}{Label 5 5 200 20 3 0 4}{Button 5 60 90 30 4 0 0 0}",
				"Title", "start", "More", "Second", "Back");
			Assert.Contains("window  [312,334,400,100]", Play.Screen);
			Assert.Contains("label  [317,339,200,20]  \"Title\"", Play.Screen);
			Play.TapOn("textfield  [317,364,200,20]  \"start\"");
			Play.Type("ed");
			Assert.Contains("\"started\"", Play.Screen);

			// Modal: the login screen below takes no taps.
			Play.TapOn("\"REGISTER\"");
			Assert.Contains("style=login_window", Play.Screen);

			Play.TapOn("\"More\"");
			Assert.Contains("\"Second\"", Play.Screen);
			Assert.DoesNotContain("Title", Play.Screen);
			Play.TapOn("\"Back\"");
			Assert.Contains("\"start\"", Play.Screen);

			Gump(7, "{nomodal}{Page 0}{Label 5 5 200 20 0 255 3}", "Other");
			Assert.Single(Play.Screen.Split('\n'), l => l.Contains("[312,334,400,100]"));
			Assert.Contains("\"Other\"", Play.Screen);
			Receive(171, w => w.Write((uint)8));
			Assert.Contains("\"Other\"", Play.Screen);
			Receive(171, w => w.Write((uint)7));
			Assert.DoesNotContain("\"Other\"", Play.Screen);
			Play.TapOn("\"REGISTER\"");
			Assert.True(Shown("style=register_window", 2), Play.Screen);
		}

		// Answers the server stand-in never gives: internal error, a code that is no friend answer, ERR_OK
		// alone, and any answer with no friends list in the scene.
		[Fact]
		public void FriendAnswersForTheOtherErrorCodes()
		{
			Play.Boot();
			Action<int> answer = code => Receive(22, w => { w.Write(code); w.WriteAsciiFixed("carol", 30); });
			answer(2);
			Assert.DoesNotContain("carol", Play.Screen);

			// Offline play: the main menu with its friends list.
			Play.Tap(898, 731);
			Assert.True(Shown("\"0(0)\"", 2), Play.Screen);
			answer(255);
			Assert.Contains("\"Internal error occured. Try this action later.\"", Play.Screen);
			Play.TapOn("\"OK\"");
			answer(1);
			Assert.DoesNotContain("style=dialog_message", Play.Screen);
			answer(0);
			TapFriends();
			Assert.Contains("\"0(1)\"", Play.Screen);
			Assert.Contains("\"Wait\"", Play.Screen);
		}
	}
}
