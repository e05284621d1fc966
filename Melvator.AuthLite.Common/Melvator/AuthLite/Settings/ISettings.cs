using System.Net;
using Melvator.Util;

namespace Melvator.AuthLite.Settings
{
	/// <summary>
	/// The settings the handlers read.
	/// </summary>
	public interface ISettings
	{
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">The setting is absent.</exception>
		string GetString(string name);

		string GetString(string name, string defaultValue);

		/// <summary>
		/// The DNS name of a domain given by its NetBIOS name.
		/// </summary>
		string GetFqdnDomain(string netbiosDomain);

		DomainConfigUtil.DomainInfo GetDomainInfo();

		/// <summary>
		/// Whether the address lies in one of the IP ranges of the setting.
		/// </summary>
		bool MatchesIPAddressRangeList(string settingName, IPAddress candidate);
	}
}
