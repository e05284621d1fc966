using System;

namespace Melvator.AuthLite.Auth
{
	/// <summary>
	/// No key record exists for a public ID (or OATH user).
	/// </summary>
	public class UnknownPublicIdException : Exception
	{
		public UnknownPublicIdException()
		{ }

		public UnknownPublicIdException(string message)
			: base(message)
		{ }
	}
}
