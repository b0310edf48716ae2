// Stand-in for the game server: what it does with each packet a client sends.
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using Shared.Scripts.Common;

namespace ServerStandIn
{
	public class Game
	{
		/// <summary>
		/// The dialog's type id and the id of its reply button.
		/// </summary>
		private const uint DIALOG_SERIAL = 1;
		private const uint DIALOG_TYPE = 1000;
		private const uint DIALOG_REPLY = 1;

		private object m_Lock = new object();
		private AccountStore m_Accounts;
		private Options m_Options;
		private List<Account> m_Searching = new List<Account>();

		public Game(Options _Options)
		{
			m_Options = _Options;
			m_Accounts = new AccountStore(_Options.AccountsFile);
		}

		public void Log(string _Line)
		{
			lock (m_Lock)
			{
				Console.WriteLine(_Line);
			}
		}

		public void Connected(Connection _Connection)
		{
			Log("open " + _Connection);
		}

		public void Receive(Connection _Connection, InPacket _Packet)
		{
			lock (m_Lock)
			{
				Handle(_Connection, _Packet);
			}
		}

		private void Handle(Connection _Connection, InPacket _Packet)
		{
			string recv = "recv " + _Connection + " " + _Packet.Id + " ";
			Account account = _Connection.Account;

			switch (_Packet.Id)
			{
				case 128:
				{
					string name = _Packet.Fixed(30);
					string password = _Packet.Fixed(30);
					Log(recv + "AccountLogin name=" + name);
					Login(_Connection, name, password);
					return;
				}
				case 130:
				{
					string name = _Packet.Fixed(30);
					string mail = _Packet.Fixed(30);
					string password = _Packet.Fixed(30);
					Log(recv + "AccountRegister name=" + name + " mail=" + mail);
					Register(_Connection, name, mail, password);
					return;
				}
				case 129:
					Log(recv + "Disconnect");
					_Connection.Close();
					return;
				case 170:
					Log(recv + "Ping");
					_Connection.Send(Send.Pong());
					return;
			}

			string text = Describe(_Packet);
			if (account == null)
			{
				Log(recv + text + " (ignored: not logged in)");
				return;
			}
			Log(recv + text);
			_Packet = Reread(_Packet);

			switch (_Packet.Id)
			{
				case 1: SearchBattle(account, _Packet.Bool()); break;
				case 2: ContinueBattle(account); break;
				case 16: MakeAction(account, _Packet.Null()); break;
				case 17: CommandLog(account, _Packet.Int()); break;
				case 20: BattleResult(account, _Packet.Bool()); break;
				case 21: BattleClose(account); break;
				case 22: FriendRequest(account, _Packet.Fixed(30)); break;
				case 23: FriendsList(account); break;
				case 24: AnswerInvitation(account, _Packet.Fixed(30), true); break;
				case 25: AnswerInvitation(account, _Packet.Fixed(30), false); break;
				case 177: DialogResponse(account, _Packet); break;
			}
		}

		/// <summary>
		/// The packet's name and body as one line of text.
		/// </summary>
		private static string Describe(InPacket _Packet)
		{
			InPacket p = Reread(_Packet);
			switch (p.Id)
			{
				case 1: return "SearchBattle start=" + p.Bool();
				case 2: return "ContinueBattle";
				case 16: return "MakeAction " + p.Null();
				case 17: return "CommandLogRequest from=" + p.Int();
				case 20: return "BattleResult winner=" + p.Bool();
				case 21: return "BattleClose";
				case 22: return "FriendRequest name=" + p.Fixed(30);
				case 23: return "FriendsListRequest";
				case 24: return "AcceptFriendInvitation name=" + p.Fixed(30);
				case 25: return "RejectFriendInvitation name=" + p.Fixed(30);
				case 177: return "DisplayGumpResponse (" + p.Length + " bytes)";
			}
			return "packet";
		}

		private static InPacket Reread(InPacket _Packet)
		{
			byte[] data = _Packet.Data;
			return new InPacket(data, data[0] == 16 || data[0] == 177);
		}

		// ------------------------------------------------------------------ accounts

		private void Register(Connection _Connection, string _Name, string _Mail, string _Password)
		{
			ALRReason? reason = null;
			if (_Name.Length < 3 || _Name.Length > 30 || !_Name.All(char.IsLetterOrDigit))
				reason = ALRReason.BadName;
			else if (m_Accounts.Find(_Name) != null)
				reason = ALRReason.InUse;
			else if (!IsMail(_Mail))
				reason = ALRReason.BadMail;
			else if (_Password.Length < 3)
				reason = ALRReason.BadPass;

			if (reason != null)
			{
				_Connection.Send(Send.LoginRej(reason.Value));
				return;
			}

			LoggedIn(_Connection, m_Accounts.Create(_Name, _Mail, _Password));
		}

