/*
 * Drives the get-hash and DPAPI key handlers through a fresh HandlerContext per test. The data
 * store is seeded either directly or by first sending a set request. GetHash and Retrieve each
 * wrap one request in an AuthLiteMessage, pass it to context.Send with a new factory, and unwrap
 * the matching response field, so the tests only deal with the typed replies.
 */
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.YubiAuth;
using NUnit.Framework;
using Security.Tests.Handlers;

namespace Security.Tests.Sspi
{
    [TestFixture]
    public class HashAndDpapiTests
    {
        /// <summary>
        /// Rebuilt before and disposed after each test, so hashes and keys stored by one test are
        /// never seen by the next.
        /// </summary>
        HandlerContext context;

        [SetUp]
        public void SetUp()
        {
            context = new HandlerContext();
        }

        [TearDown]
        public void TearDown()
        {
            context.Dispose();
        }

        AuthLiteGetHashResponse GetHash(string username)
        {
            using (var factory = new GetHashMessageHandlerFactory())
            {
                return context.Send(factory, new AuthLiteMessage()
                {
                    GetHashRequestMessage = new AuthLiteGetHashRequest() { Username = username, Domain = HandlerContext.DOMAIN }
                }).GetHashResponseMessage;
            }
        }

        [Test]
        public void GetHashReturnsTheStoredHashAndReportsAMissingOne()
        {
            // The hash is stored as a hex string, and the answer carries it as bytes, hence the
            // comparison with Hex.Decode of the same text.
            context.DataStore.CreateHash(new AuthLiteHash() { Username = "alice", Domain = HandlerContext.DOMAIN, PasswordHash = "a46ecfd7d3e5be03630ec990b6f5164d" });

            var found = GetHash("alice");
            Assert.AreEqual(AuthLiteGetHashStatus.SUCCESS, found.Status);
            Assert.AreEqual(Hex.Decode("a46ecfd7d3e5be03630ec990b6f5164d"), found.Hash);

            // There are two distinct failures: a user with no record gives
            // INVALID_USERNAME_DOMAIN, while carol below has a record whose hash is empty and
            // gives HASH_NOT_FOUND.
            Assert.AreEqual(AuthLiteGetHashStatus.INVALID_USERNAME_DOMAIN, GetHash("bob").Status);

            context.DataStore.CreateHash(new AuthLiteHash() { Username = "carol", Domain = HandlerContext.DOMAIN, PasswordHash = "" });
            Assert.AreEqual(AuthLiteGetHashStatus.HASH_NOT_FOUND, GetHash("carol").Status);
        }

        [Test]
        public void DpapiKeysSetAreRetrieved()
        {
            var set = new AuthLiteSetDpapiKeysRequest() { Username = "alice", Domain = HandlerContext.DOMAIN, CommonChallenge = new byte[] { 1, 2, 3, 4 } };
            set.SerialNumbersAndKeys.Add(new AuthLiteDpapiKeyPair() { SerialNumber = 4711, EncryptedKey = new byte[] { 9, 8, 7 } });
            // The set response is not checked; only the retrievals below show that the pair was
            // stored.
            context.Send(new SetDpapiKeysMessageHandlerFactory(), new AuthLiteMessage() { SetDpapiKeysRequestMessage = set });

            // Looking up serial 4711 alone returns the owner, the request's common challenge and
            // that serial's encrypted key.
            var bySerial = Retrieve(new AuthLiteRetrieveDpapiKeyRequest() { SerialNumber = 4711 });
            Assert.AreEqual(AuthLiteRetrieveDpapiKeyStatus.Success, bySerial.Status);
            Assert.AreEqual("alice", bySerial.Username);
            Assert.AreEqual(new byte[] { 1, 2, 3, 4 }, bySerial.Challenge);
            Assert.AreEqual(new byte[] { 9, 8, 7 }, bySerial.EncryptedKey);

            // The same record is also found by username and domain without a serial, while serial
            // 4712, which was never set, gives NotPresent.
            Assert.AreEqual(AuthLiteRetrieveDpapiKeyStatus.Success, Retrieve(new AuthLiteRetrieveDpapiKeyRequest() { Username = "alice", Domain = HandlerContext.DOMAIN }).Status);
            Assert.AreEqual(AuthLiteRetrieveDpapiKeyStatus.NotPresent, Retrieve(new AuthLiteRetrieveDpapiKeyRequest() { SerialNumber = 4712 }).Status);
        }

        AuthLiteRetrieveDpapiKeyResponse Retrieve(AuthLiteRetrieveDpapiKeyRequest request)
        {
            return context.Send(new RetrieveDpapiKeyMessageHandlerFactory(), new AuthLiteMessage() { RetrieveDpapiKeyRequestMessage = request })
                .RetrieveDpapiKeyResponseMessage;
        }
    }
}
