/*
 * Hashes a byte array to 32 bits with MurmurHash2. The seed is first combined with the length.
 * Four-byte little-endian blocks are then mixed in, followed by up to three tail bytes, and a
 * final avalanche spreads the bits.
 */
namespace TerraNova.Hash
	{
	/// <summary>
	/// MurmurHash2, 32 bits.
	/// </summary>
	public static class Murmur2
		{
		public static uint GetHash (byte[] ba, uint uiSeed)
			{
			const uint m = 0x5bd1e995;
			const int r = 24;
			int iLen = ba.Length, i = 0;
			uint h = uiSeed ^ (uint) iLen;

			for (; iLen - i >= 4; i += 4)
				{
				uint k = (uint) (ba[i] | ba[i + 1] << 8 | ba[i + 2] << 16 | ba[i + 3] << 24);
				k *= m;
				k ^= k >> r;
				k *= m;
				h = h * m ^ k;
				}

			switch (iLen - i)
				{
				case 3: h ^= (uint) ba[i + 2] << 16; goto case 2;
				case 2: h ^= (uint) ba[i + 1] << 8; goto case 1;
				case 1: h ^= ba[i]; h *= m; break;
				}

			h ^= h >> 13;
			h *= m;
			h ^= h >> 15;
			return h;
			}
		}
	}