		/// <summary>
		/// Something before an '@', and a '.' with something on each side after it.
		/// </summary>
		private static bool IsMail(string _Mail)
		{
			int at = _Mail.IndexOf('@');
			if (at < 1 || _Mail.IndexOf(' ') >= 0)
				return false;
			int dot = _Mail.LastIndexOf('.');
			return dot > at + 1 && dot < _Mail.Length - 1;
		}

		private void Login(Connection _Connection, string _Name, string _Password)
		{
			Account account = m_Accounts.Find(_Name);
			if (account == null)
				_Connection.Send(Send.LoginRej(ALRReason.Invalid));
			else if (account.Password != _Password)
				_Connection.Send(Send.LoginRej(ALRReason.BadPass));
			else
				LoggedIn(_Connection, account);
		}

		private void LoggedIn(Connection _Connection, Account _Account)
		{
			// A connection that was logged in as another account leaves it first.
			if (_Connection.Account != null && _Connection.Account != _Account)
				LoggedOut(_Connection);

			bool wasOnline = _Account.Online;
			Connection older = _Account.Connection;
			if (older != null && older != _Connection)
			{
				// One connection per account: the older one is told, then closed.
				older.Account = null;
				older.Send(Send.LoggedInFromOtherDevice());
				older.Finish();
			}

			_Account.Connection = _Connection;
			_Connection.Account = _Account;
			_Connection.DialogSent = false;

			Battle battle = _Account.Battle;
			BattleID battleId = battle != null && battle.IsUnfinishedFor(_Account) ? battle.Id : BattleID.INVALID_ID;
			_Connection.Send(Send.LoginAck(_Account.Id, Battle.BattleIdJson(battleId)));
			SendStatistic(_Account);

			if (!wasOnline)
				NotifyFriends(_Account, 0);

			// Back in time: the other player stops waiting.
			if (battle != null)
				StopWaiting(battle, battle.IndexOf(_Account));
		}

		/// <summary>
		/// The client closed the connection (or sent Disconnect).
		/// </summary>
		public void Dropped(Connection _Connection)
		{
			lock (m_Lock)
			{
				Log("close " + _Connection);
				if (_Connection.Account != null)
					LoggedOut(_Connection);
			}
		}

		private void LoggedOut(Connection _Connection)
		{
			Account account = _Connection.Account;
			_Connection.Account = null;
			if (account.Connection != _Connection)
				return;

			account.Connection = null;
			m_Searching.Remove(account);
			NotifyFriends(account, 1);

			// A player who drops mid-battle: the other waits, and after the wait the player is
			// taken out.
			Battle battle = account.Battle;
			if (battle != null && !battle.Over)
			{
				int index = battle.IndexOf(account);
				if (!battle.Closed[index] && battle.Waiting[index] == null)
				{
					SendToBattle(battle, Send.PauseBattle(true, m_Options.WaitSeconds), account);
					Timer timer = null;
					timer = new Timer(delegate
					{
						lock (m_Lock)
						{
							if (battle.Waiting[index] != timer)
								return;
							Log("wait over: " + account.Name + " did not come back");
							StopWaiting(battle, index);
							if (!battle.Over)
								DisposePlayer(battle, index);
						}
					});
					battle.Waiting[index] = timer;
					timer.Change(m_Options.WaitSeconds * 1000, Timeout.Infinite);
				}
			}
		}

		/// <summary>
		/// Ends the wait for a dropped player: the others get PauseBattle(false, 0).
		/// </summary>
		private void StopWaiting(Battle _Battle, int _Index)
		{
			if (_Battle.Waiting[_Index] == null)
				return;

			_Battle.Waiting[_Index].Dispose();
			_Battle.Waiting[_Index] = null;
			SendToBattle(_Battle, Send.PauseBattle(false, 0), _Battle.Players[_Index]);
		}

		private void SendStatistic(Account _Account)
		{
			if (_Account.Connection != null)
				_Account.Connection.Send(Send.Statistic(_Account.Wins, _Account.Losses, _Account.Rank));
		}

		// ------------------------------------------------------------------ battles

		private void SearchBattle(Account _Account, bool _Start)
		{
			m_Searching.Remove(_Account);
			if (_Start)
				m_Searching.Add(_Account);

			_Account.Connection.Send(Send.SearchBattleAck(_Start));

			if (m_Searching.Count >= 2)
			{
				Account first = m_Searching[0];
				Account second = m_Searching[1];
				m_Searching.RemoveRange(0, 2);
				StartBattle(first, second);
			}
		}

