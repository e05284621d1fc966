using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Result of a token registration.
	/// </summary>
	[ProtoContract]
	public class AuthLiteProvisionTokenResponse
	{
		[ProtoMember(1)]
		public AuthLiteProvisionStatus Status { get; set; }
	}
}
