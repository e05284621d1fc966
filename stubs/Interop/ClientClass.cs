// Stand-in for the native LSA-side client COM server ("CSALcomClientLib", the ComImport
// ClientClass of Melvator.AuthLite.Interop, which Mono cannot create: it has no COM). It answers the four calls the
// service makes from this machine's own data: GetSettingsBlob and CheckChallengeResponse from the
// registry data store, LookupPublicId and OtpValidate5 from the AuthLite service on this machine
// (127.0.0.1:7455). Every other call is not supported.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.Util;
using Melvator.YubiAuth;
using Mono.Security.Cryptography;
using ProtoBuf;

namespace Melvator.AuthLite.Interop
{
	using RegistryDataStore = Melvator.AuthLite.DataStore.WindowsRegistry.RegistryDataStore;

	public class ClientClass : Client, IClient
	{
		/// <summary>
		/// NTSTATUS of a failed logon.
		/// </summary>
		const uint STATUS_LOGON_FAILURE = 0xC000006D;

		/// <summary>
		/// The setting that carries the settings revision.
		/// </summary>
		const string REVISION_NUMBER = "RevisionNumber";

		/// <summary>
		/// The service on this machine, which the native client reaches through the LSA.
		/// </summary>
		static readonly IPEndPoint SERVICE_ENDPOINT = new IPEndPoint(IPAddress.Loopback, 7455);

		/// <summary>
		/// One store for the process, never disposed: Mono shares one handle among the open keys
		/// of a path, so closing a store's keys would close those of the service's store too.
		/// </summary>
		static readonly Lazy<RegistryDataStore> STORE = new Lazy<RegistryDataStore>(() =>
		{
			RegistryDataStore store = new RegistryDataStore();
			store.Connect();
			return store;
		});

		/// <summary>
		/// The challenge/response check against the account's NT hash as this machine keeps it:
		/// DESL(hash, challenge) must equal the response; on success MD4(hash) is returned.
		/// </summary>
		public virtual void CheckChallengeResponse(lsaHandle lsaHandle, string sourceServer, string domain, string username, byte[] challenge, uint challengeSize, byte[] challengeResponse, uint challengeResponseSize, byte[] passwordHashHash, ref uint passwordHashHashSize, out uint Status)
		{
			Status = STATUS_LOGON_FAILURE;
			AuthLiteHash hash = STORE.Value.RetrieveHash(username, domain);
			if (hash == null || string.IsNullOrEmpty(hash.PasswordHash))
				return;

			byte[] passwordHash = Hex.Decode(hash.PasswordHash);
			if (ByteUtil.AreEqual(SSPI.Common.DESL(passwordHash, challenge), challengeResponse))
			{
				using (MD4 md4 = MD4.Create())
				{
					Buffer.BlockCopy(md4.ComputeHash(passwordHash), 0, passwordHashHash, 0, 16);
				}
				passwordHashHashSize = 16;
				Status = 0;
			}
		}

		public virtual void OtpValidate5(lsaHandle lsaHandle, string domain, string otp_entry, ushort validation_strategy, string source_computer, out uint ValidationStatus, out uint ErrorStatus, out string ErrorMessage, out string DomainOut, out string username, out ushort UserType, out uint Status)
		{
			AuthLiteMessage reply = SendToService(new AuthLiteMessage()
			{
				ValidationRequestMessage = new AuthLiteValidationRequest()
				{
					OtpString = otp_entry,
					Strategy = (AuthLiteValidationStrategy)validation_strategy,
					Source = source_computer
				}
			}, out ErrorStatus, out ErrorMessage, out Status);

			AuthLiteValidationResponse response = reply != null ? reply.ValidationResponseMessage : null;
			ValidationStatus = response != null ? (uint)response.Status : (uint)AuthLiteValidationStatus.Unknown;
			DomainOut = response != null ? response.Domain : null;
			username = response != null ? response.Username : null;
			UserType = response != null ? (ushort)response.UserType : (ushort)0;
		}

		/// <summary>
		/// The settings of this machine's data store; status 2 when the caller's revision is
		/// current, else 1 with the settings as a protobuf AuthLiteSettingsResponse.
		/// </summary>
		public virtual void GetSettingsBlob(lsaHandle lsaHandle, uint revision, out uint GetSettingsBlobStatus, out uint ErrorStatus, out string ErrorMessage, out byte[] blob, out uint Status)
		{
			ErrorStatus = 0;
			ErrorMessage = null;
			blob = null;
			Status = 0;
			RegistryDataStore store = STORE.Value;
			AuthLiteSetting current = store.RetrieveSetting(REVISION_NUMBER);
			if (current != null && current.Value == revision.ToString())
			{
				GetSettingsBlobStatus = 2;
				return;
			}

			AuthLiteSettingsResponse settings = new AuthLiteSettingsResponse();
			foreach (string name in store.ListSettings())
			{
				settings.SettingPairs.Add(new AuthLiteSettingPair() { SettingName = name, SettingValue = store.RetrieveSetting(name).Value });
			}
			using (MemoryStream stream = new MemoryStream())
			{
				Serializer.Serialize(stream, settings);
				blob = stream.ToArray();
			}
			GetSettingsBlobStatus = 1;
		}

