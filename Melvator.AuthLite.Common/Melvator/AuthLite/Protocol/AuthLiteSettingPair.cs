/*
 * Protobuf form of one data store setting, matching AuthLiteSetting's name and value; entries
 * travel in AuthLiteSettingsResponse.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// One setting.
	/// </summary>
	[ProtoContract]
	public class AuthLiteSettingPair
	{
		[ProtoMember(1)]
		public string SettingName { get; set; }
		[ProtoMember(2)]
		public string SettingValue { get; set; }
	}
}
