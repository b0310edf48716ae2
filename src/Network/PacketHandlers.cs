/*
 * Dispatches incoming server messages by their one-byte ID through a static 256-slot table. Each
 * handler reads its payload from a PacketReader and forwards it to EventSink events, Account
 * fields, Command.Buffer or Unity UI objects. The static constructor fills the table before any
 * lookup. A registered length is the whole message including the ID byte, and 0 is passed where
 * the line comments mark a message as dynamic. Fields are read one after another, so each handler
 * must match the server's order and widths exactly.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Shared.Scripts.Common;
using Command;

namespace Network
{
	public class PacketHandlers
	{
		/// <summary>
		/// The table is indexed directly by packet ID, so an ID outside 0–255 throws, and
		/// GetHandler returns null for any ID that was never registered or has been unregistered.
		/// </summary>
		private static PacketHandler[] m_Handlers = new PacketHandler[0x100];

		/// <summary>
		/// Register overwrites an earlier entry for the same ID, so the IDs here must stay
		/// distinct; for fixed sizes, 131 is 13 = 1 ID byte + two int32 counts + a 4-byte rank.
		/// </summary>
		static PacketHandlers()
		{
			// проверка аккаунта
			Register(130, 2, new OnPacketReceive(AccountLoginRej));          // 130 - 2
			Register(133, 1, new OnPacketReceive(AccountLogedInFromOtherDevice));   // 133 - 1
			Register(134, 0, new OnPacketReceive(AccountLoginAck));          // 134 - dynamic

			Register(131, 13, new OnPacketReceive(AccountStatisticUpdate));   // 131 - 13
			
			Register(221, 0, new OnPacketReceive(DisplayGump));   // 221 - dynamic
			Register(171, 5, new OnPacketReceive(CloseGump));     // 171 - 5

			// start battle
			Register(1, 0, new OnPacketReceive(StartBattleSuccess));   // 1 - dynamic
			Register(2, 2, new OnPacketReceive(StartBattleFailure));   // 2 - 2
			Register(3, 6, new OnPacketReceive(PauseBattle));   // 3 - 6

			// battle logic
			Register(21, 9, new OnPacketReceive(DisposePlayer));   // 21 - 9
			Register(16, 0, new OnPacketReceive(MakeAction));   // 16 - dynamic

			// friends
			Register(22, 35, new OnPacketReceive(FriendRequestAck));   // 22 - 35
			Register(23, 0, new OnPacketReceive(UserFriendsList));   // 23 - dynamic
			Register(24, 32, new OnPacketReceive(UserOnlineStateChange));   // 24 - 32
		}

		public static PacketHandler GetHandler(int packetID)
		{
			return m_Handlers[packetID];
		}

		public static void Register(int packetID, int length, OnPacketReceive onReceive)
		{
			m_Handlers[packetID] = new PacketHandler(packetID, length, onReceive);
		}

		public static void Unregister(int packetID)
		{
			m_Handlers[packetID] = null;
		}

		// проверка аккаунта

		public static void AccountLoginAck(PacketReader _pvSrc)
		{
			int accountId = _pvSrc.ReadInt32();
			// The second field is a JSON string, mapped onto BattleID before the login success
			// event fires.
			BattleID battleid = JsonMapper.ToObject<BattleID>(_pvSrc.ReadString());
			EventSink.InvokeAccountLoginSuccess(accountId, battleid);
		}

		public static void AccountLoginRej(PacketReader _pvSrc)
		{
			byte id = _pvSrc.ReadByte();
			// The reason byte is cast straight to ALRReason, so a value with no matching enum
			// member still passes through as a raw number.
			EventSink.InvokeAccountLoginFailed((ALRReason)id);
		}

		public static void AccountLogedInFromOtherDevice(PacketReader _pvSrc)
		{
			EventSink.InvokeConnectedFromOtherDevice();
		}

		public static void AccountStatisticUpdate(PacketReader _pvSrc)
		{
			// Overwrites the shared Account singleton in wire order: wins, losses, then rank.
			Account.instance.WinCount = _pvSrc.ReadInt32();
			Account.instance.LoseCount = _pvSrc.ReadInt32();
			Account.instance.Rank = _pvSrc.ReadFloat();
		}

		public static void DisplayGump(PacketReader _pvSrc)
		{
			uint Serial = _pvSrc.ReadUInt32();
			uint TypeId = _pvSrc.ReadUInt32();
			uint X = _pvSrc.ReadUInt32();
			uint Y = _pvSrc.ReadUInt32();
			uint Width = _pvSrc.ReadUInt32();
			uint Height = _pvSrc.ReadUInt32();

			// The layout is prefixed by a uint32 length, while each text line below uses a uint16
			// prefix; mixing them up would misalign every later read.
			string Layout = _pvSrc.ReadString((int)_pvSrc.ReadUInt32());

			uint TextLinesCount = _pvSrc.ReadUInt32();
			uint TextDataCount = _pvSrc.ReadUInt32();

			string[] TextData = new string[TextLinesCount];
			for (int i = 0; i < TextLinesCount; i++)
			{
				TextData[i] = _pvSrc.ReadString((int)_pvSrc.ReadUInt16());
			}

			// The object name GUIGump_ plus TypeId is the key shared with CloseGump, so a repeated
			// type replaces the earlier window instead of stacking; DestroyImmediate removes it
			// before the new object takes the same name.
			GameObject go = GameObject.Find("GUIGump_" + TypeId);
			if (go != null)
				GameObject.DestroyImmediate(go);
			go = new GameObject("GUIGump_" + TypeId);
			GUIGump gump = go.AddComponent<GUIGump>();
			gump.Init(Serial, TypeId, Width, Height, Layout, TextData);
		}

		public static void CloseGump(PacketReader _pvSrc)
		{
			// Closes by type ID rather than serial, matching the name used at creation; an absent
			// gump is ignored.
			uint TypeId = _pvSrc.ReadUInt32();
			GameObject go = GameObject.Find("GUIGump_" + TypeId);
			if (go != null)
				GameObject.DestroyImmediate(go);
		}

		public static void StartBattleSuccess(PacketReader _pvSrc)
		{
			EventSink.InvokeStartBattleSuccess(_pvSrc.ReadString());
		}

		public static void StartBattleFailure(PacketReader _pvSrc)
		{
			EventSink.InvokeStartBattleFailed(_pvSrc.ReadByte());
		}

		public static void PauseBattle(PacketReader _pvSrc)
		{
			bool pause = _pvSrc.ReadBoolean();
			int FromPlayer = _pvSrc.ReadInt32();
			Debug.Log("PauseBattle: " + pause + " " + FromPlayer);
			// A true flag reports the sender as the player being waited for, while a false flag is
			// reported as -1 instead of a player ID.
			if (pause)
			{
				EventSink.InvokeWaitingOtherPlayers(FromPlayer);
			}
			else
			{
				EventSink.InvokeWaitingOtherPlayers(-1);
			}
		}

		public static void MakeAction(PacketReader _pvSrc)
		{
			// Battle actions are not applied here; they are queued in Command.Buffer, keyed by the
			// sending player's ID.
			int FromPlayer = _pvSrc.ReadInt32();
			ICommand command = new Command.MakeAction(_pvSrc.ReadString());
			Command.Buffer.Add(FromPlayer, command);
		}

		public static void DisposePlayer(PacketReader _pvSrc)
		{
			int FromPlayer = _pvSrc.ReadInt32();
			// The second int32 names the player being disposed, which can differ from the sender
			// used as the buffer key; 9 = ID byte + two int32s.
			ICommand command = new Command.DisposePlayer(_pvSrc.ReadInt32());
			Command.Buffer.Add(FromPlayer, command);
		}

		public static void FriendRequestAck(PacketReader _pvSrc)
		{
			int error = _pvSrc.ReadInt32();
			// Names are fixed 30-byte fields, the same width FriendRequest sends; 35 = 1 + 4 + 30.
			string name = _pvSrc.ReadStringSafe(30);

			// Nothing happens unless the friend list window exists, and an error code not listed
			// below is dropped without a message.
			if (GUIFriendList.Instance != null)
			{
				if (error == ErrorCodes.ERR_OK)
				{
					GUIFriendList.Instance.AddSent(name);
				}
				else if (error == ErrorCodes.FRIEND_ACCOUNT_NOT_FOUND)
				{
					GUIMessage.Instantiate(400, 200,
					                       string.Format("User {0} not found", name),
					                       false);
				}
				else if (error == ErrorCodes.FRIEND_ALREADY_FRIENDS)
				{
					GUIMessage.Instantiate(400, 200,
					                       string.Format("You already friends with {0}", name),
					                       false);
				}
				else if (error == ErrorCodes.FRIEND_ALREADY_INVITED)
				{
					GUIMessage.Instantiate(400, 200,
					                       string.Format("You already sent invitation to {0}", name),
					                       false);
				}
				else if (error == ErrorCodes.INTERNAL_ERROR)
				{
					GUIMessage.Instantiate(400, 200,
					                       "Internal error occured. Try this action later.",
					                       false);
				}
			}
		}

		public static void UserFriendsList(PacketReader _pvSrc)
		{
			// The whole payload is read before the window check, so the reader is consumed even
			// when no list is shown; a count of zero or below gives an empty list.
			int FriendsCount = _pvSrc.ReadInt32();
			List<FriendEntry> friends = new List<FriendEntry>();
			for (int i = 0; i < FriendsCount; i++)
			{
				string friend = _pvSrc.ReadStringSafe(30);
				byte state = _pvSrc.ReadByte();
				friends.Add(new FriendEntry(friend, state));
			}

			int InvitationsCount = _pvSrc.ReadInt32();
			List<KeyValuePair<string, int>> invitations = new List<KeyValuePair<string, int>>();
			for (int i = 0; i < InvitationsCount; i++)
			{
				string name = _pvSrc.ReadStringSafe(30);
				int direction = _pvSrc.ReadByte();
				invitations.Add(new KeyValuePair<string, int>(name, direction));
			}

			// The window's lists are replaced outright rather than merged, so each message carries
			// the full current state.
			if (GUIFriendList.Instance != null)
			{
				GUIFriendList.Instance.Friends.Clear();
				GUIFriendList.Instance.Friends.AddRange(friends);
				GUIFriendList.Instance.Invitations.Clear();
				GUIFriendList.Instance.Invitations.AddRange(invitations);
			}
		}

		public static void UserOnlineStateChange(PacketReader _pvSrc)
		{
			string name = _pvSrc.ReadStringSafe(30);
			// 32 = ID byte + 30-byte name + state byte; the state is forwarded only when the
			// window is open.
			int state = _pvSrc.ReadByte();

			if (GUIFriendList.Instance != null)
			{
				GUIFriendList.Instance.ChangeOnlineState(name, state);
			}
		}
	}
}
