/*
 * Protobuf answer to the configuration program. Each part pairs with a request part, and
 * ErrorMessage carries a code and text instead of a result.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Answer to an AuthLiteInfrastructureRequest.
	/// </summary>
	[ProtoContract]
	public class AuthLiteInfrastructureResponse
	{
		[ProtoMember(1)]
		public AuthLiteProvisionTokenResponse ProvisionTokenResponse { get; set; }
		[ProtoMember(2)]
		public AuthLiteErrorMessage ErrorMessage { get; set; }
		[ProtoMember(3)]
		public AuthLiteGetActiveAuthenticationProcessesResponse GetActiveAuthenticationProcessesResponse { get; set; }
	}
}
