namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Kind of token registration.
	/// </summary>
	public enum AuthLiteProvisionTokenType
	{
		New = 0,
		NEW = New
	}
}
