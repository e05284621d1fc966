using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Common
{
	/// <summary>
	/// Reads attributes of NPS messages.
	/// </summary>
	public static class RadiusUtil
	{
		/// <summary>
		/// The text of the first attribute of the type, or null if there is none.
		/// </summary>
		public static string GetTextAttribute(NpsRadiusAttributeList attributes, NpsRadiusAttributeType type)
		{
			NpsRadiusAttribute attribute = attributes.Find(type);
			return attribute == null ? null : attribute.TextValue;
		}
	}
}
