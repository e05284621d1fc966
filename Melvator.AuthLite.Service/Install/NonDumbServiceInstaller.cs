/*
 * A service installer that can redirect the service's event log source to a named log and enlarge
 * that log. Before installing, it replaces a plain EventLogInstaller for the service's source with
 * a NonDumbEventLogInstaller aimed at EventLogFile. After installing, it raises the log's size
 * limit to EventLogSize. Install treats an already installed service as success.
 */
using System;
using System.Configuration.Install;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.ServiceProcess;

namespace Melvator.AuthLite.Service.Install
	{
	/// <summary>
    /// A <see cref="ServiceInstaller"/> for an AuthLite Service.
	/// </summary>
	public class NonDumbServiceInstaller : ServiceInstaller
		{
		public NonDumbServiceInstaller()
			{
			BeforeInstall += UpdateEventLogInstaller;
			AfterInstall += SetEventLogSize;
			}

        /// <summary>
        /// Only small limits are raised. A current maximum of 512 KB or less becomes EventLogSize,
        /// so 512 becomes 4096, while 1024 stays unchanged. A null EventLogSize skips the step.
        /// </summary>
        private void SetEventLogSize(object sender, InstallEventArgs args)
			{
			if (EventLogSize != null)
				{
				var log = new EventLog {Source = ServiceName};
				var oldSize = log.MaximumKilobytes;

				if (oldSize <= 512)
					log.MaximumKilobytes = EventLogSize.Value;
				}
			}

		private void UpdateEventLogInstaller(object sender, InstallEventArgs args)
			{
			// A null or empty EventLogFile leaves the installers as they are. Only an installer
			// whose Source equals ServiceName is replaced.
			if (EventLogFile != null && EventLogFile != "")
				{
				for (var i = 0; i < Installers.Count; ++i)
					{
					if (!(Installers[i] is EventLogInstaller)) continue;
					var eventLogInstaller = (EventLogInstaller) Installers[i];
					if (eventLogInstaller.Source != ServiceName) continue;
					var customInstaller = eventLogInstaller as NonDumbEventLogInstaller;
					if (customInstaller == null)
						{
						Context.LogMessage("Updating Event Log installer");
						// Source and UninstallAction are copied, so only the target log differs
						// from the installer being replaced.
						customInstaller = new NonDumbEventLogInstaller
							{
								Source = eventLogInstaller.Source,
								Log = EventLogFile,
								UninstallAction = eventLogInstaller.UninstallAction
							};
						Installers[i] = customInstaller;
						}
					}
				}
			}

		public string EventLogFile { get; set; }

		public int? EventLogSize { get; set; }

		public override void Install(IDictionary stateSaver)
			{
			try
				{
				try
					{
					base.Install(stateSaver);
					}
				catch(System.ComponentModel.Win32Exception ex)
					{
					// Error 1073 is logged as already installed, and the install proceeds without
					// error. Any other Win32 error, like any other exception, is logged in full by
					// the outer catch and rethrown.
					if(ex.NativeErrorCode == 1073)
						Context.LogMessage("Service was already installed.");
					else
						throw;
					}
				}
			catch(Exception ex)
				{
				Context.LogMessage(ex.ToString());
				throw;
				}
			}
		}
	}
