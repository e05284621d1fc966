using System;

namespace Melvator.AuthLite.Service.Connectors.Radius
{
	/// <summary>
	/// What one authenticator of the chain said: <see cref="Success"/> accepts unless a later link says otherwise,
	/// <see cref="Stop"/> ends the chain. <see cref="None"/> leaves the request to the next link.
	/// </summary>
	[Flags]
	public enum AuthenticatorResult
	{
		None = 0,
		Success = 1,
		Stop = 2,
	}
}
