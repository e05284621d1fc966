using System;

namespace Melvator.YubiAuth
{
	/// <summary>
	/// A YubiKey OTP could not be decoded: bad characters, bad length or a wrong CRC.
	/// </summary>
	public class YubiDecodeException : Exception
	{
		public YubiDecodeException(string message)
			: base(message)
		{ }
	}
}
