/*
 * Protobuf request that registers a hardware or OATH token for a user. The tags follow the
 * alphabetical order of the property names.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Register a token (hardware key or OATH) for a user.
	/// </summary>
	[ProtoContract]
	public class AuthLiteProvisionTokenRequest
	{
		[ProtoMember(1)]
		public byte[] AesKey { get; set; }
		/// <summary>
		/// Zero values, which protobuf-net leaves off the wire, give the defaults: NONE bootstrap,
		/// New provision type, SHA1 algorithm and YubiKey token.
		/// </summary>
		[ProtoMember(2)]
		public AuthLiteBootstrapOperation BootstrapOperation { get; set; }
		[ProtoMember(3)]
		public byte[] ChallengeResponseSecret { get; set; }
		[ProtoMember(4)]
		public string DescriptiveID { get; set; }
		[ProtoMember(5)]
		public string Domain { get; set; }
		[ProtoMember(6)]
		public int OathDrift { get; set; }
		/// <summary>
		/// As a ushort, the interval is capped at 65535.
		/// </summary>
		[ProtoMember(7)]
		public ushort OathInterval { get; set; }
		[ProtoMember(8)]
		public byte[] OathSecret { get; set; }
		[ProtoMember(9)]
		public AuthLiteProvisionTokenType ProvisionType { get; set; }
		[ProtoMember(10)]
		public byte[] PublicId { get; set; }
		/// <summary>
		/// A long, unlike the uint SerialNumber of AuthLiteProvisionRequest, so values above
		/// uint.MaxValue do not fit there.
		/// </summary>
		[ProtoMember(11)]
		public long SerialNumber { get; set; }
		[ProtoMember(12)]
		public AuthLiteTokenAlgorithm TokenAlgorithm { get; set; }
		[ProtoMember(13)]
		public AuthLiteTokenType TokenType { get; set; }
		/// <summary>
		/// A new field takes tag 15 or higher, not its alphabetical place, because moving existing
		/// tags breaks peers.
		/// </summary>
		[ProtoMember(14)]
		public string Username { get; set; }
	}
}
