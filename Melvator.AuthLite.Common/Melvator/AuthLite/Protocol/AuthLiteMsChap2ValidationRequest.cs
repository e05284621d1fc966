/*
 * Protobuf request that carries one MS-CHAPv2 exchange plus an OTP for the named user.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Validate an MS-CHAPv2 response.
	/// </summary>
	[ProtoContract]
	public class AuthLiteMsChap2ValidationRequest
	{
		[ProtoMember(1)]
		public string Username { get; set; }
		[ProtoMember(2)]
		public string Domain { get; set; }
		[ProtoMember(3)]
		public string Otp { get; set; }
		/// <summary>
		/// MS-CHAPv2 uses 16-byte authenticator and peer challenges and a 24-byte NtResponse.
		/// </summary>
		[ProtoMember(4)]
		public byte[] AuthenticatorChallenge { get; set; }
		[ProtoMember(5)]
		public byte[] PeerChallenge { get; set; }
		[ProtoMember(6)]
		public byte[] NtResponse { get; set; }
	}
}
