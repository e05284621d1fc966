using log4net;
using Clutch.Radius;
using Clutch.Radius.Common;

using Melvator.Util;
using Melvator.Configuration;

namespace Melvator.AuthLite.Service.Connectors.Radius
{
	/// <summary>
	/// Authenticates PAP requests whose User-Password is an OTP. The OTP is validated and must belong to the
	/// user named in User-Name, and to its domain unless lax domain handling is permitted.
	/// </summary>
	internal class RadiusOtpAuthenticator : Authenticator, IConfigurable
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(RadiusOtpAuthenticator));

		private bool permitLaxDomainHandling = false;

		public RadiusOtpAuthenticator(ClutchRadiusConnector parent)
			: base(parent)
		{
		}

		/// <summary>
		/// IConfigurable implementation.  The following properties are recognized:
		///
		///		PermitLaxDomainHandling: <"true"|"false"> - Default: false.
		///		Set to true to accept a User-Name without a domain or with another domain than the OTP owner's.
		/// </summary>
		public void Configure(IConfiguration config)
		{
			permitLaxDomainHandling = config.GetBool("PermitLaxDomainHandling", false);
		}

		public override AuthenticatorResult Authenticate(RadiusAuthenticationContext context)
		{
			var request = context.RequestPacket;
			var hiddenPassword = RadiusUtil.GetDataAttribute(request, RadiusAttributeType.UserPassword);
			if (hiddenPassword == null)
			{
				log.Debug("Not a PAP request.");
				return AuthenticatorResult.None;
			}

			string domain;
			string username;
			AuthUtil.ParseUsername(RadiusUtil.GetRequiredTextAttribute(request, RadiusAttributeType.UserName), out domain, out username);
			var password = RadiusUtil.DecryptPassword(hiddenPassword, request.Authenticator, context.SharedSecret);

			// An OATH code names its user only together with the user name.
			var owner = ValidateOtp(context, username + password);
			if (owner == null)
			{
				log.DebugFormat("The OTP of {0} was not valid.", username);
				return AuthenticatorResult.Stop;
			}

			if (string.Compare(username, owner.Username, true) != 0)
			{
				log.DebugFormat("The OTP belongs to {0}\\{1}, not to {2}.", owner.Domain, owner.Username, username);
				return AuthenticatorResult.Stop;
			}

			if (!permitLaxDomainHandling && (domain == null || !domain.MatchesOneOf(owner.Domain, owner.FQDNDomain)))
			{
				log.DebugFormat("The OTP belongs to domain {0}, not to {1}.", owner.Domain, StringUtil.NullSafe(domain));
				return AuthenticatorResult.Stop;
			}

			return AuthenticatorResult.Success | AuthenticatorResult.Stop;
		}
	}
}
