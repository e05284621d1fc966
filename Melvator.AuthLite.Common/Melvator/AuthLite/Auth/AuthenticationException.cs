using System;

namespace Melvator.AuthLite.Auth
{
	/// <summary>
	/// The requester is not who the stored record names.
	/// </summary>
	public class AuthenticationException : Exception
	{
		public AuthenticationException(string message)
			: base(message)
		{ }
	}
}
