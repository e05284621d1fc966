// Stand-in for Clutch.Radius (not served anywhere): the user a RADIUS request is made for; its callers read no members.
namespace Clutch.Radius
{
	public class RadiusUser
	{
	}
}
