using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// One RADIUS attribute: text or integer.
	/// </summary>
	[ProtoContract]
	public class NpsRadiusAttribute
	{
		[ProtoMember(1)]
		public NpsRadiusAttributeType AttributeType { get; set; }
		[ProtoMember(2)]
		public string TextValue { get; set; }
		[ProtoMember(3)]
		public int IntegerValue { get; set; }
	}
}
