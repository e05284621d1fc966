namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Status of a key request.
	/// </summary>
	public enum AuthLiteKeyStatus
	{
		SUCCESS = 0,
		FAIL_BAD_OTP = 1,
		FAIL_BAD_CREDENTIALS = 2
	}
}
