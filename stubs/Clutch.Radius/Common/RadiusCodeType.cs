// Stand-in for Clutch.Radius (not served anywhere): the RADIUS packet codes of RFC 2865 §3.
namespace Clutch.Radius.Common
{
	public enum RadiusCodeType : byte
	{
		AccessRequest = 1,
		AccessAccept = 2,
		AccessReject = 3,
		AccessChallenge = 11,
	}
}
