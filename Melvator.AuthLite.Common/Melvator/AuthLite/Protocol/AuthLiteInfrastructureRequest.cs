using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Request of the configuration program to the local authentication package.
	/// </summary>
	[ProtoContract]
	public class AuthLiteInfrastructureRequest
	{
		[ProtoMember(1)]
		public string Domain { get; set; }
		[ProtoMember(2)]
		public AuthLiteProvisionTokenRequest ProvisionTokenRequest { get; set; }
		[ProtoMember(3)]
		public AuthLiteGetActiveAuthenticationProcessesRequest GetActiveAuthenticationProcessRequest { get; set; }
	}
}
