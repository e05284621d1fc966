namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Creates new key request message handlers.
	/// </summary>
	public class KeyRequestMessageHandlerFactory : SimpleMessageHandlerFactory<KeyRequestMessageHandler>
	{
	}
}
