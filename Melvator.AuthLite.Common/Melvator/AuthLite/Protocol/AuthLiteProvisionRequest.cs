/*
 * Protobuf request that provisions a token for a user, holding key material, OATH parameters and
 * an OTP.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Provision a token for a user.
	/// </summary>
	[ProtoContract]
	public class AuthLiteProvisionRequest
	{
		/// <summary>
		/// Zero is NotSpecified, and protobuf-net omits zero values, so an absent SubType reads
		/// back as NotSpecified.
		/// </summary>
		[ProtoMember(1)]
		public AuthLiteProvisionSubType SubType { get; set; }
		[ProtoMember(2)]
		public string Username { get; set; }
		[ProtoMember(3)]
		public string Domain { get; set; }
		[ProtoMember(4)]
		public byte[] AesKey { get; set; }
		[ProtoMember(5)]
		public byte[] Otp { get; set; }
		[ProtoMember(6)]
		public byte[] PublicId { get; set; }
		[ProtoMember(7)]
		public byte[] PasswordHash { get; set; }
		[ProtoMember(8)]
		public byte[] AesProtectionKey { get; set; }
		[ProtoMember(9)]
		public byte[] UpdateAesProtectionKey { get; set; }
		[ProtoMember(10)]
		public byte[] ChallengeResponseSecret { get; set; }
		/// <summary>
		/// SerialNumber is unsigned 32-bit here, while AuthLiteProvisionTokenRequest uses long.
		/// </summary>
		[ProtoMember(11)]
		public uint SerialNumber { get; set; }
		[ProtoMember(12)]
		public byte[] OathSecret { get; set; }
		/// <summary>
		/// OathInterval is uint here but ushort in AuthLiteProvisionTokenRequest, and OathDrift is
		/// signed, so it may be negative.
		/// </summary>
		[ProtoMember(13)]
		public uint OathInterval { get; set; }
		[ProtoMember(14)]
		public int OathDrift { get; set; }
		[ProtoMember(15)]
		public string DescriptiveID { get; set; }
	}
}
