using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Find the owner of an OTP.
	/// </summary>
	[ProtoContract]
	public class AuthLiteLookupRequest
	{
		[ProtoMember(1)]
		public string OtpString { get; set; }
		[ProtoMember(2)]
		public AuthLiteLookupScope Scope { get; set; }
	}
}
