using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Result of an NTLM validation.
	/// </summary>
	[ProtoContract]
	public class AuthLiteNtlmValidationResponse
	{
		[ProtoMember(1)]
		public AuthLiteHashValidationStatus Status { get; set; }
		[ProtoMember(2)]
		public byte[] UserSessionKey { get; set; }
	}
}
