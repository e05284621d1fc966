using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NUnit.Framework;

namespace Security.Tests.KeyManager.Forms
{
    /// <summary>
    /// The key manager's window tests need an X display: without one, an Xvfb of their own is
    /// started on a free display number for this namespace's tests. It is stopped once the test
    /// process has ended.
    /// </summary>
    [SetUpFixture]
    public class KeyManagerDisplay
    {
        [OneTimeSetUp]
        public void StartDisplay()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                return;
            }
            for (int display = 150; display < 200; display++)
            {
                if (File.Exists(string.Format("/tmp/.X{0}-lock", display)))
                {
                    continue;
                }
                // The shell ends the server once this test process has gone.
                string script = string.Format("Xvfb :{0} -screen 0 1024x768x24 -nolisten tcp >/dev/null 2>&1 & x=$!; while kill -0 {1} 2>/dev/null; do sleep 1; done; kill $x",
                    display, Process.GetCurrentProcess().Id);
                Process.Start(new ProcessStartInfo("sh", "-c \"" + script + "\"") { UseShellExecute = false });
                for (int i = 0; i < 50 && !File.Exists(string.Format("/tmp/.X11-unix/X{0}", display)); i++)
                {
                    Thread.Sleep(100);
                }
                Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
                return;
            }
        }
    }
}
