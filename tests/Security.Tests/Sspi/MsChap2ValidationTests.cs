/*
 * Checks MS-CHAPv2 validation through the handler against a hash stored for "User" before each
 * test. Validate builds a handler factory and configures it with a registry key whose
 * AllowSingleFactorAuthentication value is the given string. It then sends a request with the
 * fixed challenges and the given NT-Response in hex, so only that setting and the response vary
 * between tests.
 */
using System.Text;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.YubiAuth;
using NUnit.Framework;
using Security.Tests.Handlers;

namespace Security.Tests.Sspi
{
    /// <summary>
    /// MS-CHAPv2 with the vectors of RFC 2759 9.2 (user "User", password "clientPass") and the
    /// server's MPPE send key of RFC 3079 3.5.3.
    /// </summary>
    [TestFixture]
    public class MsChap2ValidationTests
    {
        HandlerContext context;

        [SetUp]
        public void StoreHash()
        {
            context = new HandlerContext();
            // The hash is stored under HandlerContext.DOMAIN, the domain Validate sends, and it is
            // the hash the vectors are built on.
            context.DataStore.CreateHash(new AuthLiteHash() { Username = "User", Domain = HandlerContext.DOMAIN, PasswordHash = "44136dbffcfb998afcdb4bb752de8487" });
        }

        [TearDown]
        public void TearDown()
        {
            context.Dispose();
        }

        AuthLiteMsChap2ValidationResponse Validate(string singleFactor, string ntResponse)
        {
            using (var factory = new MsChap2ValidationMessageHandlerFactory())
            {
                // HandlerConfiguration.For creates a new registry key on every call, so the
                // setting of one test never reaches another.
                factory.Configure(HandlerConfiguration.For("MS-CHAPv2", "AllowSingleFactorAuthentication", singleFactor));
                return context.Send(factory, new AuthLiteMessage()
                {
                    MsChap2ValidationRequestMessage = new AuthLiteMsChap2ValidationRequest()
                    {
                        Username = "User", Domain = HandlerContext.DOMAIN, Otp = "User",
                        AuthenticatorChallenge = Hex.Decode("5B5D7C7D7B3F2F3E3C2C602132262628"),
                        PeerChallenge = Hex.Decode("21402324255E262A28295F2B3A337C7E"),
                        NtResponse = Hex.Decode(ntResponse)
                    }
                }).MsChap2ValidationResponseMessage;
            }
        }

        [Test]
        public void TwoFactorVectorIsAcceptedAgainstTheStoredHash()
        {
            var response = Validate("false", "82309ECD8D708B5EA08FAA3981CD83544233114A3D85D6DF");

            Assert.AreEqual(AuthLiteMsChap2ValidationStatus.Valid, response.Status);
            // Besides Valid, the accepted request returns a 16-byte value from the same vectors
            // that differs from the stored hash.
            Assert.AreEqual(Hex.Decode("416B25E11ADF55B5B394DD4D1ED3309F"), response.PasswordHash);
            // The authenticator response comes back as ASCII bytes of "S=" followed by 40 hex
            // digits, and the MPPE send key matches RFC 3079.
            Assert.AreEqual("S=407A5589115FD0D6209F510FE9C04566932CDA56", Encoding.ASCII.GetString(response.AuthenticatorResponse));
            Assert.AreEqual(Hex.Decode("8B7CDC149B993A1BA118CB153F56DCCB"), response.MppeSendingKey);
        }

        [Test]
        public void WrongResponseIsRefused()
        {
            // This response differs from the accepted NT-Response only in its last byte, DF
            // changed to DE, and the refusal carries no MPPE key.
            var response = Validate("false", "82309ECD8D708B5EA08FAA3981CD83544233114A3D85D6DE");

            Assert.AreEqual(AuthLiteMsChap2ValidationStatus.Invalid, response.Status);
            Assert.IsNull(response.MppeSendingKey);
        }

        [Test]
        public void SingleFactorTakesTheEmptyPassword()
        {
            // The NT-Response of the same challenges for the empty password (NT hash 31d6cfe0...).
            Assert.AreEqual(AuthLiteMsChap2ValidationStatus.Valid, Validate("true", "27d3bf1874e1b27ce9585ca461711ea131290b097ab89651").Status);
        }
    }
}
