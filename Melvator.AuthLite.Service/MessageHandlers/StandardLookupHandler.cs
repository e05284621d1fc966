using System;
using System.Text;
using System.Collections.Generic;
using log4net;
using System.Security.Cryptography;

using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.DataStore.Sql;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.Audit;
using Melvator.AuthLite.DataStore;
using Melvator.Security;
using Melvator.Util;
using Melvator.YubiAuth;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Handles OTP lookup messages and provides the necessary user data.
	/// </summary>
	/// <remarks>
	/// This class contains state and should not be shared between message handler invocations.
	/// </remarks>
	public class StandardLookupHandler : MessageHandlerBase
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(StandardLookupHandler));
		private const string AUDIT_SUBSYSTEM = "OtpLookup";

		/// <summary>
		/// The Public ID of the key, which is stored within plaintext OTP
		/// messages as a prefix before the token data.  In default AUTH/Lite
		/// configurations, public ID's are used to identify different YubiKey onetime-use accounts,
		/// but do not necessarily identify a unique user to the O/S.
		/// </summary>
		private byte[] publicIdBytes;

		/// <summary>
		/// A hash of the public ID of the key, which is stored within plaintext OTP
		/// messages as a prefix before the token data.  The hash is performed with
		/// MD5, which is fast enough and secure enough for this purpose.  The MD5 hash
		/// is stored in the auth lite database to identify unique keys belonging
		/// to a user.
		/// </summary>
		private string publicIdHash;

		/// <summary>
		/// Components of the parsed OTP.
		/// </summary>
		private AuthUtil.ParsedOTPData parsed;

		/// <summary>
		/// The retrieved user data.
		/// </summary>
		private AuthLiteKey userData;

		/// <summary>
		/// Stores where we found data.
		/// </summary>
		private AuthLiteLookupScope foundScope = AuthLiteLookupScope.NONE;

		/// <summary>
		/// Fields to retrieve.
		/// </summary>
		private static AuthLiteKey.Fields RETRIEVE_FIELDS = AuthLiteKey.Fields.Username | AuthLiteKey.Fields.Domain;

		/// <summary>
		/// Releases the decoded public ID and the retrieved key after base disposal.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			DisposeUtil.SafeDispose(publicIdBytes);
			DisposeUtil.SafeDispose(userData);
		}

		/// <summary>
		/// Handles a message by performing a user/domain lookup given an OTP.
		/// </summary>
		/// <param name="message"><see cref="Melvator.AuthLite.Auth.IMessageHandler.HandleMessage"/></param>
		/// <param name="context">The authentication context.</param>
		/// <returns>The response message containing user/domain information associated with the OTP.</returns>
		public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
		{
			base.HandleMessage(message,context);
			AuthLiteLookupRequest request = message.LookupRequestMessage;
			AuthLiteLookupResponse response = LookupRequest(request);
			return new AuthLiteMessage() { LookupResponseMessage = response };
		}

		/// <summary>
		/// Handles a request for key information according to the specified request.
		/// </summary>
		/// <param name="request">The request to handle.</param>
		/// <returns>A response containing the OTP owner's credentials.</returns>
		private AuthLiteLookupResponse LookupRequest(AuthLiteLookupRequest request)
		{
			log.InfoFormat("Looking up request: {0}", request);

			// An unspecified scope is treated as a registry-only lookup.
			if (request.Scope == AuthLiteLookupScope.NONE)
				request.Scope = AuthLiteLookupScope.REGISTRY;

			AuthLiteLookupResponse response = new AuthLiteLookupResponse();
			try
			{
				if (AuthUtil.TryParseOTPAndCredentials(Context, request.OtpString, null, out parsed))
				{
					// Resets foundScope so RetrieveUserData can tell whether this request found
					// anything.
					foundScope = AuthLiteLookupScope.NONE;
					
					if (parsed.otp_type == AuthUtil.OTPType.YUBIKEY)
					{
						// The order matters. SplitOtp fills publicIdBytes, HashPublicId needs
						// those bytes, and RetrieveUserData needs the hash.
						SplitOtp(parsed.otp_string);

						HashPublicId();

						RetrieveUserData(request.Scope);

						response.Username = userData.Username;
						response.Domain = userData.Domain;
						try
						{
							// A failure to resolve the fully qualified domain leaves FQDNDomain
							// unset but does not fail the lookup.
							response.FQDNDomain = Context.Settings.GetFqdnDomain(response.Domain);
						}
						catch (Exception ex)
						{
							log.DebugFormat("{0} caught from GetFqdnDomain; assuming it's harmless.", ex.GetType().ToString());
						}
						response.Status = AuthLiteLookupStatus.SUCCESS;

						// A stored password hash for the user marks a non-cached account as a
						// PASSWORD user; otherwise it is an OTP user.
						AuthLiteHash hashrec = Context.DataStore.RetrieveHash(response.Username, response.Domain);

						if (foundScope == AuthLiteLookupScope.CACHED)
						{
							response.UserType = AuthLiteUserType.CACHED;
						}
						else
						{
							if (hashrec != null)
							{
								response.UserType = AuthLiteUserType.PASSWORD;
							}
							else
							{
								response.UserType = AuthLiteUserType.OTP;
							}
						}
					}
					else if (parsed.otp_type == AuthUtil.OTPType.OATH)
					{
						// OATH lookups go by the parsed username, so no public ID is split or
						// hashed for them.
						RetrieveUserData(request.Scope);
						response.Username = userData.Username;
						response.Domain = userData.Domain;
						try
						{
							response.FQDNDomain = Context.Settings.GetFqdnDomain(response.Domain);
						}
						catch (Exception ex)
						{
							log.DebugFormat("{0} caught from GetFqdnDomain; assuming it's harmless.", ex.GetType().ToString());
						}
						response.Status = AuthLiteLookupStatus.SUCCESS;
						response.UserType = AuthLiteUserType.OTP;	// OATH passwords always apply to a keyful account
					}
					else
					{
						// Any other OTP type is reported the same way as an unknown key.
						throw new UnknownPublicIdException();
					}

					AuditLog.Success(Context, AUDIT_SUBSYSTEM, response.Username, response.Domain, "OTP looked up successfully.");
				}
				else
				{
					response = new AuthLiteLookupResponse();
					response.Status = AuthLiteLookupStatus.FAIL_UNKNOWN_ERROR;
					AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.OtpString, null, "Invalid OTP string.");
				}
			}
			catch (UnknownPublicIdException unpid)
			{
				response = new AuthLiteLookupResponse();
				response.Status = AuthLiteLookupStatus.FAIL_NO_KEY;

				string details = string.Format("Record not found for public ID: {0}", unpid.Message);

				// bypass public registry explosion issues that may arise from Yubikey-formatted password lookups...
				DomainConfigUtil.DomainInfo domInfo = Context.Settings.GetDomainInfo();
				// For registry scopes, the failure is written to the audit log only on domain
				// controllers. Elsewhere it is just logged at info level.
				if (request.Scope == AuthLiteLookupScope.REGISTRY || request.Scope == AuthLiteLookupScope.REGISTRY_AND_CACHED)
				{
					if (domInfo.MachineRole == DomainConfigUtil.DSROLE_MACHINE_ROLE.DOMAIN_CTRL || domInfo.MachineRole == DomainConfigUtil.DSROLE_MACHINE_ROLE.BACKUP_DOMAIN_CTRL)
					{
						AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.OtpString, null, details);
					}
					else
					{
					log.Info(details);
					}
				}
				else
				{
					log.Info(details);
				}
			}
			catch (YubiDecodeException)
			{
				response = new AuthLiteLookupResponse();
				response.Status = AuthLiteLookupStatus.FAIL_UNKNOWN_ERROR;
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.OtpString, null, "Invalid OTP string.");
			}
			log.InfoFormat("Returning response: {0}", response);
			return response;
		}

		/// <summary>
		/// Splits the OTP string into its associated components.
		/// </summary>
		/// <param name="otp">The OTP string.</param>
		private void SplitOtp(string otp)
		{
			/* Retrieve payload (32 bytes encrypted) and public ID */
			log.DebugFormat("Splitting OTP string.");
			string publicId, tokenCipherText;
			ModHexClass hexClass = ModHex.Classify(otp);
			YubiTokenDecoder.SplitYubiString(otp, out publicId, out tokenCipherText);
			// The ModHex class found for the whole OTP decides how the public ID is normalized and
			// decoded.
			publicIdBytes = ModHex.Decode(YubiTokenDecoder.NormalizePublicId(publicId,hexClass), (hexClass==ModHexClass.RECOVERY));
		}

		/// <summary>
		/// Computes the MD5 hash of the public ID for users who possess
		/// onetime-use keys.
		/// </summary>
		private void HashPublicId()
		{
			/* Compute the MD5 hash of the public ID */
			byte[] hashValue;
			// The hex form of this digest is the key that the data store is searched by.
			using (MD5 md5 = new MD5CryptoServiceProvider())
				hashValue = md5.ComputeHash(publicIdBytes);
			publicIdHash = Hex.Encode(hashValue);
			log.DebugFormat("Computed public ID hash: {0}", publicIdHash);
		}

		/// <summary>
		/// Retrieves the user credentials associated with the OTP.
		/// </summary>
		private void RetrieveUserData(AuthLiteLookupScope scope)
		{
			log.DebugFormat("Retrieving user data for public ID: {0}", publicIdHash);
			AuthLiteKey retrieveData=null;
			StringBuilder logdata = new StringBuilder();
			// The registry is searched only when the scope includes it. With CACHED scope this
			// part is skipped.
			if(scope==AuthLiteLookupScope.REGISTRY || scope == AuthLiteLookupScope.REGISTRY_AND_CACHED)
			{
				switch (parsed.otp_type)
				{
					case AuthUtil.OTPType.YUBIKEY:
						retrieveData = Context.DataStore.RetrieveAuthLiteKey
							(publicIdHash, RETRIEVE_FIELDS);
						if(retrieveData!=null)
						{
							foundScope=AuthLiteLookupScope.REGISTRY;
						}
						else
						{
							logdata.AppendFormat("Yubikey lookup: Unknown public ID: {0}. ", publicIdHash);
						}
						
						break;
					case AuthUtil.OTPType.OATH:
						IList<AuthLiteKey> list = Context.DataStore.RetrieveAuthLiteKeys(parsed.username, null,
							RETRIEVE_FIELDS);
						if (list != null && list.Count > 0)
						{
							// When the user has several keys, the first one listed is used.
							retrieveData = list[0];
							foundScope=AuthLiteLookupScope.REGISTRY;
						}
						else
						{
							logdata.AppendFormat("OATH lookup: Unknown user: {0}.  ", parsed.username);
						}
						break;
				}
			}
			// Only YubiKey OTPs fall back to the cached mapping, and only when the scope allows
			// cached lookups.
			if (retrieveData == null &&
				parsed.otp_type == AuthUtil.OTPType.YUBIKEY &&
				(scope==AuthLiteLookupScope.REGISTRY_AND_CACHED ||
				scope == AuthLiteLookupScope.CACHED))
			{
				try
				{
					// If CachedKeys store use
					retrieveData = Context.DataStore.RetrieveCachedKeyMapping(publicIdHash);
					if (retrieveData != null)
					{
						foundScope = AuthLiteLookupScope.CACHED;
					}
					else
					{
						logdata.AppendFormat("Cached mapping: Unknown public ID: {0}. ", publicIdHash);
					}
				}
				catch (NotImplementedException)
				{
					// ignore and fail out with the same assumption in the endpoint application
				}
			}

			// foundScope is still NONE when every search came back empty. The message then carries
			// the reasons gathered along the way.
			if (foundScope == AuthLiteLookupScope.NONE)
			{
				throw new UnknownPublicIdException(logdata.ToString());
			}

			userData = retrieveData;
			log.DebugFormat("Retrieved user data for user: {0}/{1}", retrieveData.Domain, retrieveData.Username);
		}
	}
}
