/*
 * Starts the configuration program. It first sets up log4net from an XML file beside the
 * executable. It then either runs the settings window, or, when the first argument contains '=',
 * stores that name/value pair as a partition setting, has a form reload the settings and returns
 * without starting the window's message loop.
 */
using Melvator.AuthLite.Logging;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace AuthLiteConfiguration
{
    static class Program
    {
        #region Logging configuration
        /// <summary>
        /// Looked up in the executable's own folder, not the working directory; if the file is
        /// missing, no configuration is applied and there is no fallback.
        /// </summary>
        private const string CONFIG_FILE_LOGGING = "log4net_configuration.xml";
        private const string CONFIG_FILE_LOGGING_DEFAULT = "log4net.default.xml";
        private const string EVENT_SOURCE = "AuthLite";

        private static readonly ILog log = LogManager.GetLogger(
        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
        
        /// <summary>
        /// Displays the settings window.
        /// 
        /// Command line usage:
        /// 
        ///  (launch normal)
        ///  
        /// "name=value"
        /// Store the given partition setting, reload the settings, then exit.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Index 0 holds the executable path, so args[1] is the first argument the user typed.
            string[] args = Environment.GetCommandLineArgs();

            // Logging is set up before the first log call below, so that call is written with the
            // configured appenders.
            ConfigureLogging();

            log.InfoFormat("Starting AuthLite Configuration");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //
            // Process command line actions
            //

            #region Verb: Quick Custom Setting

            if (args.Length > 1 && args[1].Contains("="))
            {
                // Only the first '=' separates the name, so "a=b=c" stores "b=c" under "a".
                String[] kv = args[1].Split(new[] { '=' }, 2);
                DataStoreManager ds = new DataStoreManager(log);
                ds.SetPartitionSetting(kv[0], kv[1], false);
                // The form is built with a single null argument and used only to reload the
                // settings; Application.Run is never reached, so no window is shown before the
                // return.
                Form1 f = new Form1(new string[1]);
                f.ReloadSettings();
                return;

            }
            #endregion

            //
            // Normal startup actions.
            //

            Application.Run(new Form1(args));
        }

        private static void ConfigureLogging()
        {
            LogContext.Init();
            try
            {
                string log4netConfig = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), CONFIG_FILE_LOGGING);
                if (File.Exists(log4netConfig))
                {
                    // ConfigureAndWatch also reapplies the file whenever it changes while the
                    // program runs.
                    log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(log4netConfig));
                }
            } 
            catch (Exception x)
            {
                // When reading the configuration throws, log4net falls back to console output, and
                // the failure is reported to the Windows event log under the AuthLite source.
                log4net.Config.BasicConfigurator.Configure();
                EventLog.WriteEntry(EVENT_SOURCE, string.Format("Could not configure logging: {0}", x.Message), EventLogEntryType.Warning);
            }
        }
    }


}
