namespace Melvator.AuthLite.Service.Connectors.Radius
{
	/// <summary>
	/// Authentication strategy bound to the connector that owns it.
	/// </summary>
	internal abstract class Authenticator
	{
		#region Member variables

		private ClutchRadiusConnector parentConnector;
		#endregion

		#region Creation and destruction

		protected Authenticator(ClutchRadiusConnector parent)
		{
			parentConnector = parent;
		}
		#endregion

		#region Protected properties

		protected ClutchRadiusConnector ParentConnector
		{
			get { return parentConnector; }
		}
		#endregion

		public abstract AuthenticatorResult Authenticate(RadiusAuthenticationContext context);
	}
}
