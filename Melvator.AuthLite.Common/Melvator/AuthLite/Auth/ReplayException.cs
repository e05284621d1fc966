using System;

namespace Melvator.AuthLite.Auth
{
	/// <summary>
	/// A one-time password was used again outside any replay window.
	/// </summary>
	public class ReplayException : Exception
	{
		public ReplayException()
			: base("OTP replay detected.")
		{ }
	}
}
