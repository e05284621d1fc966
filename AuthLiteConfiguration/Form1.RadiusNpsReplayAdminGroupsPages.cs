/*
 * Loads and saves several settings pages of the configuration form: the RADIUS connector, NPS
 * extension, AES caching permissions, remote data store, replay behavior and windows,
 * administrative groups, and forced two-factor processes. A Populate method reads registry values,
 * or partition settings through dm, into the page's controls. Change handlers re-enable the page's
 * Go button. Every Go handler shown writes the controls back inside a PauseExternalSettingsWatcher
 * scope, then calls ReloadSettings and the page's Populate method to redisplay what was stored.
 * Secrets are stored as LOCAL_MACHINE_PROTECTED_MARKER followed by hex of machine-scope DPAPI
 * ciphertext, and are decoded on load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using Melvator.YubiAuth;
using System.Security.Principal;
using Melvator.AuthLite.Common;
using Melvator.Oath;
using Melvator.Util;
using Tulpep.ActiveDirectoryObjectPicker;
using Microsoft.Win32;
using System.DirectoryServices;
using ThoughtWorks.QRCode.Codec;
using log4net;
using Melvator.AuthLite.ActiveDirectoryDataStore;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using Melvator.AuthLite.Service;
using Melvator.AuthLite.Service.MessageHandlers;
using NpsRadius = Melvator.AuthLite.Service.MessageHandlers.NpsRadius;

namespace AuthLiteConfiguration
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Fills the RADIUS page. Whether RADIUS counts as on depends only on ConnectorType under
        /// the live Connectors\\Radius key. The other values come from the live key or from its
        /// Persist copy, and AllowSingleFactorAuthentication comes from the MessageHandlers key in
        /// either case.
        /// </summary>
        void PopulateRadius()
        {
            try
            {
                // ConnectorType equal to the empty default means off. radiusGo_Click writes a
                // fixed connector type name when turning RADIUS on, and deletes the whole live key
                // when turning it off.
                radiusOn.Checked = RegistryUtilities.GetRegistrySetting("Connectors\\Radius", "ConnectorType", "") == "" ? false : true;
                // Called directly with nulls so the controls in groupBox5 match radiusOn even when
                // the assignment above left Checked unchanged and so raised no CheckedChanged
                // event.
                radiusOn_CheckedChanged(null, null);
                // While RADIUS is off, its setup is kept in Persist: show that, so Apply keeps it.
                var radiusKey = radiusOn.Checked ? "Connectors\\Radius" : "Persist\\Connectors\\Radius";

                radiusPort.Text = RegistryUtilities.GetRegistrySettingOrDefault(radiusKey, "RadiusServerPort", "");
                radiusSecret.Text = RegistryUtilities.GetRegistrySettingOrDefault(radiusKey, "RadiusGlobalPresharedKey", "");
                // A value with the marker is hex of DPAPI ciphertext and is decoded back to text.
                // Any other value is shown as it is. If Unprotect fails, for example on a value
                // protected on another machine, the exception lands in the catch and the rest of
                // the page is not filled.
                if (radiusSecret.Text.StartsWith(LOCAL_MACHINE_PROTECTED_MARKER))
                {
                    radiusSecret.Text = radiusSecret.Text.Substring(LOCAL_MACHINE_PROTECTED_MARKER.Length);
                    var ctext = Hex.Decode(radiusSecret.Text);
                    var ptext = ProtectedData.Unprotect(ctext, null, DataProtectionScope.LocalMachine);
                    radiusSecret.Text = Encoding.Unicode.GetString(ptext);
                }

                // The radio buttons are chosen in priority order: single-factor MS-CHAPv2, then
                // two-factor MS-CHAPv2, then PAP OTP. If none of the three values is "true", this
                // code checks none of them.
                if (RegistryUtilities.GetRegistrySettingOrDefault("MessageHandlers\\MS-CHAPv2", "AllowSingleFactorAuthentication", "false") == "true")
                {
                    RadiusAuthOneFactor.Checked = true;
                }
                else if (RegistryUtilities.GetRegistrySettingOrDefault(radiusKey + "\\Authenticators\\MS-CHAPv2", "Enabled", "false") == "true")
                {
                    RadiusAuthTwoFactor.Checked = true;
                }
                else if (RegistryUtilities.GetRegistrySettingOrDefault(radiusKey + "\\Authenticators\\RadiusOtp", "Enabled", "false") == "true")
                {
                    RadiusAuthPap.Checked = true;
                }
                PermitLaxDomainHandling.Checked = RegistryUtilities.GetRegistrySettingOrDefault(radiusKey + "\\Authenticators\\RadiusOtp", "PermitLaxDomainHandling", "false") == "true";
                // Disabled last, after the fills above, so that any change handler such as
                // RadiusChanged that fired during them does not leave Go enabled.
                radiusGo.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Always writes the full setup to the live Connectors\\Radius key first. If radiusOn is
        /// unchecked, it then copies that key to Persist and deletes the live key, so the connector
        /// type is gone while the setup is kept for the next time RADIUS is turned on.
        /// </summary>
        private void radiusGo_Click(object sender, EventArgs e)
        {
            using (var p = new PauseExternalSettingsWatcher(this))
            {
                try
                {
                    // Seeds the live key from any Persist copy before the values below overwrite
                    // it, so Persist values this page does not edit carry over when RADIUS is
                    // turned back on. Any exception from the copy is swallowed and saving
                    // continues.
                    RegistryUtilities.CopyRegistrySettings("Persist\\Connectors\\Radius", "Connectors\\Radius");
                }
                catch (Exception) { }
                RegistryUtilities.SetRegistrySetting("Connectors\\Radius", "ConnectorType", "Melvator.AuthLite.Service.Connectors.Radius.ClutchRadiusConnector, AuthLiteService");
                RegistryUtilities.SetRegistrySetting("Connectors\\Radius", "RadiusServerPort", radiusPort.Text);

                // UTF-16 bytes, machine-scope DPAPI with null entropy, hex, marker prefix: the
                // same layout PopulateRadius reverses. Entropy and scope must match on both sides
                // or Unprotect fails.
                var plaintext = Encoding.Unicode.GetBytes(radiusSecret.Text);
                var ciphertext = ProtectedData.Protect(plaintext, null, DataProtectionScope.LocalMachine);
                var text = LOCAL_MACHINE_PROTECTED_MARKER + Hex.Encode(ciphertext);

                RegistryUtilities.SetRegistrySetting("Connectors\\Radius", "RadiusGlobalPresharedKey", text);
                RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\RadiusOtp", "AuthenticatorType", "Melvator.AuthLite.Service.Connectors.Radius.RadiusOtpAuthenticator, AuthLiteService");
                RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\RadiusOtp", "Enabled", RadiusAuthPap.Checked ? "true" : "false");
                RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\RadiusOtp", "PermitLaxDomainHandling", PermitLaxDomainHandling.Checked ? "true" : "false");
                RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\MS-CHAPv2", "AuthenticatorType", "Melvator.AuthLite.Service.Connectors.Radius.MsChap2Authenticator, AuthLiteService");
                // MS-CHAPv2 is enabled for both the one-factor and the two-factor choice. Only
                // AllowSingleFactorAuthentication on the next line tells those two choices apart.
                RegistryUtilities.SetRegistrySetting("Connectors\\Radius\\Authenticators\\MS-CHAPv2", "Enabled", RadiusAuthTwoFactor.Checked || RadiusAuthOneFactor.Checked ? "true" : "false");
                // Written under MessageHandlers, outside Connectors\\Radius, so the copy and
                // delete below neither move it to Persist nor remove it.
                RegistryUtilities.SetRegistrySetting("MessageHandlers\\MS-CHAPv2", "AllowSingleFactorAuthentication", RadiusAuthOneFactor.Checked ? "true" : "false");

                if (!radiusOn.Checked)
                {
                    // we are turning the RADIUS server off so move the settings out of the operational section into a persistent place
                    RegistryUtilities.CopyRegistrySettings("Connectors\\Radius", "Persist\\Connectors\\Radius");
                    // Unlike the RegistryUtilities calls, which take paths relative to the
                    // settings key, this delete takes the full HKLM path. Both must name the same
                    // key, or the live settings survive turning RADIUS off.
                    Registry.LocalMachine.DeleteSubKeyTree("Software\\Melvator Software\\AuthLite\\Settings\\Connectors\\Radius");
                }
                ReloadSettings();
                // Redisplays from the key just chosen, which also disables radiusGo again.
                PopulateRadius();
            }
        }

        /// <summary>
        /// Marks the RADIUS page as having unsaved changes. Nothing is written until
        /// radiusGo_Click.
        /// </summary>
        private void RadiusChanged(object sender, EventArgs e)
        {
            radiusGo.Enabled = true;
        }

        /// <summary>
        /// Enables or disables each direct child of groupBox5 to follow radiusOn. Controls nested
        /// deeper follow their container.
        /// </summary>
        private void radiusOn_CheckedChanged(object sender, EventArgs e)
        {
            foreach (Control c in groupBox5.Controls)
            {
                c.Enabled = radiusOn.Checked;
            }
        }

        /// <summary>
        /// Lax domain handling is stored under the RadiusOtp authenticator, so its box is usable
        /// only while the PAP choice is checked.
        /// </summary>
        private void RadiusAuthPap_CheckedChanged(object sender, EventArgs e)
        {
            PermitLaxDomainHandling.Enabled = RadiusAuthPap.Checked;
        }

        /// <summary>
        /// Toggles masking: a PasswordChar of '\x0' shows the text as typed, and '*' hides it. Any
        /// other current PasswordChar is replaced with '*'.
        /// </summary>
        private void ShowRadiusSecret_Click(object sender, EventArgs e)
        {
            if(radiusSecret.PasswordChar == '*')
            {
                radiusSecret.PasswordChar = '\x0';
            }
            else
            {
                radiusSecret.PasswordChar = '*';
            }
        }
        /// <summary>
        /// Same toggle as ShowRadiusSecret_Click, applied to the domain controller password box.
        /// </summary>
        private void ShowRDSSecret_Click(object sender, EventArgs e)
        {
            if (DomainControllerPassword.PasswordChar == '*')
            {
                DomainControllerPassword.PasswordChar = '\x0';
            } else
            {
                DomainControllerPassword.PasswordChar = '*';
            }
        }

        /// <summary>
        /// Fills the NPS page from MessageHandlers\\NpsRadius. These values and the NPS
        /// registration done by npsGo_Click apply only to this machine.
        /// </summary>
        void PopulateNPS()
        {
            npsMachineName.Text = "ONLY AFFECTS *THIS* MACHINE: " + System.Environment.MachineName;
            try
            {

                // Only the exact string "true" counts as on.
                npsOn.Checked =  RegistryUtilities.GetRegistrySettingOrDefault("MessageHandlers\\NpsRadius", "Enabled", "false") == "true" ? true : false;
                npsOn_CheckedChanged(null, null);

                // A missing value falls back to TwoFactor. A string that Enum.Parse cannot read
                // throws into the catch. A number outside the enum parses without error but
                // matches no case, so no radio button is set by this code.
                var papMode = (NpsRadius.PapMode)(System.Enum.Parse(typeof(NpsRadius.PapMode), RegistryUtilities.GetRegistrySettingOrDefault("MessageHandlers\\NpsRadius", "PapMode", "TwoFactor")));
                switch (papMode)
                {
                    case NpsRadius.PapMode.OneFactor:
                        npsPapModeOneFactor.Checked = true;
                        break;
                    case NpsRadius.PapMode.TwoFactor:
                        npsPapModeTwoFactor.Checked = true;
                        break;
                    case NpsRadius.PapMode.TwoFactorChallenge:
                        npsPapModeTwoFactorChallenge.Checked = true;
                        break;
                    case NpsRadius.PapMode.OtpAndPin:
                        npsPapModeOtpAndPin.Checked = true;
                        break;
                }
                npsEmptyDomainPermitted.Checked = RegistryUtilities.GetRegistrySettingOrDefault("MessageHandlers\\NpsRadius", "EmptyDomainPermitted", "false") == "true" ? true : false;
                // Disabled after the fills for the same reason as radiusGo in PopulateRadius.
                npsGo.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Stores the handler settings, then registers or unregisters the extension DLL in the
        /// AuthSrv service's Parameters multi-string lists. The DLL path is built from this tool's
        /// startup folder, so add and delete only match entries written from the same folder.
        /// </summary>
        private void npsGo_Click(object sender, EventArgs e)
        {
            using (var p = new PauseExternalSettingsWatcher(this))
            {
                RegistryUtilities.SetRegistrySetting("MessageHandlers\\NpsRadius", "Enabled", npsOn.Checked ? "true" : "false");

                // Starts at TwoFactor, so if no radio button is checked, TwoFactor is stored. That
                // matches the default PopulateNPS reads.
                var papMode = NpsRadius.PapMode.TwoFactor;
                if (npsPapModeTwoFactor.Checked)
                {
                    papMode = NpsRadius.PapMode.TwoFactor;
                } else if (npsPapModeTwoFactorChallenge.Checked)
                {
                    papMode = NpsRadius.PapMode.TwoFactorChallenge;
                } else if (npsPapModeOneFactor.Checked)
                {
                    papMode = NpsRadius.PapMode.OneFactor;
                } else if (npsPapModeOtpAndPin.Checked)
                {
                    papMode = NpsRadius.PapMode.OtpAndPin;
                }
                RegistryUtilities.SetRegistrySetting("MessageHandlers\\NpsRadius", "PapMode", papMode.ToString());
                RegistryUtilities.SetRegistrySetting("MessageHandlers\\NpsRadius", "EmptyDomainPermitted", npsEmptyDomainPermitted.Checked ? "true" : "false");

                var extensionDll = Application.StartupPath + "\\AuthLiteNpsExtension.dll";

                // When on, the DLL is always in ExtensionDLLs, and it is in AuthorizationDLLs only
                // for TwoFactorChallenge. For example, switching from TwoFactorChallenge to
                // OneFactor removes it from AuthorizationDLLs. When off, it is removed from both
                // lists.
                if (npsOn.Checked)
                {
                    RegistryUtilities.AddToRegistrySettingMultiString("System\\CurrentControlSet\\Services\\AuthSrv", "Parameters", "ExtensionDLLs", extensionDll);
                    if (papMode == NpsRadius.PapMode.TwoFactorChallenge)
                    {
                        RegistryUtilities.AddToRegistrySettingMultiString("System\\CurrentControlSet\\Services\\AuthSrv", "Parameters", "AuthorizationDLLs", extensionDll);
                    }
                    else
                    {
                        RegistryUtilities.DeleteFromRegistrySettingMultiString("System\\CurrentControlSet\\Services\\AuthSrv", "Parameters", "AuthorizationDLLs", extensionDll);
                    }
                }
                else
                {
                    RegistryUtilities.DeleteFromRegistrySettingMultiString("System\\CurrentControlSet\\Services\\AuthSrv", "Parameters", "ExtensionDLLs", extensionDll);
                    RegistryUtilities.DeleteFromRegistrySettingMultiString("System\\CurrentControlSet\\Services\\AuthSrv", "Parameters", "AuthorizationDLLs", extensionDll);
                }
                ReloadSettings();
                // Redisplays the stored values and disables npsGo again.
                PopulateNPS();
            }
        }

        private void NPSChanged(object sender, EventArgs e)
        {
            npsGo.Enabled = true;
        }

        /// <summary>
        /// Enables or disables each direct child of npsGroup to follow npsOn, as
        /// radiusOn_CheckedChanged does for groupBox5.
        /// </summary>
        private void npsOn_CheckedChanged(object sender, EventArgs e)
        {
            foreach (Control c in npsGroup.Controls)
            {
                c.Enabled = npsOn.Checked;
            }
        }
        /// <summary>
        /// Edits only the on-screen list. Nothing is stored until aesCachingGo_Click.
        /// </summary>
        private void aesCachingAllowRemove_Click(object sender, EventArgs e)
        {
            Utils.RemoveFromList(aesCachingAllow);
            aesCachingGo.Enabled = true;
        }

        /// <summary>
        /// Merges the allow and deny lists into one SDDL string stored as the AllowAesCaching
        /// partition setting. PopulateOfflineUsers then re-reads that string to rebuild both lists
        /// from what was stored.
        /// </summary>
        private void aesCachingGo_Click(object sender, EventArgs e)
        {
            using (var p = new PauseExternalSettingsWatcher(this))
            {
                dm.SetPartitionSetting("AllowAesCaching", Utils.BuildSDDLFromLists(aesCachingAllow, aesCachingDeny), false);
                aesCachingGo.Enabled = false;
                ReloadSettings();
                PopulateOfflineUsers();
            }
        }

        /// <summary>
        /// The picker offers users, computers and groups from _locations. aesCachingGo is enabled
        /// even when the picker adds nothing.
        /// </summary>
        private void aesCachingAllowAdd_Click(object sender, EventArgs e)
        {
            var u = new Utils();
            u.Owner = this;
            u.AddToList(aesCachingAllow, ObjectTypes.Users | ObjectTypes.Computers | ObjectTypes.Groups, _locations);
            aesCachingGo.Enabled = true;
        }

        /// <summary>
        /// Same as aesCachingAllowAdd_Click, but adds to the deny list.
        /// </summary>
        private void aesCachingDenyAdd_Click(object sender, EventArgs e)
        {
            var u = new Utils();
            u.Owner = this;
            u.AddToList(aesCachingDeny, ObjectTypes.Users | ObjectTypes.Computers | ObjectTypes.Groups, _locations);
            aesCachingGo.Enabled = true;
        }

        private void aesCachingDenyRemove_Click(object sender, EventArgs e)
        {
            Utils.RemoveFromList(aesCachingDeny);
            aesCachingGo.Enabled = true;
        }

        /// <summary>
        /// Reads the AllowAesCaching SDDL into _allowAesCachingSDDL and splits it into the allow
        /// and deny lists.
        /// </summary>
        void PopulateOfflineUsers()
        {
            try
            {
                _allowAesCachingSDDL = dm.GetPartitionSetting("AllowAesCaching", false);
                // An empty setting becomes "D:AI", a DACL with no entries, so both lists come out
                // empty rather than failing to parse.
                if (_allowAesCachingSDDL == "")
                {
                    _allowAesCachingSDDL = "D:AI";
                }
                Utils.PopulateListFromSDDL(_allowAesCachingSDDL, aesCachingAllow, aesCachingDeny);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void RemoteDataStoreChanged(object sender, EventArgs e)
        {
            RemoteDataStoreGo.Enabled = true;
        }

        /// <summary>
        /// Stores the remote domain connection values as top-level settings. The password uses the
        /// same marker-plus-hex DPAPI layout as the RADIUS secret.
        /// </summary>
        private void RemoteDataStoreGo_Click(object sender, EventArgs e)
        {
            using (var p = new PauseExternalSettingsWatcher(this))
            {
                RegistryUtilities.SetRegistrySetting("RemoteDomainNetbiosName", RemoteDomainNetbiosName.Text);
                RegistryUtilities.SetRegistrySetting("DomainControllerPartition", DomainControllerPartition.Text);
                RegistryUtilities.SetRegistrySetting("DomainControllerName", DomainControllerName.Text);
                RegistryUtilities.SetRegistrySetting("DomainControllerUsername", DomainControllerUsername.Text);

                var plaintext = Encoding.Unicode.GetBytes(DomainControllerPassword.Text);
                var ciphertext = ProtectedData.Protect(plaintext, null, DataProtectionScope.LocalMachine);
                var text = LOCAL_MACHINE_PROTECTED_MARKER + Hex.Encode(ciphertext);

                RegistryUtilities.SetRegistrySetting("DomainControllerPassword", text);
                // The data store manager reads the DC at its start: make a new one on the values just stored.
                dm = new DataStoreManager(log);
                ReloadSettings();
                PopulateRemoteDataStore();
            }
        }

        /// <summary>
        /// Fills the remote data store fields with empty defaults. A password that fails to decode
        /// throws into the catch, leaving the password box showing the stripped hex and
        /// RemoteDataStoreGo unchanged.
        /// </summary>
        void PopulateRemoteDataStore()
        {
            try
            {
                RemoteDomainNetbiosName.Text = RegistryUtilities.GetRegistrySetting("RemoteDomainNetbiosName", "");
                DomainControllerPartition.Text = RegistryUtilities.GetRegistrySetting("DomainControllerPartition", "");
                DomainControllerName.Text = RegistryUtilities.GetRegistrySetting("DomainControllerName", "");
                DomainControllerUsername.Text = RegistryUtilities.GetRegistrySetting("DomainControllerUsername", "");

                DomainControllerPassword.Text = RegistryUtilities.GetRegistrySetting("DomainControllerPassword", "");
                if (DomainControllerPassword.Text.StartsWith(LOCAL_MACHINE_PROTECTED_MARKER))
                {
                    DomainControllerPassword.Text = DomainControllerPassword.Text.Substring(LOCAL_MACHINE_PROTECTED_MARKER.Length);
                    var ctext = Hex.Decode(DomainControllerPassword.Text);
                    var ptext = ProtectedData.Unprotect(ctext, null, DataProtectionScope.LocalMachine);
                    DomainControllerPassword.Text = Encoding.Unicode.GetString(ptext);
                }
            
                RemoteDataStoreGo.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Reads three partition settings through dm. Both treatBadReplay radio buttons are set
        /// from one flag, so exactly one is checked. There is no try/catch here, so an exception
        /// from dm goes to the caller.
        /// </summary>
        void PopulateReplayBehavior()
        {
            var treatBadAs1FA = dm.GetPartitionSetting("TreatRejectedReplayAs1FA", false) == "true"? true : false;
            treatBadReplayAs1FA.Checked = treatBadAs1FA;
            treatBadReplayAsFail.Checked = !treatBadAs1FA;

            inferReplayWindow.Checked = dm.GetPartitionSetting("ReplayInfer", false) == "true" ? true : false;
            npsPapCanReplay.Checked = dm.GetPartitionSetting("ReplayAllowedInNPS1F", false) == "true" ? true : false;
            replayBehaviorGo.Enabled = false;
        }

        /// <summary>
        /// Only treatBadReplayAs1FA is stored. treatBadReplayAsFail is always its complement on
        /// reload.
        /// </summary>
        private void replayBehaviorGo_Click(object sender, EventArgs e)
        {
            using (var p = new PauseExternalSettingsWatcher(this))
            {
                dm.SetPartitionSetting("TreatRejectedReplayAs1FA", treatBadReplayAs1FA.Checked ? "true" : "false", false);
                dm.SetPartitionSetting("ReplayInfer", inferReplayWindow.Checked ? "true" : "false", false);
                dm.SetPartitionSetting("ReplayAllowedInNPS1F", npsPapCanReplay.Checked ? "true" : "false", false);
                ReloadSettings();
                PopulateReplayBehavior();
            }
        }

        private void replayBehavior_CheckedChanged(object sender, EventArgs e)
        {
            replayBehaviorGo.Enabled = true;
        }

        /// <summary>
        /// Clearing the selection makes ReplayWindowEdit_Click open the dialog with no existing
        /// window, so the result is added rather than replacing an item.
        /// </summary>
        private void ReplayWindowAdd_Click(object sender, EventArgs e)
        {
            ReplayWindowsList.ClearSelected();
            ReplayWindowEdit_Click(sender, e);
        }

        /// <summary>
        /// Opens EditReplayWindow on the selected window, or on none. On OK with a duration above
        /// zero, the selected item is removed and the edited window is appended and selected, so an
        /// edited window moves to the end of the list. A duration of zero or less discards the
        /// result and leaves Go unchanged.
        /// </summary>
        private void ReplayWindowEdit_Click(object sender, EventArgs e)
        {
            var f = new EditReplayWindow();
            f._hasDomain = _hasDomain;
            f._locations = _locations;
            if (ReplayWindowsList.SelectedIndex >= 0)
            {
                f._window = (ReplayWindowsList.SelectedItem as ReplayWindow);
            }
            f.Init();
            if (f.ShowDialog() == DialogResult.OK)
            {
                if (f._window.duration > 0)
                {
                    ReplayWindowGo.Enabled = true;
                    if (ReplayWindowsList.SelectedIndex >= 0)
                    {
                        // Reuses the remove handler to drop the item being edited before its
                        // replacement is added.
                        ReplayWindowRemove_Click(null, null);
                    }
                    ReplayWindowsList.Items.Add(f._window);
                    ReplayWindowsList.SelectedItem = f._window;
                }
            }
        }

        /// <summary>
        /// Go is enabled even when nothing was selected and nothing was removed.
        /// </summary>
        private void ReplayWindowRemove_Click(object sender, EventArgs e)
        {
            if (ReplayWindowsList.SelectedIndex >= 0)
            {
                ReplayWindowsList.Items.Remove(ReplayWindowsList.SelectedItem);
            }
            ReplayWindowGo.Enabled = true;
        }

        /// <summary>
        /// Stores the whole list as shown, in its current order. Cast throws if any item is not a
        /// ReplayWindow.
        /// </summary>
        private void ReplayWindowGo_Click(object sender, EventArgs e)
        {
            using (var p = new PauseExternalSettingsWatcher(this))
            {
                ReplayWindowGo.Enabled = false;
                dm.StoreReplayWindows(ReplayWindowsList.Items.Cast<ReplayWindow>());
                ReloadSettings();
                PopulateReplayWindow();
            }
        }

        void PopulateReplayWindow()
        {
            try
            {
                // BeginUpdate and EndUpdate stop the list redrawing for each item.
                ReplayWindowsList.BeginUpdate();
                ReplayWindowsList.Items.Clear();
                ReplayWindowsList.Items.AddRange(dm.GetReplayWindows().ToArray());
                ReplayWindowsList.EndUpdate();

                ReplayWindowGo.Enabled = false;
            }
            catch (Exception ex)
            {
                // Ends the update on failure too, so the list is not left frozen, though it may be
                // left cleared or partly filled.
                ReplayWindowsList.EndUpdate();
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The legacy ProvisionSplitKeys SDDL is read only to warn when it differs from the default
        /// string. ProvisionersGo_Click stores "" there, which reads back as the default, so the
        /// warning stops after one save. Then the three group controls are loaded.
        /// </summary>
        void PopulateAllowedProvisioners()
        {
            try
            {
                _allowProvisionersSDDL = dm.GetPartitionSetting("ProvisionSplitKeys", false);
                if (_allowProvisionersSDDL == "")
                {
                    _allowProvisionersSDDL = @"D:AI(A;;FR;;;DA)";
                }
                if (_allowProvisionersSDDL != @"D:AI(A;;FR;;;DA)")
                {
                    MessageBox.Show("VERY IMPORTANT: This version of AuthLite has a new way of determing who is allowed to manage tokens.\r\n\r\nPlease go to the \"Administrative Groups\" item and set up an appropriate group.");
                }

                // The same three setting names are written back by SaveGroupControl in
                // ProvisionersGo_Click, and each call pairs one with its resolver field and its
                // text control.
                LoadGroupControl("ProvisionersGroup", ref _programAndImportGroupIR, ref programAndImportGroup, "group allowed to program and import AuthLite keys");
                LoadGroupControl("SettingsManagerGroup", ref _settingsManagerGroupIR, ref settingsManagerGroup, "group allowed to manage AuthLite Configuration settings");
                LoadGroupControl("RecoveryOtpsGroup", ref _recoveryOtpsGroupIR, ref recoveryOtpsGroup, "group allowed to see Recovery OTPs");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// For key-import rights and then settings rights, first revokes from the replaced group,
        /// then grants to the current one, then saves the group names. Because revoking comes
        /// first, re-picking the same group ends with it granted. The Domain Admins SID of the
        /// group's own domain is skipped for both revoking and granting.
        /// </summary>
        private void ProvisionersGo_Click(object sender, EventArgs e)
        {
            using (var p = new PauseExternalSettingsWatcher(this))
            {
                if (_removedProgramAndImportGroupIR != null && !_removedProgramAndImportGroupIR.Equals(new SecurityIdentifier(WellKnownSidType.AccountDomainAdminsSid, _removedProgramAndImportGroupIR.Sid.AccountDomainSid)))
                {
                    dm.AddRemoveKeyImportPermissionsFor(_removedProgramAndImportGroupIR.Sid, false);
                }
                // Cleared after use, so the next change records a fresh previous group.
                _removedProgramAndImportGroupIR = null;

                if (_programAndImportGroupIR != null && !_programAndImportGroupIR.Equals(new SecurityIdentifier(WellKnownSidType.AccountDomainAdminsSid, _programAndImportGroupIR.Sid.AccountDomainSid)))
                {
                    dm.AddRemoveKeyImportPermissionsFor(_programAndImportGroupIR.Sid, true);
                }

                if (_removedsettingsManagerGroupIR != null && !_removedsettingsManagerGroupIR.Equals(new SecurityIdentifier(WellKnownSidType.AccountDomainAdminsSid, _removedsettingsManagerGroupIR.Sid.AccountDomainSid)))
                {
                    dm.AddRemoveSettingsPermissionsFor(_removedsettingsManagerGroupIR.Sid, false);
                }
                _removedsettingsManagerGroupIR = null;

                if (_settingsManagerGroupIR != null && !_settingsManagerGroupIR.Equals(new SecurityIdentifier(WellKnownSidType.AccountDomainAdminsSid, _settingsManagerGroupIR.Sid.AccountDomainSid)))
                {
                    dm.AddRemoveSettingsPermissionsFor(_settingsManagerGroupIR.Sid, true);
                }

                // Saved after the permission changes above, whether or not any of them ran.
                SaveGroupControl("ProvisionersGroup", ref _programAndImportGroupIR);
                SaveGroupControl("SettingsManagerGroup", ref _settingsManagerGroupIR);
                SaveGroupControl("RecoveryOtpsGroup", ref _recoveryOtpsGroupIR);

                dm.SetPartitionSetting("ProvisionSplitKeys", "", false); // clear legacy setting
                ProvisionersGo.Enabled = false;
                ReloadSettings();
                PopulateAllowedProvisioners();
            }
        }

        /// <summary>
        /// Records the group in effect before the first change since the last save. Later picks
        /// before Go keep that first one, so Go revokes the group that was actually stored. Picking
        /// Domain Admins clears the control but still enables Go, so saving revokes the old group
        /// and stores none.
        /// </summary>
        private void programAndImportGroupSelect_Click(object sender, EventArgs e)
        {
            if (_programAndImportGroupIR != null && _removedProgramAndImportGroupIR == null)
            {
                _removedProgramAndImportGroupIR = _programAndImportGroupIR;
            }
            if (ChooseGroupControl(ref _programAndImportGroupIR, programAndImportGroup))
            {
                if (_programAndImportGroupIR.Sid.Equals(new SecurityIdentifier(WellKnownSidType.AccountDomainAdminsSid, _programAndImportGroupIR.Sid.AccountDomainSid)))
                {
                    MessageBox.Show("Domain Admins already have access");
                    ClearGroupControl(ref _programAndImportGroupIR, ref programAndImportGroup);
                }
                ProvisionersGo.Enabled = true;
            }
        }

        /// <summary>
        /// Same bookkeeping as programAndImportGroupSelect_Click, applied to the settings-manager
        /// rights.
        /// </summary>
        private void settingsManagerGroupSelect_Click(object sender, EventArgs e)
        {
            if (_settingsManagerGroupIR != null && _removedsettingsManagerGroupIR == null)
            {
                _removedsettingsManagerGroupIR = _settingsManagerGroupIR;
            }
            if (ChooseGroupControl(ref _settingsManagerGroupIR, settingsManagerGroup))
            {
                if (_settingsManagerGroupIR.Sid.Equals(new SecurityIdentifier(WellKnownSidType.AccountDomainAdminsSid, _settingsManagerGroupIR.Sid.AccountDomainSid)))
                {
                    MessageBox.Show("Domain Admins already have access");
                    ClearGroupControl(ref _settingsManagerGroupIR, ref settingsManagerGroup);
                }
                ProvisionersGo.Enabled = true;
            }
        }

        /// <summary>
        /// No previous group is tracked, since ProvisionersGo_Click only saves this group's setting
        /// and grants it no permissions.
        /// </summary>
        private void recoveryOtpsGroupSelect_Click(object sender, EventArgs e)
        {
            if (ChooseGroupControl(ref _recoveryOtpsGroupIR, recoveryOtpsGroup))
            {
                ProvisionersGo.Enabled = true;
            }
        }

        /// <summary>
        /// Records the current group as removed unless a previous one is already recorded. If no
        /// group was set, the recorded value stays null and Go revokes nothing.
        /// </summary>
        private void programAndImportGroupClear_Click(object sender, EventArgs e)
        {
            if (_removedProgramAndImportGroupIR == null)
            {
                _removedProgramAndImportGroupIR = _programAndImportGroupIR;
            }
            ClearGroupControl(ref _programAndImportGroupIR, ref programAndImportGroup);
            ProvisionersGo.Enabled = true;
        }

        /// <summary>
        /// Same as programAndImportGroupClear_Click, applied to the settings-manager group.
        /// </summary>
        private void settingsManagerGroupClear_Click(object sender, EventArgs e)
        {
            if (_removedsettingsManagerGroupIR == null)
            {
                _removedsettingsManagerGroupIR = _settingsManagerGroupIR;
            }
            ClearGroupControl(ref _settingsManagerGroupIR, ref settingsManagerGroup);
            ProvisionersGo.Enabled = true;
        }

        private void recoveryOtpsGroupClear_Click(object sender, EventArgs e)
        {
            ClearGroupControl(ref _recoveryOtpsGroupIR, ref recoveryOtpsGroup);
            ProvisionersGo.Enabled = true;
        }

        /// <summary>
        /// Disables Go before the rebuild. TwoFactorServices_Enter restores Go to whatever state it
        /// found, so the page loads with Go off.
        /// </summary>
        void PopulateTwoFactorProcesses()
        {
            twoFPMachineName.Text = "ONLY AFFECTS *THIS* MACHINE: " + System.Environment.MachineName;

            TwoFactorServicesGo.Enabled = false;
            TwoFactorServices_Enter(null, null);
        }

        /// <summary>
        /// Rebuilds the group selector. First comes the all-groups entry from the unnumbered
        /// settings, then numbered entries, then an entry for each SID key of _1ftags not yet
        /// listed, with only a name and group set. It then restores the previous selection by name
        /// and refills the process list.
        /// </summary>
        private void TwoFactorServices_Enter(object sender, EventArgs e)
        {
            log.Debug($"TwoFactorServices_Enter");

            // True throughout the rebuild. It is set back to false at the end and before each
            // rethrow.
            _2fpUpdating = true;
            var listedSids = new Dictionary<string, bool>();
            // Saved and restored so that rebuilding the selector does not change whether there are
            // unsaved changes.
            var wasEnabled = TwoFactorServicesGo.Enabled;
            // Items are recreated, so the selection is remembered by display name. With two items
            // of the same name, the first one is selected.
            string lastSelectedItemName = TwoFactorProcessGroupSelector.SelectedItem != null ? (TwoFactorProcessGroupSelector.SelectedItem as TwoFactorProcessGroupSelectorItem).Name : null;
            TwoFactorProcessGroupSelector.BeginUpdate();
            TwoFactorProcessGroupSelector.DisplayMember = "Name";
            TwoFactorProcessGroupSelector.Items.Clear();

            var item = new TwoFactorProcessGroupSelectorItem();
            item.Name = "(All AuthLite user groups)";
            item.Group = null;
            item.Processes = new List<string>(RegistryUtilities.GetRegistrySettingMultiString("Software\\Melvator Software\\AuthLite\\Settings", "", "TwoFactorProcesses", new string[0]));
            item.RDP = RegistryUtilities.GetRegistrySetting("TwoFactorProcessRDP") == "true" ? true : false;
            item.System = RegistryUtilities.GetRegistrySetting("TwoFactorProcessSystem") == "true" ? true : false;
            log.DebugFormat("Adding {0}", HttpUtility.HtmlEncode(item.ToString()));
            TwoFactorProcessGroupSelector.Items.Add(item);
            // Numbers start at 1 and must be contiguous, since the first missing or empty SID ends
            // the scan. For example, SIDs stored at _1, _2 and _4 list only the first two. At most
            // 999 numbered entries are read.
            for (uint i = 1; i < 1000; i++)
            {
                var sid = RegistryUtilities.GetRegistrySetting($"TwoFactorProcessSID_{i}");
                if (sid == null || sid == "")
                {
                    log.DebugFormat($"No more entries");
                    break;
                }
                // A SID stored under two numbers makes Add throw ArgumentException, which this
                // method does not catch.
                listedSids.Add(sid, true);
                var titem = new TwoFactorProcessGroupSelectorItem();
                try
                {
                    var r = new IdentityResolver(new SecurityIdentifier(sid));
                    titem.Name = r.Name;
                    titem.Group = r;
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // For these two error codes, the group is listed under its raw SID after a
                    // warning, and its stored processes and flags are still loaded below. Any
                    // other COM error is rethrown.
                    if (ex.ErrorCode == unchecked((int)0x80072030) ||
                        ex.ErrorCode == unchecked((int)0x80070534))
                    {
                        MessageBox.Show($"The group with SID {sid} can no longer be found in the domain, but you have Forced Two-Factor Processes tied to it. Please fix your configuration!");
                        titem.Name = sid;
                    }
                    else
                    {
                        _2fpUpdating = false;
                        throw;
                    }
                }
                titem.Processes = new List<string>(RegistryUtilities.GetRegistrySettingMultiString("Software\\Melvator Software\\AuthLite\\Settings", "", $"TwoFactorProcesses_{i}", new string[0]));
                titem.RDP = RegistryUtilities.GetRegistrySetting($"TwoFactorProcessRDP_{i}") == "true" ? true : false;
                titem.System = RegistryUtilities.GetRegistrySetting($"TwoFactorProcessSystem_{i}") == "true" ? true : false;
                TwoFactorProcessGroupSelector.Items.Add(titem);
                log.DebugFormat("Adding {0}", HttpUtility.HtmlEncode(titem.ToString()));
            }
            // SIDs in _1ftags that have no numbered entry still get a selector item so they can be
            // chosen. An unresolvable one is skipped for the same two error codes.
            foreach (var tag in _1ftags.Keys)
            {
                if (!listedSids.ContainsKey(tag))
                {
                    listedSids.Add(tag, true);
                    try
                    {
                        var titem = new TwoFactorProcessGroupSelectorItem();
                        var r = new IdentityResolver(new SecurityIdentifier(tag));
                        titem.Name = r.Name;
                        titem.Group = r;
                        TwoFactorProcessGroupSelector.Items.Add(titem);
                        log.DebugFormat("Adding {0}", HttpUtility.HtmlEncode(titem.ToString()));
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        if (ex.ErrorCode == unchecked((int)0x80072030) ||
                            ex.ErrorCode == unchecked((int)0x80070534))
                        {
                            // OK to ignore an invalid SID here; user has disabled 2FP for a group that no longer exists
                        }
                        else
                        {
                            _2fpUpdating = false;
                            throw;
                        }
                    }
                }
            }
            // Index 0 is selected first, so there is still a selection when the old name is gone,
            // and the helper below always gets an item.
            TwoFactorProcessGroupSelector.SelectedIndex = 0;
            foreach (TwoFactorProcessGroupSelectorItem i in TwoFactorProcessGroupSelector.Items)
            {
                if (i.Name == lastSelectedItemName)
                {
                    TwoFactorProcessGroupSelector.SelectedItem = i;
                    break;
                }
            }
            TwoFactorProcessGroupSelector.EndUpdate();

            // Undoes any enabling of Go caused by the selection changes above.
            TwoFactorServicesGo.Enabled = wasEnabled;
            PopulateTwoFactorProcessesHelper();
            _2fpUpdating = false;
        }

        /// <summary>
        /// Shows the selected group's processes and its RDP and System flags. Go is kept as it was,
        /// since changing the list or the checkboxes may fire handlers that enable it.
        /// </summary>
        private void PopulateTwoFactorProcessesHelper()
        {
            var wasEnabled = TwoFactorServicesGo.Enabled;

            var item = TwoFactorProcessGroupSelector.SelectedItem as TwoFactorProcessGroupSelectorItem;
            log.DebugFormat("Selecting {0}", HttpUtility.HtmlEncode(item.ToString()));
            TwoFactorProcessList.BeginUpdate();
            TwoFactorProcessList.Items.Clear();

            foreach (var i in item.Processes)
            {
                TwoFactorProcessList.Items.Add(i);
            }

            TwoFactorProcessList.EndUpdate();

            TwoFactorProcessRDP.Checked = item.RDP;
            TwoFactorProcessSystem.Checked = item.System;
            log.DebugFormat("item.system: {1} system checkbox state: {0}", TwoFactorProcessSystem.Checked, item.System);
            TwoFactorServicesGo.Enabled = wasEnabled;
        }
    }
}
