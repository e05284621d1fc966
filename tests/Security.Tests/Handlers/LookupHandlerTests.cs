/*
 * Checks that a lookup names the owner and domain of an OTP's token, and reports FAIL_NO_KEY for a
 * public id with no stored key. The test provisions one token and stores a password hash for its
 * owner. It then builds OTPs with HandlerContext.MakeOtp and sends them through Lookup.
 */
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.YubiAuth;
using NUnit.Framework;

namespace Security.Tests.Handlers
{
	[TestFixture]
	public class LookupHandlerTests
	{
		private static readonly byte[] PUBLIC_ID = Hex.Decode("1112131415161718191a1b1c1d1e1f20");
		private static readonly byte[] AES_KEY = Hex.Decode("009e604a6e419cd6a010ed980eea3d8a");
		private static readonly byte[] UID = Hex.Decode("b1b2b3b4b5b6");

		[Test]
		public void LookupNamesTheOwnerOfAnOtpAndNoKeyForAnUnknownOne()
		{
			using (HandlerContext context = new HandlerContext())
			{
				context.Provision(PUBLIC_ID, AES_KEY, "alice");
				// The owner has a stored password hash, and the lookup below expects the PASSWORD
				// user type for that owner.
				context.Store.CreateHash(new AuthLiteHash { Username = "alice", Domain = HandlerContext.DOMAIN, PasswordHash = "3125188c8daba47d39b6c5ee641c39e7" });

				AuthLiteLookupResponse found = Lookup(context, HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 5, 0));
				Assert.AreEqual(AuthLiteLookupStatus.SUCCESS, found.Status);
				Assert.AreEqual("alice", found.Username);
				Assert.AreEqual(HandlerContext.DOMAIN, found.Domain);
				Assert.AreEqual(AuthLiteUserType.PASSWORD, found.UserType);

				// Only the public id differs from the OTP above, so the failure comes from the
				// unknown id alone.
				AuthLiteLookupResponse unknown = Lookup(context, HandlerContext.MakeOtp(Hex.Decode("ffffffffffffffffffffffffffffffff"), AES_KEY, UID, 5, 0));
				Assert.AreEqual(AuthLiteLookupStatus.FAIL_NO_KEY, unknown.Status);
				Assert.IsNull(unknown.Username);
			}
		}

		/// <summary>
		/// Scope defaults to NONE. The whole response message is returned, so callers can check its
		/// status and its names.
		/// </summary>
		internal static AuthLiteLookupResponse Lookup(HandlerContext context, string otp, AuthLiteLookupScope scope = AuthLiteLookupScope.NONE)
		{
			return context.Send(new StandardLookupHandlerFactory(), new AuthLiteMessage
			{
				LookupRequestMessage = new AuthLiteLookupRequest { OtpString = otp, Scope = scope }
			}).LookupResponseMessage;
		}
	}
}
