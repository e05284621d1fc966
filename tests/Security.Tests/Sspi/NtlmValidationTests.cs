/*
 * Runs the NTLM validation handler against a hash stored for User in Domain, using NTLMv2, NTLMv1
 * and NTLMv1-with-extended-session-security responses. Validate configures a new factory with a
 * ValidTimestampWindow setting and builds one request with the fixed server challenge, an optional
 * client challenge and one target-info pair. It returns the typed response, and the tests vary
 * only the window and the response bytes.
 */
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.YubiAuth;
using NUnit.Framework;
using Security.Tests.Handlers;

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

        // The vector's timestamp is 1601; a window of 700 years takes it in.
        const string WIDE_WINDOW = "22075000000000";
        /// <summary>
        /// Both windows are in milliseconds: 86400 seconds times 1000 is one day, and 700 years of
        /// 365 days comes to about 22075 billion.
        /// </summary>
        const string ONE_DAY = "86400000";

        HandlerContext context;

        [SetUp]
        public void StoreHash()
        {
            context = new HandlerContext();
            // The hash is stored under Domain rather than HandlerContext.DOMAIN, to match the
            // domain in the vectors and in each request.
            context.DataStore.CreateHash(new AuthLiteHash() { Username = "User", Domain = "Domain", PasswordHash = "a46ecfd7d3e5be03630ec990b6f5164d" });
        }

        [TearDown]
        public void TearDown()
        {
            context.Dispose();
        }

        AuthLiteNtlmValidationResponse Validate(string window, string peerResponse, string peerChallenge)
        {
            var factory = new NtlmValidationMessageHandlerFactory();
            factory.Configure(HandlerConfiguration.For("Ntlm", "ValidTimestampWindow", window));
            // A null peer challenge stays null, and the version-1 cases use this to choose between
            // plain NTLMv1 and extended session security.
            var request = new AuthLiteNtlmValidationRequest()
            {
                Username = "User", Domain = "Domain", ClientUsername = "User", ClientDomain = "Domain",
                AuthenticatorChallenge = Hex.Decode(SERVER_CHALLENGE),
                PeerChallenge = peerChallenge == null ? null : Hex.Decode(peerChallenge),
                PeerResponse = Hex.Decode(peerResponse)
            };
            // One target-info pair, type 2 with the value DOMAIN, goes with every request,
            // including the version-1 ones.
            request.TargetInfoPairs.Add(new NtlmTargetInfoPair() { PairType = 2, PairValue = "DOMAIN" });
            return context.Send(factory, new AuthLiteMessage() { NtlmValidationRequestMessage = request }).NtlmValidationResponsMessage;
        }

        [Test]
        public void NtlmV2VectorIsAcceptedWithinTheWindow()
        {
            var response = Validate(WIDE_WINDOW, NTLMV2_RESPONSE, null);

            Assert.AreEqual(AuthLiteHashValidationStatus.Success, response.Status);
            Assert.AreEqual(Hex.Decode("8de40ccadbc14a82f15cb0ad0de95ca3"), response.UserSessionKey);
        }

        [Test]
        public void NtlmV2IsRefusedOutsideTheWindowOrWithAnotherProof()
        {
            // A one-day window refuses the vector's timestamp of 0, and changing the first byte of
            // NTProofStr to 00 is refused as well; both come back as InvalidAccount.
            Assert.AreEqual(AuthLiteHashValidationStatus.InvalidAccount, Validate(ONE_DAY, NTLMV2_RESPONSE, null).Status);
            Assert.AreEqual(AuthLiteHashValidationStatus.InvalidAccount, Validate(WIDE_WINDOW, "00" + NTLMV2_RESPONSE.Substring(2), null).Status);
        }

        [TestCase("67c43011f30298a2ad35ece64f16331c44bdbed927841f94", null, TestName = "NtlmV1VectorIsAccepted")]
        [TestCase("7537f803ae367128ca458204bde7caf81e97ed2683267232", CLIENT_CHALLENGE, TestName = "NtlmV1WithExtendedSessionSecurityVectorIsAccepted")]
        public void NtlmV1(string peerResponse, string clientChallenge)
        {
            // The vectors pass here even with the one-day window, and both variants give the same
            // user session key.
            var response = Validate(ONE_DAY, peerResponse, clientChallenge);

            Assert.AreEqual(AuthLiteHashValidationStatus.Success, response.Status);
            Assert.AreEqual(Hex.Decode("d87262b0cde4b1cb7499becccdf10784"), response.UserSessionKey);
        }
    }
}
