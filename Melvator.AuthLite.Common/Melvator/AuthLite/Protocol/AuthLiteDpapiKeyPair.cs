using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// A serial number and its encrypted key.
	/// </summary>
	[ProtoContract]
	public class AuthLiteDpapiKeyPair
	{
		[ProtoMember(1)]
		public uint SerialNumber { get; set; }
		[ProtoMember(2)]
		public byte[] EncryptedKey { get; set; }
	}
}
