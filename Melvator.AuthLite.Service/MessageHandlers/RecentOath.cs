using System;

using log4net;


namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Represents recently accepted OATH OTPs, for tracking window statistics.
	/// </summary>
	internal class RecentOath
	{
		/// <summary>
		/// Records an accepted OATH code along with the time it ideally belonged to.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(RecentOath));

		private string username;
		private string _otp;
		private DateTime _ideal;
		private DateTime expires;

		public RecentOath(string username, string otp, int deviation, int interval, DateTime expires)
		{
			this._otp = otp;
			this.username = username;
			this._ideal = DateTime.Now;
			// Deviation is counted in time steps of the token's interval around now. For example,
			// with 30-second steps 2 gives now plus 60 s, -3 gives now minus 90 s, and 0 gives now.
			if (deviation > 0)
			{
				this._ideal += new TimeSpan(0, 0, interval * Math.Abs(deviation));
			}
			else
			{
				this._ideal -= new TimeSpan(0, 0, interval * Math.Abs(deviation));
			}
			this.expires = expires;
		}

		public string otp
		{
			get { return _otp; }
		}

		public DateTime ideal
		{
			get { return _ideal; }
		}

		public bool IsExpired
		{
			get { return DateTime.Now >= expires; }
		}
    }
}
