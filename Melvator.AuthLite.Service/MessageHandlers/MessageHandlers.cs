/*
 * Defines provisioning message handling: a factory type bound to
 * StandardProvisioningMessageHandler, and an abstract handler. The handler takes the provision
 * request out of an incoming AuthLiteMessage, passes it to the subclass's ProvisionRequest, and
 * wraps the returned response in a new AuthLiteMessage.
 */
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.Common;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.Connectors;
using Melvator.AuthLite.Settings;
using Melvator.AuthLite.Interop;
using Melvator.AuthLite.Service.Settings;

namespace Melvator.AuthLite.Service.MessageHandlers
{
    public class StandardProvisioningMessageHandlerFactory : SimpleMessageHandlerFactory<StandardProvisioningMessageHandler>
    {
        public StandardProvisioningMessageHandlerFactory()
            : base()
        {
        }
    }

    public abstract class ProvisioningMessageHandlerBase : MessageHandlerBase, IMessageHandler
    {
        public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
        {
            // The base handling runs first, before the provision request is read from the message.
            base.HandleMessage(message, context);

            AuthLiteProvisionRequest request = message.ProvisionRequestMessage;

            AuthLiteProvisionResponse response = ProvisionRequest(request);

            AuthLiteMessage rv = new AuthLiteMessage();
            rv.ProvisionResponseMessage = response;
            return rv;
        }

        /// <summary>
        /// Implemented by subclasses; whatever it returns, including null, is placed unchanged in
        /// the reply message.
        /// </summary>
        protected abstract AuthLiteProvisionResponse ProvisionRequest(AuthLiteProvisionRequest request);
    }

} /* end namespace */
