/*
 * Starts the data manager: configures logging, then runs the main form, and shows any exception
 * escaping startup or the form in a message box. Logging reads log4net_manager.xml beside the
 * entry assembly when it exists and reconfigures when that file changes. If finding or loading it
 * throws, log4net gets a basic setup and a warning goes to the AuthLite event log source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using Melvator.AuthLite.Logging;

namespace AuthLiteManagementUI
{
    static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Program));
        private const string CONFIG_FILE_LOGGING = "log4net_manager.xml";
        private const string CONFIG_FILE_LOGGING_DEFAULT = "log4net.default.xml";
        private const string EVENT_SOURCE = "AuthLite";

        [STAThread]
        static void Main()
        {
            try
            {
                // Runs first, so the start message below goes through the chosen configuration.
                ConfigureLogging();

                log.InfoFormat("Starting AuthLite Data Manager");

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new AuthLiteManagementForm());
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        private static void ConfigureLogging()
        {
            LogContext.Init();

            // configuration can be overriden by log4net_manager.xml placed in the manager folder
            try
            {
                string installFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string overrideConfigPath = Path.Combine(installFolder, CONFIG_FILE_LOGGING);
                // If the file is absent, nothing here configures log4net beyond the context set up
                // above.
                if (File.Exists(overrideConfigPath))
                {
                    log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(overrideConfigPath));
                }
            }
            catch (Exception x)
            {
                log4net.Config.BasicConfigurator.Configure();
                EventLog.WriteEntry(EVENT_SOURCE, string.Format("Could not configure logging: {0}", x.Message), EventLogEntryType.Warning);
            }
        }
    }
}
