/*
 * Checks that a token's AES key is handed out only to the user it was provisioned for. RequestKey
 * sends one key request through the HandlerContext with a fresh handler factory and returns just
 * the key response. The test provisions a token first, as every assertion depends on that stored
 * owner.
 */
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.YubiAuth;
using NUnit.Framework;

namespace Security.Tests.Handlers
{
	[TestFixture]
	public class KeyRequestHandlerTests
	{
		private static readonly byte[] PUBLIC_ID = Hex.Decode("3132333435363738393a3b3c3d3e3f40");
		private static readonly byte[] AES_KEY = Hex.Decode("6002ab094d4bb494f7276b0dc384c5f5");

		private static AuthLiteKeyResponse RequestKey(HandlerContext context, byte[] publicId, string username)
		{
			return context.Send(new KeyRequestMessageHandlerFactory(), new AuthLiteMessage
			{
				KeyRequestMessage = new AuthLiteKeyRequest { PublicId = publicId, Username = username, Domain = HandlerContext.DOMAIN.ToLower() }
			}).KeyResponseMessage;
		}

		[Test]
		public void KeyIsReturnedOnlyToItsOwner()
		{
			using (HandlerContext context = new HandlerContext())
			{
				context.Provision(PUBLIC_ID, AES_KEY, "alice");

				// Both this name and the domain that RequestKey sends differ in case from the
				// provisioned ones, so the owner match ignores case.
				AuthLiteKeyResponse owner = RequestKey(context, PUBLIC_ID, "Alice");
				Assert.AreEqual(AuthLiteKeyStatus.SUCCESS, owner.Status);
				CollectionAssert.AreEqual(AES_KEY, owner.AesKey);

				AuthLiteKeyResponse other = RequestKey(context, PUBLIC_ID, "mallory");
				Assert.AreEqual(AuthLiteKeyStatus.FAIL_BAD_CREDENTIALS, other.Status);
				Assert.IsNull(other.AesKey);

				Assert.AreEqual(AuthLiteKeyStatus.FAIL_BAD_OTP, RequestKey(context, Hex.Decode("ffffffffffffffffffffffffffffffff"), "alice").Status);
			}
		}
	}
}