		private void StartBattle(Account _First, Account _Second)
		{
			// A battle still open is left for the new one.
			foreach (Account account in new Account[] { _First, _Second })
			{
				if (account.Battle != null)
					BattleClose(account);
			}

			Battle battle = new Battle(_First, _Second);
			Log("battle " + battle.Summary);
			_First.Battle = battle;
			_Second.Battle = battle;

			foreach (Account account in battle.Players)
				account.Connection.Send(Send.StartBattleSuccess(battle.ConfigJson, battle.Summary));
		}

		private void ContinueBattle(Account _Account)
		{
			Battle battle = _Account.Battle;
			if (battle == null || !battle.IsUnfinishedFor(_Account))
			{
				_Account.Connection.Send(Send.StartBattleFailure(ErrorCodes.NO_BATTLE_TO_CONTINUE));
				return;
			}

			_Account.Connection.Send(Send.StartBattleSuccess(battle.ConfigJson, battle.Summary));
		}

		private void MakeAction(Account _Account, string _Action)
		{
			Battle battle = _Account.Battle;
			if (battle == null)
				return;

			SendToBattle(battle, battle.AddAction(_Action), null);
		}

		private void CommandLog(Account _Account, int _First)
		{
			Battle battle = _Account.Battle;
			if (battle == null)
				return;

			foreach (OutPacket packet in battle.LogFrom(_First))
				_Account.Connection.Send(packet);
		}

		private void BattleResult(Account _Account, bool _Winner)
		{
			Battle battle = _Account.Battle;
			if (battle == null)
				return;

			int index = battle.IndexOf(_Account);
			battle.Reported[index] = true;
			Count(battle, index, _Winner);
			SendStatistic(_Account);
		}

		private void BattleClose(Account _Account)
		{
			Battle battle = _Account.Battle;
			if (battle == null)
				return;

			int index = battle.IndexOf(_Account);
			battle.Closed[index] = true;
			_Account.Battle = null;

			StopWaiting(battle, index);

			// Leaving an undecided battle: the other player gets this one taken out.
			if (!battle.Over)
				DisposePlayer(battle, index);
		}

		private void DisposePlayer(Battle _Battle, int _Index)
		{
			_Battle.Disposed[_Index] = true;
			SendToBattle(_Battle, _Battle.AddDispose(_Index), null);
			Count(_Battle, _Index, false);
		}

		/// <summary>
		/// A win or a loss, counted once per player and battle.
		/// </summary>
		private void Count(Battle _Battle, int _Index, bool _Winner)
		{
			if (_Battle.Counted[_Index])
				return;
			_Battle.Counted[_Index] = true;

			Account account = _Battle.Players[_Index];
			if (_Winner)
				account.Wins++;
			else
				account.Losses++;
			m_Accounts.Save();
		}

		/// <summary>
		/// To each player of the battle who is online and has not closed it, but _Except.
		/// </summary>
		private void SendToBattle(Battle _Battle, OutPacket _Packet, Account _Except)
		{
			for (int i = 0; i < _Battle.Players.Length; ++i)
			{
				Account account = _Battle.Players[i];
				if (account != _Except && account.Online && !_Battle.Closed[i])
					account.Connection.Send(_Packet);
			}
		}

		// ------------------------------------------------------------------ friends

		private void FriendRequest(Account _Account, string _Name)
		{
			Account target = m_Accounts.Find(_Name);
			if (target == null || target == _Account)
			{
				_Account.Connection.Send(Send.FriendRequestAck(ErrorCodes.FRIEND_ACCOUNT_NOT_FOUND, _Name));
			}
			else if (_Account.Friends.Contains(target.Name))
			{
				_Account.Connection.Send(Send.FriendRequestAck(ErrorCodes.FRIEND_ALREADY_FRIENDS, target.Name));
			}
			else if (_Account.Invited.Contains(target.Name))
			{
				_Account.Connection.Send(Send.FriendRequestAck(ErrorCodes.FRIEND_ALREADY_INVITED, target.Name));
			}
			else
			{
				if (target.Invited.Contains(_Account.Name))
				{
					// Invited each other: that makes them friends.
					target.Invited.Remove(_Account.Name);
					_Account.Friends.Add(target.Name);
					target.Friends.Add(_Account.Name);
				}
				else
				{
					_Account.Invited.Add(target.Name);
				}
				m_Accounts.Save();

				_Account.Connection.Send(Send.FriendRequestAck(ErrorCodes.ERR_OK, target.Name));
				SendFriendsList(_Account);
				SendFriendsList(target);
			}
		}

