namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Status of an MS-CHAPv2 validation.
	/// </summary>
	public enum AuthLiteMsChap2ValidationStatus
	{
		Valid = 0,
		Invalid = 1
	}
}
