namespace Melvator.AuthLite.Auth
{
	/// <summary>
	/// Makes a fresh handler for each request of one kind.
	/// </summary>
	public interface IMessageHandlerFactory
	{
		IMessageHandler CreateNewMessageHandler(IAuthContext context);
	}
}
