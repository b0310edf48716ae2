// Stand-in for the game server: one client connection, cutting the plain bytes it sends into packets.
using System;
using System.Net.Sockets;
using System.Threading;

namespace ServerStandIn
{
	public class Connection
	{
		/// <summary>
		/// Client-to-server packet sizes; 0 is a dynamic packet with its 16-bit length after the id.
		/// </summary>
		private static readonly int[] m_Lengths = CreateLengths();

		private static int m_NextId = 1;

		private Socket m_Socket;
		private Game m_Game;
		private volatile bool m_Closed;

		public int Id { get; private set; }

		/// <summary>
		/// The account logged in on this connection, or null.
		/// </summary>
		public Account Account { get; set; }

		/// <summary>
		/// Set once the dialog was sent for the current login.
		/// </summary>
		public bool DialogSent { get; set; }

		public Connection(Socket _Socket, Game _Game)
		{
			m_Socket = _Socket;
			m_Game = _Game;
			Id = Interlocked.Increment(ref m_NextId) - 1;
		}

		private static int[] CreateLengths()
		{
			int[] lengths = new int[256];
			for (int i = 0; i < lengths.Length; ++i)
				lengths[i] = -1;

			lengths[128] = 61;  // AccountLogin
			lengths[130] = 91;  // AccountRegister
			lengths[129] = 1;   // Disconnect
			lengths[170] = 1;   // Ping
			lengths[1] = 2;     // SearchBattle
			lengths[2] = 1;     // ContinueBattle
			lengths[16] = 0;    // MakeAction
			lengths[17] = 5;    // CommandLogRequest
			lengths[20] = 2;    // BattleResult
			lengths[21] = 1;    // BattleClose
			lengths[22] = 31;   // FriendRequest
			lengths[23] = 1;    // FriendsListRequest
			lengths[24] = 31;   // AcceptFriendInvitation
			lengths[25] = 31;   // RejectFriendInvitation
			lengths[177] = 0;   // DisplayGumpResponse
			return lengths;
		}

		public override string ToString()
		{
			return "[" + Id + (Account != null ? " " + Account.Name : "") + "]";
		}

		/// <summary>
		/// Reads until the client closes; each whole packet goes to the game.
		/// </summary>
		public void Run()
		{
			byte[] buffer = new byte[0x10000];
			int count = 0;

			try
			{
				while (true)
				{
					int read = m_Socket.Receive(buffer, count, buffer.Length - count, SocketFlags.None);
					if (read <= 0)
						break;
					count += read;

					int start = 0;
					while (count - start >= 1 && !m_Closed)
					{
						int id = buffer[start];
						int length = m_Lengths[id];

						if (length < 0)
						{
							m_Game.Log("recv " + this + " unknown packet id " + id + ", closing");
							count = start = 0;
							Close();
							break;
						}

						bool dynamic = length == 0;
						if (dynamic)
						{
							if (count - start < 3)
								break;
							length = (buffer[start + 1] << 8) | buffer[start + 2];
							if (length < 3)
							{
								m_Game.Log("recv " + this + " bad length " + length + " of packet " + id + ", closing");
								count = start = 0;
								Close();
								break;
							}
						}

						if (count - start < length)
							break;

						byte[] data = new byte[length];
						Buffer.BlockCopy(buffer, start, data, 0, length);
						start += length;

						m_Game.Receive(this, new InPacket(data, dynamic));
					}

					if (m_Closed)
						break;

					Buffer.BlockCopy(buffer, start, buffer, 0, count - start);
					count -= start;
				}
			}
			catch (Exception)
			{
			}

			Close();
			m_Game.Dropped(this);
		}

		/// <summary>
		/// Huffman-codes and sends one packet.
		/// </summary>
		public void Send(OutPacket _Packet)
		{
			m_Game.Log("send " + this + " " + _Packet.Id + " " + _Packet.Text);

			if (m_Closed)
				return;

			try
			{
				byte[] data = Huffman.Compress(_Packet.ToArray());
				m_Socket.Send(data);
			}
			catch (Exception)
			{
				Close();
			}
		}

		/// <summary>
		/// Ends sending: the client reads what was sent, then sees the connection closed.
		/// </summary>
		public void Finish()
		{
			try
			{
				m_Socket.Shutdown(SocketShutdown.Send);
			}
			catch (Exception)
			{
			}
		}

		public void Close()
		{
			if (m_Closed)
				return;
			m_Closed = true;

			try
			{
				m_Socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			m_Socket.Close();
		}
	}
}
