using System;
using System.IO;

namespace Network
{
	/// <summary>
	/// Builds the bytes of one packet to send. Numbers are written big-endian, strings as ASCII.
	/// </summary>
	public class PacketWriter
	{
		private MemoryStream m_Stream;

		public PacketWriter(int _Capacity)
		{
			m_Stream = new MemoryStream(_Capacity);
		}

		public void Write(byte _Value)
		{
			m_Stream.WriteByte(_Value);
		}

		public void Write(bool _Value)
		{
			m_Stream.WriteByte((byte)(_Value ? 1 : 0));
		}

		public void Write(int _Value)
		{
			m_Stream.WriteByte((byte)(_Value >> 24));
			m_Stream.WriteByte((byte)(_Value >> 16));
			m_Stream.WriteByte((byte)(_Value >> 8));
			m_Stream.WriteByte((byte)_Value);
		}

		public void Write(uint _Value)
		{
			Write((int)_Value);
		}

		public void Write(ushort _Value)
		{
			m_Stream.WriteByte((byte)(_Value >> 8));
			m_Stream.WriteByte((byte)_Value);
		}

		/// <summary>
		/// Exactly _Size bytes: the string cut to _Size, then zeros.
		/// </summary>
		public void WriteAsciiFixed(string _Value, int _Size)
		{
			if (_Value == null)
				_Value = String.Empty;

			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(_Value);
			int length = Math.Min(bytes.Length, _Size);

			m_Stream.Write(bytes, 0, length);
			for (int i = length; i < _Size; ++i)
				m_Stream.WriteByte(0);
		}

		/// <summary>
		/// The string followed by a zero byte.
		/// </summary>
		public void WriteAsciiNull(string _Value)
		{
			if (_Value == null)
				_Value = String.Empty;

			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(_Value);
			m_Stream.Write(bytes, 0, bytes.Length);
			m_Stream.WriteByte(0);
		}

		/// <summary>
		/// The bytes written so far.
		/// </summary>
		public byte[] ToArray()
		{
			return m_Stream.ToArray();
		}
	}
}
