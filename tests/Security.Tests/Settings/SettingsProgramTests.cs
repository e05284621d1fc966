/*
 * Tests the settings program's main form by constructing it, filling its private controls with
 * Get, and running its button handlers with Click. A second form is then opened to check that the
 * page loads the saved values back. Results are read straight from the directory partition through
 * Partition, from the registry through RegistryUtilities, or through the service's own readers,
 * and one test runs the program's command-line verb as a separate process. Handlers that may show
 * message boxes run inside AnsweringMessageBoxes, and the fixture-wide directory and display come
 * from SettingsEnvironment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using AuthLiteConfiguration;
using Melvator.AuthLite.DataStore.ActiveDirectory;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers.NpsRadius;
using Melvator.AuthLite.Service.Settings;
using Melvator.Configuration;
using Melvator.Oath;
using Melvator.Util;
using Microsoft.Win32;
using NUnit.Framework;
using Security.Tests.DirectoryStore;
using ThoughtWorks.QRCode.Codec;
using static Security.Tests.Settings.SettingsEnvironment;

namespace Security.Tests.Settings
{
    /// <summary>
    /// The settings program against the stand-in directory: the command-line verb, and the
    /// pages applying their settings and loading them back.
    /// </summary>
    [TestFixture]
    public class SettingsProgramTests
    {
        /// <summary>
        /// Opens a new store on each call so it reads the current value, and returns null when the
        /// setting is not listed.
        /// </summary>
        private static string Partition(string name)
        {
            using (ActiveDirectoryDataStore store = SlapdServer.NewStore())
            {
                return store.ListSettings().Contains(name) ? store.RetrieveSetting(name).Value : null;
            }
        }

        /// <summary>
        /// Runs the program with the verb; it must end normally.
        /// </summary>
        private static string RunVerb(string verb)
        {
            // Runs the program under mono from the test directory, with the verb passed as one
            // quoted argument.
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\"",
                Path.Combine(TestContext.CurrentContext.TestDirectory, "AuthLiteConfiguration.exe"), verb));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                // Standard output and standard error are joined so any failure message shows all
                // of the program's output.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                Assert.That(process.WaitForExit(120000), "the verb did not finish");
                Assert.That(process.ExitCode, Is.EqualTo(0), output);
                return output;
            }
        }

        [Test]
        public void VerbStoresTheWholeValueAndAnEmptyValueRemovesIt()
        {
            // The revision is read first; a different value afterwards shows that the settings
            // were reloaded.
            string revision = Partition("RevisionNumber");
            // Only the first '=' separates the name, so the stored value is "a=b".
            string output = RunVerb("QuickSetting=a=b");
            Assert.That(Partition("QuickSetting"), Is.EqualTo("a=b"), output);
            Assert.That(Partition("RevisionNumber"), Is.Not.EqualTo(revision), "the settings were not reloaded");

            // An empty value removes the setting, so Partition returns null.
            output = RunVerb("QuickSetting=");
            Assert.That(Partition("QuickSetting"), Is.Null, output);
        }

        [Test]
        public void TokenSettingsPageAppliesAndLoadsBack()
        {
            using (var form = new Form1(new string[0]))
            {
                // The entered 8 is stored as "16", and the page shows 8 again on load.
                Get<TextBox>(form, "yubikeyPublicIDBytes").Text = "8";
                Get<TextBox>(form, "oathTokenDigits").Text = "6";
                Click(form, "tokenSettingsGo_Click");
            }
            Assert.That(Partition("PublicIDLength"), Is.EqualTo("16"));
            Assert.That(Partition("OathOTPLength"), Is.EqualTo("6"));
            using (var form = new Form1(new string[0]))
            {
                Assert.That(Get<TextBox>(form, "yubikeyPublicIDBytes").Text, Is.EqualTo("8"));
                Assert.That(Get<TextBox>(form, "oathTokenDigits").Text, Is.EqualTo("6"));
                // A freshly loaded page has no pending change, so its Go button stays disabled.
                Assert.That(Get<Button>(form, "tokenSettingsGo").Enabled, Is.False);
            }
        }

        [Test]
        public void ForcedTwoFactorComputersPageAppliesGroupsAndRangesAndLoadsThemBack()
        {
            var group = new IdentityResolver(new NTAccount("EXAMPLE", "AuthLite Users"));
            var computer = new IdentityResolver(new NTAccount("EXAMPLE", "WS1$"));
            using (var form = new Form1(new string[0]))
            {
                // The first combo entry's Symbolics and Ranges lists are reached through
                // reflection and filled directly.
                var all = Get<ComboBox>(form, "TwoFactorComputersGroupSelector").Items[0];
                ((IList)all.GetType().GetProperty("Symbolics").GetValue(all)).Add(group);
                ((IList)all.GetType().GetProperty("Symbolics").GetValue(all)).Add(computer);
                ((IList)all.GetType().GetProperty("Ranges").GetValue(all)).Add(IPAddressRange.Parse("10.1.0.0/16"));
                Click(form, "Forced2FCGo_Click");
            }
            Assert.That(Partition("Force2FCIPRanges"), Is.EqualTo("10.1.0.0-10.1.255.255"));
            // The group is stored as a deny entry for its SID in the AllowOneFactorLogon SDDL.
            Assert.That(Partition("AllowOneFactorLogon"), Does.Contain("(D;;FR;;;" + group.Sid.Value + ")"));
            using (var form = new Form1(new string[0]))
            {
                var shown = Get<ListBox>(form, "denyAllowOneFactorLogon").Items.Cast<object>().Select(o => o.ToString()).ToList();
                Assert.That(shown, Is.EquivalentTo(new[] { "EXAMPLE\\AuthLite Users", "EXAMPLE\\WS1$", "10.1.0.0 - 10.1.255.255" }));
            }
        }

        [Test]
        public void GroupsNoLongerInTheDomainKeepTheirOwnSettingsOnSave()
        {
            // A SID that the directory does not hold, so the saves below cannot resolve it.
            const string gone = "S-1-5-21-1111-2222-3333-4444";
            // The base settings and the _1 settings that belong to the unresolvable SID; saving
            // must leave each one as it is.
            var settings = new Dictionary<string, string>
            {
                { "Force2FCIPRanges", "10.9.0.0-10.9.255.255" }, { "TwoFactorComputersSID_1", gone }, { "Force2FCIPRanges_1", "10.7.0.0-10.7.255.255" },
                { "PretendTwoFactorComputersIPRanges", "10.5.0.0-10.5.255.255" }, { "PretendTwoFactorComputersSID_1", gone },
                { "PretendTwoFactorComputersIPRanges_1", "10.6.0.0-10.6.255.255" }
            };
            // Writes the partition settings directly, without a form.
            var dm = new DataStoreManager(null);
            foreach (var setting in settings)
                dm.SetPartitionSetting(setting.Key, setting.Value);
            // The process list for the same unknown SID lives in the registry under _1 names.
            RegistryUtilities.SetRegistrySetting("TwoFactorProcessSID_1", gone);
            RegistryUtilities.AddToRegistrySettingMultiString(RegistryUtilities.SETTINGS_PATH, "", "TwoFactorProcesses_1", "mstsc.exe");
            try
            {
                // The handlers run inside AnsweringMessageBoxes so that any message boxes they
                // show are closed.
                AnsweringMessageBoxes(() =>
                {
                    using (var form = new Form1(new string[0]))
                    {
                        Click(form, "Forced2FCGo_Click");
                        Click(form, "Pretend2FCGo_Click");
                        Click(form, "TwoFactorProcessesGo_Click");
                    }
                });
                foreach (var setting in settings)
                    Assert.That(Partition(setting.Key), Is.EqualTo(setting.Value), setting.Key);
                Assert.That(RegistryUtilities.GetRegistrySetting("TwoFactorProcessSID_1", ""), Is.EqualTo(gone));
                // The _1 process list must not be moved into the base TwoFactorProcesses list.
                Assert.That(RegistryUtilities.GetRegistrySettingMultiString(RegistryUtilities.SETTINGS_PATH, "", "TwoFactorProcesses", new string[0]), Is.Empty);
            }
            finally
            {
                // Cleanup also removes the _1 names a save could have written, so later tests
                // start without them.
                foreach (var name in settings.Keys.Concat(new[] { "AllowOneFactorLogon_1", "Force2FAForUnknownHosts_1", "PretendTwoFactorComputers_1" }))
                    dm.RemovePartitionSetting(name);
                // Passing false to DeleteValue means an absent value does not throw.
                using (var key = Registry.LocalMachine.OpenSubKey(RegistryUtilities.SETTINGS_PATH, true))
                    foreach (var name in new[] { "TwoFactorProcessSID_1", "TwoFactorProcesses_1", "TwoFactorProcessRDP_1", "TwoFactorProcessSystem_1" })
                        key.DeleteValue(name, false);
            }
        }

        /// <summary>
        /// Answers one request as the service answers a token set-up that succeeds.
        /// </summary>
        private static Task AnswerTokenSetUp(TcpListener listener)
        {
            // Accepts one connection, reads and discards one length-prefixed request, and replies
            // with a provisioning SUCCESS framed the same way. The returned task completes once
            // that reply has been sent.
            return Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new BinaryReader(stream);
                    reader.ReadBytes((int)reader.ReadUInt32());
                    var protocol = new AuthLiteProtocol();
                    protocol.Initialize();
                    var reply = new MemoryStream();
                    protocol.WriteMessage(reply, new AuthLiteMessage { ProvisionResponseMessage = new AuthLiteProvisionResponse { Status = AuthLiteProvisionStatus.SUCCESS } });
                    var writer = new BinaryWriter(stream);
                    writer.Write((uint)reply.Length);
                    writer.Write(reply.ToArray());
                    writer.Flush();
                }
            });
        }

        /// <summary>
        /// Encoding images to PNG lets them be compared as byte arrays.
        /// </summary>
        private static byte[] Png(Image image)
        {
            using (var png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        [Test]
        public void OathTokenWithAnotherIntervalHasItsPeriodInTheQrCode()
        {
            new DataStoreManager(null).SetPartitionSetting("OathOTPLength", "6");
            // Port 0 gets a free port, and AUTHLITE_SERVICE points the form at this listener
            // instead of the service.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("AUTHLITE_SERVICE", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            try
            {
                Task service = AnswerTokenSetUp(listener);
                AnsweringMessageBoxes(() =>
                {
                    using (var form = new Form1(new string[0]))
                    {
                        Get<TextBox>(form, "oathProvisionDomain").Text = "EXAMPLE";
                        Get<TextBox>(form, "oathProvisionUsername").Text = "alice";
                        Get<TextBox>(form, "oathProvisionKeyID").Text = "t1";
                        Get<TextBox>(form, "oathProvisionInterval").Text = "60";
                        Click(form, "oathProvisionGo_Click");
                        // Wait returns true only if the listener sent its reply within 10 s.
                        Assert.That(service.Wait(10000), "the token set-up did not reach the service");

                        // An interval of 60 must add period=60. The secret is read back from the
                        // form, and the issuer is the domain followed by " online".
                        string uri = "otpauth://totp/t1?secret=" + Get<TextBox>(form, "oathKeySecret").Text + "&issuer=EXAMPLE%20online&period=60";
                        // The encoder settings must match the form's own, or the PNG bytes would
                        // differ even for the same URI.
                        var encoder = new QRCodeEncoder { QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE, QRCodeScale = 3,
                            QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M, QRCodeVersion = QRUtil.VersionForString(uri) };
                        Assert.That(Png(Get<PictureBox>(form, "picEncoded").Image), Is.EqualTo(Png(encoder.Encode(uri))));
                    }
                });
            }
            finally
            {
                // The variable is cleared and the listener stopped even when the test fails.
                Environment.SetEnvironmentVariable("AUTHLITE_SERVICE", null);
                listener.Stop();
            }
        }

        [Test]
        public void RadiusPageTurnedOffAndOnAgainKeepsPortAndSecret()
        {
            using (var form = new Form1(new string[0]))
            {
                // The page is turned on and saved with a port and secret, then turned off and
                // saved again.
                Get<CheckBox>(form, "radiusOn").Checked = true;
                Get<TextBox>(form, "radiusPort").Text = "18127";
                Get<TextBox>(form, "radiusSecret").Text = "s3cret";
                Click(form, "radiusGo_Click");
                Get<CheckBox>(form, "radiusOn").Checked = false;
                Click(form, "radiusGo_Click");
            }
            using (var form = new Form1(new string[0]))
            {
                Assert.That(Get<TextBox>(form, "radiusPort").Text, Is.EqualTo("18127"));
                // Turning the page back on without retyping the secret must keep the earlier one.
                Get<CheckBox>(form, "radiusOn").Checked = true;
                Click(form, "radiusGo_Click");
            }
            Assert.That(RegistryUtilities.GetRegistrySetting("Connectors\\Radius", "RadiusServerPort", ""), Is.EqualTo("18127"));
            // The secret is stored protected, so it is unprotected before comparing.
            Assert.That(ProtectedConfiguration.Unprotect(RegistryUtilities.GetRegistrySetting("Connectors\\Radius", "RadiusGlobalPresharedKey", "")), Is.EqualTo("s3cret"));
            Registry.LocalMachine.DeleteSubKeyTree(RegistryUtilities.SETTINGS_PATH + "\\Connectors", false);
            Registry.LocalMachine.DeleteSubKeyTree(RegistryUtilities.SETTINGS_PATH + "\\Persist", false);
        }

        [Test]
        public void ReplayWindowsWrittenHereReachTheServiceSettings()
        {
            using (var form = new Form1(new string[0]))
            {
                Get<ListBox>(form, "ReplayWindowsList").Items.Add(new ReplayWindow
                {
                    name = "mail",
                    duration = 30,
                    sddlPermissions = "D:AI(A;;FR;;;WD)",
                    ipRangesPermission = IPAddressRange.Deserialize("192.168.5.0/24")
                });
                Click(form, "ReplayWindowGo_Click");
            }
            // The service's caching settings reader, over a new store, reads back what the page
            // saved.
            using (var settings = new DataStoreCachingSettings { DataStore = SlapdServer.NewStore() })
            {
                Assert.That(settings.GetString("ReplayName_0"), Is.EqualTo("mail"));
                // A duration of 30 is stored as 30000, a factor of 1000.
                Assert.That(settings.GetString("ReplayMS_0"), Is.EqualTo("30000"));
                Assert.That(settings.MatchesIPAddressRangeList("ReplayIPRangesPermission_0", IPAddress.Parse("192.168.5.77")), Is.True);
                Assert.That(settings.MatchesIPAddressRangeList("ReplayIPRangesPermission_0", IPAddress.Parse("192.168.6.1")), Is.False);
            }

            // A change applied later reaches a service that already holds the earlier settings.
            using (var form = new Form1(new string[0]))
            {
                var list = Get<ListBox>(form, "ReplayWindowsList");
                ((ReplayWindow)list.Items[0]).duration = 45;
                Click(form, "ReplayWindowGo_Click");
            }
            using (var settings = new DataStoreCachingSettings { DataStore = SlapdServer.NewStore() })
            {
                Assert.That(settings.GetString("ReplayMS_0"), Is.EqualTo("45000"));
            }
        }

        [Test]
        public void NpsPageValuesAreReadByTheNpsFactory()
        {
            using (var form = new Form1(new string[0]))
            {
                Get<CheckBox>(form, "npsOn").Checked = true;
                Get<RadioButton>(form, "npsPapModeTwoFactorChallenge").Checked = true;
                Click(form, "npsGo_Click");
            }
            var factory = new NpsRadiusMessageHandlerFactory();
            // The factory is configured from the MessageHandlers\NpsRadius key that the page
            // wrote.
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryUtilities.SETTINGS_PATH + "\\MessageHandlers\\NpsRadius"))
            {
                factory.Configure(new RegistryConfiguration(key));
            }
            Assert.That(factory.CreateNewMessageHandler(null).PapMode, Is.EqualTo(PapMode.TwoFactorChallenge));
            // Challenge mode keeps the extension registered as an authorization DLL.
            Assert.That(RegistryUtilities.GetRegistrySettingMultiString("System\\CurrentControlSet\\Services\\AuthSrv", "Parameters", "AuthorizationDLLs", new string[0]),
                Has.Some.EndsWith("AuthLiteNpsExtension.dll"));
        }
    }
}
