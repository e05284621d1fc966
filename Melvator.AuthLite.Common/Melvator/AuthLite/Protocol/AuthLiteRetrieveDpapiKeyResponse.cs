/*
 * Protobuf answer holding a user's encrypted DPAPI key, its challenge and its owner.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// A DPAPI key and its owner.
	/// </summary>
	[ProtoContract]
	public class AuthLiteRetrieveDpapiKeyResponse
	{
		/// <summary>
		/// Zero is Success, so an absent status reads back as Success, and NotPresent has to be
		/// sent explicitly.
		/// </summary>
		[ProtoMember(1)]
		public AuthLiteRetrieveDpapiKeyStatus Status { get; set; }
		[ProtoMember(2)]
		public string Username { get; set; }
		[ProtoMember(3)]
		public string Domain { get; set; }
		[ProtoMember(4)]
		public byte[] Challenge { get; set; }
		[ProtoMember(5)]
		public byte[] EncryptedKey { get; set; }
	}
}
