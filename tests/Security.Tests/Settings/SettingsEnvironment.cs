using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Melvator.Util;
using NUnit.Framework;
using Security.Tests.DirectoryStore;

namespace Security.Tests.Settings
{
    /// <summary>
    /// The settings program's tests need the stand-in directory, the local Settings that point at
    /// it, and an X display for its window (an Xvfb of their own on a free display number when
    /// none is set).
    /// </summary>
    [SetUpFixture]
    public class SettingsEnvironment
    {
        private readonly SlapdServer slapd = new SlapdServer();

        [OneTimeSetUp]
        public void Start()
        {
            slapd.Start();
            RegistryUtilities.SetRegistrySetting("DomainControllerName", "127.0.0.1:" + SlapdServer.Port);
            RegistryUtilities.SetRegistrySetting("DomainControllerUsername", SlapdServer.BindDn);
            RegistryUtilities.SetRegistrySetting("DomainControllerPassword", SlapdServer.Password);
            RegistryUtilities.SetRegistrySetting("DomainControllerPartition", SlapdServer.Partition);

            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                for (int display = 120; display < 150; display++)
                {
                    if (File.Exists(string.Format("/tmp/.X{0}-lock", display)))
                        continue;
                    // -terminate ends the server with its last client. Mono's first look at the
                    // display comes and goes, so a connection of this process holds it open
                    // until the process ends, however it ends.
                    Process.Start(new ProcessStartInfo("Xvfb", string.Format(":{0} -screen 0 1024x768x24 -nolisten tcp -terminate", display)) { UseShellExecute = false });
                    for (int i = 0; i < 50 && !File.Exists(string.Format("/tmp/.X11-unix/X{0}", display)); i++)
                        Thread.Sleep(100);
                    XOpenDisplay(":" + display);
                    // X reads the process's native environment, which Mono's SetEnvironmentVariable leaves alone.
                    setenv("DISPLAY", ":" + display, 1);
                    Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
                    break;
                }
            }
        }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(string name);

        [OneTimeTearDown]
        public void Stop()
        {
            slapd.Stop();
        }

        /// <summary>A private member of the settings window (its controls, pages and handlers are private).</summary>
        public static T Get<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>Runs a handler of the window as its button would.</summary>
        public static void Click(object form, string handler)
        {
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Runs an action, closing each message box it shows as its user would.</summary>
        public static void AnsweringMessageBoxes(Action action)
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // Ticks in the message box's own message loop.
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                        form.Close();
                };
                timer.Start();
                action();
            }
        }
    }
}
