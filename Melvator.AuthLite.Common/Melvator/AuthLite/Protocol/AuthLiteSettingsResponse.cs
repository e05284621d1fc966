using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// The data store's settings as sent to member machines.
	/// </summary>
	[ProtoContract]
	public class AuthLiteSettingsResponse
	{
		[ProtoMember(1)]
		public List<AuthLiteSettingPair> SettingPairs { get; set; } = new List<AuthLiteSettingPair>();
	}
}
