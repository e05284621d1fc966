using System;
using System.Text;
using System.Data;
using log4net;

using Melvator.Util;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Common;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Audit;
using Melvator.AuthLite.SSPI;
using Melvator.Configuration;
using Melvator.AuthLite.AccessControl;
using OTPType = Melvator.Util.AuthUtil.OTPType;

namespace Melvator.AuthLite.Service.MessageHandlers.NpsRadius
{
	/// <summary>
	/// Concrete NpsRadiusMessageHandler class
	/// </summary>
	public class NpsRadiusMessageHandler : CsaLibraryMessageHandlerBase, IConfigurable
	{
		public const int MS_MPPE_ENCRYPTION_POLICY_ENCRYPTION_ALLOWED = 1;
		public const int MS_MPPE_ENCRYPTION_POLICY_ENCRYPTION_REQUIRED = 2;
		public const int MS_MPPE_ENCRYPTION_TYPES_128BIT_STATELESS = 12;

		public static readonly VendorSpecificAttributeType MS_CHAP_DOMAIN 
			= new VendorSpecificAttributeType(311, (byte)10, "MS-CHAP-Domain");
		public static readonly VendorSpecificAttributeType MS_CHAP_CHALLENGE 
			= new VendorSpecificAttributeType(311, (byte)11, "MS-CHAP-Challenge");
		public static readonly VendorSpecificAttributeType MS_CHAP2_RESPONSE
			= new VendorSpecificAttributeType(311, (byte)25, "MS-CHAP2-Response");
		public static readonly VendorSpecificAttributeType MS_CHAP2_SUCCESS 
			= new VendorSpecificAttributeType(311, (byte)26, "MS-CHAP2-Success");
		public static readonly VendorSpecificAttributeType MS_MPPE_ENCRYPTION_POLICY
			= new VendorSpecificAttributeType(311, (byte)7, "MS-MPPE-Encryption-Policy");
		public static readonly VendorSpecificAttributeType MS_MPPE_ENCRYPTION_TYPES 
			= new VendorSpecificAttributeType(311, (byte)8, "MS-MPPE-Encryption-Type");
		public static readonly VendorSpecificAttributeType MS_MPPE_SEND_KEY = new VendorSpecificAttributeType(311, (byte)16, "MS-MPPE-Send-Key");
		public static readonly VendorSpecificAttributeType MS_MPPE_RECV_KEY = new VendorSpecificAttributeType(311, (byte)17, "MS-MPPE-Recv-Key");

		private static readonly ILog log = LogManager.GetLogger(typeof(NpsRadiusMessageHandler));

		private const string AUDIT_SUBSYSTEM = "NpsRadius";

		#region static public variables
		#endregion

		#region static public functions
		#endregion

		#region static read-only variables
		#endregion

		#region constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public NpsRadiusMessageHandler()
			: base()
		{
		}
		#endregion

		#region public variables
		public bool IsEnabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public bool IsEmptyDomainPermitted
		{
			get { return isEmptyDomainPermitted; }
			set { isEmptyDomainPermitted = value; }
		}

		public PapMode PapMode
		{
			get { return papMode; }
			set { papMode = value; }
		}
		#endregion

		#region protected variables
		#endregion

		#region private variables
		/// <summary>
		/// When false, ProcessRadiusMessage returns the Unknown response without examining the
		/// request.
		/// </summary>
		bool isEnabled = true;
		/// <summary>
		/// When false, a User-Name with no domain part is rejected even if the OTP is found.
		/// </summary>
		bool isEmptyDomainPermitted = false;
		/// <summary>
		/// Every mode except OneFactor takes the two-factor PAP path.
		/// </summary>
		PapMode papMode = PapMode.TwoFactor;
		IEapSessionManager eapSessionManager;
		/// <summary>
		/// Replaced on each ProcessRadiusMessage call and read by the helpers below instead of
		/// being passed as arguments.
		/// </summary>
		AuthLiteNpsRadiusMessage request;
		AuthLiteNpsRadiusMessage response;
		/// <summary>
		/// Set only when an OTP lookup finds an owner; realUsername and realDomain drive the
		/// User-Name rewrite, and realFQDN is an alternative for the domain match.
		/// </summary>
		string realUsername = null;
		string realDomain = null;
		string realFQDN = null;
		string unpaddedOtp = null;
		AuthLiteUserType userType = AuthLiteUserType.NormalUser;
		#endregion

