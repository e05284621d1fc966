namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Where a lookup searches.
	/// </summary>
	public enum AuthLiteLookupScope
	{
		NONE = 0,
		REGISTRY = 1,
		CACHED = 2,
		REGISTRY_AND_CACHED = 3,
		Authentication = REGISTRY_AND_CACHED
	}
}
