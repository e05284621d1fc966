using System.Text;

namespace Melvator.YubiAuth
{
	/// <summary>
	/// ModHex, the hex alphabet a YubiKey types: "cbdefghijklnrtuv" for 0-f.
	/// </summary>
	public static class ModHex
	{
		private const string ALPHABET = "cbdefghijklnrtuv";

		/// <summary>
		/// The same keys as <see cref="ALPHABET"/> when the host uses a Dvorak layout.
		/// </summary>
		private const string RECOVERY_ALPHABET = "jxe.uidchtnbpygk";

		public static string Encode(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
				sb.Append(ALPHABET[b >> 4]).Append(ALPHABET[b & 0xf]);
			return sb.ToString();
		}

		public static byte[] Decode(string text)
		{
			return Decode(text, false);
		}

		/// <param name="recovery">The text was typed on a Dvorak layout (<see cref="ModHexClass.RECOVERY"/>).</param>
		/// <exception cref="YubiDecodeException">The text is not ModHex.</exception>
		public static byte[] Decode(string text, bool recovery)
		{
			string alphabet = recovery ? RECOVERY_ALPHABET : ALPHABET;
			text = text.ToLowerInvariant();
			if (text.Length % 2 != 0)
				throw new YubiDecodeException("ModHex string has an odd length.");
			byte[] data = new byte[text.Length / 2];
			for (int i = 0; i < text.Length; i++)
			{
				int n = alphabet.IndexOf(text[i]);
				if (n < 0)
					throw new YubiDecodeException("Not a ModHex character: " + text[i]);
				data[i / 2] |= (byte)(i % 2 == 0 ? n << 4 : n);
			}
			return data;
		}

		public static ModHexClass Classify(string text)
		{
			if (IsIn(text, ALPHABET))
				return ModHexClass.c_ModHex;
			if (IsIn(text, RECOVERY_ALPHABET))
				return ModHexClass.RECOVERY;
			return ModHexClass.CLEAR;
		}

		private static bool IsIn(string text, string alphabet)
		{
			foreach (char c in text.ToLowerInvariant())
				if (alphabet.IndexOf(c) < 0)
					return false;
			return text.Length > 0;
		}
	}
}
