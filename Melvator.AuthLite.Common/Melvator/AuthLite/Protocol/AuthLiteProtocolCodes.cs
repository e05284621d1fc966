namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Error codes of AuthLiteErrorMessage.
	/// </summary>
	public enum AuthLiteProtocolCodes
	{
		NO_ERROR = 0,
		UNKNOWN_ERROR = 1,
		PARSE_ERROR = 2
	}
}
