/*
 * NUnit tests for EapMessage.TryParseIdentity. One well-formed input must yield an exact identity,
 * and a null input must throw ArgumentNullException rather than return false. Three inputs must be
 * rejected; each copies the parsed input with a single byte changed, so each test covers one check
 * on its own.
 */
using System;

using Melvator.AuthLite.SSPI;
using Melvator.YubiAuth;

using NUnit.Framework;

namespace Melvator.AuthLite.Service.SSPI.Tests
	{
	[TestFixture]
	public class EapMessageTests
		{
		[Test]
		public void CorrectlyParsesOtp()
			{
			var bytes = Hex.Decode("020000450163636e6e672e70686b6b6b6465687474676775676a2e6a6363647465692e696568756365686b706e686a70696a6863626e79782e7578626e646974656465642e");

			string identity;
			var result = EapMessage.TryParseIdentity(bytes, out identity);

			Assert.IsTrue(result, "Did not correctly parse EAP message.");
			Assert.AreEqual("ccnng.phkkkdehttggugj.jccdtei.iehucehkpnhjpijhcbnyx.uxbnditeded.", identity);
			}

		[Test]
		public void ThrowsOnNullArgument()
			{
			string identity;
			// Null must throw rather than return false, so a caller cannot mistake it for a failed
			// parse.
			Assert.Throws<ArgumentNullException>(() => EapMessage.TryParseIdentity(null, out identity));
			}

		[Test]
		public void FailsOnRequestMessage()
			{
			// Differs from the CorrectlyParsesOtp input only in its first byte.
			var bytes = Hex.Decode("010000450163636e6e672e70686b6b6b6465687474676775676a2e6a6363647465692e696568756365686b706e686a70696a6863626e79782e7578626e646974656465642e");

			string identity;
			var result = EapMessage.TryParseIdentity(bytes, out identity);

			Assert.IsFalse(result, "Should have failed parse but didn't.");
			}

		[Test]
		public void FailsOnBadLength()
			{
			// Differs from the CorrectlyParsesOtp input only in its fourth byte.
			var bytes = Hex.Decode("020000220163636e6e672e70686b6b6b6465687474676775676a2e6a6363647465692e696568756365686b706e686a70696a6863626e79782e7578626e646974656465642e");

			string identity;
			var result = EapMessage.TryParseIdentity(bytes, out identity);

			Assert.IsFalse(result, "Should have failed parse but didn't.");
			}

		[Test]
		public void FailsOnNonIdentityMessage()
			{
			// Differs from the CorrectlyParsesOtp input only in its fifth byte.
			var bytes = Hex.Decode("020000450263636e6e672e70686b6b6b6465687474676775676a2e6a6363647465692e696568756365686b706e686a70696a6863626e79782e7578626e646974656465642e");

			string identity;
			var result = EapMessage.TryParseIdentity(bytes, out identity);

			Assert.IsFalse(result, "Should have failed parse but didn't.");
			}
		}
	}
