/*
 * Protobuf envelope for every exchange with the service. Each property holds one optional nested
 * message under a fixed tag. Unset parts stay off the wire and read back as null, and the receiver
 * picks a handler by which request part is set. Request and response kinds sit on adjacent tags.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// The message exchanged with the service: one request or response part is set, or ErrorMessage.
	/// </summary>
	[ProtoContract]
	public class AuthLiteMessage
	{
		/// <summary>
		/// The tags are the wire contract: renumbering or reusing one breaks exchange with peers
		/// built on these numbers, so new parts take tag 21 onward.
		/// </summary>
		[ProtoMember(1)]
		public AuthLiteErrorMessage ErrorMessage { get; set; }
		[ProtoMember(2)]
		public AuthLiteValidationRequest ValidationRequestMessage { get; set; }
		[ProtoMember(3)]
		public AuthLiteValidationResponse ValidationResponseMessage { get; set; }
		[ProtoMember(4)]
		public AuthLiteLookupRequest LookupRequestMessage { get; set; }
		[ProtoMember(5)]
		public AuthLiteLookupResponse LookupResponseMessage { get; set; }
		[ProtoMember(6)]
		public AuthLiteProvisionRequest ProvisionRequestMessage { get; set; }
		[ProtoMember(7)]
		public AuthLiteProvisionResponse ProvisionResponseMessage { get; set; }
		[ProtoMember(8)]
		public AuthLiteKeyRequest KeyRequestMessage { get; set; }
		[ProtoMember(9)]
		public AuthLiteKeyResponse KeyResponseMessage { get; set; }
		[ProtoMember(10)]
		public AuthLiteNtlmValidationRequest NtlmValidationRequestMessage { get; set; }
		[ProtoMember(11)]
		public AuthLiteNtlmValidationResponse NtlmValidationResponsMessage { get; set; }
		[ProtoMember(12)]
		public AuthLiteMsChap2ValidationRequest MsChap2ValidationRequestMessage { get; set; }
		[ProtoMember(13)]
		public AuthLiteMsChap2ValidationResponse MsChap2ValidationResponseMessage { get; set; }
		/// <summary>
		/// One type carries both the RADIUS request and its answer, so this part has no separate
		/// response tag.
		/// </summary>
		[ProtoMember(14)]
		public AuthLiteNpsRadiusMessage NpsRadiusMessage { get; set; }
		/// <summary>
		/// No response part pairs with this request, and none pairs with SetDpapiKeysRequestMessage
		/// either.
		/// </summary>
		[ProtoMember(15)]
		public AuthLiteCacheKeyMappingRequest CacheKeyMappingRequestMessage { get; set; }
		[ProtoMember(16)]
		public AuthLiteGetHashRequest GetHashRequestMessage { get; set; }
		[ProtoMember(17)]
		public AuthLiteGetHashResponse GetHashResponseMessage { get; set; }
		[ProtoMember(18)]
		public AuthLiteRetrieveDpapiKeyRequest RetrieveDpapiKeyRequestMessage { get; set; }
		[ProtoMember(19)]
		public AuthLiteRetrieveDpapiKeyResponse RetrieveDpapiKeyResponseMessage { get; set; }
		[ProtoMember(20)]
		public AuthLiteSetDpapiKeysRequest SetDpapiKeysRequestMessage { get; set; }
	}
}
