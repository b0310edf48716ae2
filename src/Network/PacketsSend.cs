/*
 * Builds outgoing messages. Each subclass picks an ID and then either a fixed total size, where
 * the constructor writes the ID byte at once, or a computed size passed to EnsureCapacity, which
 * also writes a ushort length after the ID. Fields are then appended in the order the server reads
 * them.
 */
using System;
using System.IO;
using UnityEngine;
using System.IO.Compression;
using System.Collections.Generic;
using Shared.Scripts.Common;
using Shared.Scripts;
using Command;
using System.Security.AccessControl;

namespace Network
{
	public class Packet
	{
		protected PacketWriter m_Stream;
		private int m_PacketID;
		
		/// <summary>
		/// The length is the full size including the ID byte, e.g. AccountLogin's 61 = 1 + two
		/// 30-byte fields.
		/// </summary>
		public Packet(int _packetID, int _length)
		{
			m_PacketID = _packetID;
			m_Stream = new PacketWriter(_length);
			m_Stream.Write((byte)_packetID);
		}
		
		/// <summary>
		/// Leaves the stream unset, so the subclass must call EnsureCapacity before writing
		/// anything.
		/// </summary>
		public Packet(int _packetID)
		{
			m_PacketID = _packetID;
		}
		
		public int PacketID
		{
			get { return m_PacketID; }
		}
		
		public PacketWriter Stream
		{
			get { return m_Stream; }
		}
		
		/// <summary>
		/// Replaces any existing writer, so it must run before the payload is written.
		/// </summary>
		public void EnsureCapacity(int _length)
		{
			m_Stream = new PacketWriter(_length);
			m_Stream.Write((byte)m_PacketID);
			m_Stream.Write((ushort)_length);
		}
	}
	
	public class AccountLogin : Packet
	{
		public AccountLogin(string _Name, string _Pass) : base(128, 61)
		{
			m_Stream.WriteAsciiFixed(_Name, 30);
			m_Stream.WriteAsciiFixed(_Pass, 30);
		}
	}
	
	public class AccountRegister : Packet
	{
		public AccountRegister(string _Name, string _Mail, string _Pass) : base(130, 91)
		{
			m_Stream.WriteAsciiFixed(_Name, 30);
			m_Stream.WriteAsciiFixed(_Mail, 30);
			m_Stream.WriteAsciiFixed(_Pass, 30);
		}
	}
	
	public class Disconnect : Packet
	{
		public Disconnect() : base(129, 1)
		{
		}
	}
	
	public class DisplayGumpResponse : Packet
	{
		public DisplayGumpResponse(uint _Serial, uint _TypeId, uint _ButtonId, List<uint> _Switches, Dictionary<uint, string> _Entries) : base(177)
		{
			int entriesLength = 0;
			foreach(var value in _Entries.Values)
			{
				entriesLength += 4 + value.Length;
			}
			
			// ID 1, length 2, then serial, type, button and switch count at 4 each, 4 per switch,
			// an entry count of 4, and per entry a 2-byte key, a 2-byte length and the text; e.g.
			// two switches and one entry abc give 1+2+16+8+4+7 = 38.
			int capacity = 1 + 2 + 4 + 4 + 4 + 4 + _Switches.Count * 4 + 4 + entriesLength;
			EnsureCapacity(capacity);
			
			m_Stream.Write(_Serial);
			m_Stream.Write(_TypeId);
			m_Stream.Write(_ButtonId);
			m_Stream.Write((uint)_Switches.Count);
			for (int i = 0; i < _Switches.Count; i++)
			{
				m_Stream.Write(_Switches[i]);
			}
			
			m_Stream.Write((uint)_Entries.Count);
			foreach(var Entry in _Entries)
			{
				// Keys are narrowed to ushort, and the text is written without a terminator, its
				// length taken from the character count.
				m_Stream.Write((ushort)Entry.Key);
				m_Stream.Write((ushort)Entry.Value.Length);
				m_Stream.WriteAsciiFixed(Entry.Value, Entry.Value.Length);
			}
		}

	}
	
	public class ContinueBattle : Packet
	{
		public ContinueBattle() : base(2, 1)
		{
		}
	}

	public class MakeAction : Packet
	{
		public MakeAction(string _action) : base(16)
		{
			// The 4 covers the ID, the ushort length and the null terminator; e.g. move gives 8.
			EnsureCapacity(4 + _action.Length);
			m_Stream.WriteAsciiNull(_action);
		}
	}
	
	public class CommandLogRequest : Packet
	{
		public CommandLogRequest(int _CommandId) : base(17, 5)
		{
			m_Stream.Write(_CommandId);
		}
	}
	
	public class BattleResult : Packet
	{
		public BattleResult(bool _Winner) : base(20, 2)
		{
			m_Stream.Write(_Winner);
		}
	}
	
	public class BattleClose : Packet
	{
		public BattleClose() : base(21, 1)
		{
		}
	}
	
	public class FriendRequest : Packet
	{
		public FriendRequest(string _Name) : base(22, 31)
		{
			m_Stream.WriteAsciiFixed(_Name, 30);
		}
	}
	
	public class FriendsListRequest : Packet
	{
		public FriendsListRequest() : base(23, 1)
		{
		}
	}
	
	public class AcceptFriendInvitation : Packet
	{
		public AcceptFriendInvitation(string _Name) : base(24, 31)
		{
			m_Stream.WriteAsciiFixed(_Name, 30);
		}
	}
	
	public class RejectFriendInvitation : Packet
	{
		public RejectFriendInvitation(string _Name) : base(25, 31)
		{
			m_Stream.WriteAsciiFixed(_Name, 30);
		}
	}
}
