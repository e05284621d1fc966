/*
 * Checks NTLM authentication requests by recomputing the expected response from a user hash and
 * comparing it with the one the client sent. HandleMessage unwraps the request and passes it to
 * ValidateRequest, which takes the NTLMv2 path when the peer response parses as NTLMv2 and the
 * NTLMv1 path otherwise. Both paths look up the hash in the data store first and fall back to the
 * hash carried in the request. They record success or failure in the audit log and fill in the
 * shared response object with a status and, on success, the session base key. Validation failures
 * are thrown as exceptions and become an InvalidAccount response in ValidateRequest.
 */
using System;
using Melvator.AuthLite.Audit;
using Melvator.AuthLite.Common;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.SSPI;
using Melvator.YubiAuth;
using log4net;
using Melvator.Util;
using Melvator.AuthLite.DataStore;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Validates NTLM authentication requests.
	/// </summary>
	public class NtlmValidationMessageHandler : MessageHandlerBase
	{
		private const string AUDIT_SUBSYSTEM = "NtlmValidation"; //$NON-NLS$
        private readonly static ILog log = LogManager.GetLogger(typeof(NtlmValidationMessageHandler));

        /// <summary>
        /// The factory sets this from the LSA registry value; at 5 or higher DoNtlmV1 rejects every
        /// NTLMv1 request.
        /// </summary>
        private int lmCompatibilityLevel;
        /// <summary>
        /// Maximum age accepted for an NTLMv2 response timestamp, measured against DateTime.Now in
        /// ValidateTimestamp.
        /// </summary>
        private TimeSpan validTimestampWindow = NtlmValidationMessageHandlerFactory.DEFAULT_NTLM_TIMESTAMP_WINDOW;

        public TimeSpan ValidTimestampWindow
        {
            get { return validTimestampWindow; }
            set { validTimestampWindow = value; }
        }

        public int LmCompatibilityLevel
        {
            get { return lmCompatibilityLevel; }
            set { lmCompatibilityLevel = value; }
        }

        public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
		{
			base.HandleMessage(message, context);

            AuthLiteNtlmValidationRequest request = message.NtlmValidationRequestMessage;

            AuthLiteNtlmValidationResponse response = ValidateRequest(request);

            return new AuthLiteMessage() { NtlmValidationResponsMessage = response };
		}

		/// <summary>
		/// Fills and returns a new response object. An NtlmValidationException or NtlmException
		/// from either path becomes an InvalidAccount status with no session key, while any other
		/// exception type propagates to the caller.
		/// </summary>
		public AuthLiteNtlmValidationResponse ValidateRequest(AuthLiteNtlmValidationRequest request)
		{
			log.DebugFormat("Validating NTLM request: {0}", request);

			AuthLiteNtlmValidationResponse response = new AuthLiteNtlmValidationResponse();

			try
			{
				// Only the format of PeerResponse chooses the protocol; LmCompatibilityLevel is
				// consulted only on the v1 path.
				if (NtlmV2Response.IsNtlmV2Response(request.PeerResponse))
				{
					DoNtlmV2(request, response);
				}
				else
				{
					DoNtlmV1(request, response);
				}
			}
			catch (NtlmValidationException e)
			{
				log.Debug("NTLM Validation Failed.", e);
				// Failures thrown from ValidateResponseParameters have already written their own
				// audit entry, so those cases are audited twice.
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "Authentication failed."); //$NON-NLS-1$ //$NON-NLS-2$
				response.Status = AuthLiteHashValidationStatus.InvalidAccount;
				response.UserSessionKey = null;
			}
			catch (NtlmException e)
			{
				log.Debug("NTLM Error.", e);
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "Authentication failed."); //$NON-NLS-1$ //$NON-NLS-2$
				response.Status = AuthLiteHashValidationStatus.InvalidAccount;
				response.UserSessionKey = null;
			}

			return response;
		}

		private void DoNtlmV1(AuthLiteNtlmValidationRequest request, AuthLiteNtlmValidationResponse response)
		{
			// Levels 0 to 4 allow NTLMv1. For example, the default of 3 passes, while 5 throws
			// before any hash lookup.
			if (lmCompatibilityLevel >= 5)
			{
				throw new NtlmValidationException(String.Format(@"NTLMv1 not permitted with LmCompatibilityLevel: {0}", lmCompatibilityLevel));
			}

			// Retrieve user's NTLM hash
			AuthLiteHash response_hash = Context.DataStore.RetrieveHash(request.Username, request.Domain);

            byte[] hash;

			// A stored hash takes precedence over the one in the request. It is held as hex text
			// and decoded to bytes to serve as NTOWFv1. With neither, the user is treated as
			// unknown.
			if (response_hash != null)
			{
				log.Debug("User hash found.  Using retreived hash as NTOWFv1.");
                
				hash = Hex.Decode(response_hash.PasswordHash);			
			}
			else if (request.PasswordHash != null && request.PasswordHash.Length > 0)
			{
				log.Debug("No user hash found.  Using given hash as NTOWFv1.");
				hash = request.PasswordHash;
			}
			else
			{
				throw new NtlmValidationException("Unknown user.");
			}

            byte[] session_base_key;
            byte[] response_result;

            // When the client supplies a password hash, no challenge math is done. The hash itself
            // is the expected value, and the client hash overwrites PeerResponse on the caller's
            // request object, so the comparison below checks hash against hash. The session base
            // key is the MD4 of the hash.
            if (request.ClientPasswordHash != null && request.ClientPasswordHash.Length > 0)
            {
                log.Debug("Plain password hash comparison mode");
                response_result = hash;
                request.PeerResponse = request.ClientPasswordHash;
                using (Mono.Security.Cryptography.MD4 md4 = Mono.Security.Cryptography.MD4.Create())
                {
                    session_base_key = md4.ComputeHash(hash);
                }
            }
            else if (request.PeerChallenge == null || request.PeerChallenge.Length == 0 
                        || Array.TrueForAll(request.PeerChallenge, delegate(byte b) { return b == 0; }))
            {
                // A missing, empty or all-zero peer challenge selects the response without
                // extended session security, built from the authenticator challenge alone. The
                // session base key is again the MD4 of the hash.
                log.Debug("No peer challenge present.  Calculating NTLMv1 response without extended session security.");

                response_result = SSPI.Common.ComputeNTLMv1ResponseNoExtendedSessionSecurity(hash, request.ClientUsername, request.ClientDomain, request.AuthenticatorChallenge);

                if (hash == null)
                {
                    session_base_key = new byte[16];
                }
                else
                {
                    using (Mono.Security.Cryptography.MD4 md4 = Mono.Security.Cryptography.MD4.Create())
                    {
                        session_base_key = md4.ComputeHash(hash);
                    }
                }
            }
            else
            {
                // The peer challenge is mixed into the response here, and the helper returns the
                // session base key through its out parameter.
                log.Debug("Peer challenge present.  Calculating NTLMv1 resposne with extended session security.");

                response_result = SSPI.Common.ComputeNTLMv1Response(hash, request.ClientUsername, request.ClientDomain, request.AuthenticatorChallenge, request.PeerChallenge, out session_base_key);
            }

			if (log.IsDebugEnabled)
            {
				log.DebugFormat("Comparing expected response with received response: {0} == {1}", ByteUtil.ToSafeHexString(response_result), ByteUtil.ToSafeHexString(request.PeerResponse));
            }

            // The whole received response must equal the computed one, unlike the prefix check in
            // DoNtlmV2.
            if (ByteUtil.AreEqual(request.PeerResponse, response_result))
            {
				if (log.IsDebugEnabled)
                {
					log.DebugFormat("Responses match.  Session base key: {0}", ByteUtil.ToSafeHexString(session_base_key));
                }
				AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "User authenticated with NTLMv1."); //$NON-NLS-1$ //$NON-NLS-2$
				response.Status = AuthLiteHashValidationStatus.Success;
				response.UserSessionKey = session_base_key;
            }
            else
            {				
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "Authentication failed."); //$NON-NLS-1$ //$NON-NLS-2$
                response.Status = AuthLiteHashValidationStatus.InvalidAccount;
                response.UserSessionKey = null;
            }

        }

		/// <summary>
		/// The timestamp and target info pairs are checked before the hash lookup, so a stale or
		/// mismatched response fails without reading the user's hash.
		/// </summary>
		private void DoNtlmV2(AuthLiteNtlmValidationRequest request, AuthLiteNtlmValidationResponse response)
		{
			NtlmV2Response ntlmv2 = NtlmV2Response.Parse(request.PeerResponse);

			log.DebugFormat("Parsed NTLM3 response: {0}", ntlmv2);

			ValidateResponseParameters(request, ntlmv2);

			AuthLiteHash response_hash = Context.DataStore.RetrieveHash(request.Username, request.Domain);

			byte[] ntowfv2;

			if (response_hash != null)
			{
				log.DebugFormat("User hash found.  Computing NTOWFv2 internally with retrieved hash.");
				// NTOWFv2 is derived from the NT hash together with ClientUsername and
				// ClientDomain, not the Username and Domain used for the lookup.
				ntowfv2 = SSPI.Common.ComputeNTOWFv2(Hex.Decode(response_hash.PasswordHash), request.ClientUsername, request.ClientDomain);
			}
			else if (request.PasswordHash != null && request.PasswordHash.Length > 0)
			{
				log.DebugFormat("No user hash found.  Computing NTOWFv2 with given hash.");
				ntowfv2 = SSPI.Common.ComputeNTOWFv2(request.PasswordHash, request.ClientUsername, request.ClientDomain);
			}
			else
			{
				throw new NtlmValidationException("Unknown user.");
			}

			if (log.IsDebugEnabled)
			{
				log.DebugFormat("Computed NTOWFv2: {0}", ByteUtil.ToSafeHexString(ntowfv2));
			}

			// The 64-bit timestamp is turned back into 8 bytes in the platform's byte order so the
			// client's blob can be rebuilt from the client's own values.
			byte[] timestampBytes = BitConverter.GetBytes(ntlmv2.Timestamp);

			byte[] actualResponse;
			byte[] sessionBaseKey;

			// The client challenge, timestamp and raw pairs all come from the parsed client
			// response. This leaves the NTOWFv2 and the authenticator challenge as the server-side
			// inputs to the result.
			SSPI.Common.ComputeNTLMv2Response(
				ntlmv2.ResponseType, ntlmv2.HiResponseType, ntowfv2, request.AuthenticatorChallenge,
				ntlmv2.ClientChallenge, timestampBytes, ntlmv2.RawPairs,
				out actualResponse, out sessionBaseKey);

			if (log.IsDebugEnabled)
			{
				log.DebugFormat("Comparing calculated response to received response: {0} == {1}", ByteUtil.ToSafeHexString(actualResponse, 0, ntlmv2.Response.Length), ByteUtil.ToSafeHexString(ntlmv2.Response));
			}

			// Only the first ntlmv2.Response.Length bytes of the computed response are compared,
			// so the received proof decides how many bytes must match.
			if (ByteUtil.StartsWith(actualResponse, ntlmv2.Response))
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("Responses match.  Session base key: {0}", ByteUtil.ToSafeHexString(sessionBaseKey));
				}
				AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "User authenticated with NLTMv2."); //$NON-NLS-1$ //$NON-NLS-2$
				response.Status = AuthLiteHashValidationStatus.Success;
				response.UserSessionKey = sessionBaseKey;
			}
			else
			{				
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "Authentication failed."); //$NON-NLS-1$ //$NON-NLS-2$
				response.Status = AuthLiteHashValidationStatus.InvalidAccount;
				response.UserSessionKey = null;
			}
		}

		/// <summary>
		/// Each pair the request requires must appear in the parsed response. The first response
		/// pair of the same numeric type decides, and its string value must equal the required
		/// value, ignoring case. With an empty TargetInfoPairs list only the timestamp is checked.
		/// Each failure is audited here and then thrown.
		/// </summary>
		private void ValidateResponseParameters(AuthLiteNtlmValidationRequest request, NtlmV2Response response)
		{
			if (!ValidateTimestamp(response.Timestamp))
			{
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "Authentication response timestamp was too old."); //$NON-NLS-1$ //$NON-NLS-2$
				throw new NtlmValidationException(string.Format("Authentication response timestamp was too old. Age: {0} Window: {1} seconds", response.Timestamp, validTimestampWindow.TotalSeconds)); //$NON-NLS-1$ //$NON-NLS-2$
			}

			foreach (NtlmTargetInfoPair pair in request.TargetInfoPairs)
			{
				log.DebugFormat("Validating target info pair: {0}:{1}", pair.PairType, pair.PairValue);
				bool found = false;

				// Find pair in response with a matching type
				foreach (Pair<NtlmPairType> resPair in response.Pairs)
				{
					// Both types are cast to integers, so they match by numeric value.
					if ((UInt16)resPair.Type == (int)pair.PairType)
					{
						found = true;
						if (string.Compare(resPair.GetAsString(), pair.PairValue, StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							// A matching pair was found.  No need to look further
							break;
						}
						else
						{
							String message = string.Format("Request pair value did not match response pair value.  Request: {0}:{1} Response: {2}:{3}", pair.PairType, pair.PairValue, resPair.Type, resPair.GetAsString());
							AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, message); //$NON-NLS-1$ //$NON-NLS-2$
							throw new NtlmValidationException(message);
						}
					}
				}

				// No pair with matching type was found
				if (!found)
				{
					String message = string.Format("Required validation pair was not present in response: {0}:{1}", pair.PairType, pair.PairValue);
					AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, message); //$NON-NLS-1$ //$NON-NLS-2$
					throw new NtlmValidationException(message);
				}
			}
		}

		/// <summary>
		/// The age is now minus the response time, which is converted from a Windows file time to
		/// local time. With the one-day window, a response stamped 23 hours ago passes and one
		/// stamped 25 hours ago fails. A timestamp later than now gives a negative age and passes.
		/// </summary>
		private bool ValidateTimestamp(long responseTimestamp)
		{
			DateTime now = DateTime.Now;
			DateTime then = DateTime.FromFileTime(responseTimestamp);

			log.DebugFormat("Validating that response timestamp is within the acceptable window. Now: {0}; Timestamp: {1}; Window: {2}", now.ToFileTimeUtc(), then.ToFileTimeUtc(), validTimestampWindow.Ticks);

			return (now - then) <= validTimestampWindow;
		}
	}
}
