/*
 * Protobuf request that stores a user's DPAPI keys under one shared challenge.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Store a user's DPAPI keys.
	/// </summary>
	[ProtoContract]
	public class AuthLiteSetDpapiKeysRequest
	{
		[ProtoMember(1)]
		public string Username { get; set; }
		[ProtoMember(2)]
		public string Domain { get; set; }
		/// <summary>
		/// These are bytes and uint here, while IDataStore.SetDpapiKeysForUser takes the challenge
		/// and the serial and key pairs as strings, so they are converted before reaching the
		/// store.
		/// </summary>
		[ProtoMember(3)]
		public byte[] CommonChallenge { get; set; }
		/// <summary>
		/// Starts as an empty list.
		/// </summary>
		[ProtoMember(4)]
		public List<AuthLiteDpapiKeyPair> SerialNumbersAndKeys { get; set; } = new List<AuthLiteDpapiKeyPair>();
	}
}
