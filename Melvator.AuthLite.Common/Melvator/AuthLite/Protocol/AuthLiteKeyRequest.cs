using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Ask for the AES key of a token.
	/// </summary>
	[ProtoContract]
	public class AuthLiteKeyRequest
	{
		[ProtoMember(1)]
		public byte[] PublicId { get; set; }
		[ProtoMember(2)]
		public string Username { get; set; }
		[ProtoMember(3)]
		public string Domain { get; set; }
	}
}
