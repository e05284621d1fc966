/*
 * Protobuf request to validate one OTP, sent as bytes or text, together with its source and replay
 * strategy.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Validate a one-time password.
	/// </summary>
	[ProtoContract]
	public class AuthLiteValidationRequest
	{
		/// <summary>
		/// Zero is NOT_SPECIFIED, so an absent strategy reads back as NOT_SPECIFIED.
		/// </summary>
		[ProtoMember(1)]
		public AuthLiteValidationStrategy Strategy { get; set; }
		[ProtoMember(2)]
		public byte[] Otp { get; set; }
		[ProtoMember(3)]
		public string OtpString { get; set; }
		[ProtoMember(4)]
		public string Source { get; set; }
		/// <summary>
		/// Raw address bytes, the same form that IDataStore.RetrieveComputers takes.
		/// </summary>
		[ProtoMember(5)]
		public byte[] SourceIP { get; set; }
		[ProtoMember(6)]
		public byte[] AesProtectionKey { get; set; }
	}
}
