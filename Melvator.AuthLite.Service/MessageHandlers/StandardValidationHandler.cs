using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.AccessControl;
using Melvator.Security;
using Melvator.Configuration;
using Melvator.YubiAuth;
using Melvator.Util;
using Melvator.AuthLite.Audit;
namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Specifies a named combination of a permission, an initiator, and a time period:
	/// If the source has this permission (or is an initiator), then a replay of the last
	/// OTP is permitted for the configured duration; after this window, replays are rejected.
	/// </summary>
	class ReplaySpec
	{
		/// <summary>
		/// The name of the replay window (for informational purposes)
		/// </summary>
		public string name;
		/// <summary>
		/// The name of the permission to initiate replay windows of this type
		/// </summary>
		public string permissionName;
		/// <summary>
		/// The name of the setting holding the SDDL by which a requestor can become
		/// an initiator, to be able to initialize a replay window without the requestor
		/// necessarily having the initiator permission itself
		/// </summary>
		public string initiatorName;
		public string rangePermissionName;
		public bool permissionMatched;
		public string rangeInitiatorName;
		public bool initiatorMatched;
		/// <summary>
		/// The amount of time to leave the replay window open
		/// </summary>
		public TimeSpan duration;
	}

	/// <summary>
	/// An authentication context Message handler for the standard replay-checking that the
	/// YubiKey expects.
	/// </summary>
	public class StandardValidationHandler : MessageHandlerBase, IMessageHandler, IDisposable
	{
		private const string AUDIT_SUBSYSTEM = "OtpValidation";

		/// <summary>
		/// The logging channel, set to the Declaring Type.
		/// </summary>
		private static readonly ILog log =
			LogManager.GetLogger(typeof(StandardValidationHandler));

		/// <summary>
		/// Maps an OTP lookup ID to the list of replay windows opened for it.
		/// </summary>
		private IDictionary<string, IList<ReplayWindow>> replayWindows;
		private IDictionary<string, RecentOath> recentOaths;
		/// <summary>
		/// A Reader Writer lock used to ensure the hash table does not get inconsistent.
		/// </summary>
		private ReaderWriterLock replayWindowsLock;

		/// <summary>
		///	The ReplaySpec instances that are configured to permit replays from this source.
		///	Each has a name and a duration.  After a given duration has expired, the window has closed.
		/// </summary>
		private System.Collections.Generic.IList<ReplaySpec> matchingReplaySpecs = null;
		/// <summary>
		/// The bytes of the public ID portion of the otp (embedded in Yubi OTP).
		/// </summary>
		private byte[] publicIdBytes;
		/// <summary>
		/// The bytes of the AES-encrypted secret otp portion of the otp (embedded in Yubi OTP).
		/// </summary>
		private byte[] aesEncryptedSecretOtpBytes;
		/// <summary>
		/// The OTP-unique part of the OTP string: the encrypted OTP for Yubi, the otp id for OATH.
		/// </summary>
		private string otpUniqueId;
		/// <summary>
		/// The AES key used to decrypt the stored user key: the supplied protection key or the public ID.
		/// </summary>
		private AesKey userAesKey;
		/// <summary>
		///	The username requesting authentication.
		///	Used on replay windows to limit windows to certain particular users.
		/// </summary>
		private string source = null;
		private System.Net.IPAddress sourceIP = null;
		/// <summary>
		/// The value usable as an index for the user data.
		/// For Yubistyle, this is a hash of the public ID.
		/// For Oath, this is a username.
		/// </summary>
		private string otpLookupID;
		/// <summary>
		/// The AES encrypted user data for this public id retrieved from the data store.
		/// </summary>
		private AuthLiteKey userData = null;

		/// <summary>
		/// Alternative to userData, for enrolled OATH tokens where one username may have more than one token enrolled
		/// </summary>
		private IList<AuthLiteKey> userDatas = null;

		/// <summary>
		/// Flag to be set if the user data is updated and needs to be stored.
		/// </summary>
		private bool userDataUpdated;

		private Melvator.Util.AuthUtil.ParsedOTPData parsed;

		/// <summary>
		/// The parsed yubikey token.
		/// </summary>
		private YubiToken token;


		/// <summary>
		/// Disposes the instance
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			DisposeUtil.SafeDispose(publicIdBytes);
			DisposeUtil.SafeDispose(userAesKey);
			DisposeUtil.SafeDispose(userData);
		}
		/// <summary>
		/// Initialize with the common replay window information.
		/// </summary>
		/// <param name="replayWindows"></param>
		/// <param name="recentOaths"></param>
		/// <param name="replayWindowsLock"></param>
		internal void InitializeReplayWindows(IDictionary<string, IList<ReplayWindow>> replayWindows,
				IDictionary<string, RecentOath> recentOaths,
				ReaderWriterLock replayWindowsLock)
		{
			this.replayWindows = replayWindows;
			this.recentOaths = recentOaths;
			this.replayWindowsLock = replayWindowsLock;
		}

		#region Validation Methods

		/// <summary>
		/// Parse the message, perform the validation, return the response
		/// </summary>
		/// <param name="message"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
		{
			base.HandleMessage(message, context);
			AuthLiteValidationRequest request = message.ValidationRequestMessage;
			AuthLiteValidationResponse response = ValidateRequest(request);
			return new AuthLiteMessage()
			{
				ValidationResponseMessage = response
			};
		}

		/// <summary>
		/// Compute and return a username for this handler's determined token type
		/// </summary>
		private string ResponseUsername
		{
			get
			{
				switch (parsed.otp_type)
				{
					case AuthUtil.OTPType.YUBI:
						return userData.Username;
					case AuthUtil.OTPType.OATH:
						return (userData ?? userDatas[0]).Username;
					default:
						throw new NotImplementedException("Can't determine username for this OTP type");
				}
			}
		}

		/// <summary>
		/// Compute and return a domain for this handler's determined token type
		/// </summary>
		private string ResponseDomain
		{
			get
			{
				switch (parsed.otp_type)
				{
					case AuthUtil.OTPType.YUBI:
						return userData.Domain;
					case AuthUtil.OTPType.OATH:
						return (userData ?? userDatas[0]).Domain;
					default:
						throw new NotImplementedException("Can't determine domain for this OTP type");
				}
			}
		}

		/// <summary>
		/// Validates the YubiKey OTP request and returns the result.
		/// </summary>
		private AuthLiteValidationResponse ValidateRequest(AuthLiteValidationRequest request)
		{
			log.InfoFormat("Validating request: {0}", request);

			if (request.Strategy == AuthLiteValidationStrategy.NOT_SPECIFIED)
			{
				request.Strategy = AuthLiteValidationStrategy.NON_STRICT;
			}

			AuthLiteValidationResponse response;

			try
			{
				if ((request.Otp != null) && (request.Otp.Length > 0))
				{
					// A byte-form OTP is always treated as YUBI and goes through
					// TryParseOTPAndCredentials.
					request.OtpString = ModHex.Encode(request.Otp);
					log.DebugFormat("Input otp in old (bytes) mode: {0}", request.OtpString);
					parsed.otp_type = AuthUtil.OTPType.YUBI;
					parsed.otp_string = request.OtpString;
				}
				else if ((request.OtpString != null) && (request.OtpString.Length > 0))
				{
					log.DebugFormat("Input otp in new (string) mode: {0}", request.OtpString);

					AuthUtil.TryParseOTPAndCredentials(this.Context,
							request.OtpString,
							null,
							out parsed);

					if (parsed.otp_type == AuthUtil.OTPType.YUBI)
					{
						request.Otp = ModHex.Decode(parsed.otp_string);
					}

				}

				// A request whose Otp bytes and OtpString are both empty leaves the type at NONE
				// and comes back as INVALID_OTP.
				if (parsed.otp_type == AuthUtil.OTPType.NONE)
				{
					throw new ArgumentException(string.Format("Unrecognized or missing OTP string {0}", request.OtpString));
				}

				// still now the same for both types
				SplitOtp(request.Otp);

				HashPublicId();

				RetrieveUserData();

				this.source = request.Source;

				if (request.SourceIP != null)
				{
					this.sourceIP = new System.Net.IPAddress(request.SourceIP).To6();
				}



				// A supplied protection key comes before the public ID for unwrapping the stored
				// AES key. OATH has no public ID, and then no key is set, which DecryptOtp does
				// not need.
				if ((request.AesProtectionKey != null) && (request.AesProtectionKey.Length > 0))
				{
					if (log.IsDebugEnabled)
					{
						log.DebugFormat("AES protection key provided ({0} bytes).",
							request.AesProtectionKey.Length);
					}
					this.userAesKey = new AesKey(request.AesProtectionKey);
				}
				else if (this.publicIdBytes != null)
				{
					log.DebugFormat("No AES protection key provided.  Using public id.");
					this.userAesKey = new AesKey(publicIdBytes);
				}
				else
				{
					log.Debug("No AES protection key or public id provided.");
				}

				DecryptOtp();

				// The token is checked before the store. A replay throws here, so the counter and
				// drift are never written.
				CheckToken(request.Strategy);

				StoreUserData();

				response = new AuthLiteValidationResponse();

				// Username and domain come from userData: for OATH the record that matched, or the
				// first enrolled record when a replay window let the code through.
				response.Username = ResponseUsername;
				response.Domain = ResponseDomain;
				try
				{
					// A missing FQDN is not an error: the domain comes back without FQDNDomain.
					response.FQDNDomain = Context.Settings.GetFqdnDomain(response.Domain);
				}
				catch (Exception ex) {
					log.DebugFormat("{0} caught from GetFqdnDomain; assuming it's harmless.", ex.GetType().ToString());						
				}
				response.Status = AuthLiteValidationStatus.OK;
				if (parsed.otp_type == AuthUtil.OTPType.YUBI)
				{
					UnprotectedYubiToken workingYubiData;
					token.OtpData.GetWorkingData(out workingYubiData);
					byte[] uniqueIdBytes;
					using (workingYubiData)
					{
						uniqueIdBytes = ByteUtil.GetBytes(workingYubiData.uniqueId);
					}
					response.PrivateId = new byte[6];
					// Skips the first two bytes of the uid, leaving six bytes for PrivateId. uniqueIdBytes
					// must therefore hold at least eight bytes.
					System.Array.ConstrainedCopy(uniqueIdBytes, 2, response.PrivateId, 0, response.PrivateId.Length);
				}
				// A stored hash for this user reports USER; otherwise the user is only VERIFIED by
				// the OTP.
				AuthLiteHash hash = Context.DataStore.RetrieveHash(response.Username, response.Domain);
				if (hash != null)
				{
					response.UserType = AuthLiteUserType.USER;
				}
				else
				{
					response.UserType = AuthLiteUserType.VERIFIED;
				}
				AuditLog.Success(Context, AUDIT_SUBSYSTEM, ResponseUsername, ResponseDomain,
					"OTP validated successfully.");
			}
			catch (UnknownPublicIdException ex)
			{
				response = new AuthLiteValidationResponse();
				response.Status = AuthLiteValidationStatus.AUTH_FAILED;
				// Failures that may come before the user is known are audited by OTP string, not
				// by user.
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.OtpString, null,
					"Record not found for public ID.");
			}
			catch (ReplayException ex)
			{
				response = new AuthLiteValidationResponse();
				response.Status = AuthLiteValidationStatus.REPLAY_DETECTED;
				// A replay is always found after user data has loaded, so the username and domain
				// are available for the audit entry here.
				AuditLog.Warn(Context, AUDIT_SUBSYSTEM, ResponseUsername, ResponseDomain, "Replay detected.");
			}
			catch (YubiDecodeException e)
			{
				log.Debug(e.Message);
				response = new AuthLiteValidationResponse();
				response.Status = AuthLiteValidationStatus.INVALID_OTP;
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.OtpString, null,
					"Invalid OTP string.");
			}
			catch (ArgumentException e)
			{
				log.Debug(e.Message);
				response = new AuthLiteValidationResponse();
				response.Status = AuthLiteValidationStatus.INVALID_OTP;
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.OtpString, null,
					"Invalid OTP supplied.");
			}
			log.InfoFormat("Returning response: {0}", response);
			return response;
		}

		/// <summary>
		/// Write the recorded replay windows based on the source and the current time
		/// </summary>
		/// <param name="asOf">Compute the elapsed time for the replay window relative to asOf</param>
		int OpenReplayWindows(DateTime asOf, bool includeInitiators = true)
		{
			// Windows are keyed to a user name or an IP. A request with neither can never open a
			// window or use one.
			if ((source == null || source.Length == 0) && sourceIP == null)
			{
				log.Debug("Validation request did not specify a source. Replay window will not be opened");
				return 0;
			}

			// A future asOf would make the window last longer than its configured duration, so it
			// is limited to now.
			if (asOf > DateTime.Now)
			{
				log.Debug("Requested replay window as-of time in the future; using Now instead");
				asOf = DateTime.Now;
			}

			System.Collections.Generic.IList<ReplaySpec> specs;

			specs = ReplayWindowsForSource();

			IList<ReplayWindow> windows = new List<ReplayWindow>();

			foreach (ReplaySpec spec in specs)
			{
				// A window runs from asOf. When asOf is an older counter update, part of its
				// duration may already be gone, and a spec whose end has passed is left out.
				DateTime expires = asOf + spec.duration;
				if (DateTime.Now < expires)
				{
					// With includeInitiators false, a spec that matched only as an initiator opens
					// no window.
					if (includeInitiators || spec.permissionMatched)
					{
						ReplayWindow window = new ReplayWindow(
							spec,
							otpLookupID,
							otpUniqueId,
							expires,
							sourceIP);
						if (log.IsDebugEnabled)
						{
							log.DebugFormat("Opening replay window {3} for source {2},{4} ID hash: {0} Expires: {1}",
								otpLookupID, expires.ToString("F"), source, spec.name, sourceIP);
						}
						windows.Add(window);
					}
				}
			}
			replayWindowsLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// This replaces every window for this lookup ID rather than adding to them, so an
				// empty list still takes out the windows already there.
				replayWindows[otpLookupID] = windows;
			}
			finally
			{
				replayWindowsLock.ReleaseLock();
			}
			return windows.Count;
		}

		/// <summary>
		/// Close any replay windows for this source (e.g. if we're in a Strict or ConsumeOne operation)
		/// </summary>
		void CloseReplayWindows()
		{
			replayWindowsLock.AcquireReaderLock(Timeout.Infinite);
			try
			{
				if (replayWindows.ContainsKey(otpLookupID))
				{
					// Upgrading can let another writer in first, so the key must be checked again
					// before it is removed.
					replayWindowsLock.UpgradeToWriterLock(Timeout.Infinite);
					// double check in case that Upgrade spun away via some other Writer
					if (replayWindows.ContainsKey(otpLookupID))
					{
						replayWindows.Remove(otpLookupID);
					}
				}
			}
			finally
			{
				replayWindowsLock.ReleaseLock();
			}
		}

		/// <summary>
		/// Determines whether we're within a pre-existing replay window for this user, or not.
		/// Doesn't open a window or modify behavior otherwise
		/// </summary>
		/// <returns></returns>
		private bool CheckWithinReplayWindow()
		{

			if ((source == null || source.Length == 0) && sourceIP == null)
			{
				log.Debug("Request did not specify a source. Replay windows will not be checked");
				return false;
			}

			IList<ReplayWindow> windows;

			replayWindowsLock.AcquireReaderLock(Timeout.Infinite);

			try
			{
				// The list is taken under the read lock but walked after the lock is let go. This
				// relies on writers replacing whole lists and never changing one in place.
				if (replayWindows.ContainsKey(otpLookupID))
				{
					windows = replayWindows[otpLookupID];
				}
				else
				{
					return false;
				}
			}
			finally
			{
				replayWindowsLock.ReleaseLock();
			}

			log.Debug("Checking replay windows.");

			foreach (ReplayWindow window in windows)
			{
				// the source must match the window's username or IP address, the OTP must match the
				// OTP received, and the window must be unexpired
				if (window.Check(otpUniqueId, Context, source, sourceIP))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compute and return an ordered collection of ReplaySpec instances configured for this source.
		/// The returned collection may be empty. The each ReplaySpec instance in the collection represents
		/// a configured window that can start at the time of the last counter-setting access and continue
		/// for a configured amount of time. Example: A Wifi window of 15 minutes.
		/// </summary>
		/// <returns>A possibly-empty collection of ReplaySpec instances. Lower-indexed items will match earlier.</returns>
		private System.Collections.Generic.IList<ReplaySpec> ReplayWindowsForSource()
		{
			// Initialize and open all successfully-matching replay windows (permission or range-limited)
			// Only open an "initiator" window if our current request is from an initiator
			// If in a window, check for match: any match sanctions replay (and of course new OTPs)
			// Otherwise (after all windows have expired) no replay is permitted.

			if (this.matchingReplaySpecs == null)
			{
				int i = 0;
				this.matchingReplaySpecs = new List<ReplaySpec>();
				try
				{
					// Walks ReplayName_0, ReplayName_1 and so on until a lookup throws
					// KeyNotFoundException, which ends the loop. The indexes must therefore be
					// consecutive; one gap hides every later window.
					while (true)
					{
						bool permissionMatched = false;
						bool initiatorMatched = false;
						string windowName = Context.Settings.GetString("ReplayName_" + i.ToString());
						// Every access check and range lookup here needs a user name or an IP. A
						// request with neither still walks the indexes until a setting is missing,
						// but matches no spec.
						if ((source != null && source.Length > 0) || sourceIP != null)
						{
							AccessCheckStatus stat = AccessCheckStatus.AccessDenied;

							if (source != null && source.Length > 0)
							{
								stat = Context.Security.CheckAccessGranted(
									"ReplayPermission_" + i.ToString(),
									source,
									Context.PrimaryDomainName,
									null);
								if (stat == AccessCheckStatus.UnknownUser)
								{
									log.DebugFormat("Access check for {0}\\{1} returned Unknown User",
										Context.PrimaryDomainName, source);
									// An unknown user stops the whole scan, so specs at this index
									// and above are never added, even ones that could match by IP
									// range.
									break;
								}
								else if (stat == AccessCheckStatus.AccessGranted)
								{
									log.DebugFormat("Access check for {0}\\{1} returned Access Granted",
										Context.PrimaryDomainName, source);
									permissionMatched = true;
								}
								else
								{
									log.DebugFormat(
										"Access check in {3} for {0}\\{1} returned {2}",
										Context.PrimaryDomainName,
										source,
										stat,
										"ReplayPermission_" + i.ToString());
								}

								// The initiator lookup has its own catch, so a window with no
								// initiator setting still counts by permission alone and does not
								// end the scan.
								try
								{
									stat = Context.Security.CheckAccessGranted(
										"ReplayInitiator_" + i.ToString(),
										source,
										Context.PrimaryDomainName,
										null);
									if (stat == AccessCheckStatus.UnknownUser)
									{
										log.DebugFormat("Access check for {0}\\{1} returned Unknown User",
											Context.PrimaryDomainName, source);
										break;
									}
									else if (stat == AccessCheckStatus.AccessGranted)
									{
										log.DebugFormat("Access check for {0}\\{1} returned Access Granted",
											Context.PrimaryDomainName, source);
										initiatorMatched = true;
									}
									else
									{
										log.DebugFormat(
											"Access check in {3} for {0}\\{1} returned {2}",
											Context.PrimaryDomainName,
											source,
											stat,
											"ReplayPermission_" + i.ToString());
									}
								}
								catch (KeyNotFoundException keyEx) {
									log.DebugFormat("This window setting {0} does not have an initiator sddl (that's ok; old format)", i.ToString());
								}
							}
							if (!permissionMatched && sourceIP != null)
							{
								permissionMatched = Context.Settings.MatchesIPAddressRangeList("ReplayIPRangesPermission_" + i.ToString(), sourceIP);
							}
							if (!initiatorMatched && sourceIP != null)
							{
								initiatorMatched = Context.Settings.MatchesIPAddressRangeList("ReplayIPRangesInitiator_" + i.ToString(), sourceIP);
							}

							if (permissionMatched || initiatorMatched)
							{
								// The duration is read only for specs that matched. A bad value
								// fails the whole request with ConfigurationException, which
								// ValidateRequest does not catch.
								string strMs = Context.Settings.GetString("ReplayMS_" + i.ToString());
								try
								{
									long ms = long.Parse(strMs);
									ReplaySpec spec = new ReplaySpec();
									spec.name = windowName;
									spec.duration = TimeSpan.FromMilliseconds(ms);
									spec.permissionName = "ReplayPermission_" + i.ToString();
									spec.permissionMatched = permissionMatched;
									spec.initiatorName = "ReplayInitiator_" + i.ToString();
									spec.initiatorMatched = initiatorMatched;
									spec.rangePermissionName = "ReplayIPRangesPermission_" + i.ToString();
									spec.rangeInitiatorName = "ReplayIPRangesInitiator_" + i.ToString();
									log.DebugFormat("Replay window {1} is {0} ms", ms, windowName);
									matchingReplaySpecs.Add(spec);
								}
								catch (Exception ex)
								{
									throw new Melvator.Configuration.ConfigurationException(
										string.Format("Invalid integer in {0}{1}: {2} ({3})",
											"ReplayMS_", i, strMs, ex));
								}
							}
						}
						++i;
					}
					return this.matchingReplaySpecs;
				}
				catch (KeyNotFoundException ex)
				{
					log.DebugFormat("Replay setting {0} (or an associated setting) not found.", i.ToString());
					return this.matchingReplaySpecs;
				}
			}
			else
			{
				return this.matchingReplaySpecs;
			}
		}

		/// <summary>
		/// On initial request, check if this source is enabled to enable replay windows.
		/// </summary>
		/// <returns></returns>
		bool SourcePermitsReplays()
		{
			if ((source == null || source.Length == 0) && sourceIP == null)
			{
				log.DebugFormat("Validation request did not specify a source; no replay window possible");
				return false;
			}

			return ReplayWindowsForSource().Count > 0;
		}

		/// <summary>
		/// returns true if this is an identical OATH to the last one, or there
		/// are any going backwards in time (ideal time = OTP time + update drift)
		/// </summary>
		bool CheckForRepeatedOath(string username, string otp, int offset, int interval)
		{
			replayWindowsLock.AcquireReaderLock(Timeout.Infinite);

			try
			{
				if (recentOaths.ContainsKey(username))
				{
					log.Debug("we have the username key");
					RecentOath newOath = new RecentOath(username, otp, offset, interval, DateTime.Now);
					RecentOath lastOath;
					recentOaths.TryGetValue(username, out lastOath);
					log.DebugFormat("Check user {0} for repeated oath: {1} == {2}?", username, otp, lastOath.otp);
					if (lastOath.otp == otp)
					{
						return true;
					}
					// Compares the "ideal" time of the new code with the one stored, using
					// RecentOath's own calculation. A code that lands earlier than the last
					// accepted one counts as a replay even when its text differs.
					if (newOath.ideal < lastOath.ideal)
					{
						log.DebugFormat("Going backwards in OTP time+deviation {0} to {1}", lastOath.ideal, newOath.ideal);
						return true;
					}
					return false;
				}
			}
			finally
			{
				replayWindowsLock.ReleaseLock();
			}

			return false;
		}


		/// <summary>
		/// Save the current OATH as seen, so we don't see it again.
		/// </summary>
		void RecordRecentOath(string username, string otp, int offset, int interval, int window)
		{
			this.replayWindowsLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// The window in minutes sets when the record expires; its ideal time is now plus the
				// matched offset (RecentOath). Example: window 4 keeps the record for 4 minutes.
				recentOaths[username] = new RecentOath(username, otp, offset, interval, DateTime.Now + new TimeSpan(0, window, 0));
			}
			finally
			{
				replayWindowsLock.ReleaseLock();
			}

		}


		/// <summary>
		/// Split up the OTP bytes into the public and AES sections.
		/// </summary>
		/// <param name="otpBytes"></param>
		private void SplitOtp(byte[] otpBytes)
		{
			log.DebugFormat("Splitting OTP string.");

			if (parsed.otp_type == AuthUtil.OTPType.YUBI)
			{
				YubiTokenDecoder.SplitYubiString(otpBytes,
						out publicIdBytes,
						out aesEncryptedSecretOtpBytes);
				// A YUBI code is identified by its encrypted part, so each generated OTP gets a
				// different ID.
				otpUniqueId = Hex.Encode(aesEncryptedSecretOtpBytes);
			}
			else if (parsed.otp_type == AuthUtil.OTPType.OATH)
			{
				this.otpUniqueId = parsed.otp_string_short;
			}
		}

		/// <summary>
		/// Hashes the public ID.
		/// </summary>
		private void HashPublicId()
		{
			if (parsed.otp_type == AuthUtil.OTPType.YUBI)
			{
				byte[] hashed;
				using (System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
				{
					hashed = md5.ComputeHash(publicIdBytes);
				}
				this.otpLookupID = Hex.Encode(hashed);
				log.DebugFormat("Computed public ID hash: {0}", otpLookupID);
			}
			else if (parsed.otp_type == AuthUtil.OTPType.OATH)
			{
				// OATH codes carry no public ID, so the lowercased username serves as the lookup
				// key; the match is not case-sensitive.
				this.otpLookupID = parsed.username.ToLowerInvariant();
			}
		}

		/// <summary>
		/// Retrieves and decrypts the user data for this user ID.
		/// </summary>
		private void RetrieveUserData()
		{
			log.DebugFormat("Retrieving user data for public ID: {0}", otpLookupID);
			if (parsed.otp_type == AuthUtil.OTPType.YUBI)
			{
				AuthLiteKey ald = Context.DataStore.RetrieveAuthLiteKey(otpLookupID, RETRIEVE_FIELDS_YUBIKEY);
				if (ald == null)
				{
					throw new UnknownPublicIdException("Unknown public ID: " + otpLookupID);
				}
				userData = ald;
				userDatas = null;
				log.DebugFormat("Retrieved user data for user: {0}/{1}", ald.Domain, ald.Username);
			}
			else if (parsed.otp_type == AuthUtil.OTPType.OATH)
			{
				// no domain on the OTP, so possibly multiple tokens for username
				IList<AuthLiteKey> alds = Context.DataStore.RetrieveAuthLiteKeys(otpLookupID, null, RETRIEVE_FIELDS_OATH);
				if (alds == null || alds.Count == 0)
				{
					throw new UnknownPublicIdException("Unknown public ID: " + otpLookupID);
				}
				userDatas = alds;
				userData = null;
			}
			userDataUpdated = false;
		}

		/// <summary>
		/// Decrypts the OTP.
		/// </summary>
		private void DecryptOtp()
		{
			if (parsed.otp_type == AuthUtil.OTPType.YUBI)
			{
				log.DebugFormat("Decrypting user AES key.");

				// The stored key is hex, and its first 16 bytes are passed as the IV length for
				// unwrapping with userAesKey.
				byte[] aesKeyIv = Hex.Decode(userData.AesKey);
				AesKey specificKey =
						CryptoUtil.DecryptAes(aesKeyIv, 16, userAesKey);

				log.DebugFormat("Decrypting and decoding OTP.");
				YubiTokenDecoder parser = new YubiTokenDecoder(specificKey);
				token = parser.Decode(otpLookupID, ModHexClass.CLEAR, aesEncryptedSecretOtpBytes);
			}
		}


		/// <summary>
		/// Verifies the retrieved OTP token.
		/// </summary>
		private void CheckToken(AuthLiteValidationStrategy strategy)
		{
			if (parsed.otp_type == AuthUtil.OTPType.YUBI)
			{
				this.CheckYubiToken(strategy);
			}
			else if (parsed.otp_type == AuthUtil.OTPType.OATH)
			{
				this.CheckOathToken(strategy);
			}
			else
			{
				throw new ArgumentException("Can't check token of unknown type");
			}
		}

		private void CheckYubiToken(AuthLiteValidationStrategy strategy)
		{
			log.DebugFormat("Checking token for validity.");

			UnprotectedYubiToken workingData;

			token.OtpData.GetWorkingData(out workingData);

			int receivedCounter;
			try
			{
				using (workingData)
				{
					// Builds the comparison value with the session counter's low byte on top and
					// its high byte in the middle, then the use counter. Example: sessionCounter
					// 0x0102 and useCounter 0x03 give 0x020103.
					receivedCounter = ((workingData.sessionCounter & 0xff) << 16) |
						(workingData.sessionCounter & 0xff00) |
						workingData.useCounter;
					// This second layout is the one that gets stored; storedCounter below undoes it for the
					// next comparison, so the two must change together. Example: sessionCounter
					// 0x0102 and useCounter 0x03 give 0x010203.
					int receivedCounterAsStored = ((workingData.sessionCounter & 0xffff) << 8) | workingData.useCounter;
					// The stored counter keeps the session counter's two bytes in the upper 16
					// bits and the use counter in the low byte; this swaps the top two bytes so
					// the value compares on the same scale as receivedCounter. Example: stored
					// 0x123456 becomes 0x561234.
					int storedCounter = (((int)userData.OtpCounter & 0xff0000) >> 8 | ((int)userData.OtpCounter & 0xff00) << 8 | ((int)userData.OtpCounter & 0xff));

					log.DebugFormat("Received OTP counter: {0}; Stored OTP counter: {1}",
						receivedCounter, storedCounter);

					// A counter at or below the stored one is a reuse. It is accepted only inside
					// an open replay window, and only under the STRICT or CONSUME_ONE strategies.
					if (receivedCounter <= storedCounter)
					{
						bool inReplayWindow = false;

						if (strategy == AuthLiteValidationStrategy.STRICT ||
							strategy == AuthLiteValidationStrategy.CONSUME_ONE)
						{
							if (this.CheckWithinReplayWindow())  // neither shows message, neither modifies
							{
								inReplayWindow = true;
							}
							else if (receivedCounter == storedCounter &&
								Context.Settings.GetString("ReplayInfer", "false") == "true")
							{
								log.DebugFormat("No replay window is open, but counter is equal. Check for inferred window from time {0} (now it is {1})",
								userData.CounterUpdateTimestamp.ToLocalTime(),
								DateTime.Now);

								int created = this.OpenReplayWindows(userData.CounterUpdateTimestamp.ToLocalTime(), false);
								if (created > 0)
								{
									if (this.CheckWithinReplayWindow())
									{
										inReplayWindow = true;
									}
								}
							}
							// CONSUME_ONE closes the windows even after allowing a replay, so each
							// window accepts at most one reuse.
							if (strategy == AuthLiteValidationStrategy.CONSUME_ONE)
							{
								CloseReplayWindows();
							}
						}
						else
						{
							// Non-strict strategy, close any window whether inside or outside of it
							CloseReplayWindows();
							// and make this non-strict request act non-strictly
							inReplayWindow = false;
						}

						if (inReplayWindow)
						{
							log.DebugFormat("Replay of OTP permitted within window.");
						}
						else
						{
							throw new ReplayException();
						}
					}
					else
					{
						// Only STRICT opens windows on a fresh code. They are keyed to this
						// encrypted OTP, so a later replay of the same code can pass
						// CheckWithinReplayWindow.
						if (strategy == AuthLiteValidationStrategy.STRICT)
						{
							if (this.SourcePermitsReplays())
							{
								this.OpenReplayWindows(DateTime.Now);
							}
						}
						userData.OtpCounter = receivedCounterAsStored;
						userData.CounterUpdateTimestamp = DateTime.UtcNow;
						userDataUpdated = true;
					}
				}
			}
			finally
			{
				// Clears the counter value from the stack frame whether the check passed or threw.
				receivedCounter = 0;
			}
		}

		private void CheckOathToken(AuthLiteValidationStrategy strategy)
		{
			log.DebugFormat("Checking token for validity.");

			int windowNew = int.Parse(Context.Settings.GetString("OathWindowNew", "20"));
			int window = int.Parse(Context.Settings.GetString("OathWindow", "4"));
			bool trackDrift = bool.Parse(Context.Settings.GetString("OathTrackDrift", "true"));
			int defaultInterval = int.Parse(Context.Settings.GetString("OathDefaultIntervalSeconds", "30"));

			// first do a generic replay-window check -- don't check other details or update anything

			if (strategy == AuthLiteValidationStrategy.STRICT
				|| strategy == AuthLiteValidationStrategy.CONSUME_ONE)
			{
				if (this.CheckWithinReplayWindow())
				{
					if (strategy == AuthLiteValidationStrategy.CONSUME_ONE)
					{
						CloseReplayWindows();
					}
					return;
				}
			}
			else
			{
				// Non-strict strategy, close any window whether inside or outside of it
				CloseReplayWindows();
			}

			// then do specific algorithmic matching with the code

			foreach (AuthLiteKey ald in this.userDatas)
			{
				// A 40-character secret is taken as hex, so 20 bytes. Any other length marks a
				// record that is not an OATH token, and it is skipped.
				if (ald.OathSecret == null || ald.OathSecret.Length != 40)
				{
					log.DebugFormat("This record is not an OATH token, wrong secret size");
					continue;
				}
				int? oathDrift = ald.OathDrift;
				// A stored drift of int.MaxValue marks a token with no drift learned yet. It gets
				// the wider OathWindowNew search (default 20), starting from drift 0.
				bool reducedWindow = oathDrift.HasValue && oathDrift.Value == int.MaxValue;
				int windowToUse = reducedWindow ? windowNew : window;
				int intervalToUse = ald.OathInterval.HasValue ? ald.OathInterval.Value : defaultInterval;

				// A null drift, or the first-use marker, starts the search at offset 0.
				int testDrift = (reducedWindow || oathDrift == null) ? 0 : ald.OathDrift.Value;

				log.DebugFormat("Try OATH token {0} {1} {2}", ald.PublicId, windowToUse, testDrift);

				Melvator.Oath.TOTP totp = new Melvator.Oath.TOTP(interval: intervalToUse);

				// testDrift is passed by ref, so when a code matches it holds the offset where it
				// matched; the recent-code check, the stored drift and RecordRecentOath all use
				// that value.
				if (totp.ValidateTOTP(
						Hex.Decode(ald.OathSecret),
						DateTime.UtcNow,
						this.parsed.otp_string_short,
						windowToUse, ref testDrift))
				{
					log.DebugFormat("Matches");
					userData = ald;
					// The check and the record of the code are one section under the lock of the
					// shared recent-code records, so two requests with one code can't both pass.
					lock (recentOaths)
					{
						// This reuse check runs only once the code has matched, and it is keyed by the
						// lowercased username, so all tokens enrolled for one username share a single
						// recent-code record.
						if (CheckForRepeatedOath(this.otpLookupID, parsed.otp_string_short, testDrift, intervalToUse))
						{
							log.DebugFormat("Repeated OATH for this username, reject as replay");
							throw new ReplayException();
						}


						log.DebugFormat("Found matching OATH token {0} for {1}, window {2} dev {3}",
							ald.PublicId, parsed.otp_string, windowToUse, testDrift);
						// The drift is stored only when drift tracking is on. With OathTrackDrift false,
						// userDataUpdated stays false and StoreUserData skips the write.
						if (trackDrift)
						{
							userData.OathDrift = testDrift;
							userDataUpdated = true;
						}

						if (strategy == AuthLiteValidationStrategy.STRICT)
						{
							if (this.SourcePermitsReplays())
							{
								this.OpenReplayWindows(DateTime.Now);
							}
						}

						RecordRecentOath(this.otpLookupID, this.parsed.otp_string_short, testDrift, intervalToUse, windowToUse);
						return;
					}
				}
				else
				{
					log.Debug("Does not match");
				}
			}
			log.Debug("No matches, throwing ArgumentException");
			// No enrolled token matched. ValidateRequest turns ArgumentException into INVALID_OTP,
			// not AUTH_FAILED.
			throw new ArgumentException();
		}

		/// <summary>
		/// Stores the user data.
		/// </summary>
		private void StoreUserData()
		{
			if (this.userDataUpdated)
			{
				if (parsed.otp_type == AuthUtil.OTPType.YUBI)
				{
					log.DebugFormat("Storing user data with public ID: {0}", this.otpLookupID);
					Context.DataStore.StoreAuthLiteKey(this.otpLookupID, this.userData, STORE_FIELDS_YUBIKEY);
				}
				else if (parsed.otp_type == AuthUtil.OTPType.OATH)
				{
					log.DebugFormat("Storing user data for key with public ID: {0}, username {1}", userData.PublicId, this.otpLookupID);
					// OATH records are stored by the matched token's PublicId, because several
					// records can share one username.
					Context.DataStore.StoreAuthLiteKey(this.userData.PublicId, this.userData, STORE_FIELDS_OATH);
				}

			}
			else
			{
				log.Debug("User data not updated.  Skipping unnecessary store operation.");
			}
		}

		#endregion Validation Methods

		private static AuthLiteKey.Fields
			RETRIEVE_FIELDS_YUBIKEY = AuthLiteKey.Fields.PublicId |
				AuthLiteKey.Fields.Username |
				AuthLiteKey.Fields.Domain |
				AuthLiteKey.Fields.AesKey |
				AuthLiteKey.Fields.OtpCounter |
				AuthLiteKey.Fields.Timestamp |
				AuthLiteKey.Fields.CounterUpdateTimeStamp;

		private static AuthLiteKey.Fields
			RETRIEVE_FIELDS_OATH = AuthLiteKey.Fields.PublicId |
				AuthLiteKey.Fields.Username |
				AuthLiteKey.Fields.Domain |
				AuthLiteKey.Fields.OathSecret |
				AuthLiteKey.Fields.OathInterval |
				AuthLiteKey.Fields.OathDrift;

		private static AuthLiteKey.Fields
			STORE_FIELDS_YUBIKEY = AuthLiteKey.Fields.OtpCounter |
				AuthLiteKey.Fields.Timestamp |
				AuthLiteKey.Fields.CounterUpdateTimeStamp;

		private static AuthLiteKey.Fields
			STORE_FIELDS_OATH = AuthLiteKey.Fields.OathDrift;
	}
}
