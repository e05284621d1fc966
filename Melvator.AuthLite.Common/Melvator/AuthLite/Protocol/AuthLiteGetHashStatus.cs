namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Status of a hash request.
	/// </summary>
	public enum AuthLiteGetHashStatus
	{
		SUCCESS = 0,
		HASH_NOT_FOUND = 1,
		INVALID_USERNAME_DOMAIN = 2
	}
}
