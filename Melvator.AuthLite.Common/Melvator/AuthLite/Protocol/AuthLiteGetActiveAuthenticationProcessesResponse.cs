/*
 * Protobuf reply that lists the registered logon processes as a repeated field of process entries.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// The registered logon processes.
	/// </summary>
	[ProtoContract]
	public class AuthLiteGetActiveAuthenticationProcessesResponse
	{
		/// <summary>
		/// Starts empty, so a reply without entries reads back as an empty list rather than null.
		/// </summary>
		[ProtoMember(1)]
		public List<AuthLiteAuthenticationProcessPair> AuthenticationProcessPairs { get; set; } = new List<AuthLiteAuthenticationProcessPair>();
	}
}
