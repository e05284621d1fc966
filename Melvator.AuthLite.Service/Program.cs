using System.Configuration.Install;
using System.ServiceProcess;

namespace Melvator.AuthLite.Service
{
	/// <summary>
	/// The main class for the AUTH/Lite service.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
            // Runs as a Windows service, and ServiceBase.Run blocks until the service stops.
            ServiceBase.Run(new AuthLiteService());
		}
	}
}
