/*
 * Installer that registers the AuthLite Windows service under NetworkService with automatic start,
 * plus its audit event log source, and then applies post-install settings. The constructor builds
 * the child installers and hooks the events. BeforeInstall reads the Verbose parameter; after
 * install, ConfigureStrongProtectionSetting derives a registry flag from stored key data, then
 * ConfigureServiceRestart sets a restart-on-failure action through native Service Control Manager
 * calls. LogVerbose writes nothing until SetParameters has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Melvator.AuthLite.Service.Install
{
	using System.Runtime.InteropServices;
	using Melvator.AuthLite.DataStore;
	using Melvator.AuthLite.Audit;
	using Melvator.Configuration;
	using Melvator.AuthLite.DataStore.WindowsRegistry;
	using Melvator.Util;
	using Microsoft.Win32;
	using Melvator.AuthLite.Common;
	
    /// <summary>
    /// RunInstaller(true) makes the installer tools create and run this class when installing the
    /// assembly.
    /// </summary>
    [RunInstaller(true)]
	public class AuthLiteServiceInstaller : Installer
	{
		#region Constants and member variables

		private const string PARM_VERBOSE = "Verbose";
		private const string PARM_RESTART_DELAY = "ServiceRestartDelay";

		private bool verbose = false;
		/// <summary>
		/// In milliseconds: 5000 is five seconds unless the ServiceRestartDelay parameter overrides
		/// it.
		/// </summary>
		private uint restartDelay = 5000;

		private NonDumbServiceInstaller serviceInstaller;
		private ServiceProcessInstaller processInstaller;
		private System.Diagnostics.EventLogInstaller auditLogInstaller;
		private System.Diagnostics.EventLogInstaller eventLogInstaller;
		#endregion

		#region Creation and destruction

		public AuthLiteServiceInstaller()
		{
			InitializeComponent();

			// Handlers run in the order added. BeforeInstall sets verbose before the AfterInstall
			// handlers log, and the strong-protection setting is written before the restart
			// configuration.
			BeforeInstall += new InstallEventHandler(SetParameters);
			AfterInstall += new InstallEventHandler(ConfigureStrongProtectionSetting);
			AfterInstall += new InstallEventHandler(ConfigureServiceRestart);
			
			processInstaller = new ServiceProcessInstaller();
			// The service runs under the built-in NetworkService account rather than a named user,
			// so no password is needed.
			processInstaller.Account = ServiceAccount.NetworkService;

			serviceInstaller = new NonDumbServiceInstaller();
			serviceInstaller.ServiceName = "AuthLite";
			serviceInstaller.DisplayName = "AuthLite OTP Authentication Service";
			serviceInstaller.Description = "Processes AuthLite authentication requests.";
			serviceInstaller.EventLogSize = 65536;
			serviceInstaller.EventLogFile = AuditLog.LogName;
			serviceInstaller.StartType = ServiceStartMode.Automatic;

            // Add dependency on NetLogon service so that it isn't started
            // before the domain environment is ready
            DomainConfigUtil.DomainInfo domainInfo = DomainConfigUtil.GetDomainInfo();
            // Only the domain-joined roles listed here get the dependency; any other role falls
            // through and the service depends on nothing.
            switch (domainInfo.MachineRole)
            {
                case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleBackupDomainController:
                case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleMemberServer:
                case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RolePrimaryDomainController:
                case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleMember:
					serviceInstaller.ServicesDependedOn = new string[] { "netlogon" };
                    break;
            }

            // Registers AuditLog's source name under its log name so audit entries can be written
            // there.
            auditLogInstaller = new System.Diagnostics.EventLogInstaller();
            auditLogInstaller.Source = AuditLog.SourceName;
            auditLogInstaller.Log = AuditLog.LogName;

			Installers.Add(serviceInstaller);
			Installers.Add(processInstaller);
			Installers.Add(auditLogInstaller);
		}
		#endregion

		#region Private methods

		private void SetParameters(object sender, InstallEventArgs args)
		{
			// IsParameterTrue reads the install command's Verbose parameter; if it is absent,
			// verbose stays false.
			verbose = Context.IsParameterTrue(PARM_VERBOSE);
		}

		private void ConfigureStrongProtectionSetting(object sender, InstallEventArgs args)
		{
			bool setting = false;
			string localMachineName = System.Environment.MachineName;
			
			LogVerbose("Machine name: {0}", localMachineName);

			using (RegistryDataStore registry = new RegistryDataStore())
			{
				registry.Connect();

				foreach (string username in registry.ListAuthLiteKeys())
				{
					LogVerbose("Retrieving data: {0}", username);
					// Only Domain and Username are fetched, which is all the local-user test
					// needs.
					AuthLiteKey key = registry.RetrieveAuthLiteKey(username, AuthLiteKey.Fields.Domain | AuthLiteKey.Fields.Username);

					// The comparison ignores case, so domain host1 matches machine HOST1, and a
					// null Domain compares as false.
					if (localMachineName.Equals(key.Domain, StringComparison.InvariantCultureIgnoreCase))
					{
						LogVerbose("Found local user: {0}\\{1}", key.Domain, key.Username);
						AuthLiteHash hash = registry.RetrieveHash(key.Username, key.Domain);

						if (hash == null)
						{
							LogVerbose("No hash for local user: {0}\\{1}", key.Domain, key.Username);
							setting = true;
							// One local user without a hash is enough to decide true, so the scan
							// stops.
							break;
						}
						else LogVerbose("Found hash for local user: {0}\\{1}", key.Domain, key.Username);
					}
				}
			}

			// CreateSubKey opens the key, or creates it when missing, so the first install still
			// has a key to write to.
			using (RegistryKey authLiteSettingsKey = Registry.LocalMachine.CreateSubKey("Software\\Melvator Software\\AuthLite\\Settings", RegistryKeyPermissionCheck.ReadWriteSubTree))
			{
				// `as string` gives null for a missing or non-string value, and
				// Convert.ToBoolean(null) is false, so both count as not set. Text other than true
				// or false makes Convert.ToBoolean throw.
				string existingSetting = authLiteSettingsKey.GetValue("StrongProtectionForLocalAccounts") as string;
				if (System.Convert.ToBoolean(existingSetting))
				{
					LogVerbose("StrongProtectionForLocalAccounts already set to true.  Nothing was changed.");
				}
				else
				{
					Context.LogMessage(string.Format("Setting StrongProtectionForLocalAccounts: {0}", setting));

					// Stored as lowercase "true" or "false", which Convert.ToBoolean reads back on
					// the next install.
					authLiteSettingsKey.SetValue("StrongProtectionForLocalAccounts", setting.ToString().ToLowerInvariant(), RegistryValueKind.String);
				}
			}
		}

		private void ConfigureServiceRestart(object sender, InstallEventArgs args)
		{
			// The parameter is in seconds, so ServiceRestartDelay=10 becomes 10000 ms. A
			// non-numeric value makes uint.Parse throw and fails this step.
			if (Context.Parameters.ContainsKey(PARM_RESTART_DELAY))
			{
				restartDelay = uint.Parse(Context.Parameters[PARM_RESTART_DELAY]) * 1000;
			}

			LogVerbose("Opening Service Control Manager...");
			// SC_MANAGER_CONNECT is the access OpenService needs on the manager handle.
			IntPtr svcMgr = ServiceNative.OpenSCManager(null, null, ServiceControlAccessRights.SC_MANAGER_CONNECT);

			try
			{
				// The checks sit inside the try blocks so the finally blocks always run, and those
				// close only non-zero handles.
				if (svcMgr == IntPtr.Zero)
				{
					throw new Win32Exception("Unable to open Service Control Manager.");
				}

				LogVerbose("Successfully opened Service Control Manager.  Opening AuthLite service...");
				// ChangeServiceConfig2 requires SERVICE_CHANGE_CONFIG, and a restart action also
				// requires SERVICE_START on the handle.
				IntPtr authLiteService = ServiceNative.OpenService(svcMgr,
					serviceInstaller.ServiceName,
					ServiceAccessRights.SERVICE_CHANGE_CONFIG |
						ServiceAccessRights.SERVICE_START);

				try
				{
					if (authLiteService == IntPtr.Zero)
					{
						throw new Win32Exception("Unable to open AuthLite service.");
					}

					LogVerbose("Successfully opened AuthLite Service.");
					// SERVICE_FAILURE_ACTIONS points to its action array rather than containing
					// it, so the single SC_ACTION gets its own unmanaged buffer. That buffer must
					// stay allocated until the call returns.
					IntPtr actions = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SC_ACTION)));

					try
					{
						Marshal.StructureToPtr(new SC_ACTION
						{
							Type = SC_ACTION_TYPE.SC_ACTION_RESTART,
							Delay = restartDelay
						}, actions, false);

						SERVICE_FAILURE_ACTIONS failureActions = new SERVICE_FAILURE_ACTIONS();
						// One restart action using restartDelay, so the default waits 5000 ms
						// before restarting.
						failureActions.dwResetPeriod = 0;
						failureActions.cActions = 1;
						failureActions.lpsaActions = actions;

						IntPtr failureActionsPtr = Marshal.AllocHGlobal(
							Marshal.SizeOf(typeof(SERVICE_FAILURE_ACTIONS)));

						try
						{
							// fDeleteOld is false because both buffers are fresh allocations with
							// nothing to release.
							Marshal.StructureToPtr(failureActions, failureActionsPtr, false);

							LogVerbose("Changing AuthLite Service configuration to automatically restart on failure...");
							int result = ServiceNative.ChangeServiceConfig2(authLiteService,
								ServiceConfig2InfoLevel.SERVICE_CONFIG_FAILURE_ACTIONS,
								failureActionsPtr);

							// ChangeServiceConfig2 returns zero on failure, and the parameterless
							// Win32Exception takes the last Win32 error code.
							if (result == 0)
							{
								throw new Win32Exception();
							}

							LogVerbose("Successfully changed service configuration to restart on failure.");
						}
						finally
						{
							// The buffers are freed in reverse order of allocation, whether or not
							// the call succeeded.
							Marshal.FreeHGlobal(failureActionsPtr);
						}
					}
					finally
					{
						Marshal.FreeHGlobal(actions);
					}
				}
				finally
				{
					if (authLiteService != IntPtr.Zero)
					{
						ServiceNative.CloseServiceHandle(authLiteService);
					}
				}
			}
			finally
			{
				if (svcMgr != IntPtr.Zero)
				{
					ServiceNative.CloseServiceHandle(svcMgr);
				}
			}
		}

		private void DetectIfTheServiceIsThere(object sender, InstallEventArgs args)
		{
			LogVerbose("Opening Service Control Manager...");
			IntPtr svcMgr = ServiceNative.OpenSCManager(null, null, ServiceControlAccessRights.SC_MANAGER_CONNECT);

			try
			{
				if (svcMgr != IntPtr.Zero)
				{
					LogVerbose("Successfully opened Service Control Manager.  Opening AuthLite service...");
					IntPtr authLiteService = ServiceNative.OpenService(svcMgr,
						serviceInstaller.ServiceName,
						ServiceAccessRights.SERVICE_CHANGE_CONFIG |
							ServiceAccessRights.SERVICE_START);

					try
					{
						if (authLiteService == IntPtr.Zero)
						{
							LogVerbose("Service is not installed, don't try to remove it");
							Installers.Remove(serviceInstaller);
						}
					}
					finally
					{
						if (authLiteService != IntPtr.Zero)
						{
							ServiceNative.CloseServiceHandle(authLiteService);
						}
					}
				}
			}
			finally
			{
				if (svcMgr != IntPtr.Zero)
				{
					ServiceNative.CloseServiceHandle(svcMgr);
				}
			}
		}

		/// <summary>
		/// Formats with string.Format, so the placeholders must match the supplied args. Nothing is
		/// written unless verbose is set.
		/// </summary>
		private void LogVerbose(string message, params object[] args)
		{
			if (verbose)
			{
				Context.LogMessage(string.Format(message, args));
			}
		}
		#endregion

		#region Components

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The component container is disposed only on explicit disposal, not on the finalizer
		/// path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
