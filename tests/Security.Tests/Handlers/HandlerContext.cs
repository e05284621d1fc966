using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using Melvator.AuthLite;
using Melvator.AuthLite.AccessControl;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.WindowsRegistry;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Settings;
using Melvator.Util;
using Melvator.YubiAuth;
using Microsoft.Win32;

namespace Security.Tests.Handlers
{
	/// <summary>
	/// The context the handler tests hand to the handlers: the registry store in a key of its
	/// own, settings from a dictionary, and an access check that grants exactly the SDDLs with an
	/// allow entry for Everyone (WD).
	/// </summary>
	public class HandlerContext : IAuthContext, ISettings, ISecurity, IDisposable
	{
		public const string DOMAIN = "EXAMPLE";

		private readonly string root = @"Software\Security.Tests\Handlers\" + Guid.NewGuid().ToString("N");

		public HandlerContext()
		{
			Store = new RegistryDataStore(Registry.LocalMachine, root + @"\Keys", root + @"\Hashes",
				root + @"\Settings", root + @"\Dpapi", root + @"\CacheKeyMapping");
			Values = new Dictionary<string, string>();
		}

		public RegistryDataStore Store { get; private set; }

		public Dictionary<string, string> Values { get; private set; }

		public IDataStore DataStore { get { return Store; } }

		public ISettings Settings { get { return this; } }

		public ISecurity Security { get { return this; } }

		public string PrimaryDomainName { get { return DOMAIN; } }

		/// <summary>
		/// The lookups and validations a handler sends on (the NPS handler) go to the handlers of
		/// the service.
		/// </summary>
		public AuthLiteMessage ProcessMessage(AuthLiteMessage message)
		{
			if (message.LookupRequestMessage != null)
				return Send(new Melvator.AuthLite.Service.MessageHandlers.StandardLookupHandlerFactory(), message);
			if (message.ValidationRequestMessage != null)
				using (var factory = new Melvator.AuthLite.Service.MessageHandlers.StandardValidationHandlerFactory())
					return Send(factory, message);
			throw new NotSupportedException();
		}

		/// <summary>
		/// Runs one message through a fresh handler of the factory, as the service does.
		/// </summary>
		public AuthLiteMessage Send(IMessageHandlerFactory factory, AuthLiteMessage message)
		{
			using (IMessageHandler handler = factory.CreateNewMessageHandler(this))
				return handler.HandleMessage(message, this);
		}

		public string GetString(string name)
		{
			return Values[name];
		}

		public string GetString(string name, string defaultValue)
		{
			string value;
			return Values.TryGetValue(name, out value) ? value : defaultValue;
		}

		public string GetFqdnDomain(string netbiosDomain)
		{
			throw new KeyNotFoundException(netbiosDomain);
		}

		public DomainConfigUtil.DomainInfo GetDomainInfo()
		{
			return new DomainConfigUtil.DomainInfo { MachineRole = DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RolePrimaryDomainController };
		}

		public bool MatchesIPAddressRangeList(string settingName, IPAddress candidate)
		{
			return false;
		}

		public AccessCheckStatus CheckAccessGranted(string setting, string username, string domain, string defaultSddl)
		{
			string sddl;
			if (!Values.TryGetValue(setting, out sddl))
			{
				if (defaultSddl == null)
					throw new KeyNotFoundException(setting);
				sddl = defaultSddl;
			}
			return sddl.Contains("(A;;FR;;;WD)") ? AccessCheckStatus.AccessGranted : AccessCheckStatus.AccessDenied;
		}

		public void Dispose()
		{
			Store.Dispose();
			Registry.LocalMachine.DeleteSubKeyTree(root, false);
		}

		/// <summary>
		/// A YubiKey OTP as a key types it: ModHex of the public ID and of the AES-128 block
		/// uid(6) counter(2, little-endian) timestamp(3) use(1) random(2) crc(2).
		/// </summary>
		public static string MakeOtp(byte[] publicId, byte[] aesKey, byte[] uid, int counter, int use)
		{
			byte[] plain = new byte[16];
			Array.Copy(uid, plain, 6);
			plain[6] = (byte)counter;
			plain[7] = (byte)(counter >> 8);
			plain[8] = 0x21;
			plain[11] = (byte)use;
			plain[12] = 0x5a;
			int crc = 0xffff;
			for (int i = 0; i < 14; i++)
			{
				crc ^= plain[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
			}
			crc = ~crc;
			plain[14] = (byte)crc;
			plain[15] = (byte)(crc >> 8);
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				byte[] cipher = aes.CreateEncryptor(aesKey, null).TransformFinalBlock(plain, 0, 16);
				return ModHex.Encode(publicId) + ModHex.Encode(cipher);
			}
		}

		/// <summary>
		/// A six-digit TOTP code (RFC 6238, HMAC-SHA1, 30-second steps) for a step offset from now.
		/// </summary>
		public static string MakeTotp(byte[] secret, int stepOffset)
		{
			long step = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds / 30 + stepOffset;
			byte[] counter = BitConverter.GetBytes(step);
			Array.Reverse(counter);
			byte[] hash = new HMACSHA1(secret).ComputeHash(counter);
			int offset = hash[19] & 0xf;
			int binary = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
			return (binary % 1000000).ToString("D6");
		}

		/// <summary>
		/// Sets up a hardware-key token through the provisioning handler.
		/// </summary>
		public AuthLiteProvisionStatus Provision(byte[] publicId, byte[] aesKey, string username)
		{
			return Send(new Melvator.AuthLite.Service.MessageHandlers.StandardProvisioningMessageHandlerFactory(), new AuthLiteMessage
			{
				ProvisionRequestMessage = new AuthLiteProvisionRequest { PublicId = publicId, AesKey = aesKey, Username = username, Domain = DOMAIN }
			}).ProvisionResponseMessage.Status;
		}
	}
}
