namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Status of a hash validation.
	/// </summary>
	public enum AuthLiteHashValidationStatus
	{
		Success = 0,
		InvalidAccount = 1
	}
}
