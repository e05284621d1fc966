/*
 * Exercises the NPS RADIUS handler in PAP one-factor mode. Alice and bob are provisioned with
 * their own ids under one shared AES key. Each request carries a domain-qualified User-Name and,
 * in User-Password, either a generated OTP or a plain password. Request builds the Access-Request
 * message, and AccessRequest configures a fresh factory with PapMode OneFactor and sends the
 * message through the context. One test instead reuses a single handler across two requests to
 * check what the second answer carries.
 */
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers.NpsRadius;
using Melvator.YubiAuth;
using NUnit.Framework;
using Security.Tests.Handlers;

namespace Security.Tests.Sspi
{
    /// <summary>
    /// The NPS extension's PAP Access-Request in one-factor mode: the OTP in User-Password is looked
    /// up and validated through the service's handlers.
    /// </summary>
    [TestFixture]
    public class NpsRadiusTests
    {
        static readonly byte[] ALICE_ID = Hex.Decode("0102030405060708090a0b0c0d0e0f10");
        static readonly byte[] BOB_ID = Hex.Decode("1112131415161718191a1b1c1d1e1f20");
        /// <summary>
        /// Both users share this key, so in these tests the id passed to MakeOtp is the only thing
        /// that separates alice's OTP from bob's.
        /// </summary>
        static readonly byte[] AES_KEY = Hex.Decode("2b3f4c92420bce57e3989dce43c2c7c5");
        static readonly byte[] UID = Hex.Decode("a1a2a3a4a5a6");

        HandlerContext context;

        [SetUp]
        public void SetUp()
        {
            context = new HandlerContext();
            context.Provision(ALICE_ID, AES_KEY, "alice");
            context.Provision(BOB_ID, AES_KEY, "bob");
        }

        [TearDown]
        public void TearDown()
        {
            context.Dispose();
        }

        static AuthLiteMessage Request(string userName, string password)
        {
            // Uses the Authentication extension point and the AccessRequest code; only the two
            // attributes below are set.
            var request = new AuthLiteNpsRadiusMessage() { ExtensionPoint = NpsRadiusExtensionPoint.Authentication, MessageType = NpsRadiusCode.AccessRequest };
            request.RequestRadiusAttributes.SetValue(NpsRadiusAttributeType.UserName, userName);
            request.RequestRadiusAttributes.SetValue(NpsRadiusAttributeType.UserPassword, password);
            return new AuthLiteMessage() { NpsRadiusMessage = request };
        }

        AuthLiteNpsRadiusMessage AccessRequest(string userName, string password)
        {
            using (var factory = new NpsRadiusMessageHandlerFactory())
            {
                factory.Configure(HandlerConfiguration.For("NpsRadius", "PapMode", "OneFactor"));
                return context.Send(factory, Request(userName, password)).NpsRadiusMessage;
            }
        }

        [Test]
        public void OneFactorAcceptsTheUsersOtpAndRejectsAnotherUsersOtp()
        {
            var accepted = AccessRequest(HandlerContext.DOMAIN + "\\alice", HandlerContext.MakeOtp(ALICE_ID, AES_KEY, UID, 1, 0));
            Assert.AreEqual(NpsRadiusCode.AccessAccept, accepted.MessageType);
            // The accepted answer names the user in its UserName attribute, with the same
            // domain-qualified name that was sent.
            Assert.AreEqual(HandlerContext.DOMAIN + "\\alice", accepted.Response.Find(NpsRadiusAttributeType.UserName).TextValue);

            // Bob's OTP sent under alice's name is rejected, even though it is made with the same
            // key and the same other arguments.
            var rejected = AccessRequest(HandlerContext.DOMAIN + "\\alice", HandlerContext.MakeOtp(BOB_ID, AES_KEY, UID, 1, 0));
            Assert.AreEqual(NpsRadiusCode.AccessReject, rejected.MessageType);
        }

        [Test]
        public void OneHandlerNamesNoEarlierUserInALaterAnswer()
        {
            using (var factory = new NpsRadiusMessageHandlerFactory())
            {
                factory.Configure(HandlerConfiguration.For("NpsRadius", "PapMode", "OneFactor"));
                // The handler is created directly so that both requests below pass through the
                // same instance, whereas AccessRequest would build a new one each time.
                using (var handler = factory.CreateNewMessageHandler(context))
                {
                    var accepted = handler.HandleMessage(Request(HandlerContext.DOMAIN + "\\alice", HandlerContext.MakeOtp(ALICE_ID, AES_KEY, UID, 1, 0)), context).NpsRadiusMessage;
                    Assert.AreEqual(NpsRadiusCode.AccessAccept, accepted.MessageType);

                    var later = handler.HandleMessage(Request(HandlerContext.DOMAIN + "\\carol", "password"), context).NpsRadiusMessage;
                    // The plain password for carol gives Unknown, and the answer must hold no
                    // UserName attribute, so alice's name from the first answer does not carry
                    // over.
                    Assert.AreEqual(NpsRadiusCode.Unknown, later.MessageType);
                    Assert.IsNull(later.Response.Find(NpsRadiusAttributeType.UserName));
                }
            }
        }

        [Test]
        public void WithoutOtpOnlyUsersNonAuthLiteUsersDeniesAreRejected()
        {
            // No setting: the default SDDL grants everyone, so the password is left to NPS.
            Assert.AreEqual(NpsRadiusCode.Unknown, AccessRequest(HandlerContext.DOMAIN + "\\carol", "password").MessageType);

            // The settings program denies the AuthLite groups.
            context.Values["NonAuthLiteUsers"] = "D:AI(D;;FR;;;S-1-5-21-1-2-3-1105)";
            // With the SDDL stored under NonAuthLiteUsers in the context's values, the same
            // request for carol is rejected instead of being left as Unknown.
            Assert.AreEqual(NpsRadiusCode.AccessReject, AccessRequest(HandlerContext.DOMAIN + "\\carol", "password").MessageType);
        }
    }
}
