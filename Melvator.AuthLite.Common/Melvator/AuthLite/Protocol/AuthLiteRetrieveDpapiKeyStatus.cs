namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Status of a DPAPI key request.
	/// </summary>
	public enum AuthLiteRetrieveDpapiKeyStatus
	{
		Success = 0,
		NotPresent = 1
	}
}
