using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// The AES key of a token.
	/// </summary>
	[ProtoContract]
	public class AuthLiteKeyResponse
	{
		[ProtoMember(1)]
		public AuthLiteKeyStatus Status { get; set; }
		[ProtoMember(2)]
		public byte[] AesKey { get; set; }
	}
}
