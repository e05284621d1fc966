using System;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// A message could not be read.
	/// </summary>
	public class AuthLiteProtocolException : Exception
	{
		public AuthLiteProtocolException(string message)
			: base(message)
		{ }

		public AuthLiteProtocolException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
