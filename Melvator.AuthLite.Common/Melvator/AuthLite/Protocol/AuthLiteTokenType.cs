namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Kind of token.
	/// </summary>
	public enum AuthLiteTokenType
	{
		YubiKey = 0,
		OATH_TOKEN = 1,
		ET_STRICT_OATH_TOKEN = 2,
		LOCAL_OATH_TOKEN = 3
	}
}
