using log4net;

using Melvator.AuthLite.Auth;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Audit;

namespace Melvator.AuthLite.Service.MessageHandlers
{
    /// <summary>
    /// Provisioning handler factory for producing provisioning handlers
    /// that support Domain Controllers.
    /// </summary>
    public class DomainControllerProvisioningHandlerFactory : SimpleMessageHandlerFactory<DomainControllerProvisioningHandler>
    {}

    /// <summary>
    /// A provisioning handler derived from the standard provisioning
    /// handler with a slight behavioral tweak for Domain Controllers:
    /// resetting the AES key of an existing token is refused.
    /// </summary>
    public class DomainControllerProvisioningHandler : StandardProvisioningMessageHandler
    {
        /// <summary>
        /// Log instance for this class.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(DomainControllerProvisioningHandler));
        
        /// <summary>
        /// Resetting an AES key is not supported.  This will return
        /// <c>AuthenticationFailed</c> for all cases.
        /// </summary>
        /// <returns><c>AuthenticationFailed</c></returns>
        protected override AuthLiteProvisionResponse ResetAesKeyForExistingToken()
        {
            // The base reset is never called, so the existing token's AES key stays unchanged. The
            // client gets the same status as a failed authentication and cannot tell the two
            // apart.
            return new AuthLiteProvisionResponse
            {
                Status = AuthLiteProvisionStatus.AuthenticationFailed
            };
        }
    }
}
