/*
 * Protobuf result of a provisioning.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Result of a provisioning.
	/// </summary>
	[ProtoContract]
	public class AuthLiteProvisionResponse
	{
		/// <summary>
		/// Zero is Success, so an absent status reads back as Success.
		/// </summary>
		[ProtoMember(1)]
		public AuthLiteProvisionStatus Status { get; set; }
		[ProtoMember(2)]
		public byte[] PrivateId { get; set; }
	}
}
