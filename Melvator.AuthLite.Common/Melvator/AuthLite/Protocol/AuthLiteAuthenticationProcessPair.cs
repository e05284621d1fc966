/*
 * Protobuf contract for one entry in the logon process list; tags 1 to 3 fix the wire layout, so
 * renumbering them breaks peers.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// One logon process.
	/// </summary>
	[ProtoContract]
	public class AuthLiteAuthenticationProcessPair
	{
		[ProtoMember(1)]
		public string logonProcess { get; set; }
		[ProtoMember(2)]
		public string fileName { get; set; }
		[ProtoMember(3)]
		public string commandLine { get; set; }
	}
}
