namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// OATH hash algorithm.
	/// </summary>
	public enum AuthLiteTokenAlgorithm
	{
		SHA1 = 0,
		SHA256 = 1
	}
}
