using System;

namespace Melvator.YubiAuth
{
	/// <summary>
	/// A decrypted YubiKey OTP whose CRC was checked.
	/// </summary>
	public class YubiToken : IDisposable
	{
		internal YubiToken(byte[] plain)
		{
			OtpData = new YubiOtpData(plain);
		}

		public YubiOtpData OtpData { get; private set; }

		public void Dispose()
		{
			OtpData.Dispose();
		}
	}
}
