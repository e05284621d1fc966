namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Status of a validation; the two spellings of one status share a value.
	/// </summary>
	public enum AuthLiteValidationStatus
	{
		OK = 0,
		Valid = OK,
		AUTH_FAILED = 1,
		REPLAY_DETECTED = 2,
		INVALID_OTP = 3,
		Unknown = 4
	}
}
