namespace ICSharpCode.SharpZipLib.Checksums
{
	/// <summary>
	/// CRC-32 with the polynomial 0xEDB88320 (reflected), as used by zip.
	/// </summary>
	public sealed class Crc32
	{
		static readonly uint[] crcTable = new uint[256];

		static Crc32()
		{
			for (uint n = 0; n < 256; ++n) {
				uint c = n;
				for (int k = 0; k < 8; ++k) {
					c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
				}
				crcTable[n] = c;
			}
		}

		/// <summary>
		/// Feeds one byte into a running CRC value (no pre- or post-inversion).
		/// </summary>
		internal static uint ComputeCrc32(uint oldCrc, byte value)
		{
			return crcTable[(oldCrc ^ value) & 0xFF] ^ (oldCrc >> 8);
		}
	}
}
