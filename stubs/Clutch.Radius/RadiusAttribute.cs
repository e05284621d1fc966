// Stand-in for Clutch.Radius (not served anywhere): one RADIUS attribute (RFC 2865 §5: type, length, value),
// with the Vendor-Specific layout of RFC 2865 §5.26 (vendor id, vendor type, vendor length, value).
using System;
using System.Text;
using Clutch.Radius.Common;

namespace Clutch.Radius
{
	public class RadiusAttribute
	{
		public const int MaxValueLength = 253;

		readonly byte typeField;
		readonly byte[] value;

		public RadiusAttribute(byte typeField, byte[] value)
		{
			if (value == null || value.Length > MaxValueLength)
				throw new ArgumentException("An attribute value holds 0 to 253 bytes.", nameof(value));
			this.typeField = typeField;
			this.value = value;
		}

		public RadiusAttribute(RadiusAttributeType type, byte[] value)
			: this((byte)type, value)
		{ }

		public RadiusAttribute(RadiusAttributeType type, string text)
			: this((byte)type, Encoding.UTF8.GetBytes(text))
		{ }

		/// <summary>
		/// A Vendor-Specific attribute carrying one vendor attribute.
		/// </summary>
		public static RadiusAttribute VendorSpecific(uint vendorId, byte vendorType, byte[] vendorValue)
		{
			var data = new byte[6 + vendorValue.Length];
			data[0] = (byte)(vendorId >> 24);
			data[1] = (byte)(vendorId >> 16);
			data[2] = (byte)(vendorId >> 8);
			data[3] = (byte)vendorId;
			data[4] = vendorType;
			data[5] = (byte)(2 + vendorValue.Length);
			Buffer.BlockCopy(vendorValue, 0, data, 6, vendorValue.Length);
			return new RadiusAttribute(RadiusAttributeType.VendorSpecific, data);
		}

		/// <summary>
		/// The known type, or null for a type this library has no name for.
		/// </summary>
		public RadiusAttributeType? AttributeType
		{
			get { return Enum.IsDefined(typeof(RadiusAttributeType), typeField) ? (RadiusAttributeType)typeField : (RadiusAttributeType?)null; }
		}

		public byte TypeField
		{
			get { return typeField; }
		}

		public byte LengthField
		{
			get { return (byte)(2 + value.Length); }
		}

		public byte[] StringValue
		{
			get { return value; }
		}

		public string TextValue
		{
			get { return Encoding.UTF8.GetString(value); }
		}

		/// <summary>
		/// The value as a 32-bit big-endian integer; 0 when it is not 4 bytes long.
		/// </summary>
		public int IntegerValue
		{
			get { return value.Length == 4 ? value[0] << 24 | value[1] << 16 | value[2] << 8 | value[3] : 0; }
		}

		bool IsVendorSpecific
		{
			get { return typeField == (byte)RadiusAttributeType.VendorSpecific && value.Length >= 6 && value[5] >= 2 && value[5] <= value.Length - 4; }
		}

		/// <summary>
		/// The vendor id of a Vendor-Specific attribute, else 0.
		/// </summary>
		public uint VendorId
		{
			get { return IsVendorSpecific ? (uint)(value[0] << 24 | value[1] << 16 | value[2] << 8 | value[3]) : 0; }
		}

		/// <summary>
		/// The vendor type of a Vendor-Specific attribute, else 0.
		/// </summary>
		public byte VendorType
		{
			get { return IsVendorSpecific ? value[4] : (byte)0; }
		}

		/// <summary>
		/// The value of the vendor attribute of a Vendor-Specific attribute, else null.
		/// </summary>
		public byte[] VendorValue
		{
			get
			{
				if (!IsVendorSpecific)
					return null;
				var vendorValue = new byte[value[5] - 2];
				Buffer.BlockCopy(value, 6, vendorValue, 0, vendorValue.Length);
				return vendorValue;
			}
		}
	}
}
