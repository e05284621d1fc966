namespace Melvator.AuthLite.SSPI
{
	/// <summary>
	/// The AV pair IDs of MS-NLMP 2.2.2.1.
	/// </summary>
	public enum NtlmPairType : ushort
	{
		MsvAvEOL = 0,
		MsvAvNbComputerName = 1,
		MsvAvNbDomainName = 2,
		MsvAvDnsComputerName = 3,
		MsvAvDnsDomainName = 4,
		MsvAvDnsTreeName = 5,
		MsvAvFlags = 6,
		MsvAvTimestamp = 7,
		MsvAvSingleHost = 8,
		MsvAvTargetName = 9,
		MsvAvChannelBindings = 10
	}
}
