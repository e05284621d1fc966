namespace Melvator.AuthLite.Service.Connectors.Radius
{
	/// <summary>
	/// Decides whether a RADIUS request is meant for a remote server.
	/// </summary>
	public interface IRemoteServerSelector
	{
		bool Matches(RadiusAuthenticationContext context);
	}
}
