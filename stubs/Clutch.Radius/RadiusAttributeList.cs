// Stand-in for Clutch.Radius (not served anywhere): the attribute list of a packet.
using System.Collections.Generic;
using Clutch.Radius.Common;

namespace Clutch.Radius
{
	public class RadiusAttributeList : List<RadiusAttribute>
	{
		/// <summary>
		/// The first attribute of the given type, or null.
		/// </summary>
		public RadiusAttribute Find(RadiusAttributeType type)
		{
			return Find(a => a.AttributeType == type);
		}
	}
}
