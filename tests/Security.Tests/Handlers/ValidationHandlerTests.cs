/*
 * Checks the validation handler on YubiKey OTPs and OATH codes. It covers replay detection by
 * stored counter, replay windows set through context values, rebuilding those windows after a
 * restart, and one code arriving from two threads at once. SetUp gives each test a new
 * HandlerContext and StandardValidationHandlerFactory, and TearDown disposes both, factory first.
 * A test that replaces either one disposes the old one itself, so that TearDown frees the current
 * one. Validate sends one request through the context with the current factory.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Melvator.AuthLite.AccessControl;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.YubiAuth;
using NUnit.Framework;

namespace Security.Tests.Handlers
{
	[TestFixture]
	public class ValidationHandlerTests
	{
		private static readonly byte[] PUBLIC_ID = Hex.Decode("0102030405060708090a0b0c0d0e0f10");
		private static readonly byte[] AES_KEY = Hex.Decode("2b3f4c92420bce57e3989dce43c2c7c5");
		private static readonly byte[] UID = Hex.Decode("a1a2a3a4a5a6");
		private static readonly byte[] SECRET = Hex.Decode("3132333435363738393031323334353637383930");

		private HandlerContext context;
		private StandardValidationHandlerFactory factory;

		[SetUp]
		public void SetUp()
		{
			context = new HandlerContext();
			factory = new StandardValidationHandlerFactory();
		}

		[TearDown]
		public void TearDown()
		{
			factory.Dispose();
			context.Dispose();
		}

		/// <summary>
		/// A NOT_SPECIFIED strategy and a null source are the defaults for tests that do not use
		/// replay windows.
		/// </summary>
		private AuthLiteValidationResponse Validate(string otp, AuthLiteValidationStrategy strategy = AuthLiteValidationStrategy.NOT_SPECIFIED, string source = null)
		{
			return context.Send(factory, new AuthLiteMessage
			{
				ValidationRequestMessage = new AuthLiteValidationRequest { OtpString = otp, Strategy = strategy, Source = source }
			}).ValidationResponseMessage;
		}

		[Test]
		public void YubiKeyOtpValidatesOnceThenIsAReplay()
		{
			context.Provision(PUBLIC_ID, AES_KEY, "alice");
			string otp = HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 1, 0);

			AuthLiteValidationResponse first = Validate(otp);
			Assert.AreEqual(AuthLiteValidationStatus.OK, first.Status);
			Assert.AreEqual("alice", first.Username);
			Assert.AreEqual(HandlerContext.DOMAIN, first.Domain);
			CollectionAssert.AreEqual(UID, first.PrivateId);
			// The response carries the UID built into the OTP and the VERIFIED user type, along
			// with the owner's name and domain.
			Assert.AreEqual(AuthLiteUserType.VERIFIED, first.UserType);

			// The identical OTP sent again is no longer newer than the stored counter.
			Assert.AreEqual(AuthLiteValidationStatus.REPLAY_DETECTED, Validate(otp).Status);
			// The stored counter orders session before use: a later use of session 1 and the
			// first use of session 2 pass, a use of session 1 after that does not.
			Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 1, 1)).Status);
			Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 2, 0)).Status);
			Assert.AreEqual(AuthLiteValidationStatus.REPLAY_DETECTED, Validate(HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 1, 2)).Status);
		}

		[Test]
		public void OtpOfAnotherKeyOrUnknownKeyFails()
		{
			context.Provision(PUBLIC_ID, AES_KEY, "alice");
			byte[] otherKey = Hex.Decode("000102030405060708090a0b0c0d0e0f");

			// A known public id with the wrong key gives INVALID_OTP, while an unknown public id
			// gives AUTH_FAILED, so the two failures stay distinct.
			Assert.AreEqual(AuthLiteValidationStatus.INVALID_OTP, Validate(HandlerContext.MakeOtp(PUBLIC_ID, otherKey, UID, 1, 0)).Status);
			Assert.AreEqual(AuthLiteValidationStatus.AUTH_FAILED, Validate(HandlerContext.MakeOtp(Hex.Decode("ffffffffffffffffffffffffffffffff"), AES_KEY, UID, 1, 0)).Status);
		}

		[Test]
		public void ReplayWindowConfiguredByTheSettingsToolLetsTheSameOtpThrough()
		{
			context.Provision(PUBLIC_ID, AES_KEY, "alice");
			// The names and values the configuration tool (DataStoreManager) writes.
			context.Values["ReplayName_0"] = "wifi";
			// The window is 60000 ms, one minute, far longer than the test runs.
			context.Values["ReplayMS_0"] = "60000";
			context.Values["ReplayPermission_0"] = "D:(A;;FR;;;WD)";
			string otp = HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 1, 0);

			// Inside the window, a STRICT request with the same OTP passes again. A NON_STRICT
			// request is then refused, and after it even STRICT is refused, so these assertions
			// depend on their order.
			Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(otp, AuthLiteValidationStrategy.STRICT, "radius$").Status);
			Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(otp, AuthLiteValidationStrategy.STRICT, "radius$").Status);
			Assert.AreEqual(AuthLiteValidationStatus.REPLAY_DETECTED, Validate(otp, AuthLiteValidationStrategy.NON_STRICT, "radius$").Status);
			Assert.AreEqual(AuthLiteValidationStatus.REPLAY_DETECTED, Validate(otp, AuthLiteValidationStrategy.STRICT, "radius$").Status);
		}

		[Test]
		public void ReplayInferReopensTheWindowFromTheStoredCounterTime()
		{
			context.Provision(PUBLIC_ID, AES_KEY, "alice");
			context.Values["ReplayName_0"] = "wifi";
			context.Values["ReplayMS_0"] = "60000";
			context.Values["ReplayPermission_0"] = "D:(A;;FR;;;WD)";
			// Uses the same window settings as the previous test, with ReplayInfer added.
			context.Values["ReplayInfer"] = "true";
			string otp = HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 1, 0);
			Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(otp, AuthLiteValidationStrategy.STRICT, "radius$").Status);

			// A new factory (a restarted service) has no open windows; the stored time of the
			// counter update opens them again.
			factory.Dispose();
			// The new factory is assigned to the field, so TearDown disposes it and not the one
			// already disposed.
			factory = new StandardValidationHandlerFactory();
			Assert.AreEqual(AuthLiteValidationStatus.OK, Validate(otp, AuthLiteValidationStrategy.STRICT, "radius$").Status);
		}

		/// <summary>
		/// Writes an OATH key straight into the store without provisioning, using SECRET, interval
		/// 30 and zero drift. The id serves both as the store key and as the PublicId.
		/// </summary>
		private void EnrollOath(string id, string username, string domain)
		{
			context.Store.CreateAuthLiteKey(id, new AuthLiteKey
			{
				PublicId = id, Username = username, Domain = domain, OathSecret = Hex.Encode(SECRET), OathInterval = 30, OathDrift = 0
			}, AuthLiteKey.Fields.All);
		}

		[Test]
		public void TotpCodeValidatesOnceAndWrongCodeFails()
		{
			context.Values["OathOTPLength"] = "6";
			EnrollOath("oath1", "bob", HandlerContext.DOMAIN);
			string code = HandlerContext.MakeTotp(SECRET, 1);

			AuthLiteValidationResponse response = Validate("bob" + code);
			Assert.AreEqual(AuthLiteValidationStatus.OK, response.Status);
			Assert.AreEqual("bob", response.Username);
			Assert.AreEqual(AuthLiteValidationStatus.REPLAY_DETECTED, Validate("bob" + code).Status);
			// Adds one to the code modulo 1000000 and pads the result back to six digits, so
			// 999999 becomes 000000 and the code keeps its length.
			string wrong = ((int.Parse(code) + 1) % 1000000).ToString("D6");
			Assert.AreEqual(AuthLiteValidationStatus.INVALID_OTP, Validate("bob" + wrong).Status);
		}

		/// <summary>
		/// The access check of a replay window setting waits (up to a second) for a second request
		/// to reach it too, as a slow directory lets two requests of one code overlap.
		/// </summary>
		private class OverlappingContext : HandlerContext, ISecurity
		{
			/// <summary>
			/// Each of the two overlapping requests signals and waits for the other, giving up
			/// after one second.
			/// </summary>
			private readonly Barrier barrier = new Barrier(2);
			public readonly ManualResetEventSlim Reached = new ManualResetEventSlim();

			/// <summary>
			/// Because the method is declared with new and ISecurity is listed again on this class,
			/// calls made through the ISecurity interface reach this method instead of the base
			/// one.
			/// </summary>
			public new AccessCheckStatus CheckAccessGranted(string setting, string username, string domain, string defaultSddl)
			{
				// Only the permission check of the first replay window pauses; all other settings
				// go straight through.
				if (setting == "ReplayPermission_0")
				{
					// Tells the test thread that the first request has arrived, so the second one
					// can start.
					Reached.Set();
					barrier.SignalAndWait(1000);
				}
				return base.CheckAccessGranted(setting, username, domain, defaultSddl);
			}
		}

		[Test]
		public void TotpCodeSentTwiceAtOnceValidatesOnce()
		{
			// The default context is disposed before it is replaced, since TearDown only disposes
			// the context held at the end.
			context.Dispose();
			OverlappingContext overlapping = new OverlappingContext();
			context = overlapping;
			context.Values["OathOTPLength"] = "6";
			context.Values["ReplayName_0"] = "wifi";
			context.Values["ReplayMS_0"] = "60000";
			context.Values["ReplayPermission_0"] = "D:AI";
			EnrollOath("oath1", "bob", HandlerContext.DOMAIN);
			string code = HandlerContext.MakeTotp(SECRET, 0);

			// Each thread writes its own slot through the copied index n. The loop variable i
			// would already have moved on by the time the lambda runs.
			AuthLiteValidationStatus[] statuses = new AuthLiteValidationStatus[2];
			Thread[] requests = new Thread[2];
			for (int i = 0; i < requests.Length; i++)
			{
				int n = i;
				requests[n] = new Thread(() => statuses[n] = Validate("bob" + code, AuthLiteValidationStrategy.STRICT, "alice").Status);
				requests[n].Start();
				// The second starts once the first waits in the check: Mono's registry fails
				// reads of one key by two threads at once.
				overlapping.Reached.Wait(5000);
			}
			foreach (Thread request in requests)
				request.Join();

			// The order of the two threads is not fixed, so AreEquivalent checks that exactly one
			// request passed and the other was a replay.
			CollectionAssert.AreEquivalent(new[] { AuthLiteValidationStatus.OK, AuthLiteValidationStatus.REPLAY_DETECTED }, statuses);
		}

		[Test]
		public void HandlerMadeBeforeACleanupSeesCodesRecordedAfterIt()
		{
			context.Values["OathOTPLength"] = "6";
			EnrollOath("oath1", "bob", HandlerContext.DOMAIN);
			// A 10 ms polling interval lets the cleanup thread run many times during the 300 ms
			// sleep below.
			factory.CleanupThreadPollingInterval = TimeSpan.FromMilliseconds(10);
			string code = HandlerContext.MakeTotp(SECRET, 0);

			// This handler exists before the cleanups run and before the code is used through a
			// newer handler, yet it must still see that use.
			using (IMessageHandler earlier = factory.CreateNewMessageHandler(context))
			{
				Thread.Sleep(300);
				Assert.AreEqual(AuthLiteValidationStatus.OK, Validate("bob" + code).Status);
				// The request goes straight to the older handler rather than through context.Send,
				// so the test checks that handler's view of recorded codes.
				Assert.AreEqual(AuthLiteValidationStatus.REPLAY_DETECTED, earlier.HandleMessage(new AuthLiteMessage
				{
					ValidationRequestMessage = new AuthLiteValidationRequest { OtpString = "bob" + code }
				}, context).ValidationResponseMessage.Status);
			}
		}

		[Test]
		public void TotpAnswerNamesTheDomainOfTheTokenThatMatched()
		{
			context.Values["OathOTPLength"] = "6";
			// The first token belongs to the same user in domain OTHER and uses SECRET. The second
			// token, added next, has a different secret and sits in the fixture's domain.
			EnrollOath("oath1", "bob", "OTHER");
			context.Store.CreateAuthLiteKey("oath2", new AuthLiteKey
			{
				PublicId = "oath2", Username = "bob", Domain = HandlerContext.DOMAIN, OathSecret = Hex.Encode(AES_KEY) + "00000000", OathInterval = 30, OathDrift = 0
			}, AuthLiteKey.Fields.All);
			// The second secret is AES_KEY's hex followed by four zero bytes, built the same way
			// for the store and for MakeTotp.
			byte[] secondSecret = Hex.Decode(Hex.Encode(AES_KEY) + "00000000");

			AuthLiteValidationResponse response = Validate("bob" + HandlerContext.MakeTotp(secondSecret, 0));
			Assert.AreEqual(AuthLiteValidationStatus.OK, response.Status);
			// Only the second token's secret produces this code, so the returned domain must come
			// from that token and not from the user's other one.
			Assert.AreEqual(HandlerContext.DOMAIN, response.Domain);
		}
	}
}
