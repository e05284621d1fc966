using log4net;

using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.DataStore.Sql;
using Melvator.AuthLite.Auth;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Base class for key messages.
	/// </summary>
	public abstract class KeyMessageHandlerBase : MessageHandlerBase
	{
		/// <summary>
		/// Performs the actual message processing.
		/// </summary>
		/// <param name="message"><see cref="Melvator.AuthLite.Auth.IMessageHandler.HandleMessage"/></param>
		/// <param name="context">The authentication context.</param>
		/// <returns>The response message.</returns>
		/// <exception cref="AuthenticationException">Thrown if the authentication failed.</exception>
		public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
		{
			// The base call must run first, since it supplies the Context that KeyRequested relies
			// on.
			base.HandleMessage(message,context);
			AuthLiteKeyRequest request = message.KeyRequestMessage;
			AuthLiteKeyResponse response = KeyRequested(request);
			return new AuthLiteMessage() { KeyResponseMessage = response };
		}

		/// <summary>
		/// Handles a key request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns>The key response to send to the client.</returns>
		/// <exception cref="AuthenticationException">Thrown if the authentication failed.</exception>
		protected abstract AuthLiteKeyResponse KeyRequested(AuthLiteKeyRequest request);
	}
}
