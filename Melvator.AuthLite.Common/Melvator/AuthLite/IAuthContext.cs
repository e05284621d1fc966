using Melvator.AuthLite.AccessControl;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Settings;

namespace Melvator.AuthLite
{
	/// <summary>
	/// What a message handler works with: the data store, the settings, access checks, the
	/// primary domain, and the dispatcher for messages of its own.
	/// </summary>
	public interface IAuthContext
	{
		IDataStore DataStore { get; }

		ISettings Settings { get; }

		ISecurity Security { get; }

		/// <summary>
		/// NetBIOS name of the domain this machine belongs to.
		/// </summary>
		string PrimaryDomainName { get; }

		/// <summary>
		/// Hands a message to the handler of its request part and returns the answer.
		/// </summary>
		AuthLiteMessage ProcessMessage(AuthLiteMessage message);
	}
}
