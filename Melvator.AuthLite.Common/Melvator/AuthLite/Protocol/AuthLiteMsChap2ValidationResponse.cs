/*
 * Protobuf result of an MS-CHAPv2 check, carrying the material the caller needs to finish the
 * exchange.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Result of an MS-CHAPv2 validation.
	/// </summary>
	[ProtoContract]
	public class AuthLiteMsChap2ValidationResponse
	{
		/// <summary>
		/// Zero is Valid, so a response without a status field reads back as Valid.
		/// </summary>
		[ProtoMember(1)]
		public AuthLiteMsChap2ValidationStatus Status { get; set; }
		[ProtoMember(2)]
		public byte[] PasswordHash { get; set; }
		[ProtoMember(3)]
		public byte[] AuthenticatorResponse { get; set; }
		/// <summary>
		/// The MPPE keys, one for each direction.
		/// </summary>
		[ProtoMember(4)]
		public byte[] MppeSendingKey { get; set; }
		[ProtoMember(5)]
		public byte[] MppeReceivingKey { get; set; }
	}
}
