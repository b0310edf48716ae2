// Stand-in for the game server: the Huffman coding of everything it sends to a client.
using System.IO;

namespace ServerStandIn
{
	/// <summary>
	/// Codes one packet: its bytes, then the end code (256), then zero bits to the byte boundary.
	/// </summary>
	public static class Huffman
	{
		private const int END_CODE = 256;

		public static byte[] Compress(byte[] _Packet)
		{
			MemoryStream output = new MemoryStream(_Packet.Length + 4);
			int bits = 0;
			int pending = 0;

			for (int i = 0; i <= _Packet.Length; ++i)
			{
				int symbol = i < _Packet.Length ? _Packet[i] : END_CODE;
				int count = Network.HuffmanTable.CODES[symbol * 2];
				int code = Network.HuffmanTable.CODES[symbol * 2 + 1];

				for (int b = count - 1; b >= 0; --b)
				{
					pending = (pending << 1) | ((code >> b) & 1);
					if (++bits == 8)
					{
						output.WriteByte((byte)pending);
						bits = 0;
						pending = 0;
					}
				}
			}

			if (bits > 0)
				output.WriteByte((byte)(pending << (8 - bits)));

			return output.ToArray();
		}
	}
}
