namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Status of a lookup.
	/// </summary>
	public enum AuthLiteLookupStatus
	{
		SUCCESS = 0,
		Found = SUCCESS,
		FAIL_UNKNOWN_ERROR = 1,
		FAIL_NO_KEY = 2
	}
}
