using System;
using System.Collections.Generic;
using System.Text;

namespace Melvator.Oath
{
	/// <summary>
	/// Base32 of RFC 4648 (the alphabet of otpauth secrets), written without padding.
	/// </summary>
	public static class Base32Encoding
	{
		private const string ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

		public static string ToString(byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			int buffer = 0, bits = 0;
			foreach (byte b in data)
			{
				buffer = (buffer << 8) | b;
				bits += 8;
				while (bits >= 5)
				{
					sb.Append(ALPHABET[(buffer >> (bits - 5)) & 31]);
					bits -= 5;
				}
			}
			if (bits > 0)
				sb.Append(ALPHABET[(buffer << (5 - bits)) & 31]);
			return sb.ToString();
		}

		/// <summary>
		/// Decodes base32 text; case, spaces and padding are ignored.
		/// </summary>
		/// <exception cref="FormatException">A character is not base32.</exception>
		public static byte[] ToBytes(string text)
		{
			List<byte> data = new List<byte>();
			int buffer = 0, bits = 0;
			foreach (char c in text.ToUpperInvariant())
			{
				if (c == '=' || c == ' ')
					continue;
				int value = ALPHABET.IndexOf(c);
				if (value < 0)
					throw new FormatException("Not a base32 character: " + c);
				buffer = (buffer << 5) | value;
				bits += 5;
				if (bits >= 8)
				{
					data.Add((byte)(buffer >> (bits - 8)));
					bits -= 8;
				}
			}
			return data.ToArray();
		}
	}
}
