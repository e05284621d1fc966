using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// A RADIUS request from the NPS extension, and the answer to it.
	/// </summary>
	[ProtoContract]
	public class AuthLiteNpsRadiusMessage
	{
		[ProtoMember(1)]
		public NpsRadiusExtensionPoint ExtensionPoint { get; set; }
		[ProtoMember(2)]
		public NpsRadiusCode MessageType { get; set; }
		[ProtoMember(3)]
		public NpsRadiusAttributeList RequestRadiusAttributes { get; set; }
		[ProtoMember(4)]
		public NpsRadiusAttributeList Response { get; set; }

		public AuthLiteNpsRadiusMessage()
		{
			RequestRadiusAttributes = new NpsRadiusAttributeList();
			Response = new NpsRadiusAttributeList();
		}

		/// <summary>
		/// Starts an answer to a request: same extension point, type and request attributes.
		/// </summary>
		public AuthLiteNpsRadiusMessage(AuthLiteNpsRadiusMessage copy)
			: this()
		{
			ExtensionPoint = copy.ExtensionPoint;
			MessageType = copy.MessageType;
			RequestRadiusAttributes.Attributes.AddRange(copy.RequestRadiusAttributes.Attributes);
		}

		public void ClearAllAttributes()
		{
			RequestRadiusAttributes.Attributes.Clear();
			Response.Attributes.Clear();
		}
	}
}
