using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Ask for a user's stored password hash.
	/// </summary>
	[ProtoContract]
	public class AuthLiteGetHashRequest
	{
		[ProtoMember(1)]
		public string Username { get; set; }
		[ProtoMember(2)]
		public string Domain { get; set; }
	}
}
