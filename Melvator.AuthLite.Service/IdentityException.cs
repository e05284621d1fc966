/*
 * An exception carrying a message and a numeric code, which is kept in ExternalException's
 * ErrorCode.
 */
using System.Runtime.InteropServices;

public class IdentityException : ExternalException
	{
	public IdentityException(string message, int errorCode) : base(message, errorCode)
		{
		}
	}
