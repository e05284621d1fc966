using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// List the processes registered as logon processes.
	/// </summary>
	[ProtoContract]
	public class AuthLiteGetActiveAuthenticationProcessesRequest
	{
	}
}
