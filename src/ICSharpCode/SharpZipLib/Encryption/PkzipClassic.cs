using System;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Checksums;

namespace ICSharpCode.SharpZipLib.Encryption
{
	/// <summary>
	/// PkzipClassic embodies the classic or original encryption methods used by Pkzip archives.
	/// It is frequently erroneously referred to as standard or weak encryption.  This class
	/// initialises the encryption engine using the seed given.
	/// </summary>
	public abstract class PkzipClassic : SymmetricAlgorithm
	{
		#region Key Generation
		/// <summary>
		/// Generate an initial vector.
		/// </summary>
		/// <param name="seed">A <see cref="byte"/> value to use as a seed.</param>
		/// <returns>An array of <see cref="byte">bytes</see> containing the generated value.</returns>
		static public byte[] GenerateKeys(byte[] seed)
		{
			// A null or empty seed would leave the starting keys unchanged, so both are rejected.
			if (seed == null) {
				throw new ArgumentNullException("seed");
			}
			
			if ( seed.Length == 0 ) {
				throw new ArgumentException("Length is zero", "seed");
			}
			
			// Fixed starting values. Changing any of them changes every derived key.
			uint[] newKeys = new uint[] { 0x12345678, 0x23456789, 0x34567890 };

			// Each step uses the value just updated, so the order matters. The multiply in key 1
			// wraps modulo 2^32 under the default unchecked arithmetic.
			for (int i = 0; i < seed.Length; ++i) {
				newKeys[0] = Crc32.ComputeCrc32(newKeys[0], seed[i]);
				newKeys[1] = newKeys[1] + (byte)newKeys[0];
				newKeys[1] = newKeys[1] * 134775813 + 1;
				newKeys[2] = Crc32.ComputeCrc32(newKeys[2], (byte)(newKeys[1] >> 24));
			}
			
			// Each key is stored low byte first, keys 0, 1 and 2 in order. For example, 0x11223344
			// becomes 44 33 22 11.
			byte[] result = new byte[12];
			result[0] = (byte)(newKeys[0] & 0xff);
			result[1] = (byte)((newKeys[0] >> 8) & 0xff);
			result[2] = (byte)((newKeys[0] >> 16) & 0xff);
			result[3] = (byte)((newKeys[0] >> 24) & 0xff);

			result[4] = (byte)(newKeys[1] & 0xff);
			result[5] = (byte)((newKeys[1] >> 8) & 0xff);
			result[6] = (byte)((newKeys[1] >> 16) & 0xff);
			result[7] = (byte)((newKeys[1] >> 24) & 0xff);

			result[8] = (byte)(newKeys[2] & 0xff);
			result[9] = (byte)((newKeys[2] >> 8) & 0xff);
			result[10] = (byte)((newKeys[2] >> 16) & 0xff);
			result[11] = (byte)((newKeys[2] >> 24) & 0xff);
			return result;
		}
		#endregion
	}
}