		public virtual void LookupPublicId(lsaHandle lsaHandle, string domain, string otp_entry, ushort lookup_scope, out uint LookupStatus, out uint ErrorStatus, out string ErrorMessage, out string DomainOut, out string FQDNDomainOut, out string UsernameOut, out ushort UserTypeOut, out uint Status)
		{
			AuthLiteMessage reply = SendToService(new AuthLiteMessage()
			{
				LookupRequestMessage = new AuthLiteLookupRequest()
				{
					OtpString = otp_entry,
					Scope = (AuthLiteLookupScope)lookup_scope
				}
			}, out ErrorStatus, out ErrorMessage, out Status);

			AuthLiteLookupResponse response = reply != null ? reply.LookupResponseMessage : null;
			// The native client counts 1 as found.
			LookupStatus = (response != null && response.Status == AuthLiteLookupStatus.Found) ? 1u : 0u;
			DomainOut = response != null ? response.Domain : null;
			FQDNDomainOut = response != null ? response.FQDNDomain : null;
			UsernameOut = response != null ? response.Username : null;
			UserTypeOut = response != null ? (ushort)response.UserType : (ushort)0;
		}

		/// <summary>
		/// One request to the service's socket: a little-endian length, then the message, each way.
		/// A failed connection gives Status 1; an error reply gives its code and text.
		/// </summary>
		static AuthLiteMessage SendToService(AuthLiteMessage request, out uint ErrorStatus, out string ErrorMessage, out uint Status)
		{
			ErrorStatus = 0;
			ErrorMessage = null;
			Status = 0;
			AuthLiteProtocol protocol = new AuthLiteProtocol();
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect(SERVICE_ENDPOINT);
					NetworkStream stream = client.GetStream();
					BinaryWriter writer = new BinaryWriter(stream);
					BinaryReader reader = new BinaryReader(stream);

					using (MemoryStream buffer = new MemoryStream())
					{
						protocol.WriteMessage(buffer, request);
						writer.Write((uint)buffer.Length);
						writer.Write(buffer.ToArray());
						writer.Flush();
					}

					int length = (int)reader.ReadUInt32();
					AuthLiteMessage reply = protocol.ReadMessage(new MemoryStream(reader.ReadBytes(length)));
					if (reply.ErrorMessage != null)
					{
						ErrorStatus = (uint)reply.ErrorMessage.Code;
						ErrorMessage = reply.ErrorMessage.Message;
					}
					return reply;
				}
			}
			catch (Exception ex)
			{
				ErrorMessage = ex.Message;
				Status = 1;
				return null;
			}
		}

		#region not supported by the stand-in
		public virtual short GetKeyState() { throw new NotSupportedException(); }
		public virtual void PasswordManagement(lsaHandle lsaHandle, ushort operation, string otp_entry, string domain, string username, string plain_password, string new_plain_password, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, out string ErrorMessage, out string Password, out uint Status) { throw new NotSupportedException(); }
		public virtual void OtpValidate(lsaHandle lsaHandle, string domain, string otp_entry, string plain_password, out uint ValidationStatus, out uint ErrorStatus, out string ErrorMessage, out string DomainOut, out string username, out string Password, out uint Status) { throw new NotSupportedException(); }
		public virtual void HashValidate(lsaHandle lsaHandle, string domain, string username, byte[] password_hash, ushort password_hash_length, out uint ValidationStatus, out uint ErrorStatus, out string ErrorMessage, out string DomainOut, out uint Status) { throw new NotSupportedException(); }
		public virtual void AddCredential(lsaHandle lsaHandle, byte[] luid, short luid_length, string name, byte[] value, short value_length, out uint AddCredentialStatus, out uint ErrorStatus, out string ErrorMessage, out uint Status) { throw new NotSupportedException(); }
		public virtual void GetCredential(lsaHandle lsaHandle, byte[] luid, short luid_length, string name, out uint GetCredentialStatus, out uint ErrorStatus, out string ErrorMessage, byte[] value, ref short ValueBufferLength, out uint Status) { throw new NotSupportedException(); }
		public virtual void GetPartitionSetting(lsaHandle lsaHandle, string name, out uint GetPartitionSettingStatus, out uint ErrorStatus, out string ErrorMessage, out string value, out uint Status) { throw new NotSupportedException(); }
		public virtual void ComputeNTOWFv2(lsaHandle lsaHandle, string realDomain, string realUsername, string clientDomain, string clientUsername, byte[] nTOWFv2, ref uint nTOWFv2Size, out uint Status) { throw new NotSupportedException(); }
		public virtual void GetPolicyString(lsaHandle lsaHandle, string valueName, string valueDefault, ushort checkPartition, out string valueOut, out uint Status) { throw new NotSupportedException(); }
		public virtual void OtpValidate2(lsaHandle lsaHandle, string domain, string otp_entry, string plain_password, bool replay_window, out uint ValidationStatus, out uint ErrorStatus, out string ErrorMessage, out string DomainOut, out string username, out string Password, out uint Status) { throw new NotSupportedException(); }
		public virtual void OtpValidate3(lsaHandle lsaHandle, string domain, string otp_entry, string plain_password, bool replay_window, out uint ValidationStatus, out uint ErrorStatus, out string ErrorMessage, out string DomainOut, out string username, out string Password, out ushort UserType, out uint Status) { throw new NotSupportedException(); }
		public virtual void OtpValidate4(lsaHandle lsaHandle, string domain, string otp_entry, string plain_password, string plain_new_password, bool replay_window, out uint ValidationStatus, out uint ErrorStatus, out string ErrorMessage, out string DomainOut, out string username, out string Password, out string NewPassword, out ushort UserType, out uint Status) { throw new NotSupportedException(); }
		public virtual void TestPasswordHashHash(lsaHandle lsaHandle, string domain, string username, byte[] passwordHashHash, uint passwordHashHashSize, out uint hashValidationStatus, out uint Status) { throw new NotSupportedException(); }
		public virtual void PasswordManagement2(lsaHandle lsaHandle, ushort operation, string otp_entry, string domain, string username, string plain_password, string new_plain_password, byte[] RemoteKeyPublicID, ushort RemoteKeyPublicIDSize, byte[] RemoteKeyAES, ushort RemoteKeyAESSize, byte[] RemoteKeyPrivateID, ushort RemoteKeyPrivateIDSize, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, out string ErrorMessage, out string Password, byte[] RemoteKeyPrivateIDOut, ref ushort RemoteKeyPrivateIDOutSize, out uint Status) { throw new NotSupportedException(); }
		public virtual void PasswordManagement3(lsaHandle lsaHandle, ushort operation, string otp_entry, string domain, string username, string plain_password, string new_plain_password, byte[] RemoteKeyPublicID, ushort RemoteKeyPublicIDSize, byte[] RemoteKeyAES, ushort RemoteKeyAESSize, byte[] RemoteKeyPrivateID, ushort RemoteKeyPrivateIDSize, bool SetupCR, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, out string ErrorMessage, out string Password, byte[] RemoteKeyPrivateIDOut, ref ushort RemoteKeyPrivateIDOutSize, out uint Status) { throw new NotSupportedException(); }
		public virtual void SafeHashValidate(lsaHandle lsaHandle, string domain, string username, Array password_hash, out uint ValidationStatus, out uint ErrorStatus, out string ErrorMessage, out string DomainOut, out uint Status) { throw new NotSupportedException(); }
		public virtual void SafeAddCredential(lsaHandle lsaHandle, Array luid, string name, Array value, out uint AddCredentialStatus, out uint ErrorStatus, out string ErrorMessage, out uint Status) { throw new NotSupportedException(); }
		public virtual void SafeGetCredential(lsaHandle lsaHandle, Array luid, string name, out uint GetCredentialStatus, out uint ErrorStatus, out string ErrorMessage, out byte[] value, out uint Status) { throw new NotSupportedException(); }
		public virtual void SafeCheckChallengeResponse(lsaHandle lsaHandle, string sourceServer, string domain, string username, Array challenge, Array challengeResponse, out byte[] passwordHashHash, out uint Status) { throw new NotSupportedException(); }
		public virtual void SafeComputeNTOWFv2(lsaHandle lsaHandle, string realDomain, string realUsername, string clientDomain, string clientUsername, out byte[] nTOWFv2, out uint Status) { throw new NotSupportedException(); }
		public virtual void SafeTestPasswordHashHash(lsaHandle lsaHandle, string domain, string username, Array passwordHashHash, out uint hashValidationStatus, out uint Status) { throw new NotSupportedException(); }
		public virtual void SafePasswordManagement2(lsaHandle lsaHandle, ushort operation, string otp_entry, string domain, string username, string plain_password, string new_plain_password, Array RemoteKeyPublicID, Array RemoteKeyAES, Array RemoteKeyPrivateID, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, out string ErrorMessage, out string Password, out byte[] RemoteKeyPrivateIDOut, out uint Status) { throw new NotSupportedException(); }
		public virtual void SafePasswordManagement3(lsaHandle lsaHandle, ushort operation, string otp_entry, string domain, string username, string plain_password, string new_plain_password, Array RemoteKeyPublicID, Array RemoteKeyAES, Array RemoteKeyPrivateID, bool SetupCR, out uint ProvisionStatus, out uint ValidationStatus, out uint PasswordStatus, out uint ProgramStatus, out uint ErrorStatus, out string ErrorMessage, out string Password, out byte[] RemoteKeyPrivateIDOut, out uint Status) { throw new NotSupportedException(); }
		public virtual void GetActiveLogonProcesses(lsaHandle lsaHandle, out string[] activeLogonProcesses, out string[] activeLogonFilenames, out uint Status) { throw new NotSupportedException(); }
		public virtual void GetActiveLogonProcesses2(lsaHandle lsaHandle, out string[] activeLogonProcesses, out string[] activeLogonFilenames, out string[] activeLogonCommandLines, out uint Status) { throw new NotSupportedException(); }
		#endregion
	}
}
