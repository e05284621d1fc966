using log4net;

using Melvator.AuthLite.Auth;
using Melvator.Configuration;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Creates new OTP lookup handlers for incoming OTP lookup requests.
	/// </summary>
	public class StandardLookupHandlerFactory : IMessageHandlerFactory, IConfigurable
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(StandardLookupHandlerFactory));

		/// <summary>
		/// A new handler is created for every request, because StandardLookupHandler keeps
		/// per-request state in its fields.
		/// </summary>
		public StandardLookupHandlerFactory()
		{
		}

		~StandardLookupHandlerFactory()
		{

		}

		public void Configure(IConfiguration config)
		{

		}

		/// <summary>
		/// <see cref="Melvator.AuthLite.Auth.IMessageHandlerFactory.CreateNewMessageHandler"/>
		/// </summary>
		public IMessageHandler CreateNewMessageHandler(IAuthContext context)
		{
			// The context is not used. The handler gets its Context through base.HandleMessage.
			return new StandardLookupHandler();
		}
	}
}
