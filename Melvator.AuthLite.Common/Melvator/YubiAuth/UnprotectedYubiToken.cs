using System;

namespace Melvator.YubiAuth
{
	/// <summary>
	/// The fields of a decrypted YubiKey OTP: uid(6) counter(2) timestamp(3) use(1) random(2)
	/// crc(2).
	/// </summary>
	public class UnprotectedYubiToken : IDisposable
	{
		/// <summary>The private ID, read big-endian.</summary>
		public ulong uniqueId;
		/// <summary>The session counter bytes read big-endian (the key writes them little-endian).</summary>
		public int sessionCounter;
		public int timestamp;
		public int useCounter;

		internal UnprotectedYubiToken(byte[] plain)
		{
			for (int i = 0; i < 6; i++)
				uniqueId = (uniqueId << 8) | plain[i];
			sessionCounter = (plain[6] << 8) | plain[7];
			timestamp = plain[8] | (plain[9] << 8) | (plain[10] << 16);
			useCounter = plain[11];
		}

		public void Dispose()
		{
			uniqueId = 0;
			sessionCounter = timestamp = useCounter = 0;
		}
	}
}
