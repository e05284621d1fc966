namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Where NPS called the extension.
	/// </summary>
	public enum NpsRadiusExtensionPoint
	{
		Authentication = 0,
		Authorization = 1
	}
}
