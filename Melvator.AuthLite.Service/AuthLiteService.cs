/*
 * Runs the AuthLite Windows service. On start it picks a directory-backed data store on a domain
 * controller and a registry-backed one elsewhere, loads the settings cache, and builds the SDDL
 * access checks and one handler factory per request part. It then creates and starts the
 * connectors. Each connector passes messages to ProcessMessage, which uses the first factory whose
 * request part is set and lets a fresh handler answer. OnStop, also used on shutdown, disposes
 * connectors first, then factories, security, settings, data store and configuration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

using log4net;
using Microsoft.Win32;

using Melvator.Configuration;
using Melvator.Util;
using Melvator.AuthLite.AccessControl;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.ActiveDirectory.Configuration;
using Melvator.AuthLite.Logging;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Settings;
using Melvator.AuthLite.Service.AccessControl;
using Melvator.AuthLite.Service.Connectors;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.AuthLite.Service.MessageHandlers.NpsRadius;
using Melvator.AuthLite.Service.Settings;

namespace Melvator.AuthLite.Service
{
	using ActiveDirectoryDataStore = Melvator.AuthLite.DataStore.ActiveDirectory.ActiveDirectoryDataStore;
	using RegistryDataStore = Melvator.AuthLite.DataStore.WindowsRegistry.RegistryDataStore;

	/// <summary>
	/// The AuthLite service. On start it sets up the data store, the settings cache, the access
	/// checks and a message handler factory for each request part, then starts the connectors,
	/// which hand each request to <see cref="ProcessMessage"/>.
	/// </summary>
	public class AuthLiteService : ServiceBase, IAuthContext
	{
		public const string ServiceNameDefault = "AuthLite";
		public const string SourceNameDefault = "AuthLite";

		private static readonly ILog log = LogManager.GetLogger(typeof(AuthLiteService));
		private const string CONFIG_FILE_LOGGING = "log4net_service.xml";
		private const string SETTINGS_KEY = "Software\\Melvator Software\\AuthLite\\Settings";

		private IConfiguration rootConfig;
		private IDataStore dataStore;
		private DataStoreCachingSettings settings;
		private DataStoreCachingSettingsSecurity security;
		private string primaryDomainName;

		/// <summary>
		/// The request part each factory handles, in the order the parts are looked at.
		/// </summary>
		private List<KeyValuePair<Func<AuthLiteMessage, object>, IMessageHandlerFactory>> factories;
		private List<IConnector> connectors;

		public AuthLiteService()
		{
			ServiceName = ServiceNameDefault;
			CanShutdown = true;
		}

		public IDataStore DataStore
		{
			get { return dataStore; }
		}

		public ISettings Settings
		{
			get { return settings; }
		}

		public ISecurity Security
		{
			get { return security; }
		}

		public string PrimaryDomainName
		{
			get { return primaryDomainName; }
		}

		protected override void OnStart(string[] args)
		{
			ConfigureLogging();
			log.Info("Starting AuthLite service");
			try
			{
				Start();
			}
			catch (Exception x)
			{
				log.Error("AuthLite service could not start", x);
				// Rethrowing makes the start fail instead of leaving a running service with some
				// fields still unset.
				throw;
			}
		}

		private void Start()
		{
			// CreateSubKey opens the settings key, or creates it when absent; the wrapped
			// configuration is the root that every later Configure and GetChild call reads from.
			rootConfig = new ProtectedConfiguration(new RegistryConfiguration(
				Registry.LocalMachine.CreateSubKey(SETTINGS_KEY, RegistryKeyPermissionCheck.ReadSubTree)));

			// A domain controller keeps the data in the directory, any other machine in its registry.
			DomainConfigUtil.DomainInfo domainInfo = DomainConfigUtil.GetDomainInfo();
			primaryDomainName = domainInfo.DomainNameFlat;
			// Primary and backup controllers both count, so either role uses the directory store.
			bool isDomainController = domainInfo.MachineRole == DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RolePrimaryDomainController
				|| domainInfo.MachineRole == DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleBackupDomainController;
			if (isDomainController)
			{
				ActiveDirectoryDataStore directoryStore = new ActiveDirectoryDataStore();
				directoryStore.Configure(rootConfig);
				directoryStore.Connect();
				dataStore = directoryStore;
			}
			else
			{
				RegistryDataStore registryStore = new RegistryDataStore();
				registryStore.Connect();
				dataStore = registryStore;
			}

			settings = new DataStoreCachingSettings { DataStore = dataStore };
			// The finally releases the write lock even if LoadCache throws, so later callers of
			// the settings are not left blocked.
			settings.AcquireWriteLock();
			try
			{
				settings.LoadCache();
			}
			finally
			{
				settings.ReleaseWriteLock();
			}

			// SddlSecurity reads each SDDL through the settings cache loaded above and looks up
			// users with the directory configuration kept under rootConfig.
			security = new DataStoreCachingSettingsSecurity
			{
				DataStore = dataStore,
				Security = new SddlSecurity(settings, new ActiveDirectoryDataStoreConfiguration(rootConfig))
			};

			// Order matters: ProcessMessage takes the first factory whose request part is
			// non-null, so a message carrying several parts goes to the one listed earliest here.
			factories = new List<KeyValuePair<Func<AuthLiteMessage, object>, IMessageHandlerFactory>>();
			AddFactory(m => m.ValidationRequestMessage, "Validation", new StandardValidationHandlerFactory());
			AddFactory(m => m.LookupRequestMessage, "Lookup", new StandardLookupHandlerFactory());
			// Provisioning uses a different factory on a domain controller; the cast gives both
			// branches of the conditional a common type.
			AddFactory(m => m.ProvisionRequestMessage, "Provisioning", isDomainController
				? (IMessageHandlerFactory)new DomainControllerProvisioningHandlerFactory()
				: new StandardProvisioningMessageHandlerFactory());
			AddFactory(m => m.KeyRequestMessage, "KeyRequest", new KeyRequestMessageHandlerFactory());
			AddFactory(m => m.NtlmValidationRequestMessage, "Ntlm", new NtlmValidationMessageHandlerFactory());
			AddFactory(m => m.MsChap2ValidationRequestMessage, "MS-CHAPv2", new MsChap2ValidationMessageHandlerFactory());
			AddFactory(m => m.NpsRadiusMessage, "NpsRadius", new NpsRadiusMessageHandlerFactory());
			AddFactory(m => m.CacheKeyMappingRequestMessage, "CacheKeyMapping", new CacheKeyMappingMessageHandlerFactory());
			AddFactory(m => m.GetHashRequestMessage, "GetHash", new GetHashMessageHandlerFactory());
			AddFactory(m => m.RetrieveDpapiKeyRequestMessage, "RetrieveDpapiKey", new RetrieveDpapiKeyMessageHandlerFactory());
			AddFactory(m => m.SetDpapiKeysRequestMessage, "SetDpapiKeys", new SetDpapiKeysMessageHandlerFactory());

			// The socket and log connectors always run; others are named under Connectors\<name>.
			SocketConnector socketConnector = new SocketConnector();
			socketConnector.Configure(rootConfig);
			connectors = new List<IConnector> { socketConnector, new LogConnector() };
			using (IConfiguration connectorsConfig = rootConfig.GetChild("Connectors"))
			{
				if (connectorsConfig != null)
				{
					foreach (IConfiguration connectorConfig in connectorsConfig.Children)
					{
						using (connectorConfig)
						{
							string connectorType = connectorConfig["ConnectorType"];
							// Child keys without a ConnectorType are skipped instead of failing
							// the start.
							if (string.IsNullOrEmpty(connectorType))
							{
								continue;
							}
							log.InfoFormat("Creating connector {0}: {1}", connectorConfig.Name, connectorType);
							// Type.GetType is called with throwOnError true, so a name it cannot
							// resolve throws and makes OnStart fail.
							IConnector connector = (IConnector)Activator.CreateInstance(Type.GetType(connectorType, true));
							connector.Configure(connectorConfig);
							connectors.Add(connector);
						}
					}
				}
			}

			foreach (IConnector connector in connectors)
			{
				// The handler is attached before Start, so a connector never receives a message
				// with nobody subscribed to answer it.
				connector.MessageReceived += ProcessMessage;
				connector.Start();
			}
			log.Info("AuthLite service started");
		}

		protected override void OnStop()
		{
			log.Info("Stopping AuthLite service");
			if (connectors != null)
			{
				foreach (IConnector connector in connectors)
				{
					// Connectors are stopped before the factories are disposed, so requests stop
					// arriving before their handlers' factories go away.
					connector.Stop();
					connector.Dispose();
				}
				// Nulling the lists lets a second call, such as OnShutdown after OnStop, skip
				// these loops.
				connectors = null;
			}
			if (factories != null)
			{
				foreach (KeyValuePair<Func<AuthLiteMessage, object>, IMessageHandlerFactory> factory in factories)
				{
					factory.Value.SafeDispose();
				}
				factories = null;
			}
			security.SafeDispose();
			settings.SafeDispose();
			dataStore.SafeDispose();
			rootConfig.SafeDispose();
			log.Info("AuthLite service stopped");
		}

		protected override void OnShutdown()
		{
			OnStop();
		}

		/// <summary>
		/// Hands the message to a new handler from the factory of its request part, and disposes the
		/// handler afterwards. A message with no known request part gets an error message back.
		/// </summary>
		public AuthLiteMessage ProcessMessage(AuthLiteMessage message)
		{
			foreach (KeyValuePair<Func<AuthLiteMessage, object>, IMessageHandlerFactory> factory in factories)
			{
				// A non-null request part selects the factory; the using disposes the handler
				// after it answers, even when HandleMessage throws.
				if (factory.Key(message) != null)
				{
					using (IMessageHandler handler = factory.Value.CreateNewMessageHandler(this))
					{
						return handler.HandleMessage(message, this);
					}
				}
			}

			// Reached when no factory's request part is set, for example an empty message; the
			// caller gets an error reply instead of an exception.
			log.Warn("Received a message without a request this service handles");
			AuthLiteMessage response = new AuthLiteMessage();
			response.ErrorMessage = new AuthLiteErrorMessage();
			response.ErrorMessage.Code = (long)AuthLiteProtocolCodes.UNKNOWN_ERROR;
			response.ErrorMessage.Message = "Unknown request.";
			return response;
		}

		/// <summary>
		/// Registers a factory for a request part, configured from Settings\MessageHandlers\<name>
		/// when that key exists.
		/// </summary>
		private void AddFactory(Func<AuthLiteMessage, object> requestPart, string name, IMessageHandlerFactory factory)
		{
			// GetChild gives null when Settings\MessageHandlers\<name> does not exist; the factory
			// is then registered unconfigured.
			using (IConfiguration config = rootConfig.GetChild("MessageHandlers\\" + name))
			{
				if (config != null)
				{
					config.Configure(factory);
				}
			}
			factories.Add(new KeyValuePair<Func<AuthLiteMessage, object>, IMessageHandlerFactory>(requestPart, factory));
		}

		private static void ConfigureLogging()
		{
			LogContext.Init();

			// Logging is set up by log4net_service.xml beside the service, if present.
			try
			{
				// The file is looked up beside the service assembly, not in the working directory
				// of the process.
				string log4netConfig = Path.Combine(Path.GetDirectoryName(typeof(AuthLiteService).Assembly.Location), CONFIG_FILE_LOGGING);
				if (File.Exists(log4netConfig))
				{
					// ConfigureAndWatch applies later edits to the file without restarting the
					// service.
					log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(log4netConfig));
				}
			}
			catch (Exception x)
			{
				// If the path or the file cannot be read, log4net's basic setup takes over and the
				// event log records why.
				log4net.Config.BasicConfigurator.Configure();
				EventLog.WriteEntry(SourceNameDefault, string.Format("Could not configure logging: {0}", x.Message), EventLogEntryType.Warning);
			}
		}
	}
}
