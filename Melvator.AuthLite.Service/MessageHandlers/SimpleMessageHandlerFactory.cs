using Melvator.AuthLite.Auth;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// An <see cref="IMessageHandlerFactory"/> that simply instantiates new
	/// instances of some <see cref="IMessageHandler"/> implementation.
	/// </summary>
	public class SimpleMessageHandlerFactory<T> : IMessageHandlerFactory where T : IMessageHandler, new()
	{
		/// <summary>
		/// <see cref="Melvator.AuthLite.Auth.IMessageHandlerFactory.CreateNewMessageHandler"/>
		/// </summary>
		public IMessageHandler CreateNewMessageHandler(IAuthContext context)
		{
			// The new() constraint is what allows this to make a fresh instance for each message.
			// Handlers here hold per-request state.
			T Handler = new T();
			InitializeNewMessageHandler(Handler);
			return Handler;
		}

		/// <summary>
		/// Initializes a new message handler.
		/// The default implementation does nothing.
		/// Subclasses may override this method to provide custom intitalization logic.
		/// </summary>
		/// <param name="messageHandler">The message handler.</param>
		protected virtual void InitializeNewMessageHandler(T messageHandler)
		{
		}
	}
}
