using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Record that a public ID hash belongs to a user.
	/// </summary>
	[ProtoContract]
	public class AuthLiteCacheKeyMappingRequest
	{
		[ProtoMember(1)]
		public string PublicIdHashString { get; set; }
		[ProtoMember(2)]
		public string OtpString { get; set; }
		[ProtoMember(3)]
		public string Domain { get; set; }
		[ProtoMember(4)]
		public string Username { get; set; }
	}
}
