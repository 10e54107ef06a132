namespace PelleVio
{
	/// <summary>
	/// CRC-32 (the IEEE polynomial of zip and PNG) of a byte array.
	/// </summary>
	public static class CRC
	{
		static readonly uint[] table = MakeTable();

		static uint[] MakeTable()
		{
			uint[] result = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				result[n] = c;
			}
			return result;
		}

		public static uint ComputeCRC(this byte[] data)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data)
				crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
