/*
 * Tests that a cache key mapping request makes a YubiKey OTP findable by lookups whose scope
 * includes cached mappings, where the owner is reported as a CACHED user, and that an OTP shorter
 * than the public ID is handled without throwing.
 */
using Melvator.Util;
using Melvator.AuthLite.Protocol;
using Melvator.YubiAuth;
using NUnit.Framework;
using Security.Tests.Handlers;

namespace Melvator.AuthLite.Service.MessageHandlers.Tests
{
    [TestFixture]
    class CacheKeyMappingHandlerTests
    {
        [Test]
        public void MappingIsStoredAndFoundByLookup()
        {
            byte[] publicId = Hex.Decode("4142434445464748494a4b4c4d4e4f50");
            byte[] aesKey = Hex.Decode("7049aa2ccf44b7827ad7c649a1ec27e2");
            string otp = HandlerContext.MakeOtp(publicId, aesKey, Hex.Decode("d1d2d3d4d5d6"), 1, 0);
            using (HandlerContext context = new HandlerContext())
            {
                // Before any mapping is stored, the lookup fails with FAIL_NO_KEY, so the later
                // success can only come from the mapping.
                Assert.AreEqual(AuthLiteLookupStatus.FAIL_NO_KEY, LookupHandlerTests.Lookup(context, otp, AuthLiteLookupScope.REGISTRY_AND_CACHED).Status);

                context.Send(new CacheKeyMappingMessageHandlerFactory(), new AuthLiteMessage
                {
                    CacheKeyMappingRequestMessage = new AuthLiteCacheKeyMappingRequest { OtpString = otp, Domain = HandlerContext.DOMAIN, Username = "carol" }
                });

                AuthLiteLookupResponse found = LookupHandlerTests.Lookup(context, otp, AuthLiteLookupScope.REGISTRY_AND_CACHED);
                Assert.AreEqual(AuthLiteLookupStatus.SUCCESS, found.Status);
                Assert.AreEqual("carol", found.Username);
                Assert.AreEqual(HandlerContext.DOMAIN, found.Domain);
                Assert.AreEqual(AuthLiteUserType.CACHED, found.UserType);
                // A registry-only lookup skips the cached mapping, so the same OTP still fails
                // there.
                Assert.AreEqual(AuthLiteLookupStatus.FAIL_NO_KEY, LookupHandlerTests.Lookup(context, otp, AuthLiteLookupScope.REGISTRY).Status);
            }
        }

        [Test]
        public void OtpShorterThanThePublicIdIsRefusedWithoutAnError()
        {
            using (HandlerContext context = new HandlerContext())
            {
                // Only the absence of an exception is checked. The reply to this request is not
                // examined.
                Assert.DoesNotThrow(() => context.Send(new CacheKeyMappingMessageHandlerFactory(), new AuthLiteMessage
                {
                    CacheKeyMappingRequestMessage = new AuthLiteCacheKeyMappingRequest { OtpString = "cccccccccccc", Domain = HandlerContext.DOMAIN, Username = "carol" }
                }));
            }
        }
    }
}
