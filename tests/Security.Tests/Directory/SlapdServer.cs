/*
 * Starts one slapd process, on a free loopback port, for all directory tests in this namespace,
 * and kills it once they finish. Start runs a shell script from the test output folder, passing
 * the port and a temp folder named after it. Stop uses that folder to find the pid file and then
 * deletes it. NewStore builds a directory store from in-memory settings that point at this server
 * and connects it, so it needs Start to have run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Melvator.AuthLite.DataStore.ActiveDirectory;
using Melvator.Configuration;
using NUnit.Framework;

namespace Security.Tests.DirectoryStore
{
    /// <summary>
    /// Starts the stand-in directory (stubs/ldap/start-slapd.sh) on a free port for the tests of
    /// this namespace, and stops it after them.
    /// </summary>
    [SetUpFixture]
    public class SlapdServer
    {
        /// <summary>
        /// Partition, bind DN and password that NewStore gives the store. Tests also reuse Password
        /// directly.
        /// </summary>
        public const string Partition = "DC=AuthLite,DC=example,DC=com";
        public const string BindDn = "CN=Administrator,CN=Users,DC=example,DC=com";
        public const string Password = "AuthLite-Stand-In";

        /// <summary>
        /// Set once in Start. NewStore and the split-controller test build their addresses from it.
        /// </summary>
        public static int Port { get; private set; }

        private static string folder;

        [OneTimeSetUp]
        public void Start()
        {
            // Binding to port 0 lets the operating system choose a free port. The listener is
            // stopped right away so slapd can bind that port itself.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The folder name includes the port, so runs on different ports use different folders.
            folder = Path.Combine(Path.GetTempPath(), "security-tests-slapd-" + Port);
            string script = Path.Combine(TestContext.CurrentContext.TestDirectory, "ldap", "start-slapd.sh");
            // Script path and folder are quoted so that paths with spaces reach bash as single
            // arguments.
            ProcessStartInfo start = new ProcessStartInfo("bash", string.Format("\"{0}\" {1} \"{2}\"", script, Port, folder));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A non-zero exit fails the setup, with the script's combined output as the
                // message.
                Assert.That(process.ExitCode, Is.EqualTo(0), output);
            }
        }

        [OneTimeTearDown]
        public void Stop()
        {
            string pidFile = Path.Combine(folder, "slapd.pid");
            if (File.Exists(pidFile))
            {
                // The pid file in the folder identifies the running slapd. If the file is absent,
                // nothing is killed.
                using (Process slapd = Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim())))
                {
                    slapd.Kill();
                    // Waits up to ten seconds for the process to end before the folder is deleted.
                    slapd.WaitForExit(10000);
                }
            }
            // Deletes the folder and everything in it.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A directory store configured from the local Settings as the programs configure it.
        /// </summary>
        public static ActiveDirectoryDataStore NewStore()
        {
            ActiveDirectoryDataStore store = new ActiveDirectoryDataStore();
            // Configure receives only the controller name, bind account, password and partition;
            // any other setting reads as null.
            store.Configure(new SettingsConfiguration(new Dictionary<string, string>
            {
                { ActiveDirectoryDataStore.CONFIG_DC_NAME, "127.0.0.1:" + Port },
                { ActiveDirectoryDataStore.CONFIG_DC_USERNAME, BindDn },
                { ActiveDirectoryDataStore.CONFIG_DC_PASSWORD, Password },
                { ActiveDirectoryDataStore.CONFIG_DC_PARTITION, Partition },
            }));
            // Connect follows Configure, so the returned store is ready for use.
            store.Connect();
            return store;
        }

        /// <summary>
        /// Local Settings values held in memory.
        /// </summary>
        private class SettingsConfiguration : ConfigurationBase
        {
            private readonly IDictionary<string, string> values;

            public SettingsConfiguration(IDictionary<string, string> values)
            {
                this.values = values;
            }

            public override string Name
            {
                get { return "Settings"; }
            }

            public override string this[string name]
            {
                // Absent names give null rather than throwing.
                get { string value; return values.TryGetValue(name, out value) ? value : null; }
            }

            public override IConfiguration GetChild(string name)
            {
                // Has no child sections: GetChild gives null and Children is empty.
                return null;
            }

            public override IEnumerable<IConfiguration> Children
            {
                get { return new IConfiguration[0]; }
            }
        }
    }
}
