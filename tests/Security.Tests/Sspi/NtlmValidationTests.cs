using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using NUnit.Framework;

namespace Security.Tests.Sspi
{
    /// <summary>
    /// The NTLM check against the stored hash with the vectors of MS-NLMP 4.2 (user "User",
    /// domain "Domain", password "Password").
    /// </summary>
    [TestFixture]
    public class NtlmValidationTests
    {
        const string SERVER_CHALLENGE = "0123456789abcdef";
        const string CLIENT_CHALLENGE = "aaaaaaaaaaaaaaaa";

        // 4.2.4: NTProofStr, then the client challenge structure with time 0 and the AV pairs
        // NbDomainName "Domain" and NbComputerName "Server".
        const string NTLMV2_RESPONSE = "68cd0ab851e51c96aabc927bebef6a1c"
            + "0101000000000000" + "0000000000000000" + CLIENT_CHALLENGE + "00000000"
            + "02000c0044006f006d00610069006e00" + "01000c005300650072007600650072000000000000000000";

        SspiContext context;

        [SetUp]
        public void StoreHash()
        {
            context = new SspiContext();
            context.DataStore.CreateHash(new AuthLiteHash() { Username = "User", Domain = "Domain", PasswordHash = "a4f49c406510bdcab6824ee7c30fd852" });
        }

        AuthLiteNtlmValidationResponse Validate(string window, string peerResponse, string peerChallenge)
        {
            var factory = new NtlmValidationMessageHandlerFactory();
            factory.Configure(SspiContext.HandlerConfiguration("Ntlm", "ValidTimestampWindow", window));
            var request = new AuthLiteNtlmValidationRequest()
            {
                Username = "User", Domain = "Domain", ClientUsername = "User", ClientDomain = "Domain",
                AuthenticatorChallenge = SspiContext.Bytes(SERVER_CHALLENGE),
                PeerChallenge = peerChallenge == null ? null : SspiContext.Bytes(peerChallenge),
                PeerResponse = SspiContext.Bytes(peerResponse)
            };
            request.TargetInfoPairs.Add(new NtlmTargetInfoPair() { PairType = 2, PairValue = "DOMAIN" });
            var message = new AuthLiteMessage() { NtlmValidationRequestMessage = request };
            return factory.CreateNewMessageHandler(context).HandleMessage(message, context).NtlmValidationResponsMessage;
        }

        [Test]
        public void NtlmV2VectorIsAcceptedWithinTheWindow()
        {
            // The vector's timestamp is 1601; a window of 700 years takes it in.
            var response = Validate("22075000000000", NTLMV2_RESPONSE, null);

            Assert.AreEqual(AuthLiteHashValidationStatus.Success, response.Status);
            Assert.AreEqual(SspiContext.Bytes("8de40ccadbc14a82f15cb0ad0de95ca3"), response.UserSessionKey);
        }

        [Test]
        public void NtlmV2IsRefusedOutsideTheWindowOrWithAnotherProof()
        {
            Assert.AreEqual(AuthLiteHashValidationStatus.InvalidAccount, Validate("86400000", NTLMV2_RESPONSE, null).Status);
            Assert.AreEqual(AuthLiteHashValidationStatus.InvalidAccount, Validate("22075000000000", "00" + NTLMV2_RESPONSE.Substring(2), null).Status);
        }

        [TestCase("67c43011f30298a2ad35ece64f16331c44bdbed927841f94", null, TestName = "NtlmV1VectorIsAccepted")]
        [TestCase("7537f803ae367128ca458204bde7caf81e97ed2683267232", CLIENT_CHALLENGE, TestName = "NtlmV1WithExtendedSessionSecurityVectorIsAccepted")]
        public void NtlmV1(string peerResponse, string clientChallenge)
        {
            var response = Validate("86400000", peerResponse, clientChallenge);

            Assert.AreEqual(AuthLiteHashValidationStatus.Success, response.Status);
            Assert.AreEqual(SspiContext.Bytes("d87262b0cde4b1cb7499becccdf10784"), response.UserSessionKey);
        }
    }
}
