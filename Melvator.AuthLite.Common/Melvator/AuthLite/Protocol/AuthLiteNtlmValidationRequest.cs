/*
 * Protobuf request for an NTLM check: user and client names, both challenges, the peer response,
 * two password hash fields and the target info pairs.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Validate an NTLM response against the stored hash.
	/// </summary>
	[ProtoContract]
	public class AuthLiteNtlmValidationRequest
	{
		[ProtoMember(1)]
		public string Username { get; set; }
		[ProtoMember(2)]
		public string Domain { get; set; }
		[ProtoMember(3)]
		public byte[] PeerResponse { get; set; }
		[ProtoMember(4)]
		public byte[] PasswordHash { get; set; }
		[ProtoMember(5)]
		public byte[] ClientPasswordHash { get; set; }
		[ProtoMember(6)]
		public byte[] PeerChallenge { get; set; }
		[ProtoMember(7)]
		public byte[] AuthenticatorChallenge { get; set; }
		[ProtoMember(8)]
		public string ClientUsername { get; set; }
		[ProtoMember(9)]
		public string ClientDomain { get; set; }
		/// <summary>
		/// A repeated field that starts empty, so a request without target info reads back as an
		/// empty list rather than null. Entries keep the order they were added in.
		/// </summary>
		[ProtoMember(10)]
		public List<NtlmTargetInfoPair> TargetInfoPairs { get; set; } = new List<NtlmTargetInfoPair>();
	}
}
