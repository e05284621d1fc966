using System;

namespace Melvator.Security
{
	/// <summary>
	/// AES key material kept masked in memory; <see cref="KeyBytes"/> holds the plain key only
	/// between <see cref="Unprotect"/> and <see cref="Protect"/>. Material that is no AES key size
	/// (a 6-byte public ID, say) is padded with zeros to the next size (16, 24 or 32 bytes).
	/// </summary>
	public class AesKey : IDisposable
	{
		private byte[] key;
		private byte[] mask;
		private bool unprotected;

		public AesKey(byte[] material)
		{
			int size = material.Length <= 16 ? 16 : material.Length <= 24 ? 24 : 32;
			if (material.Length > size)
				throw new ArgumentException("AES key material longer than 32 bytes.");
			key = new byte[size];
			Array.Copy(material, key, material.Length);
			mask = CryptoUtil.GetRandomBytes(size);
			Xor();
		}

		/// <summary>
		/// The key; plain only while unprotected.
		/// </summary>
		public byte[] KeyBytes
		{
			get { return key; }
		}

		public void Protect()
		{
			if (unprotected)
			{
				Xor();
				unprotected = false;
			}
		}

		public void Unprotect()
		{
			if (!unprotected)
			{
				Xor();
				unprotected = true;
			}
		}

		/// <summary>
		/// A plain copy of the key, whatever the state.
		/// </summary>
		internal byte[] CopyKeyBytes()
		{
			byte[] copy = (byte[])key.Clone();
			if (!unprotected)
				for (int i = 0; i < copy.Length; i++)
					copy[i] ^= mask[i];
			return copy;
		}

		private void Xor()
		{
			for (int i = 0; i < key.Length; i++)
				key[i] ^= mask[i];
		}

		public virtual void Dispose()
		{
			Array.Clear(key, 0, key.Length);
			Array.Clear(mask, 0, mask.Length);
		}
	}
}
