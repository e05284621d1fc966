using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Error reply of the service.
	/// </summary>
	[ProtoContract]
	public class AuthLiteErrorMessage
	{
		[ProtoMember(1)]
		public long Code { get; set; }
		[ProtoMember(2)]
		public string Message { get; set; }
	}
}
