using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// A user's stored password hash.
	/// </summary>
	[ProtoContract]
	public class AuthLiteGetHashResponse
	{
		[ProtoMember(1)]
		public AuthLiteGetHashStatus Status { get; set; }
		[ProtoMember(2)]
		public byte[] Hash { get; set; }
	}
}
