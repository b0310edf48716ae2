using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using ConsolePlayer;
using Network;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Register, log in, stay connected, the remote config; and the decoding they rest on.
	/// </summary>
	public class NetworkTests
	{
		[Fact]
		public void RegisterWantsEqualPasswordsThenAFreeName()
		{
			int port = Server.Start();
			Play.BootWithPrefs(Path.GetTempFileName(), "--server", "127.0.0.1:" + port);
			OpenRegister();
			Fill("register_window", 0, "carol");
			Fill("register_window", 1, "carol@example.com");
			Fill("register_window", 2, "pw1");
			Fill("register_window", 3, "pw2");
			Submit("register_window");
			Assert.True(Play.UntilShown("Passwords must be identical", 2));

			Play.TapOn("\"OK\"");
			Fill("register_window", 3, "pw1");
			Submit("register_window");
			Assert.True(Play.Until(InMainMenuOnline, 5), Play.Screen);

			// The same name again, from a new start.
			Play.BootWithPrefs(Path.GetTempFileName(), "--server", "127.0.0.1:" + port);
			OpenRegister();
			Fill("register_window", 0, "carol");
			Fill("register_window", 1, "carol@example.com");
			Fill("register_window", 2, "pw3");
			Fill("register_window", 3, "pw3");
			Submit("register_window");
			Assert.True(Play.UntilShown("This name is already taken. Try another name.", 5), Play.Screen);
		}

		[Fact]
		public void LoginRefusesAWrongPasswordThenKeepsTheRightOneWithTheStatistics()
		{
			int port = Server.Start("--accounts", Accounts("bob", "secret", 3, 1));
			string prefs = Path.GetTempFileName();
			Play.BootWithPrefs(prefs, "--server", "127.0.0.1:" + port);
			Fill("login_window", 0, "bob");
			Fill("login_window", 1, "wrong");
			Submit("login_window");
			Assert.True(Play.UntilShown("Invalid account name or password", 5), Play.Screen);

			Play.TapOn("\"OK\"");
			Fill("login_window", 1, "secret");
			Submit("login_window");
			Assert.True(Play.Until(InMainMenuOnline, 5), Play.Screen);
			// 131 after the login: 3 wins, 1 loss, 75 % won.
			Assert.True(Play.Until(() => Account.instance.WinCount == 3, 2));
			Assert.Equal(1, Account.instance.LoseCount);
			Assert.Equal(75f, Account.instance.Rank);
			// No unfinished battle: the invalid id, which has no start time to show.
			Assert.Equal("BattleID[] Time none", Account.instance.BattleID.ToString());

			// A new start shows the saved name; the password is not written to the settings file.
			Assert.DoesNotContain("secret", File.ReadAllText(prefs));
			Play.BootWithPrefs(prefs, "--server", "127.0.0.1:" + port);
			string[] fields = Play.Window("style=login_window").Where(l => l.Contains("style=textfield")).ToArray();
			Assert.Contains("\"bob\"", fields[0]);
			Assert.DoesNotContain("\"+", fields[1]);
		}

		[Fact]
		public void AfterTheServerWentDownTheSavedAccountComesBackOnline()
		{
			int port = Server.StartProcess("--accounts", Accounts("dave", "secret", 0, 0));
			try {
				Play.BootWithPrefs(SavedLogin("dave", "secret"), "--server", "127.0.0.1:" + port);
				Submit("login_window");
				Assert.True(Play.Until(InMainMenuOnline, 5), Play.Screen);

				Server.Stop(port);
				Assert.True(Play.UntilShown("\"Disconnect from server\"", 5), Play.Screen);
				Server.Restart(port);
				// The connector tries again after 10 s and logs in with the saved account.
				Assert.True(Play.UntilShown("\"Connect to server\"", 20), Play.Screen);
			} finally {
				Server.Stop(port);
			}
		}

		[Fact]
		public void ALoginFromAnotherDeviceSendsThisOneBackToTheLoginScreen()
		{
			int port = Server.Start("--accounts", Accounts("erin", "secret", 0, 0));
			Play.BootWithPrefs(SavedLogin("erin", "secret"), "--server", "127.0.0.1:" + port);
			Submit("login_window");
			Assert.True(Play.Until(InMainMenuOnline, 5), Play.Screen);

			using(TcpClient other = new TcpClient("127.0.0.1", port)) {
				byte[] login = new AccountLogin("erin", "secret").Stream.ToArray();
				other.GetStream().Write(login, 0, login.Length);
				Assert.True(Play.UntilShown("This login is now being used with another device.", 5), Play.Screen);
			}
			Play.TapOn("\"OK\"");
			Assert.True(Play.UntilShown("style=login_window", 3), Play.Screen);
			Assert.DoesNotContain("another device", Play.Screen);
		}

		[Fact]
		public void TheRemoteConfigShowsTheUpdateNoticeWhoseGoOpensTheUrl()
		{
			Server.Start("--version", "2.0", "--url", "https://example.com/update");
			Play.BootWithPrefs(Path.GetTempFileName(), "--config-host", "127.0.0.1:" + Server.HttpPort, "--bundle-version", "1.9");
			Assert.True(Play.Until(() => LorbeTec.OpenAlert != null, 30));
			Assert.True(Play.UntilShown("image=waiting", 1), Play.Screen);

			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try {
				Assert.Equal(string.Empty, Host.Execute("alert 0"));
			} finally {
				Console.SetOut(console);
			}
			Assert.Contains("[open url] https://example.com/update", output.ToString());
			Assert.True(Play.Until(() => !Play.Screen.Contains("image=waiting"), 1));
		}

		[Fact]
		public void HuffmanDecodesPacketsJoinedInOneReceiveOrSplitAcrossTwo()
		{
			// Coded with src/Network/HuffmanTable.cs: Pong (170), then 131 with 3 wins, 1 loss, 75.0.
			byte[] pong = { 0xA6, 0xB4 };
			byte[] statistics = { 0x60, 0x03, 0x40, 0x3F, 0x39, 0xEF, 0x86, 0x80 };
			byte[] stream = pong.Concat(statistics).ToArray();
			string expected = "170|131,0,0,0,3,0,0,0,1,66,150,0,0";

			Assert.Equal(expected, Receive(stream));
			for(int cut = 1; cut < stream.Length; ++cut) {
				Assert.Equal(expected, Receive(stream.Take(cut).ToArray(), stream.Skip(cut).ToArray()));
			}
		}

		[Fact]
		public void PacketReaderSkipsTheHeaderAndReadsFixedStrings()
		{
			// Fixed: the body starts after the id; numbers big-endian.
			byte[] statistics = { 131, 0, 0, 0, 3, 0, 0, 0, 1, 0x42, 0x96, 0, 0 };
			PacketReader fixedSize = new PacketReader(statistics, statistics.Length, true);
			Assert.Equal(3, fixedSize.ReadInt32());
			Assert.Equal(1, fixedSize.ReadInt32());
			Assert.Equal(75f, fixedSize.ReadFloat());
			Assert.Equal(0, fixedSize.ReadInt32());

			// Dynamic: after the id and the 16-bit length.
			byte[] ack = { 134, 0, 10, 0, 0, 1, 2, (byte)'{', (byte)'}', 0 };
			PacketReader dynamic = new PacketReader(ack, ack.Length, false);
			Assert.Equal(258, dynamic.ReadInt32());
			Assert.Equal("{}", dynamic.ReadString());

			// A name field of 30: up to its first zero, unprintable characters dropped, and the
			// next read after the whole field.
			byte[] name = new byte[32];
			name[0] = 24;
			new byte[] { (byte)'a', 7, (byte)'b', 0, (byte)'c' }.CopyTo(name, 1);
			name[31] = 1;
			PacketReader safe = new PacketReader(name, name.Length, true);
			Assert.Equal("ab", safe.ReadStringSafe(30));
			Assert.Equal((byte)1, safe.ReadByte());
			Assert.Equal("a\u0007b", new PacketReader(name, name.Length, true).ReadString(30));
		}

		[Fact]
		public void TheNoticeShowsUnlessTheInstalledVersionIsNewer()
		{
			Func<string, string, bool> notice = (_Installed, _Served) => Utility.CompareVersions(_Installed, _Served) <= 0;
			Assert.True(notice("1.9", "2.0"));
			Assert.True(notice("2.0", "2.0"));
			Assert.True(notice("2", "2.0.0"));
			Assert.False(notice("2.0.1", "2.0"));
			// Parts compare as numbers, not as text.
			Assert.False(notice("1.10", "1.9"));
			Assert.True(notice("1.9", "1.10"));
		}

		/// <summary>
		/// The packets decoded from _Receives as NetState does: whole packets from the bytes kept
		/// and received, the rest kept for the next receive.
		/// </summary>
		static string Receive(params byte[][] _Receives)
		{
			byte[] recv = new byte[0x10000];
			byte[] packet = new byte[0x10000];
			int offset = 0;
			List<string> packets = new List<string>();
			foreach(byte[] bytes in _Receives) {
				bytes.CopyTo(recv, offset);
				int length = 0, end = 0;
				while(Huffman.DecompressOnePacket(recv, ref end, offset + bytes.Length, ref packet, ref length)) {
					packets.Add(string.Join(",", packet.Take(length)));
				}
				offset += bytes.Length - end;
				Buffer.BlockCopy(recv, end, recv, 0, offset);
			}
			Assert.Equal(0, offset);
			return string.Join("|", packets);
		}

		static bool InMainMenuOnline()
		{
			return Play.Screen.Contains("image=gametypes_button") && Account.instance.IsOnline;
		}

		static void OpenRegister()
		{
			Play.TapOn("\"REGISTER\"");
			Assert.True(Play.UntilShown("style=register_window", 2));
			// Until it has slid in.
			Play.Wait(1);
		}

		/// <summary>
		/// Taps text field _Index of the window and types _Text into the keyboard it opens.
		/// </summary>
		static void Fill(string _Style, int _Index, string _Text)
		{
			Play.TapOn(Play.Window("style=" + _Style).Where(l => l.Contains("style=textfield")).ElementAt(_Index));
			Play.Type(_Text);
		}

		/// <summary>
		/// Taps the window's last button: login or register.
		/// </summary>
		static void Submit(string _Style)
		{
			Play.TapOn(Play.Window("style=" + _Style).Last());
		}

		/// <summary>
		/// An accounts file for the server's --accounts with one account.
		/// </summary>
		static string Accounts(string _Name, string _Password, int _Wins, int _Losses)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(path, "[{\"Id\":1,\"Name\":\"" + _Name + "\",\"Mail\":\"" + _Name + "@example.com\",\"Password\":\"" + _Password
				+ "\",\"Wins\":" + _Wins + ",\"Losses\":" + _Losses + ",\"Friends\":[],\"Invited\":[]}]");
			return path;
		}

		/// <summary>
		/// A settings file holding the name of the last login and a password, as an older build saved it.
		/// </summary>
		static string SavedLogin(string _Name, string _Password)
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "s\tm_Login\t" + _Name + "\ns\tm_Password\t" + _Password + "\n");
			return path;
		}
	}
}
