// Stand-in for Clutch.Radius (not served anywhere): the RADIUS attribute types of RFC 2865 §5 in use here.
namespace Clutch.Radius.Common
{
	public enum RadiusAttributeType : byte
	{
		UserName = 1,
		UserPassword = 2,
		VendorSpecific = 26,
		ProxyState = 33,
	}
}
