namespace Network
{
	/// <summary>
	/// Handles one received packet; the reader is positioned at the start of the body.
	/// </summary>
	public delegate void OnPacketReceive(PacketReader _pvSrc);

	/// <summary>
	/// What to do with a packet id: its length (0 for a packet that carries its own 16-bit length)
	/// and the handler to call.
	/// </summary>
	public class PacketHandler
	{
		private int m_Length;
		private OnPacketReceive m_OnReceive;

		public PacketHandler(int _PacketID, int _Length, OnPacketReceive _OnReceive)
		{
			m_Length = _Length;
			m_OnReceive = _OnReceive;
		}

		public int Length
		{
			get { return m_Length; }
		}

		public OnPacketReceive OnReceive
		{
			get { return m_OnReceive; }
		}
	}
}