		#region private types
		/// <summary>
		/// found means the lookup located an owner for the OTP; matched means the given username
		/// and domain also agree with that owner; domain is the domain part of User-Name.
		/// </summary>
		private struct LookupData
		{
			public AuthUtil.ParsedOTPData parsed;
			public bool found;
			public bool matched;
			public string domain;
		}
		#endregion

		#region public functions
		public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
		{
			base.HandleMessage(message, context);
			AuthLiteNpsRadiusMessage request = message.NpsRadiusMessage;
			AuthLiteNpsRadiusMessage response = ProcessRadiusMessage(request);
			return new AuthLiteMessage() { NpsRadiusMessage = response };
		}
		#endregion

		#region internal functions
		/// <summary>
		/// Processing errors do not escape: any exception below becomes a Discard response.
		/// </summary>
		internal virtual AuthLiteNpsRadiusMessage ProcessRadiusMessage(AuthLiteNpsRadiusMessage request)
		{
			log.DebugFormat("Processing request: {0}", request);
			this.request = request;
			// The user found for an earlier message must not name this one.
			realUsername = realDomain = null;
			response = new AuthLiteNpsRadiusMessage(request);
			response.ExtensionPoint = request.ExtensionPoint;
			// Unknown is the default, so a disabled handler returns an Unknown response built from
			// the request.
			response.MessageType = NpsRadiusCode.Unknown;

			if (IsEnabled)
			{
				try
				{
					switch (request.ExtensionPoint)
					{
						case NpsRadiusExtensionPoint.Authentication:
							ProcessAuthenticationExtensionRequest();
							break;
						default:
							log.DebugFormat("Unsupported extension point: {0}", request.ExtensionPoint);
							UnknownResponse();
							break;
					}

					// Runs for every outcome that does not throw, rejections included; an
					// exception skips it, and the Discard response has its attributes cleared.
					SetUsernameResponseRequestAttributes();
				}
				catch (Exception e)
				{
					log.Error("An unexpected exception occurred while processing the NPS Radius message.", e);
					DiscardResponse();
				}
			}
			else
			{
				log.Debug("NpsRadiusMessageHandler is disabled.  No processing done.");
			}

			log.DebugFormat("Returning response: {0}", response);
			return response;
		}

		/// <summary>
		/// Attributes are cleared first, so the numeric reason code in ExtensionState is all this
		/// sets.
		/// </summary>
		void RejectionResponse(NpsRadiusRejectionResponseCode reason)
		{
			log.Debug("Setting standard AccessReject response.");
			response.MessageType = NpsRadiusCode.AccessReject;

			response.ClearAllAttributes();
			response.Response.SetValue(NpsRadiusAttributeType.ExtensionState, (int)reason);
		}

		void UnknownResponse()
		{
			log.Debug("Setting standard Unknown response.");
			response.MessageType = NpsRadiusCode.Unknown;
			response.ClearAllAttributes();
		}

		/// <summary>
		/// Unlike the other responses, Accept keeps whatever attributes the response already has.
		/// </summary>
		void AcceptResponse()
		{
			log.Debug("Setting standard AccessAccept response.");
			response.MessageType = NpsRadiusCode.AccessAccept;
		}

		void DiscardResponse()
		{
			log.Debug("Setting standard Discard response.");
			response.MessageType = NpsRadiusCode.DiscardResponse;
			response.ClearAllAttributes();
		}

		void ProcessAuthenticationExtensionRequest()
		{
			log.Debug("Processing Authentication Extension request.");

			// Only Access-Request is handled; any other RADIUS code gets Unknown.
			switch (request.MessageType)
			{
				case NpsRadiusCode.AccessRequest:
					ProcessAccessRequest();
					break;
				default:
					log.DebugFormat("Unsupported request message type: {0}", request.MessageType);
					UnknownResponse();
					break;
			}	
		}

		void ProcessAccessRequest()
		{
			log.Debug("Processing Access request.");

			string username = RadiusUtil.GetTextAttribute(request.RequestRadiusAttributes, NpsRadiusAttributeType.UserName);
			string password = RadiusUtil.GetTextAttribute(request.RequestRadiusAttributes, NpsRadiusAttributeType.UserPassword);
			password = password.TrimNulsChars();
			log.DebugFormat("Received User-Name: {0}", StringUtil.NullSafe(username));
			// A password selects PAP; a request without one is left to the policy server as
			// Unknown.
			if (username != null)
			{
				if (password != null)
				{
					log.DebugFormat("Looks like a PAP request.  Found password: {0}", StringUtil.DebugPassword(password));
					ProcessPapRequest(username, password);
				}
				else
				{
					log.Debug("non-PAP request, no-op for NPS filter");
					UnknownResponse();
				}
			}
			else
			{
				log.Debug("Unsupported access request mechanism.  No User-Name was present.");
				UnknownResponse();
			}
		}

