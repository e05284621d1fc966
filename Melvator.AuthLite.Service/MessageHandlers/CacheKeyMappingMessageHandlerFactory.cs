/*
 * Factory that returns a new CacheKeyMappingMessageHandler on each call and ignores the context.
 * Configure reads nothing, and the finalizer does nothing.
 */
namespace Melvator.AuthLite.Service.MessageHandlers
{
	using log4net;
	using Melvator.AuthLite.Audit;
	using Melvator.AuthLite.Auth;
	using Melvator.AuthLite.Protocol;
	using Melvator.Configuration;

	
	public class CacheKeyMappingMessageHandlerFactory : IMessageHandlerFactory, IConfigurable
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(CacheKeyMappingMessageHandlerFactory));


		#region Creation and destruction

		public CacheKeyMappingMessageHandlerFactory()
		{ }

		~CacheKeyMappingMessageHandlerFactory()
		{ }

		public void Configure(IConfiguration config)
		{ }

		public IMessageHandler CreateNewMessageHandler(IAuthContext context)
		{
			// A new handler per call keeps its hash fields from being shared between requests.
			return new CacheKeyMappingMessageHandler();
		}
		#endregion
	}
}
