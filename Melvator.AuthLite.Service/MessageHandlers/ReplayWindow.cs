using System;
using System.Net;

using log4net;

using Melvator.AuthLite.Auth;
using Melvator.AuthLite.AccessControl;
using Melvator.Util;


namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Maintains a window of allowable replays for OTP validation.
	/// </summary>
	internal class ReplayWindow
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ReplayWindow));

		private ReplaySpec spec;
		private string publicIdHash;
		private string otpUniqueID;
		private DateTime expires;
		private IPAddress openingSourceIP;

		/// <summary>
		/// The window is tied to one OTP unique ID, one public ID hash, an expiry time and the IP
		/// address that opened it. Check compares later requests against these values.
		/// </summary>
		public ReplayWindow(ReplaySpec spec, string publicIdHash, string otpUniqueID, DateTime expires, IPAddress OpeningSourceIP)
		{
			this.spec = spec;
			this.publicIdHash = publicIdHash;
			this.otpUniqueID = otpUniqueID;
			this.expires = expires;
			this.openingSourceIP = OpeningSourceIP;
		}

		public bool IsExpired
		{
			// Compared against local time, so the expiry passed in must also be local time.
			get { return DateTime.Now >= expires; }
		}

		/// <summary>
		/// Checks to see whether the specified OTP unique ID is within the replay window.
		/// </summary>
		/// <param name="currentOtpUniqueID">The current OTP unique ID to be checked.</param>
		/// <param name="context">The authentication context.</param>
		/// <param name="Source">The client's identity, per the calling connector.</param>
		/// <param name="ipSource">The client's source IP.</param>
		/// <returns>True if the window should be maintained, otherwise false if the window is expired.</returns>
		public bool Check(string currentOtpUniqueID, IAuthContext context, string Source, IPAddress ipSource)
		{
			if (log.IsDebugEnabled)
				log.DebugFormat("{2} Checking replay expiration and source: {0} {1} {3}", this.expires.ToString("F"), Source, spec.name, ipSource);

			// Each match stays false unless its input is present. A null or empty Source can only
			// pass through the IP match.
			bool userMatch = false;
			if (Source != null && Source.Length > 0)
			{
				// The user matches only when the access check grants access.
				userMatch = AccessCheckStatus.AccessGranted == context.Security.CheckAccessGranted(spec.permissionName, Source, context.PrimaryDomainName, "D:AI");
			}
			bool ipMatch = false;
			if (ipSource != null)
			{
				if (this.openingSourceIP != null)
					ipMatch = ByteUtil.AreEqual(ipSource.GetAddressBytes(), this.openingSourceIP.GetAddressBytes());

				// Falls back to the configured IP range list only when the address differs from
				// the opening one.
				if (!ipMatch)
					ipMatch = context.Settings.MatchesIPAddressRangeList(spec.rangePermissionName, ipSource);
			}

			// Replay allowed if expire time not elapsed, OTP matches and either the client or its source IP is authorized
			return !IsExpired && otpUniqueID == currentOtpUniqueID && (userMatch || ipMatch);
		}
    }
}