		/// <summary>
		/// Checks whether the given user is granted read access to the NonAuthLiteUsers property.
		/// When the user's own domain gives no definite answer, the primary domain is checked.
		/// </summary>
		/// <param name="fqUsername">The username to check.  May include domain.</param>
		/// <returns>The status of the access check.</returns>
		AccessCheckStatus CheckAccess(string fqUsername)
		{
			string domain;
			string username;
			AuthUtil.ParseUsername(fqUsername, out domain, out username);

			// Only a definite Granted or NotGranted from the user's own domain is final. Example:
			// for a name parsed to domain CORP, CORP is checked first; any other status repeats
			// the check in Context.PrimaryDomainName.
			if (domain != null)
			{
				AccessCheckStatus status = CheckAccess(domain, username);
				if (status == AccessCheckStatus.Granted || status == AccessCheckStatus.NotGranted)
					return status;

			}
			// Also reached directly when no domain was parsed from the name.
			domain = Context.PrimaryDomainName;
			return CheckAccess(domain, username);
		}

		AccessCheckStatus CheckAccess(string domain, string username)
		{
			// Every check uses the same property name and descriptor string; only the user and
			// domain vary.
			var status = Context.Security.CheckAccessGranted("NonAuthLiteUsers",
					username, domain, "D:AI(A;;FR;;;WD)");

			log.DebugFormat("Access check for {0}\\{1} returned: {2}", domain, username, status);
			return status;
		}

		void ProcessPapRequest(string username, string password)
		{
			// An unrecognised mode throws, which ProcessRadiusMessage turns into a Discard
			// response.
			switch (papMode)
			{
				case PapMode.OneFactor:
					ProcessOneFactorPapRequest(username, password);
					break;
				case PapMode.TwoFactor:
				case PapMode.TwoFactorChallenge:
				case PapMode.OtpAndPin:
					ProcessTwoFactorPapRequest(username, password);
					break;
				default:
					throw new InvalidOperationException(string.Format("Unhandled PAP mode: {0}", papMode));
			}	
		}

		void ProcessTwoFactorPapRequest(string username, string password)
		{
			log.Debug("Processing two-factor PAP request.");

			LookupData data = ParseLookupAndMatchOtp(username, password);

			// With no OTP, a user whom NonAuthLiteUsers does not grant (an AuthLite user: the
			// settings program denies the paired groups) is rejected. Others pass through as
			// Unknown so the policy server decides.
			if (data.parsed.otp_type == OTPType.NoOtp)
			{
				if (AccessCheckStatus.NotGranted == CheckAccess(username))
				{
					RejectionResponse(NpsRadiusRejectionResponseCode.AuthenticationPhaseFailure);
					return;
				}

				UnknownResponse();
				return;
			}
			else if (!(data.matched))
			{
				RejectionResponse(NpsRadiusRejectionResponseCode.AuthenticationPhaseFailure);
			}
			else
			{
				// A matched OTP is not validated in this mode; Unknown hands the request back to
				// the policy server, and User-Name is later rewritten to the OTP's owner.
				UnknownResponse();
			}
		}

		void ProcessOneFactorPapRequest(string username, string password)
		{
			log.Debug("Processing one-factor PAP request.");

			// int.Parse throws on a non-numeric setting, which ends in Discard; with the default
			// of 0, only an empty password passes the length test below.
			int oathOtpLength = int.Parse(Context.Settings.GetString("OathOTPLength", "0"));

			// Example: with a length of 6, the password "123456" becomes "doesntmatter-123456", so
			// the parser sees a throwaway password part followed by the OTP.
			if (password.Length == oathOtpLength)
			{
				log.Debug("Password field could be a bare OATH value; prefixing to make parsing function work");
				password = "doesntmatter-" + password;
			}

			LookupData data = ParseLookupAndMatchOtp(username, password);

			// As in two-factor mode, NotGranted users without an OTP are rejected and others are
			// left to the policy server.
			if (data.parsed.otp_type == OTPType.NoOtp)
			{
				if (AccessCheckStatus.NotGranted == CheckAccess(username))
				{
					RejectionResponse(NpsRadiusRejectionResponseCode.AuthenticationPhaseFailure);
					return;
				}
				
				UnknownResponse();
				return;
			}
			else if (!(data.matched))
			{
				RejectionResponse(NpsRadiusRejectionResponseCode.AuthenticationPhaseFailure);
			}
			else if (AuthLiteValidationStatus.Valid == ValidateOtp(data.parsed, AuthLiteValidationStrategy.Interim))
			{
				AcceptResponse();
			}
			else
			{
				RejectionResponse(NpsRadiusRejectionResponseCode.AuthenticationPhaseFailure);
			}
		}

