namespace Melvator.AuthLite.Service.MessageHandlers.NpsRadius
{
	/// <summary>
	/// How a PAP Access-Request is judged; the settings program saves the name under
	/// MessageHandlers\NpsRadius\PapMode. OneFactor: the OTP alone, validated here. The others
	/// need the OTP to belong to the user and leave the password to the policy server.
	/// </summary>
	public enum PapMode
	{
		OneFactor,
		TwoFactor,
		TwoFactorChallenge,
		OtpAndPin
	}
}
