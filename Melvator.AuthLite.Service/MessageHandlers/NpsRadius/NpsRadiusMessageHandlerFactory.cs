using Melvator.Configuration;
using Melvator.Configuration.Basic;

namespace Melvator.AuthLite.Service.MessageHandlers.NpsRadius
{
	/// <summary>
	/// Default implementation of NpsRadiusMessageHandlerFactory.
	/// </summary>
	public class NpsRadiusMessageHandlerFactory : CsaLibraryMessageHandlerFactoryBase<NpsRadiusMessageHandler>, IConfigurable
    {
        /// <summary>
        /// Enabled by default, so the handler is active unless configuration sets Enabled to false.
        /// </summary>
        public const bool DEFAULT_CONFIG_ENABLED = true;
        public const bool DEFAULT_EMPTY_DOMAIN_PERMITTED = false;
        public const PapMode DEFAULT_PAP_MODE = PapMode.TwoFactor;

        private bool enabled = DEFAULT_CONFIG_ENABLED;
        private bool emptyDomainPermitted = DEFAULT_EMPTY_DOMAIN_PERMITTED;
        private PapMode papMode = DEFAULT_PAP_MODE;

		/// <summary>
		/// Instantiates a new <see cref="NpsRadiusMessageHandlerFactory" />.
		/// </summary>
        public NpsRadiusMessageHandlerFactory()
        {
        }

        /// <summary>
        /// Loads the configuration for the current object.
        /// </summary>
        public virtual void Configure(IConfiguration config)
        {
            // The DEFAULT_ constants are passed as fallback values, so a key missing from config
            // resets its field to the default instead of keeping an earlier value.
            enabled = ConfigUtil.GetBool(config, "Enabled", DEFAULT_CONFIG_ENABLED);
            emptyDomainPermitted = ConfigUtil.GetBool(config, "EmptyDomainPermitted", DEFAULT_EMPTY_DOMAIN_PERMITTED);
            papMode = ConfigUtil.GetEnum(config, "PapMode", DEFAULT_PAP_MODE);
        }

        /// <summary>
        /// Copies the configured settings to a new message handler.
        /// </summary>
        protected override void InitializeNewMessageHandler(NpsRadiusMessageHandler messageHandler)
        {
            // Each new handler gets the values from the latest Configure call, or the field
            // defaults if Configure never ran.
            messageHandler.IsEnabled = this.enabled;
            messageHandler.IsEmptyDomainPermitted = this.emptyDomainPermitted;
            messageHandler.PapMode = this.papMode;
        }
    }
}
