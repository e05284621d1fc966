using System;

namespace Melvator.YubiAuth
{
	/// <summary>
	/// The decrypted 16 bytes of an OTP; the fields are read through GetWorkingData.
	/// </summary>
	public class YubiOtpData : IDisposable
	{
		private byte[] plain;

		internal YubiOtpData(byte[] plain)
		{
			this.plain = plain;
		}

		public void GetWorkingData(out UnprotectedYubiToken token)
		{
			token = new UnprotectedYubiToken(plain);
		}

		public void Dispose()
		{
			Array.Clear(plain, 0, plain.Length);
		}
	}
}
