namespace Melvator.AuthLite.AccessControl
{
	/// <summary>
	/// Checks a user against the security descriptor (SDDL) kept in a setting.
	/// </summary>
	public interface ISecurity
	{
		/// <summary>
		/// Checks whether the user is granted access by the SDDL of the setting, or by
		/// <paramref name="defaultSddl"/> when the setting is absent.
		/// </summary>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">The setting is absent
		/// and <paramref name="defaultSddl"/> is null.</exception>
		AccessCheckStatus CheckAccessGranted(string setting, string username, string domain, string defaultSddl);
	}
}
