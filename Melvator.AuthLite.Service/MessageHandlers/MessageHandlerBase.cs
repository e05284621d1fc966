/*
 * Base for message handlers. HandleMessage records the per-call auth context that subclasses read
 * through Context and returns null, so overrides call it first and build their own reply. Context
 * is null before the first call. Configure always throws, and Dispose does nothing unless
 * overridden.
 */
using System;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	using Melvator.AuthLite.Auth;
	using Melvator.AuthLite.Protocol;
	using Melvator.Configuration;

	public abstract class MessageHandlerBase : IMessageHandler, IDisposable, IConfigurable
	{
		#region Member variables

		private IAuthContext context;
		#endregion

		#region Creation and destruction

		protected MessageHandlerBase()
		{ }

		public virtual void Dispose()
		{ }
		#endregion

		#region Protected properties

		protected IAuthContext Context
		{
			get { return context; }
		}
		#endregion

		#region IConfigurable Members

		public virtual void Configure(IConfiguration config)
		{
			throw new Exception("DO NOT CALL THIS METHOD.  The method or operation is not implemented.");
		}
		#endregion

		#region IMessageHandler Members

		public virtual AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
		{
			this.context = context;
			return null;
		}
		#endregion
	}
}
