using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// A target info pair the NTLMv2 response must carry.
	/// </summary>
	[ProtoContract]
	public class NtlmTargetInfoPair
	{
		[ProtoMember(1)]
		public int PairType { get; set; }
		[ProtoMember(2)]
		public string PairValue { get; set; }
	}
}