		private void AnswerInvitation(Account _Account, string _Name, bool _Accept)
		{
			Account inviter = m_Accounts.Find(_Name);
			if (inviter != null && inviter.Invited.Remove(_Account.Name))
			{
				if (_Accept)
				{
					_Account.Friends.Add(inviter.Name);
					inviter.Friends.Add(_Account.Name);
				}
				m_Accounts.Save();
				SendFriendsList(inviter);
			}

			// The client keeps the invitation on screen until it gets a new list.
			SendFriendsList(_Account);
		}

		private void FriendsList(Account _Account)
		{
			SendFriendsList(_Account);

			// The dialog goes with the first list asked for after a login: by then the client
			// shows the main menu, where the dialog stays (one sent with the login answer would go
			// with the login screen).
			if (m_Options.Dialog && !_Account.Connection.DialogSent)
			{
				_Account.Connection.DialogSent = true;
				SendDialog(_Account.Connection);
			}
		}

		private void SendFriendsList(Account _Account)
		{
			if (!_Account.Online)
				return;

			var friends = new List<KeyValuePair<string, int>>();
			foreach (string name in _Account.Friends)
			{
				Account friend = m_Accounts.Find(name);
				friends.Add(new KeyValuePair<string, int>(name, friend != null && friend.Online ? 0 : 1));
			}

			var invitations = new List<KeyValuePair<string, int>>();
			foreach (Account other in m_Accounts.All)
			{
				if (other.Invited.Contains(_Account.Name))
					invitations.Add(new KeyValuePair<string, int>(other.Name, 0));
			}
			foreach (string name in _Account.Invited)
				invitations.Add(new KeyValuePair<string, int>(name, 1));

			_Account.Connection.Send(Send.FriendsList(friends, invitations));
		}

		/// <summary>
		/// To each online friend: the account is online (0) or offline (1).
		/// </summary>
		private void NotifyFriends(Account _Account, int _State)
		{
			foreach (string name in _Account.Friends)
			{
				Account friend = m_Accounts.Find(name);
				if (friend != null && friend.Online)
					friend.Connection.Send(Send.OnlineStateChange(_Account.Name, _State));
			}
		}

		// ------------------------------------------------------------------ the dialog

		/// <summary>
		/// Two pages: a greeting with a page button, then a text field, a page button back and the
		/// reply button. Entries, in the client's GUIGump layout:
		/// {Label x y w h text colour anchor}, {Button x y w h text type(1 reply) page id},
		/// {TextField x y w h colour id text size}.
		/// </summary>
		private void SendDialog(Connection _Connection)
		{
			string[] lines = new string[]
			{
				"Message from the server",
				"Welcome! Tell us what you think of the game.",
				"Next",
				"Your opinion:",
				"",
				"Back",
				"Send"
			};

			string layout =
				"{nomodal}" +
				"{Page 0}" +
				"{Label 10 10 300 30 0 16777215 4}" +
				"{Label 10 50 300 60 1 16777215 4}" +
				"{Button 100 130 120 40 2 0 1 0}" +
				"{Page 1}" +
				"{Label 10 10 300 30 3 16777215 3}" +
				"{TextField 10 50 300 40 0 1 4 30}" +
				"{Button 10 130 120 40 5 0 0 0}" +
				"{Button 190 130 120 40 6 1 0 " + DIALOG_REPLY + "}";

			_Connection.Send(Send.DisplayGump(DIALOG_SERIAL, DIALOG_TYPE, 0, 0, 320, 180, layout, lines));
		}

		private void DialogResponse(Account _Account, InPacket _Packet)
		{
			uint serial = _Packet.UInt();
			uint type = _Packet.UInt();
			uint button = _Packet.UInt();

			List<string> switches = new List<string>();
			uint switchCount = _Packet.UInt();
			for (uint i = 0; i < switchCount; ++i)
				switches.Add(_Packet.UInt().ToString());

			List<string> entries = new List<string>();
			uint entryCount = _Packet.UInt();
			for (uint i = 0; i < entryCount; ++i)
			{
				int id = _Packet.UShort();
				int length = _Packet.UShort();
				entries.Add(id + "=\"" + _Packet.Fixed(length) + "\"");
			}

			Log("dialog " + _Account.Name + ": serial=" + serial + " type=" + type + " button=" + button
				+ " switches=[" + string.Join(" ", switches) + "] entries=[" + string.Join(" ", entries) + "]");

			if (type == DIALOG_TYPE && button == DIALOG_REPLY)
				_Account.Connection.Send(Send.CloseGump(type));
		}
	}
}