		void ProcessMsChapV2Request(string username, ArraySegment<byte> mschapChallenge, ArraySegment<byte> mschapv2Response)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("MS-CHAP challenge: {0}", ByteUtil.ToSafeHexString(mschapChallenge));
				log.DebugFormat("MS-CHAPv2 response: {0}", ByteUtil.ToSafeHexString(mschapv2Response));
			}

			LookupData data = ParseLookupAndMatchOtp(username, null);
			
			if (data.parsed.otp_type == OTPType.NoOtp)
			{
				if (AccessCheckStatus.NotGranted == CheckAccess(username))
				{
					RejectionResponse(NpsRadiusRejectionResponseCode.AuthenticationPhaseFailure);
					return;
				}

				UnknownResponse();
				return;
			}
			else if (!(data.matched))
			{
				RejectionResponse(NpsRadiusRejectionResponseCode.AuthenticationPhaseFailure);
			}
			else
			{				
				UnknownResponse();
			}
		}

		/// <summary>
		/// Rejections are audited here, but the caller sets the response. The real* fields are
		/// written whenever an owner is found, even if the username or domain then fails to match.
		/// </summary>
		LookupData ParseLookupAndMatchOtp(string username, string password)
		{
			LookupData data = new LookupData();

			string remainderUsername;
			AuthUtil.ParseUsername(username, out data.domain, out remainderUsername);
			
			// If no OTP is parsed, found and matched both stay false.
			if (AuthUtil.TryParseOTPAndCredentials(Context, remainderUsername, password, out data.parsed))
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("Detected otp type {0}: {1}, username: {2} password: {3}"
						, data.parsed.otp_type, data.parsed.otp_string, data.parsed.username
						, StringUtil.DebugPassword(data.parsed.password));
				}

				DomainConfigUtil.DomainInfo domainInfo = Context.Settings.GetDomainInfo();

				// A member server looks the OTP up remotely against the primary domain; other
				// machine roles send a lookup message through the context.
				if (domainInfo.MachineRole == DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleMemberServer)
				{
					uint clientStatus;
					uint status;
					string lookupValue;
					string domain;
					string fqdn;
					string lookupUsername;
					ushort lookupUserType;
					uint localStatus;
					InteropClient.LookupPublicId(InteropHandle, Context.PrimaryDomainName, data.parsed.otp_string, (ushort)AuthLiteLookupScope.Authentication,
						out clientStatus, out status, out lookupValue, out domain, out fqdn, out lookupUsername, out lookupUserType, out localStatus);

					log.DebugFormat("Remote OTP lookup response: {0} {1} {2}", clientStatus, status, localStatus);

					// All three codes must agree, both error statuses zero and the client status
					// 1; anything else leaves found false.
					if (0 == localStatus && 0 == status && 1 == clientStatus)
					{
						data.found = true;
						realUsername = lookupUsername;
						realDomain = domain;
						realFQDN = fqdn;
						userType = (AuthLiteUserType)lookupUserType;
					}
				}
				else
				{
					AuthLiteMessage m = new AuthLiteMessage();
					m.LookupRequestMessage = new AuthLiteLookupRequest();
					m.LookupRequestMessage.OtpString = data.parsed.otp_string;
					m.LookupRequestMessage.Scope = AuthLiteLookupScope.Authentication;

					m = Context.ProcessMessage(m);

					log.DebugFormat("OTP lookup response: {0}", m.LookupResponseMessage.Status);
					if (m.LookupResponseMessage.Status == AuthLiteLookupStatus.Found)
					{
						data.found = true;
						realUsername = m.LookupResponseMessage.Username;
						realDomain = m.LookupResponseMessage.Domain;
						realFQDN = m.LookupResponseMessage.FQDNDomain;
						userType = m.LookupResponseMessage.UserType;
					}
				}

				if (data.found)
				{
					// A username given alongside the OTP must equal the owner's, ignoring case;
					// when none was given, the OTP alone names the user.
					if (data.parsed.username != null && string.Compare(data.parsed.username, realUsername, true) != 0)
					{
						AuditLog.Failure(Context, AUDIT_SUBSYSTEM, data.parsed.username, data.domain,
							string.Format("The OTP did not belong to the username given ({0}\\{1})", realDomain, realUsername));
						log.Debug("Given username does not match real username.  Rejecting request.");
					}
					else if (data.domain == null && !IsEmptyDomainPermitted)
					{
						AuditLog.Failure(Context, AUDIT_SUBSYSTEM, data.parsed.username != null ? data.parsed.username : username, data.domain,
							"No domain was provided; empty domains are not permitted.");
						log.Debug("No domain was given and empty domains are not permitted.  Rejecting request.");
					}
					else if (data.domain != null && !data.domain.MatchesOneOf(realDomain, realFQDN))
					{
						AuditLog.Failure(Context, AUDIT_SUBSYSTEM, data.parsed.username != null ? data.parsed.username : username, data.domain,
							string.Format("The OTP did not belong to the domain given ({0}({2})\\{1})", realDomain, realUsername, StringUtil.NullSafe(realFQDN)));
						log.Debug("Given domain does not match real domain.  Rejecting request.");
					}
					else
					{
						data.matched = true;
					}
				}
				else
				{
					// The audit entry uses the typed User-Name when the parser found no username.
					AuditLog.Failure(
						Context, AUDIT_SUBSYSTEM, data.parsed.username != null ? data.parsed.username : username, data.domain,
						string.Format("The OTP {0} was not found in this domain", data.parsed.otp_string));
				}
			}
			else
			{
				log.DebugFormat("Candidate credentials did not contain an otp: {0} {1}",
					username, StringUtil.DebugPassword(password));
			}

			return data;
		}

		/// <summary>
		/// Both paths report the machine name plus "$" as the source of the validation.
		/// </summary>
		AuthLiteValidationStatus ValidateOtp(AuthUtil.ParsedOTPData parsed, AuthLiteValidationStrategy strategy)
		{
			DomainConfigUtil.DomainInfo domainInfo = Context.Settings.GetDomainInfo();
			if (domainInfo.MachineRole == DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleMemberServer)
			{
				uint clientStatus;
				uint status;
				string domain;
				string username;
				string fqdn;
				ushort userType;
				uint localStatus;
				InteropClient.OtpValidate5(InteropHandle, Context.PrimaryDomainName, parsed.otp_string, (ushort)strategy, System.Environment.MachineName + "$",
					out clientStatus, out status, out domain, out username, out fqdn, out userType, out localStatus);

				log.DebugFormat("Remote OTP validation response: {0} {1} {2}", clientStatus, status, localStatus);
				// Any call or transport error gives Unknown; only when both are zero is
				// clientStatus cast directly to AuthLiteValidationStatus, so the two numberings
				// must agree.
				if ((status != 0) || (localStatus != 0))
				{
					return (AuthLiteValidationStatus.Unknown);
				}
				else
				{
					return (AuthLiteValidationStatus)clientStatus;
				}
			}
			else
			{
				AuthLiteMessage m = new AuthLiteMessage();
				m.ValidationRequestMessage = new AuthLiteValidationRequest();
				m.ValidationRequestMessage.OtpString = parsed.otp_string;
				m.ValidationRequestMessage.Strategy = strategy;
				m.ValidationRequestMessage.Source = System.Environment.MachineName + "$";

				m = Context.ProcessMessage(m);

				log.DebugFormat("OTP validation response: {0}", m.ValidationResponseMessage.Status);
				return m.ValidationResponseMessage.Status;
			}
		}

		void SetUsernameResponseRequestAttributes()
		{
			// Both values are reset per message and set only by a successful lookup. Example:
			// realDomain CORP and realUsername alice make User-Name "CORP\alice".
			if (realUsername != null && realDomain != null)
			{
				string fqUsername = string.Format("{0}\\{1}", realDomain, realUsername);
				response.Response.SetValue(NpsRadiusAttributeType.UserName, fqUsername);
			}
		}
		#endregion
	}
}
