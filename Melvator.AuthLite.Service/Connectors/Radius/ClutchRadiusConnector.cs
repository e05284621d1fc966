/*
 * Adapts a RADIUS server to the connector contract. The constructor builds an AuthLiteRadiusServer
 * on port 1812 that holds a reference back to this connector, and seeds an authenticator chain of
 * one MS-CHAPv2 link. Configure applies settings to the server and may rebuild the chain from
 * configuration. Start and Stop control the server, and Dispose stops it and disposes each
 * authenticator. The internal Authenticate walks the chain in order, and FireMessageReceived
 * forwards messages to MessageReceived subscribers.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using log4net;
using Clutch.Radius;
using Clutch.Radius.Common;

using Melvator.Util;
using Melvator.AuthLite.Common;
using Melvator.AuthLite.Protocol;
using Melvator.Configuration;

namespace Melvator.AuthLite.Service.Connectors.Radius
	{
	/// <summary>
	/// Provides a wrapper wround a <see cref="AuthLiteRadiusServer"/> for consumption by the <see cref="AuthenticationManager"/>.
	/// </summary>
	public class ClutchRadiusConnector : IConnector, IDisposable, IConfigurable
		{
        private static readonly ILog log = LogManager.GetLogger(typeof(ClutchRadiusConnector));

		/// <summary>
		/// The registered RADIUS authentication port; the server is bound to it at construction,
		/// before any configuration is applied.
		/// </summary>
		public const int RADIUS_PORT = 1812;

		private AuthLiteRadiusServer authServer;

		/// <summary>
		/// Exposes the live list rather than a copy, so changes made through it alter the chain
		/// that Authenticate walks.
		/// </summary>
		internal IList<Authenticator> AuthenticatorChain => authenticatorChain;
		private List<Authenticator> authenticatorChain = new List<Authenticator>();

		/// <summary>
		/// Ctor.
		/// </summary>
		public ClutchRadiusConnector()
			{
			// The server receives this connector, which gives it access to the internal
			// Authenticate and FireMessageReceived.
			authServer = new AuthLiteRadiusServer(this, RADIUS_PORT);

			//Default configuration.
			authenticatorChain.Insert(0, new MsChap2Authenticator(this));
		}

		public virtual void Configure(IConfiguration config)
			{
			// Settings reach the server before the chain is touched, so a later authenticator
			// failure does not undo them.
			config.Configure(authServer);

			// An Authenticators section replaces the default MS-CHAPv2 authenticator; without one
			// the default stays.
			using (var subconfig = config.GetChild("Authenticators"))
				{
				if (subconfig != null)
					{
					// The clear happens before any child is read, so a section whose children are
					// all disabled, or that has no children, leaves the chain empty.
					authenticatorChain.Clear();
					foreach (var authenticatorConfig in subconfig.Children)
						{
						var authenticatorTypeName = authenticatorConfig.GetRequiredValue("AuthenticatorType");

						// Enabled defaults to true, so only an explicit false skips a child.
						var enabled = authenticatorConfig.GetBool("Enabled", true);
						if (!enabled)
							{
							log.DebugFormat("Authenticator disabled by configuration: {0}", authenticatorTypeName);
							authenticatorConfig.Dispose();
							continue;
							}

						log.DebugFormat("Creating and configuring authenticator: {0}", authenticatorTypeName);
						try
							{
							var type = Type.GetType(authenticatorTypeName, true);
							// CreateInstance passes this connector as the only constructor
							// argument, so each configured type needs a public constructor that
							// takes it.
							var authenticator = (Authenticator)Activator.CreateInstance(type, this);
							authenticatorConfig.Configure(authenticator);
							authenticatorChain.Add(authenticator);
							}
						catch (Exception ex)
							{
							// Any resolve, construct or configure failure ends Configure at this
							// child, and authenticators added from earlier children stay in the
							// chain.
							throw new ConfigurationException(string.Format("Could not load authenticator: {0}", authenticatorTypeName), ex);
							}

						authenticatorConfig.Dispose();
						}
					}

					// Runs whether or not an Authenticators section exists, but only an empty
					// chain triggers it; the default chain never does.
					if (authenticatorChain.Count <= 0)
						log.Warn("No authenticators were found.  All RADIUS packets will be rejected summarily.");
				}
			}

		public bool IsRunning => authServer.IsRunning;

		public void Start()
			{
            log.Debug("Starting RADIUS server.");
			// Start our service.
			authServer.StartService();
			}

		public void Stop()
			{
			// Locking makes the IsRunning check and StopService one step when Stop is called
			// concurrently.
			lock(this)
				{
				// A repeated Stop, e.g. from Dispose, does nothing; a later Start starts the server again.
				if (authServer.IsRunning)
					{
					log.Debug("Stopping RADIUS server.");
					authServer.StopService();
					}
				}
			}

		#region IDisposable Members

		/// <summary>
		/// Explicit interface implementation, so it is reachable only through an IDisposable
		/// reference. Each authenticator gets its own try block, so one that throws does not stop
		/// the rest from being disposed.
		/// </summary>
		void IDisposable.Dispose()
			{
			Stop();
			
			foreach (var authenticator in authenticatorChain)
				{
				try
					{
					authenticator.SafeDispose();
					}
				catch (Exception ex)
					{
					log.Warn("An exception was caught and ignored while disposing connector: " + authenticator.GetType().Name, ex);
					}
				}
			}
		#endregion

		/// <summary>
		/// Links run in list order, and each result overwrites successful, so the answer comes from
		/// the last link that ran, not from any link. Example: A returns Success without Stop and B
		/// returns neither flag, so the result is false. If A returns Success with Stop, B never
		/// runs and the result is true. An empty chain returns false.
		/// </summary>
		internal bool Authenticate(RadiusAuthenticationContext context)
			{
			var successful = false;
			for (var i = 0; i < authenticatorChain.Count; ++i)
				{
				var authenticator = authenticatorChain[i];
				log.DebugFormat("Authenticating against chain link {0}: {1}", i, authenticator.GetType().Name);
				var result = authenticator.Authenticate(context);
				log.DebugFormat("Authentication link {0} said: {1}", i, result);
				successful = (result & AuthenticatorResult.Success) != 0;
				if ((result & AuthenticatorResult.Stop) != 0)
					{
					log.DebugFormat("Discontinuing processing at authenticator's request.");
					break;
					}
				}

			return successful;
			}

		internal AuthLiteMessage FireMessageReceived(AuthLiteMessage message)
			{
			// Returns null when nobody has subscribed. With several handlers, invoking the
			// multicast delegate returns the last handler's result.
			return MessageReceived == null ? null : MessageReceived(message);
			}

		public event AuthLiteMessageHandler MessageReceived;
		}
	}
