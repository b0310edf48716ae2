using System;

namespace Network
{
	/// <summary>
	/// A growing ring buffer of received packet bytes. The socket thread enqueues while the main
	/// thread reads, so every member locks the queue (NetState locks it as well).
	/// </summary>
	public class ByteQueue
	{
		private int m_Head;
		private int m_Tail;
		private int m_Size;

		private byte[] m_Buffer = new byte[2048];

		public int Length
		{
			get { lock (this) { return m_Size; } }
		}

		/// <summary>
		/// The first queued byte, or 0xFF when the queue is empty.
		/// </summary>
		public byte GetPacketID()
		{
			lock (this)
			{
				if (m_Size >= 1)
					return m_Buffer[m_Head];

				return 0xFF;
			}
		}

		/// <summary>
		/// The 16-bit length after the id, or 0 when fewer than 3 bytes are queued.
		/// </summary>
		public int GetPacketLength()
		{
			lock (this)
			{
				if (m_Size >= 3)
					return (m_Buffer[(m_Head + 1) % m_Buffer.Length] << 8) | m_Buffer[(m_Head + 2) % m_Buffer.Length];

				return 0;
			}
		}

		/// <summary>
		/// Moves up to _Size bytes to _Buffer and returns how many were moved.
		/// </summary>
		public int Dequeue(byte[] _Buffer, int _Offset, int _Size)
		{
			lock (this)
			{
				if (_Size > m_Size)
					_Size = m_Size;

				if (_Size == 0)
					return 0;

				if (m_Head < m_Tail)
				{
					Buffer.BlockCopy(m_Buffer, m_Head, _Buffer, _Offset, _Size);
				}
				else
				{
					int rightLength = m_Buffer.Length - m_Head;

					if (rightLength >= _Size)
					{
						Buffer.BlockCopy(m_Buffer, m_Head, _Buffer, _Offset, _Size);
					}
					else
					{
						Buffer.BlockCopy(m_Buffer, m_Head, _Buffer, _Offset, rightLength);
						Buffer.BlockCopy(m_Buffer, 0, _Buffer, _Offset + rightLength, _Size - rightLength);
					}
				}

				m_Head = (m_Head + _Size) % m_Buffer.Length;
				m_Size -= _Size;

				if (m_Size == 0)
				{
					m_Head = 0;
					m_Tail = 0;
				}

				return _Size;
			}
		}

		public void Enqueue(byte[] _Buffer, int _Offset, int _Size)
		{
			lock (this)
			{
				if ((m_Size + _Size) > m_Buffer.Length)
					SetCapacity((m_Size + _Size + 2047) & ~2047);

				if (m_Head < m_Tail)
				{
					int rightLength = m_Buffer.Length - m_Tail;

					if (rightLength >= _Size)
					{
						Buffer.BlockCopy(_Buffer, _Offset, m_Buffer, m_Tail, _Size);
					}
					else
					{
						Buffer.BlockCopy(_Buffer, _Offset, m_Buffer, m_Tail, rightLength);
						Buffer.BlockCopy(_Buffer, _Offset + rightLength, m_Buffer, 0, _Size - rightLength);
					}
				}
				else
				{
					Buffer.BlockCopy(_Buffer, _Offset, m_Buffer, m_Tail, _Size);
				}

				m_Tail = (m_Tail + _Size) % m_Buffer.Length;
				m_Size += _Size;
			}
		}

		private void SetCapacity(int _Capacity)
		{
			byte[] newBuffer = new byte[_Capacity];

			if (m_Size > 0)
			{
				if (m_Head < m_Tail)
				{
					Buffer.BlockCopy(m_Buffer, m_Head, newBuffer, 0, m_Size);
				}
				else
				{
					Buffer.BlockCopy(m_Buffer, m_Head, newBuffer, 0, m_Buffer.Length - m_Head);
					Buffer.BlockCopy(m_Buffer, 0, newBuffer, m_Buffer.Length - m_Head, m_Tail);
				}
			}

			m_Head = 0;
			m_Tail = m_Size;
			m_Buffer = newBuffer;
		}
	}
}
