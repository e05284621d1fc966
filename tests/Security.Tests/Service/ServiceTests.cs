/*
 * Starts the real service once for the whole fixture, through a subclass that calls its protected
 * OnStart and OnStop. Before starting, it checks that nothing else holds port 7455 on either
 * loopback address, starts the SlapdServer directory, points the local Settings at it and sets the
 * member-server role. Tests then provision, validate and look up keys over the framed TCP
 * protocol, send malformed frames, send a log frame to the second address, and run SddlSecurity
 * access checks directly against the directory. Teardown restores the role variable, deletes the
 * settings key and stops the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Melvator.AuthLite.AccessControl;
using Melvator.AuthLite.DataStore.ActiveDirectory.Configuration;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service;
using Melvator.AuthLite.Service.AccessControl;
using Melvator.AuthLite.Service.Connectors;
using Melvator.Util;
using Microsoft.Win32;
using NUnit.Framework;
using Security.Tests.DirectoryStore;
using Security.Tests.Handlers;

namespace Security.Tests.Service
{
	/// <summary>
	/// The service as the program starts it, on a member server (registry store) with the stand-in
	/// directory for users and groups; requests go over TCP 127.0.0.1:7455, log frames to
	/// 127.0.0.2:7455.
	/// </summary>
	[TestFixture]
	public class ServiceTests
	{
		private const string SETTINGS_KEY = @"Software\Melvator Software\AuthLite\Settings";

		private readonly SlapdServer slapd = new SlapdServer();
		private TestService service;
		private string role;

		/// <summary>
		/// Exposes the protected start and stop methods so the test can drive the service without a
		/// service host.
		/// </summary>
		private class TestService : AuthLiteService
		{
			public void Begin() { OnStart(new string[0]); }

			public void End() { OnStop(); }
		}

		[OneTimeSetUp]
		public void StartService()
		{
			foreach (string address in new[] { "127.0.0.1", "127.0.0.2" })
			{
				// A successful bind shows the port is free; the probe is stopped at once so the
				// service can bind it. Both addresses are checked because the service listens on
				// both.
				TcpListener probe = new TcpListener(IPAddress.Parse(address), SocketConnector.AUTH_LITE_PORT);
				try { probe.Start(); }
				catch (SocketException) { Assert.Ignore("Another AuthLite service already listens on {0}:7455", address); }
				probe.Stop();
			}

			slapd.Start();
			using (RegistryKey settings = Registry.LocalMachine.CreateSubKey(SETTINGS_KEY))
			{
				settings.SetValue("DomainControllerName", "127.0.0.1:" + SlapdServer.Port);
				settings.SetValue("DomainControllerUsername", SlapdServer.BindDn);
				settings.SetValue("DomainControllerPassword", SlapdServer.Password);
				settings.SetValue("DomainControllerPartition", SlapdServer.Partition);
				settings.SetValue("RemoteDomainNetbiosName", HandlerContext.DOMAIN);
			}
			// The earlier value is kept so teardown can restore it; restoring null removes the
			// variable.
			role = Environment.GetEnvironmentVariable(DomainConfigUtil.ROLE_VARIABLE);
			Environment.SetEnvironmentVariable(DomainConfigUtil.ROLE_VARIABLE, "DsRole_RoleMemberServer");

			service = new TestService();
			service.Begin();
		}

		[OneTimeTearDown]
		public void StopService()
		{
			// Null when the fixture was ignored or failed before the service was created.
			if (service != null)
				service.End();
			Environment.SetEnvironmentVariable(DomainConfigUtil.ROLE_VARIABLE, role);
			Registry.LocalMachine.DeleteSubKeyTree(SETTINGS_KEY, false);
			slapd.Stop();
		}

		[Test]
		public void ValidatesAnOtpOfAProvisionedKey()
		{
			// Random identities keep reruns from colliding with keys left in the store by earlier
			// runs.
			byte[] publicId = RandomBytes(16), aesKey = RandomBytes(16), uid = RandomBytes(6);
			// Provisioning through the protocol first means the later validation proves that an
			// OTP maps back to this user and domain.
			AuthLiteMessage provisioned = Send(new AuthLiteMessage
			{
				ProvisionRequestMessage = new AuthLiteProvisionRequest { PublicId = publicId, AesKey = aesKey, Username = "alice", Domain = HandlerContext.DOMAIN }
			});
			Assert.AreEqual(AuthLiteProvisionStatus.SUCCESS, provisioned.ProvisionResponseMessage.Status);

			AuthLiteValidationResponse response = Send(new AuthLiteMessage
			{
				ValidationRequestMessage = new AuthLiteValidationRequest { OtpString = HandlerContext.MakeOtp(publicId, aesKey, uid, 1, 1) }
			}).ValidationResponseMessage;

			Assert.AreEqual(AuthLiteValidationStatus.OK, response.Status);
			Assert.AreEqual("alice", response.Username);
			Assert.AreEqual(HandlerContext.DOMAIN, response.Domain);
		}

		[Test]
		public void LookupOfAnUnknownKeyGetsNoKey()
		{
			// An OTP from a key that was never provisioned must give FAIL_NO_KEY, not an error.
			string otp = HandlerContext.MakeOtp(RandomBytes(16), RandomBytes(16), RandomBytes(6), 1, 1);

			AuthLiteMessage reply = Send(new AuthLiteMessage { LookupRequestMessage = new AuthLiteLookupRequest { OtpString = otp } });

			Assert.AreEqual(AuthLiteLookupStatus.FAIL_NO_KEY, reply.LookupResponseMessage.Status);
		}

		[Test]
		public void ErrorsComeBackAsErrorMessages()
		{
			// Three 0xff bytes cannot be parsed, so the reply is a PARSE_ERROR.
			AuthLiteMessage malformed = Exchange(new byte[] { 0xff, 0xff, 0xff });
			Assert.AreEqual((long)AuthLiteProtocolCodes.PARSE_ERROR, malformed.ErrorMessage.Code);

			// A response message sent as a request parses, but nothing answers it, so the reply is
			// UNKNOWN_ERROR.
			AuthLiteMessage unknown = Send(new AuthLiteMessage { LookupResponseMessage = new AuthLiteLookupResponse { Username = "alice" } });
			Assert.AreEqual((long)AuthLiteProtocolCodes.UNKNOWN_ERROR, unknown.ErrorMessage.Code);

			// A zero-length frame gives UNKNOWN_ERROR rather than PARSE_ERROR.
			AuthLiteMessage empty = Exchange(new byte[0]);
			Assert.AreEqual((long)AuthLiteProtocolCodes.UNKNOWN_ERROR, empty.ErrorMessage.Code);
		}

		[Test]
		public void LogFramesReachTheLog()
		{
			// The appender goes on the root logger so it records events from every logger. Setting
			// Configured marks the hierarchy as configured so events reach the appender even if no
			// configuration was loaded.
			Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
			MemoryAppender appender = new MemoryAppender();
			hierarchy.Root.AddAppender(appender);
			hierarchy.Configured = true;
			try
			{
				// The Guid makes the message unique, so a match can only be this test's frame.
				string text = "native " + Guid.NewGuid();
				using (TcpClient client = new TcpClient("127.0.0.2", SocketConnector.AUTH_LITE_PORT))
				{
					BinaryWriter writer = new BinaryWriter(client.GetStream());
					// A log frame is the logger name and then the message, each written as a
					// uint32 length followed by UTF-16 bytes.
					foreach (string part in new[] { "Native.Component", text })
					{
						byte[] bytes = Encoding.Unicode.GetBytes(part);
						writer.Write((uint)bytes.Length);
						writer.Write(bytes);
					}
					writer.Flush();
				}

				// The service logs asynchronously, so the test polls up to 50 times at 100 ms,
				// about 5 s in all.
				for (int i = 0; i < 50 && !appender.GetEvents().Any(e => e.RenderedMessage == text); i++)
					Thread.Sleep(100);

				Assert.That(appender.GetEvents().Any(e => e.LoggerName == "Native.Component" && e.RenderedMessage == text));
			}
			finally
			{
				// The appender is removed even on failure, so later tests do not collect events.
				hierarchy.Root.RemoveAppender(appender);
			}
		}

		/// <summary>
		/// The access checks against the stand-in directory: alice is in AuthLite Users (and Domain
		/// Users), Administrator in Domain Admins.
		/// </summary>
		[Test]
		public void AccessChecksFollowTheUsersGroups()
		{
			// The group's SID as the directory holds it. Group grants it read access, DenyGroup
			// denies it before granting everyone, Admins grants Domain Admins, and Empty has a
			// DACL with no entries.
			const string authLiteUsers = "S-1-5-21-1004336348-1177238915-682003330-1106";
			Dictionary<string, string> sddls = new Dictionary<string, string>
			{
				{ "Group", "D:(A;;FR;;;" + authLiteUsers + ")" },
				{ "Admins", "D:AI(A;;FR;;;DA)" },
				{ "DenyGroup", "D:(D;;FR;;;" + authLiteUsers + ")(A;;FR;;;WD)" },
				{ "Empty", "D:AI" },
			};
			// HandlerContext here only holds the named SDDL strings in its Values.
			HandlerContext settings = new HandlerContext();
			try
			{
				foreach (KeyValuePair<string, string> sddl in sddls)
					settings.Values[sddl.Key] = sddl.Value;
				ISecurity security = new SddlSecurity(settings, new ActiveDirectoryDataStoreConfiguration
				{
					DomainControllerName = "127.0.0.1:" + SlapdServer.Port,
					DomainControllerUsername = SlapdServer.BindDn,
					DomainControllerPassword = SlapdServer.Password,
					PartitionName = SlapdServer.Partition
				});

				Assert.AreEqual(AccessCheckStatus.AccessGranted, security.CheckAccessGranted("Group", "alice", HandlerContext.DOMAIN, null));
				Assert.AreEqual(AccessCheckStatus.AccessDenied, security.CheckAccessGranted("Group", "bob", HandlerContext.DOMAIN, null));
				Assert.AreEqual(AccessCheckStatus.AccessGranted, security.CheckAccessGranted("Admins", "Administrator", HandlerContext.DOMAIN, null));
				Assert.AreEqual(AccessCheckStatus.AccessDenied, security.CheckAccessGranted("Admins", "alice", HandlerContext.DOMAIN, null));
				// The deny entry for the group comes first, so it wins for a member even though
				// everyone is also allowed; a non-member gets the allow.
				Assert.AreEqual(AccessCheckStatus.AccessDenied, security.CheckAccessGranted("DenyGroup", "alice", HandlerContext.DOMAIN, null));
				Assert.AreEqual(AccessCheckStatus.AccessGranted, security.CheckAccessGranted("DenyGroup", "bob", HandlerContext.DOMAIN, null));
				// A DACL with no entries denies everyone.
				Assert.AreEqual(AccessCheckStatus.AccessDenied, security.CheckAccessGranted("Empty", "alice", HandlerContext.DOMAIN, null));
				// A name missing from the settings falls back to the SDDL passed as the last
				// argument. With null there instead, the lookup throws KeyNotFoundException.
				Assert.AreEqual(AccessCheckStatus.AccessGranted, security.CheckAccessGranted("Absent", "alice", HandlerContext.DOMAIN, "D:AI(A;;FR;;;WD)"));
				Assert.Throws<KeyNotFoundException>(() => security.CheckAccessGranted("Absent", "alice", HandlerContext.DOMAIN, null));
				// A user the directory does not know, or a domain other than DOMAIN, gives
				// UnknownUser rather than AccessDenied.
				Assert.AreEqual(AccessCheckStatus.UnknownUser, security.CheckAccessGranted("Group", "nobody", HandlerContext.DOMAIN, null));
				Assert.AreEqual(AccessCheckStatus.UnknownUser, security.CheckAccessGranted("Group", "alice", "OTHER", null));
			}
			finally
			{
				settings.Dispose();
			}
		}

		private static byte[] RandomBytes(int count)
		{
			byte[] bytes = new byte[count];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(bytes);
			return bytes;
		}

		/// <summary>
		/// Serializes the message with the protocol and sends it as one frame through Exchange.
		/// </summary>
		private static AuthLiteMessage Send(AuthLiteMessage request)
		{
			MemoryStream buffer = new MemoryStream();
			new AuthLiteProtocol().WriteMessage(buffer, request);
			return Exchange(buffer.ToArray());
		}

		/// <summary>
		/// One request frame (uint32 little-endian length, then the bytes) and its reply.
		/// </summary>
		private static AuthLiteMessage Exchange(byte[] message)
		{
			// Each exchange opens its own connection. BinaryWriter writes the length as a
			// little-endian uint32, and the reply is read back as a length followed by that many
			// bytes.
			using (TcpClient client = new TcpClient("127.0.0.1", SocketConnector.AUTH_LITE_PORT))
			{
				BinaryWriter writer = new BinaryWriter(client.GetStream());
				writer.Write((uint)message.Length);
				writer.Write(message);
				writer.Flush();
				BinaryReader reader = new BinaryReader(client.GetStream());
				int length = (int)reader.ReadUInt32();
				return new AuthLiteProtocol().ReadMessage(new MemoryStream(reader.ReadBytes(length)));
			}
		}
	}
}
