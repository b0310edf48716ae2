using System;
using System.Text;

namespace Network
{
	/// <summary>
	/// Reads the body of one received packet. Numbers are big-endian; reading past the end gives
	/// zero or an empty string.
	/// </summary>
	public class PacketReader
	{
		private byte[] m_Data;
		private int m_Size;
		private int m_Index;

		/// <summary>
		/// Reading starts after the id byte, and after the 16-bit length too when the packet is not
		/// fixed-size.
		/// </summary>
		public PacketReader(byte[] _Data, int _Size, bool _FixedSize)
		{
			m_Data = _Data;
			m_Size = _Size;
			m_Index = _FixedSize ? 1 : 3;
		}

		public byte ReadByte()
		{
			if (m_Index + 1 > m_Size)
				return 0;

			return m_Data[m_Index++];
		}

		public bool ReadBoolean()
		{
			return ReadByte() != 0;
		}

		public int ReadInt32()
		{
			if (m_Index + 4 > m_Size)
				return 0;

			return (m_Data[m_Index++] << 24)
				| (m_Data[m_Index++] << 16)
				| (m_Data[m_Index++] << 8)
				| m_Data[m_Index++];
		}

		public uint ReadUInt32()
		{
			return (uint)ReadInt32();
		}

		public ushort ReadUInt16()
		{
			if (m_Index + 2 > m_Size)
				return 0;

			return (ushort)((m_Data[m_Index++] << 8) | m_Data[m_Index++]);
		}

		public float ReadFloat()
		{
			return BitConverter.Int32BitsToSingle(ReadInt32());
		}

		/// <summary>
		/// A zero-terminated string; without a zero it runs to the end of the packet.
		/// </summary>
		public string ReadString()
		{
			StringBuilder sb = new StringBuilder();

			while (m_Index < m_Size)
			{
				byte c = m_Data[m_Index++];
				if (c == 0)
					break;

				sb.Append((char)c);
			}

			return sb.ToString();
		}

		/// <summary>
		/// A string in a field of _FixedLength bytes, up to its first zero.
		/// </summary>
		public string ReadString(int _FixedLength)
		{
			return ReadFixed(_FixedLength, false);
		}

		/// <summary>
		/// As ReadString(_FixedLength), with unprintable characters dropped.
		/// </summary>
		public string ReadStringSafe(int _FixedLength)
		{
			return ReadFixed(_FixedLength, true);
		}

		private string ReadFixed(int _FixedLength, bool _Safe)
		{
			int end = Math.Min(m_Index + _FixedLength, m_Size);
			StringBuilder sb = new StringBuilder();

			for (int i = m_Index; i < end; ++i)
			{
				byte c = m_Data[i];
				if (c == 0)
					break;

				if (!_Safe || (c >= 0x20 && c < 0x7F))
					sb.Append((char)c);
			}

			m_Index = end;
			return sb.ToString();
		}
	}
}
