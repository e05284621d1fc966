/*
 * Checks how the provisioning handler sets up tokens, resets keys, stores password hashes and
 * enrolls OATH tokens, then reads the results back from the store or by validating OTPs. Provision
 * sends one request through the context with a fresh standard provisioning factory and returns
 * only its status. Tests that validate afterwards keep one validation factory for the whole test,
 * and their using block disposes it. Stored keys are read back under the MD5 hash string of the
 * public id, as computed by CryptoUtil.
 */
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.Security;
using Melvator.YubiAuth;
using NUnit.Framework;

namespace Security.Tests.Handlers
{
	[TestFixture]
	public class ProvisioningHandlerTests
	{
		private static readonly byte[] PUBLIC_ID = Hex.Decode("2122232425262728292a2b2c2d2e2f30");
		private static readonly byte[] AES_KEY = Hex.Decode("40e2720bc6d720fbbdcaf718e93431c8");
		private static readonly byte[] UID = Hex.Decode("c1c2c3c4c5c6");

		private static AuthLiteProvisionStatus Provision(HandlerContext context, AuthLiteProvisionRequest request)
		{
			return context.Send(new StandardProvisioningMessageHandlerFactory(), new AuthLiteMessage { ProvisionRequestMessage = request })
				.ProvisionResponseMessage.Status;
		}

		[Test]
		public void NewTokenIsSetUpAndASecondOwnerIsRefused()
		{
			using (HandlerContext context = new HandlerContext())
			{
				Assert.AreEqual(AuthLiteProvisionStatus.Success, context.Provision(PUBLIC_ID, AES_KEY, "alice"));

				AuthLiteKey stored = context.Store.RetrieveAuthLiteKey(CryptoUtil.ComputeMd5HashString(PUBLIC_ID), AuthLiteKey.Fields.All);
				Assert.AreEqual("alice", stored.Username);
				Assert.AreEqual(HandlerContext.DOMAIN, stored.Domain);
				// A token provisioned without an OTP starts at counter zero, so any first OTP
				// counts as newer.
				Assert.AreEqual(0, stored.OtpCounter);

				// The same public id with another key and another user, and no OTP, is refused
				// outright.
				Assert.AreEqual(AuthLiteProvisionStatus.AuthenticationFailed, Provision(context, new AuthLiteProvisionRequest
				{
					PublicId = PUBLIC_ID, AesKey = Hex.Decode("507a205e86e04bfbd09c013a9c555439"), Username = "mallory", Domain = HandlerContext.DOMAIN
				}));
				// Reading the key again shows that the refused request left the stored owner
				// unchanged.
				Assert.AreEqual("alice", context.Store.RetrieveAuthLiteKey(CryptoUtil.ComputeMd5HashString(PUBLIC_ID), AuthLiteKey.Fields.All).Username);
			}
		}

		[Test]
		public void OwnerResetsTheAesKeyExceptOnADomainController()
		{
			using (HandlerContext context = new HandlerContext())
			using (StandardValidationHandlerFactory validation = new StandardValidationHandlerFactory())
			{
				context.Provision(PUBLIC_ID, AES_KEY, "alice");
				byte[] newKey = Hex.Decode("507a205e86e04bfbd09c013a9c555439");
				AuthLiteMessage reset = new AuthLiteMessage
				{
					ProvisionRequestMessage = new AuthLiteProvisionRequest { PublicId = PUBLIC_ID, AesKey = newKey, Username = "alice", Domain = HandlerContext.DOMAIN }
				};

				// The same reset message goes first to the domain controller factory, which
				// refuses it, and then to the standard factory, which accepts it.
				Assert.AreEqual(AuthLiteProvisionStatus.AuthenticationFailed,
					context.Send(new DomainControllerProvisioningHandlerFactory(), reset).ProvisionResponseMessage.Status);
				Assert.AreEqual(AuthLiteProvisionStatus.Success, Provision(context, reset.ProvisionRequestMessage));
				// An OTP made with the new key passes, which proves the reset replaced the stored
				// AES key.
				Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(context, validation, HandlerContext.MakeOtp(PUBLIC_ID, newKey, UID, 1, 0)));
			}
		}

