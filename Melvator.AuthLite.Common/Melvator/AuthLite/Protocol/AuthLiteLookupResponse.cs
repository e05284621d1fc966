/*
 * Protobuf answer that names the user an OTP maps to.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Owner of an OTP.
	/// </summary>
	[ProtoContract]
	public class AuthLiteLookupResponse
	{
		/// <summary>
		/// Zero is SUCCESS, and protobuf-net leaves zero values off the wire, so a reader that
		/// finds no status gets success.
		/// </summary>
		[ProtoMember(1)]
		public AuthLiteLookupStatus Status { get; set; }
		[ProtoMember(2)]
		public string Username { get; set; }
		[ProtoMember(3)]
		public string Domain { get; set; }
		[ProtoMember(4)]
		public string FQDNDomain { get; set; }
		[ProtoMember(5)]
		public AuthLiteUserType UserType { get; set; }
	}
}
