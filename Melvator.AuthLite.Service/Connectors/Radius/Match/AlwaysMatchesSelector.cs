namespace Melvator.AuthLite.Service.Connectors.Radius.Match
{
	/// <summary>
	/// A remote server selector that always returns true for a match.
	/// </summary>
	public class AlwaysMatchesSelector : IRemoteServerSelector
	{
		/// <summary>
		/// Always returns true.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public bool Matches( RadiusAuthenticationContext context )
		{
			// The context is never read, so even a null context matches.
			return true;
		}
	}
}
