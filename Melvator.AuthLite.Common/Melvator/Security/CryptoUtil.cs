using System;
using System.IO;
using System.Security.Cryptography;
using Melvator.YubiAuth;

namespace Melvator.Security
{
	/// <summary>
	/// Wrapping of stored AES keys (IV(16) followed by AES-CBC with PKCS7 padding), hashes and
	/// random bytes.
	/// </summary>
	public static class CryptoUtil
	{
		private const int IV_LENGTH = 16;

		public static byte[] GetRandomBytes(int count)
		{
			byte[] data = new byte[count];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(data);
			return data;
		}

		/// <summary>
		/// Wraps <paramref name="plain"/> with the key under a random IV.
		/// </summary>
		public static byte[] EncryptAes(byte[] plain, AesKey key)
		{
			byte[] iv = GetRandomBytes(IV_LENGTH);
			using (Aes aes = Aes.Create())
			using (ICryptoTransform encryptor = aes.CreateEncryptor(key.CopyKeyBytes(), iv))
			{
				byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
				byte[] blob = new byte[iv.Length + cipher.Length];
				Array.Copy(iv, blob, iv.Length);
				Array.Copy(cipher, 0, blob, iv.Length, cipher.Length);
				return blob;
			}
		}

		/// <summary>
		/// Unwraps a blob made by <see cref="EncryptAes"/>: the first <paramref name="ivLength"/>
		/// bytes are the IV.
		/// </summary>
		/// <exception cref="CryptographicException">Wrong key or damaged blob.</exception>
		public static AesKey DecryptAes(byte[] blob, int ivLength, AesKey key)
		{
			byte[] iv = new byte[ivLength];
			Array.Copy(blob, iv, ivLength);
			using (Aes aes = Aes.Create())
			using (ICryptoTransform decryptor = aes.CreateDecryptor(key.CopyKeyBytes(), iv))
			{
				byte[] plain = decryptor.TransformFinalBlock(blob, ivLength, blob.Length - ivLength);
				return new ProtectedAesKey(plain, true);
			}
		}

		/// <summary>
		/// Hex MD5 of the data, as <see cref="Hex.Encode"/> writes it.
		/// </summary>
		public static string ComputeMd5HashString(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
				return Hex.Encode(md5.ComputeHash(data));
		}
	}
}
