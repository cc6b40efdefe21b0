namespace Valmebex.Utilities
{
	/// <summary>Reads bit fields out of byte buffers.</summary>
	public static class BitConverterEx
	{
		/// <summary>
		/// The field of bitCount bits that starts bitOffset bits into the buffer from byte
		/// byteIndex. Bits count from the lowest bit of each byte, then on into the next byte, and
		/// the field's first bit is its lowest: the bytes 0xA0 0x03 give 0x1D for bitOffset 5 and
		/// bitCount 5. A signed field takes its top bit as the sign (two's complement).
		/// </summary>
		public static int GetBitField(byte[] buffer, int bitOffset, int bitCount, bool signed, int byteIndex)
		{
			int value = 0;
			for (int i = 0; i < bitCount; i++)
			{
				int bit = byteIndex * 8 + bitOffset + i;
				if ((buffer[bit / 8] & (1 << (bit % 8))) != 0)
					value |= 1 << i;
			}
			if (signed && bitCount < 32 && (value & (1 << (bitCount - 1))) != 0)
				value -= 1 << bitCount;
			return value;
		}
	}
}
