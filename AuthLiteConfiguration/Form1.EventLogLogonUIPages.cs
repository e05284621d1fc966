/*
 * Event handlers for the form's event-log and logon-UI pages. They read partition settings through
 * dm into controls and form fields, track the user's edits, and write them back when a Go button
 * is clicked. Each save wraps its writes in a PauseExternalSettingsWatcher scope, then reloads
 * settings, repopulates the page and leaves Go disabled until the next edit. The advanced debug
 * dialog only edits form fields; nothing is stored until eventLogGo is clicked. The logon UI's
 * three options (default, smart, always show) map onto two stored settings, CredprovSecondChance
 * and CredprovShowOTPField.
 */
#region "Using directives"

using System;
using System.Diagnostics;
using System.Windows.Forms;

using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Settings;

using log4net;
using log4net.Config;
using Melvator.YubiAuth;
using System.Security.Cryptography;
using Melvator.Oath;
using System.Web;
using Melvator.AuthLite;
using ThoughtWorks.QRCode.Codec;

#endregion
#pragma warning disable 612
namespace AuthLiteConfiguration
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public partial class Form1 : Form
    {
        #region Private event handlers
        void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Any exception from starting the process is shown as a message box rather than
            // propagated.
            try
            {
                // The Token Manager is installed beside this program.
                Process.Start(System.IO.Path.Combine(Application.StartupPath, "AuthLiteDataManager.exe"));
            }
            catch (Exception)
            {
                MessageBox.Show("Could not open Token Manager (may not be installed on this machine?)");
            }
        }

        void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // If the tab's Tag is not a TreeNode, the as-cast yields null and the tree selection
            // is cleared.
            TheTreeView.SelectedNode = (tabNetworkUsers.Tag as TreeNode);
        }

        private void eventLogGo_Click(object sender, EventArgs e)
        {
            // The using block disposes the watcher pause at its end, including on the early return
            // after Cancel.
            using (new PauseExternalSettingsWatcher(this))
            {
                // The warning treats levels above 2 as Debug/Trace; Cancel returns before any
                // setting is written.
                if (eventLevel.Value > 2)
                {
                    if (MessageBox.Show("Setting Debug/Trace on busy domains can DoS your Domain controllers, please don't do this unless you know what you're doing", "Are you sure?", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    {
                        return;
                    }
                }
                // eventLevel.Value is an index into Constants.EventLevelValueMap, so the stored
                // threshold is the mapped value, not the control position.
                dm.SetPartitionSetting("EventLogThreshold", Constants.EventLevelValueMap[eventLevel.Value].ToString(), false);
                dm.SetPartitionSetting("EventLogTraceOverride", this.traceOverride, false);
                dm.SetPartitionSetting("EventLogSquelchRegex", this.eventLogSquelch, false);
                dm.SetPartitionSetting("UNCLogPath", "", this.UNCLogPath.Text, false);
                dm.SetPartitionSetting("LogPublicKey", "", this.logPublicKey, false);
                dm.SetPartitionSetting("DebugFileRollLines", "10000", this.debugFileRollLines, false);
                dm.SetPartitionSetting("DebugFileRollSeconds", "3600", this.debugFileRollSeconds, false);
                // Booleans are stored as the strings "true" and "false", matching how
                // PopulateLogonUI compares stored values.
                dm.SetPartitionSetting("EnableCrashDump", "false", enableCrashDump ? "true" : "false", false);
                dm.SetPartitionSetting("LogLogonProcess", "false", logLogonProcess ? "true" : "false", false);

                // Go is disabled before the reload; AdvancedDebugLogSettings_Click enables it
                // again after an OK.
                this.eventLogGo.Enabled = false;
                this.ReloadSettings();
                this.PopulateEventLog();
            }
        }

        private void AdvancedDebugLogSettings_Click(object sender, EventArgs e)
        {
            // Current field values seed the dialog; they are copied back only on OK, so Cancel
            // leaves them unchanged.
            DebugLogSettings dbgForm = new DebugLogSettings();
            dbgForm.TraceOverride = this.traceOverride;
            dbgForm.EventLogSquelch = this.eventLogSquelch;
            dbgForm.LogPublicKey = this.logPublicKey;
            dbgForm.DebugFileRollLines = this.debugFileRollLines;
            dbgForm.DebugFileRollSeconds = this.debugFileRollSeconds;
            dbgForm.EnableCrashDump = this.enableCrashDump;
            dbgForm.EventLogLogonProcess = this.logLogonProcess;
            if (DialogResult.OK == dbgForm.ShowDialog())
            {
                this.traceOverride = dbgForm.TraceOverride;
                this.eventLogSquelch = dbgForm.EventLogSquelch;
                this.logPublicKey = dbgForm.LogPublicKey;
                this.debugFileRollLines = dbgForm.DebugFileRollLines;
                this.debugFileRollSeconds = dbgForm.DebugFileRollSeconds;
                this.enableCrashDump = dbgForm.EnableCrashDump;
                this.logLogonProcess = dbgForm.EventLogLogonProcess;
                // This only enables saving; the new values are persisted when eventLogGo_Click
                // runs.
                this.eventLogGo.Enabled = true;
            }
        }

        private void PopulateLogonUI()
        {
            string CredprovSecondChanceValue = dm.GetPartitionSetting("CredprovSecondChance", false);
            string CredprovShowOTPFieldValue = dm.GetPartitionSetting("CredprovShowOTPField", false);
            // UserSet is false only when both settings read as empty strings, which is the state
            // logonUIGo_Click leaves when both options are off.
            bool UserSet = (CredprovSecondChanceValue != string.Empty || CredprovShowOTPFieldValue != string.Empty);

            // Any stored value other than exactly "true" counts as unchecked.
            bool SecondChanceChecked = CredprovSecondChanceValue == "true";
            bool ShowOTPFieldChecked = CredprovShowOTPFieldValue == "true";
            // Unlike the other flags, this uses != "false", so any stored value other than "false"
            // checks the box.
            logonUIOTPCleartext.Checked = dm.GetPartitionSetting("CredprovOTPFieldCleartext", "false", false) != "false";

            // Example: CredprovSecondChance stored as "false" with CredprovShowOTPField empty
            // gives UserSet true but neither flag true, so none of the three branches runs and the
            // options keep their previous state.
            if (!UserSet)
            {
                this.logonUIDefault.Checked = true;
                this.logonUISmart.Checked = false;
                this.logonUIAlwaysShow.Checked = false;
                this.logonUISecondChance.Checked = false;
                this.logonUISecondChance.Enabled = false;
                this.logonUIOTPCleartext.Enabled = false;
            }
            else if (ShowOTPFieldChecked)
            {
                // A stored show-field flag wins over second chance, and second chance stays
                // user-editable in this mode.
                this.logonUIAlwaysShow.Checked = true;
                this.logonUISecondChance.Checked = SecondChanceChecked;
                this.logonUISecondChance.Enabled = true;
                this.logonUIOTPCleartext.Enabled = true;
            }
            else if (SecondChanceChecked)
            {
                // Smart mode is second chance without the shown field; second chance is forced on
                // and locked.
                this.logonUISmart.Checked = true;
                this.logonUISecondChance.Checked = true;
                this.logonUISecondChance.Enabled = false;
                this.logonUIOTPCleartext.Enabled = true;
            }
            // End of logon UI

            logonSettingsUPNSupport.Checked = (dm.GetPartitionSetting("UPNSupport", "true", false) == "true");
            // UPNSupport defaults to "true" when unset; the remaining flags default to "false".
            logonSettingsCredprovForceDefault.Checked = (dm.GetPartitionSetting("CredprovForceDefault", "false", false) == "true");
            treatCertificateLogonAs2FA.Checked = (dm.GetPartitionSetting("TreatCertificateLogonAs2FA", "false", false) == "true");
            treatCKTLogonAs2FA.Checked = (dm.GetPartitionSetting("TreatCKTLogonAs2FA", "false", false) == "true");
            // Set last because the Checked assignments above may raise logonUIItem_CheckedChanged,
            // which enables Go.
            this.logonUIGo.Enabled = false;
        }

        /// <summary>
        /// Applies the same locking rules as PopulateLogonUI, so the controls match what the page
        /// shows after saving and reloading.
        /// </summary>
        private void logonUIItem_CheckedChanged(object sender, EventArgs e)
        {
            if (sender.Equals(logonUIDefault) && logonUIDefault.Checked)
            {
                this.logonUISecondChance.Checked = false;
                this.logonUISecondChance.Enabled = false;
                this.logonUIOTPCleartext.Enabled = false;
            }

            if (sender.Equals(logonUISmart) && logonUISmart.Checked)
            {
                this.logonUISecondChance.Checked = true;
                this.logonUISecondChance.Enabled = false;
                this.logonUIOTPCleartext.Enabled = true;
            }

            // No Checked test here, so this runs when the option is checked and when it is
            // unchecked.
            if (sender.Equals(logonUIAlwaysShow))
            {
                this.logonUISecondChance.Enabled = true;
                this.logonUIOTPCleartext.Enabled = true;
            }
            // Any change in any option enables Go.
            this.logonUIGo.Enabled = true;
        }

        private void logonUIGo_Click(object sender, EventArgs e)
        {
            using (new PauseExternalSettingsWatcher(this))
            {
                // Off means removing the setting, not writing "false": with Default chosen, second
                // chance is unchecked, both keys are removed, and PopulateLogonUI then sees two
                // empty values and selects Default.
                if (logonUISecondChance.Checked)
                {
                    dm.SetPartitionSetting("CredprovSecondChance", "true", false);
                }
                else
                {
                    dm.RemovePartitionSetting("CredprovSecondChance", false);
                }

                if (logonUIAlwaysShow.Checked)
                {
                    dm.SetPartitionSetting("CredprovShowOTPField", "true", false);
                }
                else
                {
                    dm.RemovePartitionSetting("CredprovShowOTPField", false);
                }


                // These flags are always written explicitly, whichever option is selected.
                dm.SetPartitionSetting("CredprovOTPFieldCleartext", this.logonUIOTPCleartext.Checked ? "true" : "false", false);
                dm.SetPartitionSetting("UPNSupport", this.logonSettingsUPNSupport.Checked ? "true" : "false", false);
                dm.SetPartitionSetting("CredprovForceDefault", this.logonSettingsCredprovForceDefault.Checked ? "true" : "false", false);
                dm.SetPartitionSetting("TreatCertificateLogonAs2FA", this.treatCertificateLogonAs2FA.Checked ? "true" : "false", false);
                dm.SetPartitionSetting("TreatCKTLogonAs2FA", this.treatCKTLogonAs2FA.Checked ? "true" : "false", false);

                // Reload first so PopulateLogonUI reads the values just written; it also disables
                // Go again.
                this.ReloadSettings();
                this.PopulateLogonUI();
            }
        }
        #endregion

        #region Clean up
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when disposing is true; the base class is
            // always called.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
