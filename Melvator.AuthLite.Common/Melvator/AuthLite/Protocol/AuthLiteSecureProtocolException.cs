using System;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// A message failed the integrity check of a secure protocol (bad HMAC).
	/// </summary>
	public class AuthLiteSecureProtocolException : AuthLiteProtocolException
	{
		public AuthLiteSecureProtocolException(string message)
			: base(message)
		{ }
	}
}
