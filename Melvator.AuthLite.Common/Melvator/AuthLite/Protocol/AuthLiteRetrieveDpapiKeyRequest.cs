using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Ask whether a user has DPAPI keys, or for the key of a serial number.
	/// </summary>
	[ProtoContract]
	public class AuthLiteRetrieveDpapiKeyRequest
	{
		[ProtoMember(1)]
		public string Username { get; set; }
		[ProtoMember(2)]
		public string Domain { get; set; }
		[ProtoMember(3)]
		public uint SerialNumber { get; set; }
	}
}
