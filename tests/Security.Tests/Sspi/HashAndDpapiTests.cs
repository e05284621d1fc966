using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using NUnit.Framework;

namespace Security.Tests.Sspi
{
    [TestFixture]
    public class HashAndDpapiTests
    {
        SspiContext context = new SspiContext();

        AuthLiteGetHashResponse GetHash(string username)
        {
            using (var factory = new GetHashMessageHandlerFactory())
            {
                var message = new AuthLiteMessage() { GetHashRequestMessage = new AuthLiteGetHashRequest() { Username = username, Domain = "CORP" } };
                return factory.CreateNewMessageHandler(context).HandleMessage(message, context).GetHashResponseMessage;
            }
        }

        [Test]
        public void GetHashReturnsTheStoredHashAndReportsAMissingOne()
        {
            context.DataStore.CreateHash(new AuthLiteHash() { Username = "hashuser", Domain = "CORP", PasswordHash = "a4f49c406510bdcab6824ee7c30fd852" });

            var found = GetHash("hashuser");
            Assert.AreEqual(AuthLiteGetHashStatus.SUCCESS, found.Status);
            Assert.AreEqual(SspiContext.Bytes("a4f49c406510bdcab6824ee7c30fd852"), found.Hash);

            Assert.AreEqual(AuthLiteGetHashStatus.HASH_NOT_FOUND, GetHash("nohashuser").Status);
        }

        [Test]
        public void DpapiKeysSetAreRetrieved()
        {
            var set = new AuthLiteSetDpapiKeysRequest() { Username = "dpapiuser", Domain = "CORP", CommonChallenge = new byte[] { 1, 2, 3, 4 } };
            set.SerialNumbersAndKeys.Add(new AuthLiteDpapiKeyPair() { SerialNumber = 4711, EncryptedKey = new byte[] { 9, 8, 7 } });
            new SetDpapiKeysMessageHandlerFactory().CreateNewMessageHandler(context)
                .HandleMessage(new AuthLiteMessage() { SetDpapiKeysRequestMessage = set }, context);

            var bySerial = Retrieve(new AuthLiteRetrieveDpapiKeyRequest() { SerialNumber = 4711 });
            Assert.AreEqual(AuthLiteRetrieveDpapiKeyStatus.Success, bySerial.Status);
            Assert.AreEqual("dpapiuser", bySerial.Username);
            Assert.AreEqual(new byte[] { 1, 2, 3, 4 }, bySerial.Challenge);
            Assert.AreEqual(new byte[] { 9, 8, 7 }, bySerial.EncryptedKey);

            Assert.AreEqual(AuthLiteRetrieveDpapiKeyStatus.Success, Retrieve(new AuthLiteRetrieveDpapiKeyRequest() { Username = "dpapiuser", Domain = "CORP" }).Status);
            Assert.AreEqual(AuthLiteRetrieveDpapiKeyStatus.NotPresent, Retrieve(new AuthLiteRetrieveDpapiKeyRequest() { SerialNumber = 4712 }).Status);
        }

        AuthLiteRetrieveDpapiKeyResponse Retrieve(AuthLiteRetrieveDpapiKeyRequest request)
        {
            return new RetrieveDpapiKeyMessageHandlerFactory().CreateNewMessageHandler(context)
                .HandleMessage(new AuthLiteMessage() { RetrieveDpapiKeyRequestMessage = request }, context).RetrieveDpapiKeyResponseMessage;
        }
    }
}
