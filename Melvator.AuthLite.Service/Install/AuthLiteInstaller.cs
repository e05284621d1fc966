/*
 * Registers the program with Windows at install time: an event log source, a service that starts
 * automatically, and a process account of LocalSystem, each added to Installers for the install
 * tool to apply.
 */
using System.Diagnostics;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Melvator.AuthLite.Service.Install {
	[InstallerAttribute()]
	public class AuthLiteInstaller : Installer {
		public AuthLiteInstaller() {

			// Event Log Installer
			EventLogInstaller eventLogInstaller = new EventLogInstaller();
			eventLogInstaller.Source = Services.AuthLiteService.SourceNameDefault;
			// NoAction leaves the event log source registered when the service is uninstalled.
			eventLogInstaller.UninstallAction = UninstallAction.NoAction;
			Installers.Add(eventLogInstaller);
			
			ServiceInstaller serviceInstaller = new ServiceInstaller();
			serviceInstaller.ServiceName = Services.AuthLiteService.ServiceNameDefault;
			serviceInstaller.StartType = ServiceStartMode.Automatic;
			

			ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
			processInstaller.Account = ServiceAccount.LocalSystem;	
			
			Installers.Add(serviceInstaller);
			Installers.Add(processInstaller);
		}
	}
}
