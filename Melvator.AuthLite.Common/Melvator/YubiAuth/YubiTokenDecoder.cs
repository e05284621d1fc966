using System.Security.Cryptography;
using Melvator.Security;

namespace Melvator.YubiAuth
{
	/// <summary>
	/// Splits YubiKey OTPs into public ID and ciphertext, and decrypts the ciphertext with the
	/// key's AES-128 key.
	/// </summary>
	public class YubiTokenDecoder
	{
		private const int CIPHER_BYTES = 16;
		private const int CRC_RESIDUE = 0xf0b8;

		private AesKey key;

		public YubiTokenDecoder(AesKey key)
		{
			this.key = key;
		}

		/// <summary>
		/// Decrypts one OTP block and checks its CRC.
		/// </summary>
		/// <param name="idHash">The public ID hash, named in errors.</param>
		/// <exception cref="YubiDecodeException">Wrong length or CRC (a wrong key gives a wrong CRC).</exception>
		public YubiToken Decode(string idHash, ModHexClass hexClass, byte[] cipher)
		{
			if (cipher == null || cipher.Length != CIPHER_BYTES)
				throw new YubiDecodeException("OTP of key " + idHash + " does not hold 16 encrypted bytes.");
			byte[] plain;
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform decryptor = aes.CreateDecryptor(key.CopyKeyBytes(), null))
					plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
			}
			if (Crc16(plain) != CRC_RESIDUE)
				throw new YubiDecodeException("CRC check failed for OTP of key " + idHash + ".");
			return new YubiToken(plain);
		}

		/// <summary>
		/// CRC-16 (ISO 13239): over a whole token it leaves 0xf0b8.
		/// </summary>
		private static int Crc16(byte[] data)
		{
			int crc = 0xffff;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int i = 0; i < 8; i++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
			}
			return crc;
		}

		/// <summary>
		/// The last 16 bytes are the ciphertext, the bytes before them the public ID.
		/// </summary>
		public static void SplitYubiString(byte[] otp, out byte[] publicId, out byte[] cipher)
		{
			if (otp.Length < CIPHER_BYTES)
				throw new YubiDecodeException("OTP too short.");
			publicId = new byte[otp.Length - CIPHER_BYTES];
			cipher = new byte[CIPHER_BYTES];
			System.Array.Copy(otp, 0, publicId, 0, publicId.Length);
			System.Array.Copy(otp, publicId.Length, cipher, 0, CIPHER_BYTES);
		}

		/// <summary>
		/// The last 32 characters are the ciphertext, the characters before them the public ID.
		/// </summary>
		public static void SplitYubiString(string otp, out string publicId, out string cipher)
		{
			if (otp.Length < 2 * CIPHER_BYTES)
				throw new YubiDecodeException("OTP too short.");
			publicId = otp.Substring(0, otp.Length - 2 * CIPHER_BYTES);
			cipher = otp.Substring(otp.Length - 2 * CIPHER_BYTES);
		}

		/// <summary>
		/// Public IDs are compared in lower case; hex and ModHex characters keep their meaning.
		/// </summary>
		public static string NormalizePublicId(string publicId, ModHexClass hexClass)
		{
			return publicId.ToLowerInvariant();
		}
	}
}
