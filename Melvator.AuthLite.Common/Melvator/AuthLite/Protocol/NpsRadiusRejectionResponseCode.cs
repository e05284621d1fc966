namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Reason sent with a rejection.
	/// </summary>
	public enum NpsRadiusRejectionResponseCode
	{
		AuthenticationPhaseFailure = 1
	}
}
