using System;
using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Auth
{
	/// <summary>
	/// Answers one request; a handler serves one message and is then disposed.
	/// </summary>
	public interface IMessageHandler : IDisposable
	{
		AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context);
	}
}
