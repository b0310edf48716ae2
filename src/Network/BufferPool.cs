using System.Collections.Generic;

namespace Network
{
	/// <summary>
	/// Reuses byte arrays of one size; when none is free a new one is made.
	/// </summary>
	public class BufferPool
	{
		private string m_Name;
		private int m_BufferSize;
		private Queue<byte[]> m_FreeBuffers;

		public BufferPool(string _Name, int _InitialCapacity, int _BufferSize)
		{
			m_Name = _Name;
			m_BufferSize = _BufferSize;
			m_FreeBuffers = new Queue<byte[]>(_InitialCapacity);

			for (int i = 0; i < _InitialCapacity; ++i)
				m_FreeBuffers.Enqueue(new byte[_BufferSize]);
		}

		public byte[] AcquireBuffer()
		{
			lock (this)
			{
				if (m_FreeBuffers.Count > 0)
					return m_FreeBuffers.Dequeue();
			}

			return new byte[m_BufferSize];
		}

		public void ReleaseBuffer(byte[] _Buffer)
		{
			if (_Buffer == null)
				return;

			lock (this)
			{
				m_FreeBuffers.Enqueue(_Buffer);
			}
		}
	}
}
