/*
 * Converts byte arrays to lower-case hexadecimal text and back. Decode accepts either case,
 * returns null for null, and throws FormatException for odd lengths or non-hex characters.
 */
using System;
using System.Text;

namespace Melvator.YubiAuth
{
	/// <summary>
	/// Hexadecimal text of bytes, lower case.
	/// </summary>
	public static class Hex
	{
		public static string Encode(byte[] data)
		{
			if (data == null)
				return null;
			StringBuilder sb = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		/// <exception cref="FormatException">The text is not hexadecimal.</exception>
		public static byte[] Decode(string text)
		{
			if (text == null)
				return null;
			if (text.Length % 2 != 0)
				throw new FormatException("Hex string has an odd length.");
			byte[] data = new byte[text.Length / 2];
			for (int i = 0; i < data.Length; i++)
				data[i] = (byte)((Nibble(text[2 * i]) << 4) | Nibble(text[2 * i + 1]));
			return data;
		}

		private static int Nibble(char c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			throw new FormatException("Not a hex digit: " + c);
		}
	}
}