		[Test]
		public void ExistingTokenIsInitializedFromItsOtpWithoutAProtectionKey()
		{
			using (HandlerContext context = new HandlerContext())
			using (StandardValidationHandlerFactory validation = new StandardValidationHandlerFactory())
			{
				// This OTP is session 7, use 3. It is built once and reused for both provisioning
				// requests and for the replay check below.
				string seed = HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 7, 3);
				Assert.AreEqual(AuthLiteProvisionStatus.Success, Provision(context, new AuthLiteProvisionRequest
				{
					PublicId = PUBLIC_ID, AesKey = AES_KEY, Otp = ModHex.Decode(seed), Username = "alice", Domain = HandlerContext.DOMAIN
				}));
				// With an OTP in the request, a second owner gets KeyAlreadyAssociated, not the
				// AuthenticationFailed of the first test, which sent no OTP.
				Assert.AreEqual(AuthLiteProvisionStatus.KeyAlreadyAssociated, Provision(context, new AuthLiteProvisionRequest
				{
					PublicId = PUBLIC_ID, AesKey = AES_KEY, Otp = ModHex.Decode(seed), Username = "mallory", Domain = HandlerContext.DOMAIN
				}));

				// The counter is seeded from the OTP: that one is used up, the next one passes.
				Assert.AreEqual(AuthLiteValidationStatus.REPLAY_DETECTED, Validate(context, validation, seed));
				// Session 7, use 4 is one step past the seed OTP.
				Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(context, validation, HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 7, 4)));
			}
		}

		[Test]
		public void PasswordHashUpdateForAnUnknownKeyFails()
		{
			using (HandlerContext context = new HandlerContext())
			{
				// No key is stored for this public id, so the hash update is refused even though
				// the request carries an OTP and a 16-byte hash.
				Assert.AreEqual(AuthLiteProvisionStatus.AuthenticationFailed, Provision(context, new AuthLiteProvisionRequest
				{
					PublicId = PUBLIC_ID, Otp = new byte[] { 1 }, PasswordHash = new byte[16], Username = "alice", Domain = HandlerContext.DOMAIN
				}));
			}
		}

		[Test]
		public void PasswordHashUpdateStoresTheFirstHashOfAUser()
		{
			using (HandlerContext context = new HandlerContext())
			{
				context.Provision(PUBLIC_ID, AES_KEY, "alice");
				byte[] hash = Hex.Decode("a4f49c406510bdcab6824ee7c30fd852");
				// The OTP is session 1, use 0, made from the provisioned key, so it is newer than
				// the stored zero counter.
				Assert.AreEqual(AuthLiteProvisionStatus.Success, Provision(context, new AuthLiteProvisionRequest
				{
					PublicId = PUBLIC_ID, Otp = ModHex.Decode(HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 1, 0)), PasswordHash = hash, Username = "alice", Domain = HandlerContext.DOMAIN
				}));
				// The store keeps the hash as a hex string, so the bytes are encoded before
				// comparing.
				Assert.AreEqual(Hex.Encode(hash), context.Store.RetrieveHash("alice", HandlerContext.DOMAIN).PasswordHash);
			}
		}

		[Test]
		public void AssociationWithoutItsOtpLeavesTheKeyFree()
		{
			using (HandlerContext context = new HandlerContext())
			{
				// A key without an owner, as the key manager imports one.
				Assert.AreEqual(AuthLiteProvisionStatus.Success, Provision(context, new AuthLiteProvisionRequest { PublicId = PUBLIC_ID, AesKey = AES_KEY }));
				AuthLiteProvisionRequest associate = new AuthLiteProvisionRequest
				{
					SubType = AuthLiteProvisionSubType.AssociateExistingKeyV2, PublicId = PUBLIC_ID, PasswordHash = new byte[16], Username = "alice", Domain = HandlerContext.DOMAIN
				};

				// Without an OTP, the association request throws ArgumentException instead of
				// returning a status, and the key stays unowned.
				Assert.Throws<System.ArgumentException>(() => Provision(context, associate));
				// The same request object then succeeds once it carries an OTP made with the
				// imported key.
				associate.Otp = ModHex.Decode(HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 1, 0));
				Assert.AreEqual(AuthLiteProvisionStatus.Success, Provision(context, associate));
			}
		}

		[Test]
		public void NewOathTokenKeepsItsSecretAndValidatesItsCodes()
		{
			using (HandlerContext context = new HandlerContext())
			using (StandardValidationHandlerFactory validation = new StandardValidationHandlerFactory())
			{
				// The code length is set in the context's values, not in the request.
				context.Values["OathOTPLength"] = "6";
				byte[] secret = Hex.Decode("3132333435363738393031323334353637383930");
				// Only the OATH fields of this request matter to the check below: secret, interval
				// and descriptive name.
				Assert.AreEqual(AuthLiteProvisionStatus.Success, Provision(context, new AuthLiteProvisionRequest
				{
					PublicId = PUBLIC_ID, AesKey = new byte[16], Username = "carol", Domain = HandlerContext.DOMAIN,
					OathSecret = secret, OathInterval = 30, DescriptiveID = "carol online"
				}));

				// An OATH code is sent as the user name with the code appended, without a public
				// id in front.
				Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(context, validation, "carol" + HandlerContext.MakeTotp(secret, 0)));
			}
		}

		/// <summary>
		/// The caller passes in the validation factory, so all the calls of one test go to the same
		/// factory.
		/// </summary>
		private static AuthLiteValidationStatus Validate(HandlerContext context, StandardValidationHandlerFactory factory, string otp)
		{
			return context.Send(factory, new AuthLiteMessage
			{
				ValidationRequestMessage = new AuthLiteValidationRequest { OtpString = otp }
			}).ValidationResponseMessage.Status;
		}
	}
}
