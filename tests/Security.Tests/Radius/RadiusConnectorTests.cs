/*
 * Runs the RADIUS connector the way the service does and sends it real Access-Requests over UDP on
 * loopback. StartConnector writes the registry settings, creates the connector from its
 * ConnectorType by reflection and configures it. It then sends each received message either to the
 * standard validation factory (when it carries a validation request) or to the MS-CHAPv2 factory,
 * both served by a HandlerContext that has one token provisioned for the test user. The free port
 * is chosen in SetUp, and Send checks the reply's identifier and response authenticator before the
 * tests look at codes, Proxy-State, the MS-CHAPv2 success attribute and the MPPE keys. TearDown
 * disposes everything and deletes the Connectors registry tree.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Clutch.Radius;
using Clutch.Radius.Common;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service;
using Melvator.AuthLite.Service.Connectors.Radius;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.AuthLite.SSPI;
using Melvator.Configuration;
using Melvator.Util;
using Melvator.YubiAuth;
using Microsoft.Win32;
using Mono.Security.Cryptography;
using NUnit.Framework;
using Security.Tests.Handlers;

namespace Security.Tests.Radius
{
	/// <summary>
	/// The RADIUS connector as the service runs it: created from the ConnectorType and configured from the
	/// settings the configuration tool writes, answering UDP requests on 127.0.0.1.
	/// </summary>
	[TestFixture]
	public class RadiusConnectorTests
	{
		/// <summary>
		/// The shared secret is written protected into the registry for the connector. The client
		/// side uses it to encrypt User-Password, to serialize requests and to check response
		/// authenticators.
		/// </summary>
		private const string SECRET = "testing123";
		/// <summary>
		/// The vendor id that Microsoft() looks for in vendor-specific attributes.
		/// </summary>
		private const uint MICROSOFT = 311;
		/// <summary>
		/// The token's identity: PUBLIC_ID and AES_KEY are provisioned into the context and used to
		/// build each OTP; UID appears only inside the OTP.
		/// </summary>
		private static readonly byte[] PUBLIC_ID = Hex.Decode("0102030405060708090a0b0c0d0e0f10");
		private static readonly byte[] AES_KEY = Hex.Decode("2b3f4c92420bce57e3989dce43c2c7c5");
		private static readonly byte[] UID = Hex.Decode("a1a2a3a4a5a6");

		private HandlerContext context;
		private StandardValidationHandlerFactory validation;
		private MsChap2ValidationMessageHandlerFactory msChap2;
		private IConnector connector;
		private int port;
		/// <summary>
		/// Post-incremented by NextOtp, so each OTP is new (0, 1, 2, ...); SetUp resets it to zero.
		/// </summary>
		private int counter;

		[SetUp]
		public void SetUp()
		{
			context = new HandlerContext();
			validation = new StandardValidationHandlerFactory();
			msChap2 = new MsChap2ValidationMessageHandlerFactory();
			context.Provision(PUBLIC_ID, AES_KEY, "alice");
			counter = 0;

			// Binding to port 0 lets the system pick a free port. The socket is closed at once so
			// the connector can bind that port later.
			using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
				port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
		}

		[TearDown]
		public void TearDown()
		{
			// Only set once StartConnector has run.
			if (connector != null)
				connector.Dispose();
			msChap2.Dispose();
			validation.Dispose();
			context.Dispose();
			// Passing false means a missing tree does not throw.
			Registry.LocalMachine.DeleteSubKeyTree(RegistryUtilities.SETTINGS_PATH + @"\Connectors", false);
		}

		/// <summary>
		/// Writes the RADIUS settings as the configuration tool's RADIUS page saves them (Form1.RadiusNpsReplayAdminGroupsPages.cs), or
		/// leaves out the Authenticators section, then loads and starts the connector as the service does.
		/// </summary>
		private void StartConnector(bool pap, bool permitLaxDomainHandling = false, bool authenticators = true)
		{
			// An assembly-qualified type name, resolved by Type.GetType in StartConnector.
			RegistryUtilities.SetRegistrySetting("Connectors\\Radius", "ConnectorType", "Melvator.AuthLite.Service.Connectors.Radius.ClutchRadiusConnector, AuthLiteService");
			RegistryUtilities.SetRegistrySetting("Connectors\\Radius", "RadiusServerPort", port.ToString());
			// Stored protected, the same way the configuration tool stores it, so the connector
			// has to unprotect it.
			RegistryUtilities.SetRegistrySetting("Connectors\\Radius", "RadiusGlobalPresharedKey", ProtectedConfiguration.Protect(SECRET));
			RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\RadiusOtp", "AuthenticatorType", "Melvator.AuthLite.Service.Connectors.Radius.RadiusOtpAuthenticator, AuthLiteService");
			// Exactly one of the two authenticators is enabled: the OTP one for PAP, MS-CHAPv2
			// otherwise.
			RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\RadiusOtp", "Enabled", pap ? "true" : "false");
			RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\RadiusOtp", "PermitLaxDomainHandling", permitLaxDomainHandling ? "true" : "false");
			RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\MS-CHAPv2", "AuthenticatorType", "Melvator.AuthLite.Service.Connectors.Radius.MsChap2Authenticator, AuthLiteService");
			RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\MS-CHAPv2", "Enabled", pap ? "false" : "true");
			// Deleting the whole Authenticators tree after writing it tests the connector's
			// behaviour with no authenticator settings at all.
			if (!authenticators)
				Registry.LocalMachine.DeleteSubKeyTree(RegistryUtilities.SETTINGS_PATH + @"\Connectors\Radius\Authenticators");

			// The configuration is disposed before Start is called, so Start works only from what
			// Configure read.
			using (var config = new RegistryConfiguration(Registry.LocalMachine.OpenSubKey(RegistryUtilities.SETTINGS_PATH + @"\Connectors\Radius")))
			{
				// Passing true makes GetType throw on an unknown type instead of returning null.
				connector = (IConnector)Activator.CreateInstance(Type.GetType(config.GetRequiredValue("ConnectorType"), true));
				connector.Configure(config);
			}
			// The handler is attached before Start so no request arrives unanswered. Messages
			// carrying a ValidationRequestMessage (PAP with an OTP) go to the standard validation
			// factory; all others go to MS-CHAPv2.
			connector.MessageReceived += message => context.Send(message.ValidationRequestMessage != null ? (IMessageHandlerFactory)validation : msChap2, message);
			connector.Start();
		}

		private string NextOtp()
		{
			return HandlerContext.MakeOtp(PUBLIC_ID, AES_KEY, UID, 1, counter++);
		}

		private static RadiusPacketBuffer NewRequest(string userName)
		{
			// Send checks that the reply echoes Identifier 7. The 16 random authenticator bytes
			// feed both the password encryption and the response authenticator check.
			var request = new RadiusPacketBuffer() { CodeType = RadiusCodeType.AccessRequest, Identifier = 7, Authenticator = new byte[16] };
			RandomNumberGenerator.Create().GetBytes(request.Authenticator);
			request.Attributes.Add(new RadiusAttribute(RadiusAttributeType.UserName, userName));
			return request;
		}

		/// <summary>
		/// The password is encrypted with the secret parameter, while Send always serializes with
		/// SECRET. A different secret therefore only garbles the password the server decrypts.
		/// </summary>
		private static RadiusPacketBuffer PapRequest(string userName, string password, string secret = SECRET)
		{
			var request = NewRequest(userName);
			request.Attributes.Add(new RadiusAttribute(RadiusAttributeType.UserPassword,
				RadiusUtil.EncryptPassword(password, request.Authenticator, Encoding.UTF8.GetBytes(secret))));
			return request;
		}

		/// <summary>
		/// Sends the request and returns the reply, checking its response authenticator; null if none came.
		/// </summary>
		private RadiusPacketBuffer Send(RadiusPacketBuffer request)
		{
			request.Serialize(Encoding.UTF8.GetBytes(SECRET));
			using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				// After 10 s without an answer, Receive throws a SocketException and Send returns
				// null.
				udp.Client.ReceiveTimeout = 10000;
				udp.Send(request.Data, (int)request.DataLength, new IPEndPoint(IPAddress.Loopback, port));
				IPEndPoint from = null;
				byte[] datagram;
				try
				{
					datagram = udp.Receive(ref from);
				}
				catch (SocketException)
				{
					return null;
				}

				// The received datagram is copied into a packet buffer and then parsed with
				// Deserialize.
				var reply = new RadiusPacketBuffer() { DataLength = (uint)datagram.Length };
				Buffer.BlockCopy(datagram, 0, reply.Data, 0, datagram.Length);
				Assert.IsTrue(reply.Deserialize());
				Assert.AreEqual(request.Identifier, reply.Identifier);
				// The response authenticator is an MD5 over the reply with the request
				// authenticator in its authenticator field, plus the secret. So the request's 16
				// bytes go into offsets 4 to 19 before the expected value is computed and compared
				// with reply.Authenticator.
				Buffer.BlockCopy(request.Authenticator, 0, reply.Data, 4, 16);
				CollectionAssert.AreEqual(RadiusUtil.ComputeResponseAuthenticator(reply, Encoding.UTF8.GetBytes(SECRET)), reply.Authenticator, "response authenticator");
				return reply;
			}
		}

		/// <summary>
		/// Returns the value of the first vendor-specific attribute with this vendor id and vendor
		/// type, or null if there is none.
		/// </summary>
		private static byte[] Microsoft(RadiusPacketBuffer packet, byte vendorType)
		{
			var attribute = packet.Attributes.Find(a => a.VendorId == MICROSOFT && a.VendorType == vendorType);
			return attribute == null ? null : attribute.VendorValue;
		}

		[Test]
		public void PapWithTheOtpIsAcceptedOnceAndProxyStateComesBack()
		{
			StartConnector(true);
			string otp = NextOtp();

			var request = PapRequest(HandlerContext.DOMAIN + "\\alice", otp);
			request.Attributes.Add(new RadiusAttribute(RadiusAttributeType.ProxyState, new byte[] { 1, 2, 3 }));
			var reply = Send(request);
			Assert.AreEqual(RadiusCodeType.AccessAccept, reply.CodeType);
			// Proxy-State bytes sent with the request must come back unchanged in the Accept.
			CollectionAssert.AreEqual(new byte[] { 1, 2, 3 }, reply.Attributes.Find(RadiusAttributeType.ProxyState).StringValue);

			// The same OTP a second time counts as a replay and is rejected even though it
			// decrypts correctly.
			Assert.AreEqual(RadiusCodeType.AccessReject, Send(PapRequest(HandlerContext.DOMAIN + "\\alice", otp)).CodeType, "replayed OTP");
			Assert.AreEqual(RadiusCodeType.AccessReject, Send(PapRequest(HandlerContext.DOMAIN + "\\alice", "wrong")).CodeType, "no OTP");
		}

		[Test]
		public void PapOtpMustBelongToTheUserAndDomainNamed()
		{
			StartConnector(true);

			// Each attempt uses a fresh OTP, so a rejection can only come from the name. The token
			// belongs to the test user in DOMAIN: another user, another domain or no domain is
			// rejected, while user@DOMAIN is accepted.
			Assert.AreEqual(RadiusCodeType.AccessReject, Send(PapRequest(HandlerContext.DOMAIN + "\\bob", NextOtp())).CodeType, "other user");
			Assert.AreEqual(RadiusCodeType.AccessReject, Send(PapRequest("OTHER\\alice", NextOtp())).CodeType, "other domain");
			Assert.AreEqual(RadiusCodeType.AccessReject, Send(PapRequest("alice", NextOtp())).CodeType, "no domain");
			Assert.AreEqual(RadiusCodeType.AccessAccept, Send(PapRequest("alice@" + HandlerContext.DOMAIN, NextOtp())).CodeType);

			connector.Stop();
			connector.Dispose();
			// Restarted with PermitLaxDomainHandling, a bare user name without a domain is
			// accepted.
			StartConnector(true, true);
			Assert.AreEqual(RadiusCodeType.AccessAccept, Send(PapRequest("alice", NextOtp())).CodeType, "lax: no domain");
		}

		[Test]
		public void PapWithAnotherSharedSecretIsRejected()
		{
			StartConnector(true);

			// The server decrypts the password with its own secret, gets something other than the
			// OTP, and rejects the request. The reply is still checked against SECRET.
			Assert.AreEqual(RadiusCodeType.AccessReject, Send(PapRequest(HandlerContext.DOMAIN + "\\alice", NextOtp(), "not the secret")).CodeType);
		}

		[Test]
		public void ConnectorAnswersAgainAfterStopAndStart()
		{
			StartConnector(true);
			// Stop must clear IsRunning, and Start must work again without calling Configure a
			// second time.
			connector.Stop();
			Assert.IsFalse(connector.IsRunning);

			connector.Start();
			Assert.AreEqual(RadiusCodeType.AccessAccept, Send(PapRequest(HandlerContext.DOMAIN + "\\alice", NextOtp())).CodeType);
		}

		/// <summary>
		/// Also without an Authenticators section, where MS-CHAPv2 is the default.
		/// </summary>
		[TestCase(true)]
		[TestCase(false)]
		public void MsChapV2WithTheStoredHashIsAcceptedWithSuccessAndMppeKeys(bool authenticators)
		{
			// Passing pap as false enables MS-CHAPv2. With authenticators false there is no
			// authenticator configuration at all.
			StartConnector(false, false, authenticators);
			byte[] passwordHash;
			// The NT password hash is MD4 over the UTF-16LE password, as MS-CHAPv2 defines it. It
			// is stored hex-encoded as the user's hash.
			using (var md4 = MD4.Create())
				passwordHash = md4.ComputeHash(Encoding.Unicode.GetBytes("Passw0rd"));
			context.Store.CreateHash(new AuthLiteHash() { Username = "alice", Domain = HandlerContext.DOMAIN, PasswordHash = Hex.Encode(passwordHash) });

			string otp = NextOtp();
			byte[] authenticatorChallenge = Hex.Decode("5b5d7c7d7b3f2f3e3c2c602132262628");
			byte[] peerChallenge = Hex.Decode("21402324255e262a28295f2b3a337c7e");
			byte[] challengeHash;
			using (var sha = SHA1.Create())
				challengeHash = sha.ComputeHash(peerChallenge.Concat(authenticatorChallenge).Concat(Encoding.ASCII.GetBytes(otp)).ToArray()).Take(8).ToArray();
			byte[] ntResponse = Common.DESL(passwordHash, challengeHash);

			// The user name is DOMAIN\ plus the OTP, so the user is identified by the token.
			var request = NewRequest(HandlerContext.DOMAIN + "\\" + otp);
			request.Attributes.Add(RadiusAttribute.VendorSpecific(MICROSOFT, 11, authenticatorChallenge));
			// Attribute 25 holds the ident 9 and a zero flags byte, then the peer challenge, eight
			// zero reserved bytes and the NT response. Attribute 11 holds the authenticator
			// challenge.
			request.Attributes.Add(RadiusAttribute.VendorSpecific(MICROSOFT, 25, new byte[] { 9, 0 }.Concat(peerChallenge).Concat(new byte[8]).Concat(ntResponse).ToArray()));
			var reply = Send(request);

			Assert.AreEqual(RadiusCodeType.AccessAccept, reply.CodeType);
			// The MD4 of the NT hash is the input both to the authenticator response and to key
			// derivation.
			byte[] passwordHashHash;
			using (var md4 = MD4.Create())
				passwordHashHash = md4.ComputeHash(passwordHash);
			var algorithm = new MsChapV2Algorithm();
			// Attribute 26 must repeat the ident 9 followed by the authenticator response computed
			// independently for the same inputs.
			CollectionAssert.AreEqual(new byte[] { 9 }.Concat(algorithm.GenerateAuthenticatorResponse(passwordHashHash, ntResponse, peerChallenge,
				authenticatorChallenge, Encoding.ASCII.GetBytes(otp))), Microsoft(reply, 26));
			var keys = algorithm.DeriveKeys(passwordHashHash, ntResponse);
			// Attributes 16 and 17 must decrypt to the sending and receiving keys derived from the
			// same hash and NT response.
			AssertMppeKey(keys.SendingKey, Microsoft(reply, 16), request.Authenticator);
			AssertMppeKey(keys.ReceivingKey, Microsoft(reply, 17), request.Authenticator);

			// The wrong password, with a fresh OTP.
			request.Attributes.RemoveAll(a => a.TypeField == (byte)RadiusAttributeType.UserName);
			request.Attributes.Add(new RadiusAttribute(RadiusAttributeType.UserName, NextOtp()));
			reply = Send(request);
			Assert.AreEqual(RadiusCodeType.AccessReject, reply.CodeType);
			// A rejection carries no attributes, so no success string and no MPPE keys.
			Assert.IsEmpty(reply.Attributes);
		}

		/// <summary>
		/// RFC 2548 2.4.2: the salt, its leftmost bit set, then key length, key and padding, each 16 octets XORed
		/// with MD5 of the secret and the request authenticator and salt as sent, then of the previous 16 octets.
		/// </summary>
		private static void AssertMppeKey(byte[] expected, byte[] attribute, byte[] requestAuthenticator)
		{
			// The check assumes that the part after the 2-byte salt is a whole number of 16-byte
			// blocks. For example, a 16-byte key gives a length byte plus the key, 17 bytes padded
			// to 32, which makes a 34-byte attribute of two blocks.
			Assert.AreEqual(0x80, attribute[0] & 0x80, "salt");
			var plain = new byte[attribute.Length - 2];
			var previous = requestAuthenticator.Concat(attribute.Take(2)).ToArray();
			using (var md5 = MD5.Create())
				for (int offset = 2; offset < attribute.Length; offset += 16)
				{
					var b = md5.ComputeHash(Encoding.UTF8.GetBytes(SECRET).Concat(previous).ToArray());
					for (int i = 0; i < 16; i++)
						plain[offset - 2 + i] = (byte)(attribute[offset + i] ^ b[i]);
					previous = attribute.Skip(offset).Take(16).ToArray();
				}
			// The first plaintext byte is the key length; the key follows it and any padding is
			// ignored.
			CollectionAssert.AreEqual(expected, plain.Skip(1).Take(plain[0]));
		}
	}
}
