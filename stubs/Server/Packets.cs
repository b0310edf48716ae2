// Stand-in for the game server: the packets it reads from and writes to a client.
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace ServerStandIn
{
	/// <summary>
	/// One server-to-client packet under construction: id, the 16-bit length for a dynamic packet,
	/// then the body, big-endian.
	/// </summary>
	public class OutPacket
	{
		private MemoryStream m_Stream = new MemoryStream();
		private bool m_Dynamic;

		public int Id { get; private set; }
		public string Text { get; set; }

		public OutPacket(int _Id, bool _Dynamic, string _Text)
		{
			Id = _Id;
			Text = _Text;
			m_Dynamic = _Dynamic;
			m_Stream.WriteByte((byte)_Id);
			if (_Dynamic)
			{
				m_Stream.WriteByte(0);
				m_Stream.WriteByte(0);
			}
		}

		public OutPacket Byte(int _Value) { m_Stream.WriteByte((byte)_Value); return this; }
		public OutPacket Bool(bool _Value) { return Byte(_Value ? 1 : 0); }
		public OutPacket UShort(int _Value) { Byte(_Value >> 8); return Byte(_Value); }
		public OutPacket Int(int _Value) { UShort(_Value >> 16); return UShort(_Value & 0xFFFF); }
		public OutPacket UInt(uint _Value) { return Int((int)_Value); }
		public OutPacket Float(float _Value) { return Int(BitConverter.SingleToInt32Bits(_Value)); }

		public OutPacket Ascii(string _Value)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(_Value ?? "");
			m_Stream.Write(bytes, 0, bytes.Length);
			return this;
		}

		public OutPacket AsciiNull(string _Value) { Ascii(_Value); return Byte(0); }

		public OutPacket AsciiFixed(string _Value, int _Size)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(_Value ?? "");
			for (int i = 0; i < _Size; ++i)
				m_Stream.WriteByte(i < bytes.Length ? bytes[i] : (byte)0);
			return this;
		}

		public byte[] ToArray()
		{
			byte[] data = m_Stream.ToArray();
			if (m_Dynamic)
			{
				data[1] = (byte)(data.Length >> 8);
				data[2] = (byte)data.Length;
			}
			return data;
		}
	}

	/// <summary>
	/// The packets the server sends, as the client's src/Network/PacketHandlers.cs reads them.
	/// </summary>
	public static class Send
	{
		public static OutPacket LoginAck(int _AccountId, string _BattleIdJson)
		{
			return new OutPacket(134, true, "AccountLoginAck id=" + _AccountId + " battle=" + _BattleIdJson).Int(_AccountId).AsciiNull(_BattleIdJson);
		}

		public static OutPacket LoginRej(ALRReason _Reason)
		{
			return new OutPacket(130, false, "AccountLoginRej " + _Reason).Byte((int)_Reason);
		}

		public static OutPacket LoggedInFromOtherDevice()
		{
			return new OutPacket(133, false, "LoggedInFromOtherDevice");
		}

		public static OutPacket Statistic(int _Wins, int _Losses, float _Rank)
		{
			return new OutPacket(131, false, "AccountStatisticUpdate wins=" + _Wins + " losses=" + _Losses + " rank=" + _Rank).Int(_Wins).Int(_Losses).Float(_Rank);
		}

		public static OutPacket Pong()
		{
			return new OutPacket(170, false, "Pong");
		}

		public static OutPacket SearchBattleAck(bool _Searching)
		{
			return new OutPacket(132, false, "SearchBattleAck searching=" + _Searching).Bool(_Searching);
		}

		public static OutPacket StartBattleSuccess(string _ConfigJson, string _Summary)
		{
			return new OutPacket(1, true, "StartBattleSuccess " + _Summary).AsciiNull(_ConfigJson);
		}

		public static OutPacket StartBattleFailure(byte _Error)
		{
			return new OutPacket(2, false, "StartBattleFailure error=" + _Error).Byte(_Error);
		}

		public static OutPacket PauseBattle(bool _Waiting, int _Seconds)
		{
			return new OutPacket(3, false, "PauseBattle waiting=" + _Waiting + " seconds=" + _Seconds).Bool(_Waiting).Int(_Seconds);
		}

		public static OutPacket MakeAction(int _Number, string _Action)
		{
			return new OutPacket(16, true, "MakeAction #" + _Number + " " + _Action).Int(_Number).AsciiNull(_Action);
		}

		public static OutPacket DisposePlayer(int _Number, int _Player)
		{
			return new OutPacket(21, false, "DisposePlayer #" + _Number + " player=" + _Player).Int(_Number).Int(_Player);
		}

		public static OutPacket FriendRequestAck(int _Error, string _Name)
		{
			return new OutPacket(22, false, "FriendRequestAck error=" + _Error + " name=" + _Name).Int(_Error).AsciiFixed(_Name, 30);
		}

		/// <summary>
		/// _Friends: name and state (0 online, 1 offline); _Invitations: name and 0 = invited by
		/// them, 1 = sent.
		/// </summary>
		public static OutPacket FriendsList(List<KeyValuePair<string, int>> _Friends, List<KeyValuePair<string, int>> _Invitations)
		{
			StringBuilder text = new StringBuilder("UserFriendsList friends=[");
			OutPacket p = new OutPacket(23, true, null).Int(_Friends.Count);
			foreach (var friend in _Friends)
			{
				p.AsciiFixed(friend.Key, 30).Byte(friend.Value);
				text.Append(" " + friend.Key + (friend.Value == 0 ? ":online" : ":offline"));
			}
			text.Append(" ] invitations=[");
			p.Int(_Invitations.Count);
			foreach (var invitation in _Invitations)
			{
				p.AsciiFixed(invitation.Key, 30).Byte(invitation.Value);
				text.Append(" " + invitation.Key + (invitation.Value == 0 ? ":received" : ":sent"));
			}
			text.Append(" ]");
			p.Text = text.ToString();
			return p;
		}

		public static OutPacket OnlineStateChange(string _Name, int _State)
		{
			return new OutPacket(24, false, "UserOnlineStateChange " + _Name + (_State == 0 ? " online" : " offline")).AsciiFixed(_Name, 30).Byte(_State);
		}

		public static OutPacket DisplayGump(uint _Serial, uint _TypeId, uint _X, uint _Y, uint _Width, uint _Height, string _Layout, string[] _Lines)
		{
			OutPacket p = new OutPacket(221, true, "DisplayGump serial=" + _Serial + " type=" + _TypeId + " lines=" + _Lines.Length + " layout=" + _Layout);
			p.UInt(_Serial).UInt(_TypeId).UInt(_X).UInt(_Y).UInt(_Width).UInt(_Height);
			p.UInt((uint)_Layout.Length).Ascii(_Layout);
			p.UInt((uint)_Lines.Length).UInt((uint)_Lines.Length);
			foreach (string line in _Lines)
				p.UShort(line.Length).Ascii(line);
			return p;
		}

		public static OutPacket CloseGump(uint _TypeId)
		{
			return new OutPacket(171, false, "CloseGump type=" + _TypeId).UInt(_TypeId);
		}
	}

	/// <summary>
	/// The refusal reasons of the login answer, as the client's ALRReason numbers them.
	/// </summary>
	public enum ALRReason : byte
	{
		Invalid = 0,
		InUse,
		Blocked,
		BadPass,
		BadName,
		BadMail,
		InvalidVersion,
	}

	/// <summary>
	/// Reads one whole client-to-server packet; the body starts after the id (and the length for a
	/// dynamic packet).
	/// </summary>
	public class InPacket
	{
		private byte[] m_Data;
		private int m_Index;

		public int Id { get { return m_Data[0]; } }
		public byte[] Data { get { return m_Data; } }
		public int Length { get { return m_Data.Length; } }

		public InPacket(byte[] _Data, bool _Dynamic)
		{
			m_Data = _Data;
			m_Index = _Dynamic ? 3 : 1;
		}

		public int Byte() { return m_Index < m_Data.Length ? m_Data[m_Index++] : 0; }
		public bool Bool() { return Byte() != 0; }
		public int UShort() { return (Byte() << 8) | Byte(); }
		public int Int() { return (UShort() << 16) | UShort(); }
		public uint UInt() { return (uint)Int(); }

		/// <summary>
		/// A field of _Size bytes up to its first zero.
		/// </summary>
		public string Fixed(int _Size)
		{
			int end = Math.Min(m_Index + _Size, m_Data.Length);
			StringBuilder sb = new StringBuilder();
			for (int i = m_Index; i < end && m_Data[i] != 0; ++i)
				sb.Append((char)m_Data[i]);
			m_Index = end;
			return sb.ToString();
		}

		/// <summary>
		/// A zero-terminated string.
		/// </summary>
		public string Null()
		{
			StringBuilder sb = new StringBuilder();
			while (m_Index < m_Data.Length)
			{
				byte c = m_Data[m_Index++];
				if (c == 0)
					break;
				sb.Append((char)c);
			}
			return sb.ToString();
		}
	}
}
