/*
 * Handler base that holds the interop client and lsaHandle given by its factory through
 * SetCsaLibraryObjects, and exposes them to subclasses. Both stay null until that call.
 */
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.Interop;
using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	public abstract class CsaLibraryMessageHandlerBase : MessageHandlerBase
	{
		#region Member variables

		private lsaHandle lsaHandle;
		private IClient csaClient;
		#endregion

		#region Public properties

		protected IClient InteropClient
		{
			get { return csaClient; }
		}

		protected lsaHandle InteropHandle
		{
			get { return lsaHandle; }
		}

		#endregion

		#region Internal methods

		internal void SetCsaLibraryObjects(lsaHandle lsaHandle, IClient csaClient)
		{
			this.lsaHandle = lsaHandle;
			this.csaClient = csaClient;
		}
		#endregion
	}
}
