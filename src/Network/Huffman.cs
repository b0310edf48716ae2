using System;

namespace Network
{
	/// <summary>
	/// Decodes the server-to-client stream, which is Huffman coded packet by packet: each packet's
	/// bytes are followed by the end code (256), then zero bits up to the next byte boundary.
	/// </summary>
	public class Huffman
	{
		private const int END_CODE = 256;

		/// <summary>
		/// The decoding tree: node n has its children at [2n] (bit 0) and [2n+1] (bit 1). A child
		/// below zero is a leaf holding the symbol ~child; zero is no child (the root is node 0).
		/// </summary>
		private static int[] m_Tree;

		static Huffman()
		{
			int symbols = HuffmanTable.CODES.Length / 2;
			m_Tree = new int[symbols * 2 * 2];
			int nodes = 1;

			for (int symbol = 0; symbol < symbols; ++symbol)
			{
				int bits = HuffmanTable.CODES[symbol * 2];
				int code = HuffmanTable.CODES[symbol * 2 + 1];
				int node = 0;

				for (int i = bits - 1; i > 0; --i)
				{
					int slot = node * 2 + ((code >> i) & 1);
					if (m_Tree[slot] == 0)
						m_Tree[slot] = nodes++;
					node = m_Tree[slot];
				}

				m_Tree[node * 2 + (code & 1)] = ~symbol;
			}
		}

		/// <summary>
		/// Decodes the packet that starts at byte _End of _Src into _Dest, setting _DestLength to its
		/// size. On success _End moves past the padding to the first byte of the next packet. When
		/// the bytes up to _SrcLength end before the end code, it returns false and _End stays at the
		/// start of the unfinished packet.
		/// </summary>
		public static bool DecompressOnePacket(byte[] _Src, ref int _End, int _SrcLength, ref byte[] _Dest, ref int _DestLength)
		{
			int node = 0;
			int length = 0;

			for (int index = _End; index < _SrcLength; ++index)
			{
				int value = _Src[index];

				for (int bit = 7; bit >= 0; --bit)
				{
					int next = m_Tree[node * 2 + ((value >> bit) & 1)];

					if (next > 0)
					{
						node = next;
						continue;
					}

					int symbol = ~next;
					node = 0;

					if (symbol == END_CODE)
					{
						// The rest of this byte is padding.
						_End = index + 1;
						_DestLength = length;
						return true;
					}

					if (length >= _Dest.Length)
						Array.Resize(ref _Dest, _Dest.Length * 2);

					_Dest[length++] = (byte)symbol;
				}
			}

			return false;
		}
	}
}
