/*
 * Protobuf result of an OTP validation: the status, the owning user and domain, the private ID and
 * the user kind.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Result of a validation.
	/// </summary>
	[ProtoContract]
	public class AuthLiteValidationResponse
	{
		/// <summary>
		/// Zero is OK for Status and PASSWORD for UserType, so absent fields read back as those
		/// values.
		/// </summary>
		[ProtoMember(1)]
		public AuthLiteValidationStatus Status { get; set; }
		[ProtoMember(2)]
		public string Username { get; set; }
		[ProtoMember(3)]
		public string Domain { get; set; }
		[ProtoMember(4)]
		public string FQDNDomain { get; set; }
		[ProtoMember(5)]
		public byte[] PrivateId { get; set; }
		[ProtoMember(6)]
		public AuthLiteUserType UserType { get; set; }
	}
}
