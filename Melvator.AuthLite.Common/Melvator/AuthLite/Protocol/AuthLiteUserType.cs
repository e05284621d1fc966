namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Kind of user an OTP belongs to: PASSWORD (USER) has a stored password hash, OTP (VERIFIED) has none, CACHED came from a cached mapping.
	/// </summary>
	public enum AuthLiteUserType
	{
		PASSWORD = 0,
		USER = PASSWORD,
		NormalUser = PASSWORD,
		OTP = 1,
		VERIFIED = OTP,
		CACHED = 2
	}
}
