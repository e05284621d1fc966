using System;
using System.Security.Cryptography;

namespace Melvator.Oath
{
	/// <summary>
	/// Time-based one-time passwords (RFC 6238 over the HMAC-SHA1 HOTP of RFC 4226).
	/// </summary>
	public class TOTP
	{
		private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private int interval;

		/// <param name="interval">Seconds per time step.</param>
		public TOTP(int interval = 30)
		{
			this.interval = interval;
		}

		/// <summary>
		/// Checks the code against the time steps drift-window .. drift+window around
		/// <paramref name="utcNow"/>, nearest to <paramref name="drift"/> first. The code's length
		/// gives the number of digits.
		/// </summary>
		/// <param name="drift">In: the token's known offset in steps. Out: the offset that matched.</param>
		public bool ValidateTOTP(byte[] secret, DateTime utcNow, string code, int window, ref int drift)
		{
			long step = (long)Math.Floor((utcNow - EPOCH).TotalSeconds / interval);
			using (HMACSHA1 hmac = new HMACSHA1(secret))
			{
				for (int distance = 0; distance <= window; distance++)
				{
					foreach (int offset in new[] { drift - distance, drift + distance })
					{
						if (Hotp(hmac, step + offset, code.Length) == code)
						{
							drift = offset;
							return true;
						}
					}
				}
			}
			return false;
		}

		private static string Hotp(HMACSHA1 hmac, long counter, int digits)
		{
			byte[] message = new byte[8];
			for (int i = 7; i >= 0; i--, counter >>= 8)
				message[i] = (byte)counter;
			byte[] hash = hmac.ComputeHash(message);
			int offset = hash[hash.Length - 1] & 0xf;
			int binary = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
			return (binary % (int)Math.Pow(10, digits)).ToString().PadLeft(digits, '0');
		}
	}
}
