/*
 * Validates an MS-CHAPv2 challenge/response in which the request's OTP takes the place of the
 * username in the challenge hash. On success it also returns the password-hash hash, the
 * authenticator response and the MPPE send and receive keys. The factory copies its configured
 * single-factor flag onto each handler it creates. HandleMessage passes the context to the base
 * first, because the two-factor path reads Context.DataStore and the Windows path uses the
 * inherited interop client and handle. ValidateMsChap2 picks one of three password-hash sources:
 * the fixed empty-password hash, a hash stored for the user, or Windows via
 * CheckChallengeResponse; the derivations run only when the result is Valid.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using log4net;
using Melvator.Configuration;
using Melvator.Util;
using Melvator.YubiAuth;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Common;
using Melvator.AuthLite.Audit;
using Melvator.AuthLite.SSPI;
using Melvator.AuthLite.DataStore;
using Mono.Security.Cryptography;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// An authentication message handler factory for MS-CHAPv2 message handlers.
	/// </summary>
	public class MsChap2ValidationMessageHandlerFactory : CsaLibraryMessageHandlerFactoryBase<MsChap2ValidationMessageHandler>, IConfigurable
	{
		/// <summary>
		/// Stays false until Configure runs, so an unconfigured factory produces two-factor
		/// handlers.
		/// </summary>
		bool allowSingleFactorAuthentication = false;

		#region IConfigurable Members
		/// <summary>
		/// IConfigurable implementation.  The following properties are recognized:
		/// 
		///		AllowSingleFactorAuthentication: <"true"|"false"> - Default: false.  
		///		Set to true to disable two-factor MSCHAPv2 authentication.
		/// </summary>
		/// <param name="config"></param>
		public void Configure(IConfiguration config)
		{
			// A missing setting falls back to false, keeping two-factor validation.
			allowSingleFactorAuthentication = config.GetBool("AllowSingleFactorAuthentication", false);
		}
		#endregion

		/// <summary>
		/// Factory method for new message handlers.
		/// </summary>
		/// <returns></returns>
		public override MsChap2ValidationMessageHandler CreateNewMessageHandler(IAuthContext context)
		{
			MsChap2ValidationMessageHandler handler = base.CreateNewMessageHandler(context);
			// The bool is copied by value, so changing the factory's setting later does not affect
			// handlers already created.
			handler.AllowSingleFactorAuthentication = allowSingleFactorAuthentication;
			return handler;
		}
	}

	/// <summary>
	/// A RADIUS authentication message handler for evaluating MS-CHAPv2 authentication responses.
	/// This message handler requires that the MS-CHAPv2 authentication challenge
	/// and response are already available.
	/// </summary>
	public class MsChap2ValidationMessageHandler : CsaLibraryMessageHandlerBase
	{
		static readonly ILog log = LogManager.GetLogger(typeof(MsChap2ValidationMessageHandler));

		protected const string AUDIT_SUBSYSTEM = "MsChapV2";

		/// <summary>
		/// Used as the password hash when single-factor mode is on, so the NT response is checked
		/// over an empty password and the OTP alone.
		/// </summary>
		static readonly byte[] HASH_EMPTY_PASSWORD = Hex.Decode("3125188c8daba47d39b6c5ee641c39e7");

		bool allowSingleFactorAuthentication = false;
		#region public variables
		/// <summary>
		/// When true, the NT response is validated against the hash of an empty password, so only
		/// the OTP is needed. When false, the user's stored password hash is used, or the
		/// challenge/response is passed to Windows when no hash is stored.
		/// </summary>
		public bool AllowSingleFactorAuthentication
		{
			get { return allowSingleFactorAuthentication; }
			set { allowSingleFactorAuthentication = value; }
		}
		#endregion

		#region public functions
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Required implementation of IAuthMessageListener.
		/// </summary>
		public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
		{
			// Required to make the context available for validation.
			base.HandleMessage(message, context);

			AuthLiteMsChap2ValidationRequest request = message.MsChap2ValidationRequestMessage;
			AuthLiteMsChap2ValidationResponse response = ValidateMsChap2(request);
			return new AuthLiteMessage() { MsChap2ValidationResponseMessage = response };
		}
		#endregion

		#region internal functions

		/// <summary>
		/// Audits every outcome. On Valid it fills in the session material; on Invalid the response
		/// carries only the status, and its hash, authenticator response and keys stay unset.
		/// </summary>
		protected AuthLiteMsChap2ValidationResponse ValidateMsChap2(AuthLiteMsChap2ValidationRequest request)
		{
			log.DebugFormat("Processing MS-CHAPv2 validation request: {0}", request);

			AuthLiteMsChap2ValidationStatus validationResult;
			byte[] passwordHashHash;

			// The flag is read per request; single-factor mode never touches the data store or
			// Windows.
			if (allowSingleFactorAuthentication)
			{
				log.DebugFormat("Performing one-factor authentication.");
				validationResult = ValidateNtResponse(request, HASH_EMPTY_PASSWORD, out passwordHashHash);
			}
			else /*two factor authentication required*/
			{
				log.DebugFormat("Performing two-factor authentication.");

				// The lookup is keyed by the request's username and domain, not the OTP; a null
				// result sends validation to Windows instead of failing.
				AuthLiteHash hash = Context.DataStore.RetrieveHash(request.Username, request.Domain);
				if (hash != null)
				{
					log.DebugFormat("Hash for user {0}\\{1} found.  Validating challenge/response.", hash.Domain, hash.Username);
					// The stored hash is hex text; it is decoded to the raw bytes that the DES
					// step uses as key material.
					byte[] passwordHash = Hex.Decode(hash.PasswordHash);
					validationResult = ValidateNtResponse(request, passwordHash, out passwordHashHash);
				}
				else
				{
					log.DebugFormat("Hash for user {0}\\{1} does not exist in data store.  Passing challenge/response to Windows.",
						request.Domain, request.Username);
					validationResult = ValidateNtResponseExternal(request, out passwordHashHash);
				}
			}

			AuthLiteMsChap2ValidationResponse response = new AuthLiteMsChap2ValidationResponse();
			response.Status = validationResult;
			// Both validators return a non-null hash hash with Valid, so the derivations below
			// always get one.
			if (validationResult == AuthLiteMsChap2ValidationStatus.Valid)
			{
				AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "MS-CHAPv2 challenge/response validated successfully.");

				// PasswordHash carries the hash of the password hash, not the password hash
				// itself.
				response.PasswordHash = passwordHashHash;
				// The OTP again fills the username position, as it did in ChallengeHash.
				response.AuthenticatorResponse = GenerateAuthenticatorResponse(passwordHashHash, request.NtResponse, request.PeerChallenge, request.AuthenticatorChallenge, request.Otp);
				byte[] sendingKey;
				byte[] receivingKey;
				DeriveMppeKeys(passwordHashHash, request.NtResponse, out sendingKey, out receivingKey);
				response.MppeSendingKey = sendingKey;
				response.MppeReceivingKey = receivingKey;
			}
			else
			{
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "MS-CHAPv2 challenge/response failed validation.");
			}

			return response;
		}

		/// <summary>
		/// Used when no hash is stored locally. A zero status from Windows means valid, and the
		/// hash hash that Windows writes into the buffer becomes the result.
		/// </summary>
		AuthLiteMsChap2ValidationStatus ValidateNtResponseExternal(AuthLiteMsChap2ValidationRequest request, out byte[] passwordHashHash)
		{
			// 16 bytes is the size of an MD4 digest, the same size ValidateNtResponse produces;
			// the length goes in by reference so the callee can report how much it wrote.
			byte[] foundHashHash = new byte[16];
			uint foundHashHashLength = (uint)foundHashHash.Length;
			uint localStatus;

			log.DebugFormat("Executing CSALcomClientLib.CheckChallengeResponse().");
			try
			{
				// The challenge hash is built here with the OTP, so Windows receives only the
				// 8-byte hash, not the challenges or the OTP.
				byte[] challengeHash = ChallengeHash(request.AuthenticatorChallenge, request.PeerChallenge, request.Otp);

				InteropClient.CheckChallengeResponse(InteropHandle, System.Environment.MachineName,
					request.Domain, request.Username, challengeHash, (uint)challengeHash.Length, request.NtResponse, (uint)request.NtResponse.Length,
					foundHashHash, ref foundHashHashLength, out localStatus);
				
			}
			catch (Exception ex)
			{
				log.Error("Call to CSALcomClientLib.CheckChallengeResponse() threw an exception.", ex);
				// Rethrowing leaves this request with no status and no audit entry, since
				// ValidateMsChap2 audits only after this returns.
				throw;
			}

			log.DebugFormat("CSALcomClientLib.CheckChallengeResponse() returned: {0}", localStatus);

			AuthLiteMsChap2ValidationStatus result;
			// Any nonzero status, whatever its cause, is reported as Invalid.
			if (localStatus == 0)
			{
				result = AuthLiteMsChap2ValidationStatus.Valid;
				passwordHashHash = foundHashHash;
			}
			else
			{
				result = AuthLiteMsChap2ValidationStatus.Invalid;
				passwordHashHash = null;
			}

			return result;
		}

		/// <summary>
		/// Recomputes the NT response the peer should have sent and compares it byte for byte; on a
		/// match it returns the MD4 of the password hash for the later derivations.
		/// </summary>
		AuthLiteMsChap2ValidationStatus ValidateNtResponse(AuthLiteMsChap2ValidationRequest request, byte[] passwordHash, out byte[] passwordHashHash)
		{
			AuthLiteMsChap2ValidationStatus result;
			byte[] ntResponseCalc = GenerateNtResponse(request.AuthenticatorChallenge, request.PeerChallenge, passwordHash, request.Otp);
			if (ByteUtil.AreEqual(ntResponseCalc, request.NtResponse))
			{
				log.DebugFormat("Response validated.  Returning success.");
				result = AuthLiteMsChap2ValidationStatus.Valid;

				// MD4 here comes from Mono.Security.Cryptography; MS-CHAPv2 uses the MD4 of the
				// password hash for the authenticator response and the MPPE keys.
				using (MD4 md4 = MD4.Create())
				{
					passwordHashHash = md4.ComputeHash(passwordHash);
				}
			}
			else
			{
				log.DebugFormat("Response invalid.  Returning failure.");
				result = AuthLiteMsChap2ValidationStatus.Invalid;
				passwordHashHash = null;
			}
			return result;
		}

		byte[] GenerateNtResponse(byte[] authenticatorChallenge, byte[] peerChallenge, byte[] passwordHash, string username)
		{
			// Despite the parameter name, every caller passes the OTP here.
			byte[] challengeHash = ChallengeHash(authenticatorChallenge, peerChallenge, username);
			return SSPI.Common.DESL(passwordHash, challengeHash);
		}

		/// <summary>
		/// Takes SHA-1 over the peer challenge, then the authenticator challenge, then the name
		/// bytes, and keeps the first 8 of the 20 digest bytes, as MS-CHAPv2 defines the challenge
		/// hash.
		/// </summary>
		byte[] ChallengeHash(byte[] authenticatorChallenge, byte[] peerChallenge, string username)
		{
			// ASCII encoding replaces any non-ASCII character with a '?' byte.
			byte[] usernameBytes = ASCIIEncoding.ASCII.GetBytes(username);
			byte[] challengeHash = new byte[8];
			using (SHA1 sha = SHA1.Create())
			{
				// Order matters: swapping the two challenges yields a different hash, and no
				// response would match.
				sha.TransformBlock(peerChallenge, 0, peerChallenge.Length, null, 0);
				sha.TransformBlock(authenticatorChallenge, 0, authenticatorChallenge.Length, null, 0);
				sha.TransformFinalBlock(usernameBytes, 0, usernameBytes.Length);
				Buffer.BlockCopy(sha.Hash, 0, challengeHash, 0, challengeHash.Length);
			}

			return challengeHash;
		}

		byte[] GenerateAuthenticatorResponse(byte[] passwordHashHash, byte[] ntResponse, byte[] peerChallenge, byte[] authenticatorChallenge, string username)
		{
			MsChapV2Algorithm algo = new MsChapV2Algorithm();
			byte[] usernameBytes = ASCIIEncoding.ASCII.GetBytes(username);
			return algo.GenerateAuthenticatorResponse(passwordHashHash, ntResponse,
				peerChallenge, authenticatorChallenge, usernameBytes);
		}

		void DeriveMppeKeys(byte[] passwordHashHash, byte[] ntResponse, out byte[] sendingKey, out byte[] receivingKey)
		{
			MsChapV2Algorithm algo = new MsChapV2Algorithm();
			MppeKeys mppeKeys = algo.DeriveKeys(passwordHashHash, ntResponse);
			sendingKey = mppeKeys.SendingKey;
			receivingKey = mppeKeys.ReceivingKey;
		}
		#endregion
	}
}
