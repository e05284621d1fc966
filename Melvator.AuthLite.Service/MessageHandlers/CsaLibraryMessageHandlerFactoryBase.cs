/*
 * Generic factory that creates one interop client and one lsaHandle and hands the same pair to
 * every handler of type T it creates. Subclasses can then initialize each handler. Dispose
 * releases each object that is a COM object and nulls its field, so a later Dispose, including the
 * finalizer's, skips it.
 */
using System;
using Melvator.AuthLite.Auth;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	using Melvator.AuthLite.Interop;
	using System.Runtime.InteropServices;

	public abstract class CsaLibraryMessageHandlerFactoryBase<T> :
		IMessageHandlerFactory, IDisposable
		where T : CsaLibraryMessageHandlerBase, new()
	{
		private IClient csaClient;
		private lsaHandle lsaHandle;

		protected CsaLibraryMessageHandlerFactoryBase()
		{
			csaClient = new ClientClass();
			lsaHandle = new lsaHandleClass();
		}

		~CsaLibraryMessageHandlerFactoryBase()
		{
			Dispose();
		}

		#region IDisposable Members

		public virtual void Dispose()
		{
			if (lsaHandle != null)
			{
				if (Marshal.IsComObject(lsaHandle))
					Marshal.ReleaseComObject(lsaHandle);
				lsaHandle = null;
			}
			if (csaClient != null)
			{
				if (Marshal.IsComObject(csaClient))
					Marshal.ReleaseComObject(csaClient);
				csaClient = null;
			}
		}
		#endregion

		#region IMessageHandlerFactory Members

		IMessageHandler IMessageHandlerFactory.CreateNewMessageHandler(IAuthContext context)
		{
			// The explicit interface member forwards to the typed virtual method, so an override
			// applies to both routes.
			return CreateNewMessageHandler(context);
		}
		#endregion

		public virtual T CreateNewMessageHandler(IAuthContext context)
		{
			T result = new T();
			result.SetCsaLibraryObjects(lsaHandle, csaClient);
			InitializeNewMessageHandler(result);

			return result;
		}

		protected virtual void InitializeNewMessageHandler(T messageHandler) { }
	}
}
