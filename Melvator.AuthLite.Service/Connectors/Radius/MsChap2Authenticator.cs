/*
 * Judges MS-CHAPv2 Access-Requests for the RADIUS authenticator chain. Authenticate returns None
 * when the Microsoft challenge or response vendor attribute is missing, so a later link may judge
 * the request. Otherwise it validates the OTP typed as the user name and sends the challenge, peer
 * challenge and NT response to the parent connector as a validation message. On a Valid reply it
 * adds MS-CHAP2-Success and both MPPE key attributes to the response packet; a bad OTP or a failed
 * validation returns Stop without Success.
 */
using System;

using log4net;
using Clutch.Radius;
using Clutch.Radius.Common;

using Melvator.Util;
using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Service.Connectors.Radius
{
	/// <summary>
	/// Authenticates MS-CHAPv2 requests (RFC 2548 attributes). The user types an OTP as the user name: it is
	/// validated and names the account whose password the MS-CHAPv2 response is checked against. On success the
	/// reply carries MS-CHAP2-Success and the MPPE keys.
	/// </summary>
	internal class MsChap2Authenticator : Authenticator
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(MsChap2Authenticator));

		private const uint MICROSOFT_VENDOR_ID = 311;
		private const byte MS_CHAP_CHALLENGE = 11;
		private const byte MS_CHAP2_RESPONSE = 25;
		private const byte MS_CHAP2_SUCCESS = 26;
		private const byte MS_MPPE_SEND_KEY = 16;
		private const byte MS_MPPE_RECV_KEY = 17;

		public MsChap2Authenticator(ClutchRadiusConnector parent)
			: base(parent)
		{
		}

		public override AuthenticatorResult Authenticate(RadiusAuthenticationContext context)
		{
			var request = context.RequestPacket;
			var challenge = GetMicrosoftAttribute(request, MS_CHAP_CHALLENGE);
			var chapResponse = GetMicrosoftAttribute(request, MS_CHAP2_RESPONSE);
			if (challenge == null || chapResponse == null)
			{
				log.Debug("Not an MS-CHAPv2 request.");
				return AuthenticatorResult.None;
			}

			string domain;
			string otp;
			// The domain typed before the OTP is not used; the validation request takes its domain
			// and user from the OTP's owner.
			AuthUtil.ParseUsername(RadiusUtil.GetRequiredTextAttribute(request, RadiusAttributeType.UserName), out domain, out otp);

			var owner = ValidateOtp(context, otp);
			if (owner == null)
			{
				log.DebugFormat("The OTP in the user name was not valid: {0}", otp);
				// Stop without Success ends the chain with no accept.
				return AuthenticatorResult.Stop;
			}

			// MS-CHAP2-Response: Ident, Flags, Peer-Challenge (16), Reserved (8), Response (24).
			var peerChallenge = new byte[16];
			var ntResponse = new byte[24];
			// The attribute must hold at least 50 bytes: the peer challenge is bytes 2 to 17,
			// bytes 18 to 25 are skipped, and the NT response is bytes 26 to 49. A shorter value
			// makes BlockCopy throw, which the server logs before dropping the request.
			Buffer.BlockCopy(chapResponse, 2, peerChallenge, 0, 16);
			Buffer.BlockCopy(chapResponse, 26, ntResponse, 0, 24);

			var reply = ParentConnector.FireMessageReceived(new AuthLiteMessage()
			{
				MsChap2ValidationRequestMessage = new AuthLiteMsChap2ValidationRequest()
				{
					Username = owner.Username,
					Domain = owner.Domain,
					Otp = otp,
					AuthenticatorChallenge = challenge,
					PeerChallenge = peerChallenge,
					NtResponse = ntResponse
				}
			});

			// A null reply, or one without a validation response, counts as invalid.
			var validation = reply == null ? null : reply.MsChap2ValidationResponseMessage;
			if (validation == null || validation.Status != AuthLiteMsChap2ValidationStatus.Valid)
			{
				log.DebugFormat("MS-CHAPv2 response of {0}\\{1} was not valid.", owner.Domain, owner.Username);
				return AuthenticatorResult.Stop;
			}

			var response = context.ResponsePacket;
			// The success value is the Ident byte of the MS-CHAP2-Response, then the authenticator
			// response; a 42-byte authenticator response gives 43 bytes.
			var success = new byte[1 + validation.AuthenticatorResponse.Length];
			success[0] = chapResponse[0];
			Buffer.BlockCopy(validation.AuthenticatorResponse, 0, success, 1, validation.AuthenticatorResponse.Length);
			response.Attributes.Add(RadiusAttribute.VendorSpecific(MICROSOFT_VENDOR_ID, MS_CHAP2_SUCCESS, success));

			var sendSalt = RadiusUtil.GetSalt(0);
			response.Attributes.Add(MppeKeyAttribute(MS_MPPE_SEND_KEY, validation.MppeSendingKey, context, sendSalt));
			// RFC 2548 wants the two salts in one packet to differ; the receive key's salt is
			// derived from the send key's salt.
			response.Attributes.Add(MppeKeyAttribute(MS_MPPE_RECV_KEY, validation.MppeReceivingKey, context, RadiusUtil.GetSalt(sendSalt)));

			// Both flags together accept the request and end the chain.
			return AuthenticatorResult.Success | AuthenticatorResult.Stop;
		}

		private static byte[] GetMicrosoftAttribute(RadiusPacketBuffer packet, byte vendorType)
		{
			// Non-vendor attributes have VendorId 0, so only Microsoft Vendor-Specific attributes
			// match; the first match wins.
			var attribute = packet.Attributes.Find(a => a.VendorId == MICROSOFT_VENDOR_ID && a.VendorType == vendorType);
			return attribute == null ? null : attribute.VendorValue;
		}

		/// <summary>
		/// An MS-MPPE-Send/Recv-Key (RFC 2548 2.4.2/2.4.3): the salt, most significant octet first, then the key
		/// hidden with the shared secret, the request authenticator and the salt.
		/// </summary>
		private static RadiusAttribute MppeKeyAttribute(byte vendorType, byte[] key, RadiusAuthenticationContext context, short salt)
		{
			// The key is hidden with the request authenticator, not the response authenticator
			// that serializing computes later.
			var encrypted = RadiusUtil.EncryptMppeKey(key, context.RequestPacket.Authenticator, context.SharedSecret, salt);
			var value = new byte[2 + encrypted.Length];
			// The salt goes in big-endian, so 0x8123 becomes the bytes 0x81 and 0x23.
			value[0] = (byte)(salt >> 8);
			value[1] = (byte)salt;
			Buffer.BlockCopy(encrypted, 0, value, 2, encrypted.Length);
			return RadiusAttribute.VendorSpecific(MICROSOFT_VENDOR_ID, vendorType, value);
		}
	}
}
