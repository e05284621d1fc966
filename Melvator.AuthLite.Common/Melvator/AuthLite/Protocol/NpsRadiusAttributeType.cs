namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// RADIUS attribute types the handler reads or sets.
	/// </summary>
	public enum NpsRadiusAttributeType
	{
		UserName = 1,
		UserPassword = 2,
		ExtensionState = 4127
	}
}
