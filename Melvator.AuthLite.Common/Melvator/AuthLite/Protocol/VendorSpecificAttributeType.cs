namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Names a vendor-specific RADIUS attribute (RFC 2865 type 26) by vendor ID and vendor type.
	/// </summary>
	public class VendorSpecificAttributeType
	{
		public VendorSpecificAttributeType(int vendorId, byte vendorType, string name)
		{
			VendorId = vendorId;
			VendorType = vendorType;
			Name = name;
		}

		public int VendorId { get; private set; }
		public byte VendorType { get; private set; }
		public string Name { get; private set; }
	}
}
