/*
 * Keeps a message's attributes in one protobuf list member. Find returns the first attribute of a
 * type, or null when none matches.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// RADIUS attributes of an NPS message.
	/// </summary>
	[ProtoContract]
	public class NpsRadiusAttributeList
	{
		[ProtoMember(1)]
		public List<NpsRadiusAttribute> Attributes { get; set; }

		public NpsRadiusAttributeList()
		{
			Attributes = new List<NpsRadiusAttribute>();
		}

		public NpsRadiusAttribute Find(NpsRadiusAttributeType type)
		{
			return Attributes.Find(a => a.AttributeType == type);
		}

		public void SetValue(NpsRadiusAttributeType type, int value)
		{
			// Every attribute of the type is removed first, so exactly one is left after the add.
			// An int set also replaces an earlier text set of the same type.
			Attributes.RemoveAll(a => a.AttributeType == type);
			Attributes.Add(new NpsRadiusAttribute { AttributeType = type, IntegerValue = value });
		}

		public void SetValue(NpsRadiusAttributeType type, string value)
		{
			Attributes.RemoveAll(a => a.AttributeType == type);
			Attributes.Add(new NpsRadiusAttribute { AttributeType = type, TextValue = value });
		}
	}
}
