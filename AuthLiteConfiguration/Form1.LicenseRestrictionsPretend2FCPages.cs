/*
 * Handles four tabs of the main form. The License tab shows the stored key, its parsed mode and
 * two usage counts, and stores a newly typed key. Extra Logon Restrictions and Pretend 2-Factor
 * Computers load numbered partition settings into selector items and let the user edit those items
 * in memory, with Go marking unsaved edits. Go writes the items back renumbered from 1, removes
 * leftover numbers and reloads. Writes run inside a PauseExternalSettingsWatcher, and _lrUpdating
 * and _p2fcUpdating block list events during refills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using Melvator.Util;
using Tulpep.ActiveDirectoryObjectPicker;

namespace AuthLiteConfiguration
{
    public partial class Form1 : Form
    {
        #region License

        /// <summary>
        /// Tokens are the count returned by ListAuthLiteKeys. Users are the distinct member names
        /// across both tag groups of every group pair, so someone in two groups counts once. Any
        /// failure is shown in full in a message box instead of being thrown.
        /// </summary>
        private void PopulateLicense()
        {
            try
            {
                var license = dm.GetPartitionSetting("License", false);
                var parsed = LicenseUtil.ParseLicense(license);
                licenseID.Text = license == "" ? "(none)" : license;
                // Only seat-based and limited modes show a seat count; for example, SeatBased with
                // 25 seats reads "SeatBased, 25 users".
                licenseInfo.Text = parsed.Mode == LicenseUtil.LicenseMode.SeatBased || parsed.Mode == LicenseUtil.LicenseMode.Limited
                    ? string.Format("{0}, {1} users", parsed.Mode, parsed.Seats)
                    : parsed.Mode.ToString();
                licenseUsageTokens.Text = dm.DataStore.ListAuthLiteKeys().Count.ToString();
                var users = new HashSet<string>();
                foreach (var pair in dm.GetGroupPairs())
                {
                    // Only direct members count: a nested group adds its own name, not its
                    // members.
                    users.UnionWith(GroupMembers(pair.OneFactorTag));
                    users.UnionWith(GroupMembers(pair.TwoFactorTag));
                }
                licenseUsageGroups.Text = users.Count.ToString();
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        /// <summary>
        /// The distinguished names of the direct members of a group given by SID.
        /// </summary>
        private IEnumerable<string> GroupMembers(string sid)
        {
            try
            {
                var ir = new IdentityResolver(new SecurityIdentifier(sid));
                var de = DirectoryEntryFor(GetDN(ir));
                var members = de.Properties["member"].Cast<object>().Select(m => m.ToString()).ToList();
                // ToList copies the members before the entry is closed, so nothing reads the entry
                // afterwards.
                LdapConnectionUtil.Close(de);
                return members;
            }
            catch (COMException)
            {
                // Only COM errors land here and give no members. Other errors, such as
                // ArgumentException from a malformed SID, reach the caller's catch.
                return new string[0];
            }
        }

        private void tabLicense_Enter(object sender, EventArgs e)
        {
            PopulateLicense();
        }

        /// <summary>
        /// The key entry stays hidden until asked for; this swaps the Show button for the label,
        /// box and Go button.
        /// </summary>
        private void licenseShow_Click(object sender, EventArgs e)
        {
            licenseEnterLabel.Visible = true;
            licenseKey.Visible = true;
            licenseGo.Visible = true;
            licenseShow.Visible = false;
            licenseKey.Focus();
        }

        private void licenseKey_TextChanged(object sender, EventArgs e)
        {
            licenseGo.Enabled = licenseKey.Text.Trim() != "";
        }

        private void licenseGo_Click(object sender, EventArgs e)
        {
            // The steps below run while a PauseExternalSettingsWatcher is held; the using block
            // disposes it at the end, even if a step throws.
            using (new PauseExternalSettingsWatcher(this))
            {
                var parsed = LicenseUtil.ParseLicense(licenseKey.Text.Trim());
                // An invalid or blank key only brings a warning. No is the default button, and Yes
                // stores the key anyway.
                if (parsed.Mode == LicenseUtil.LicenseMode.Invalid || parsed.Mode == LicenseUtil.LicenseMode.Blank)
                {
                    if (DialogResult.Yes != MessageBox.Show("This license key is not valid. Store it anyway?", "License", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                        return;
                }
                // The trimmed key is stored, the entry controls are cleared and hidden again, and
                // the tab is refilled from the reloaded settings.
                dm.SetPartitionSetting("License", licenseKey.Text.Trim(), false);
                licenseKey.Text = "";
                licenseEnterLabel.Visible = false;
                licenseKey.Visible = false;
                licenseGo.Visible = false;
                licenseShow.Visible = true;
                ReloadSettings();
                PopulateLicense();
            }
        }

        #endregion

        #region YubiKey token

        /// <summary>
        /// With no BootstrapGroup setting the checkbox is unticked as well as disabled, so an
        /// earlier tick does not stay set.
        /// </summary>
        private void tabSplitUsers_Enter(object sender, EventArgs e)
        {
            string bootstrapGroup = dm.GetPartitionSetting("BootstrapGroup", false);
            // As on the OATH page: adding to the new users group needs that group.
            bootstrap.Enabled = (bootstrapGroup != null && bootstrapGroup != "");
            if (!bootstrap.Enabled)
            {
                bootstrap.Checked = false;
            }
        }

        private void yubikeySelectUser_Click(object sender, EventArgs e)
        {
            Utils u = new Utils() { Owner = this };
            IdentityResolver chosen = u.ChooseItem(ObjectTypes.Users, Locations.JoinedDomain);
            if (chosen != null)
            {
                var parts = chosen.Name.Split('\\');
                domainName.Text = parts[0];
                userName.Text = parts[1];
            }
        }

        #endregion

        #region Extra Logon Restrictions

        /// <summary>
        /// Rebuilds the selector from LogonRestrictionsSID_1, _2 and so on up to 999, stopping at
        /// the first empty SID. Each number i also has LogonRestrictions_i (SDDL),
        /// LogonRestrictionsIPRanges_i and LogonRestrictionsRestrict_i. In-memory edits not yet
        /// saved are discarded. The earlier selection is restored by name, and Go keeps its enabled
        /// state.
        /// </summary>
        private void tabLogonRestrictions_Enter(object sender, EventArgs e)
        {
            // The flag stops SelectedIndexChanged from refilling details while items are cleared
            // and added. It is also cleared before a rethrow so the tab still responds afterwards.
            _lrUpdating = true;
            var wasEnabled = LogonRestrictionsGo.Enabled;
            var currentSelection = LogonRestrictionsGroupSelector.SelectedItem == null ? null : (LogonRestrictionsGroupSelector.SelectedItem as LogonRestrictionsGroupSelectorItem).Name;
            LogonRestrictionsGroupSelector.BeginUpdate();
            LogonRestrictionsGroupSelector.DisplayMember = "Name";
            LogonRestrictionsGroupSelector.Items.Clear();
            for (uint i = 1; i < 1000; i++)
            {
                var sid = dm.GetPartitionSetting("LogonRestrictionsSID_" + i, false);
                if (sid == "")
                    break;
                var item = new LogonRestrictionsGroupSelectorItem();
                try
                {
                    item.Group = new IdentityResolver(new SecurityIdentifier(sid));
                    item.Name = item.Group.Name;
                }
                catch (COMException ne)
                {
                    // Only these two error codes are treated as a group that is gone. It is
                    // reported and listed under its SID string, so its restrictions survive a
                    // save. Any other COM error is rethrown.
                    if (ne.ErrorCode != unchecked((int)0x80072030) && ne.ErrorCode != unchecked((int)0x80070534))
                    {
                        _lrUpdating = false;
                        throw;
                    }
                    MessageBox.Show("The group with SID " + sid + " can no longer be found in the domain, but you have Extra Logon Restrictions tied to it. Please fix your configuration!");
                    item.Name = sid;
                }
                // A missing SDDL setting reads as "D:AI", giving an empty account list.
                Utils.PopulateIListsFromSDDL(dm.GetPartitionSetting("LogonRestrictions_" + i, "D:AI", false), item.Symbolics, null);
                item.Ranges = IPAddressRange.Deserialize(dm.GetPartitionSetting("LogonRestrictionsIPRanges_" + i, false));
                // Only the exact string "true" turns restriction on; anything else, including a
                // missing setting, means allow all.
                item.Restrict = dm.GetPartitionSetting("LogonRestrictionsRestrict_" + i, false) == "true";
                log.DebugFormat("Adding {0}", HttpUtility.HtmlEncode(item.ToString()));
                LogonRestrictionsGroupSelector.Items.Add(item);
            }
            foreach (LogonRestrictionsGroupSelectorItem item in LogonRestrictionsGroupSelector.Items)
            {
                if (item.Name == currentSelection)
                {
                    LogonRestrictionsGroupSelector.SelectedItem = item;
                    break;
                }
            }
            // If the old selection is gone, the first group is chosen. With no groups nothing is
            // selected and the helper disables the controls.
            if (LogonRestrictionsGroupSelector.SelectedIndex < 0 && LogonRestrictionsGroupSelector.Items.Count > 0)
            {
                LogonRestrictionsGroupSelector.SelectedIndex = 0;
            }
            LogonRestrictionsGroupSelector.EndUpdate();
            LogonRestrictionsGo.Enabled = wasEnabled;
            PopulateLogonRestrictionsHelper();
            _lrUpdating = false;
        }

        /// <summary>
        /// Refills the allow list from the selected item, accounts before ranges, and sets the
        /// Restrict and Allow All controls from its Restrict flag. Callers set _lrUpdating around
        /// this call so the check handler does not treat the change as an edit. With nothing
        /// selected, the controls are disabled and the list left empty.
        /// </summary>
        private void PopulateLogonRestrictionsHelper()
        {
            // Go's state is saved and restored, so a refill never changes whether edits show as
            // unsaved.
            var wasEnabled = LogonRestrictionsGo.Enabled;
            var sel = LogonRestrictionsGroupSelector.SelectedItem as LogonRestrictionsGroupSelectorItem;
            LogonRestrictionsControlGroup.Enabled = sel != null;
            LogonRestrictionsAllowList.BeginUpdate();
            LogonRestrictionsAllowList.DisplayMember = "Name";
            LogonRestrictionsAllowList.Items.Clear();
            if (sel != null)
            {
                LogonRestrictionsAllowList.Items.AddRange(sel.Symbolics.Cast<object>().ToArray());
                LogonRestrictionsAllowList.Items.AddRange(sel.Ranges.Cast<object>().ToArray());
                LogonRestrictionsRestrict.Checked = sel.Restrict;
                LogonRestrictionsAllowAll.Checked = !sel.Restrict;
            }
            LogonRestrictionsAllowList.EndUpdate();
            LogonRestrictionsGo.Enabled = wasEnabled;
        }

        /// <summary>
        /// Only a user's change of selection refills the details; a rebuild refills once at its
        /// end.
        /// </summary>
        private void LogonRestrictionsGroupSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_lrUpdating)
            {
                _lrUpdating = true;
                PopulateLogonRestrictionsHelper();
                _lrUpdating = false;
            }
        }

        /// <summary>
        /// If an item with an equal group exists, it is only selected, so each group appears once.
        /// A new item starts with nothing set and enables Go, but Go skips it until something is
        /// set.
        /// </summary>
        private void LogonRestrictionsAddItemGroup_Click(object sender, EventArgs e)
        {
            var u = new Utils() { Owner = this };
            var group = u.ChooseItem(ObjectTypes.Groups, _locations);
            if (group == null)
                return;
            foreach (LogonRestrictionsGroupSelectorItem existing in LogonRestrictionsGroupSelector.Items)
            {
                if (group.Equals(existing.Group))
                {
                    LogonRestrictionsGroupSelector.SelectedItem = existing;
                    return;
                }
            }
            var item = new LogonRestrictionsGroupSelectorItem() { Name = group.Name, Group = group };
            LogonRestrictionsGroupSelector.Items.Add(item);
            LogonRestrictionsGroupSelector.SelectedItem = item;
            LogonRestrictionsGo.Enabled = true;
        }

        /// <summary>
        /// Reads the Restrict control rather than the sender. Restrict changes, and Go is enabled,
        /// only when the value differs, so refills under _lrUpdating and repeated events mark no
        /// edit.
        /// </summary>
        private void LogonRestrictionsAllowAll_CheckedChanged(object sender, EventArgs e)
        {
            var sel = LogonRestrictionsGroupSelector.SelectedItem as LogonRestrictionsGroupSelectorItem;
            if (!_lrUpdating && sel != null && sel.Restrict != LogonRestrictionsRestrict.Checked)
            {
                sel.Restrict = LogonRestrictionsRestrict.Checked;
                LogonRestrictionsGo.Enabled = true;
            }
        }

        private void LogonRestrictionsAddSymbolic_Click(object sender, EventArgs e)
        {
            var sel = LogonRestrictionsGroupSelector.SelectedItem as LogonRestrictionsGroupSelectorItem;
            if (sel == null)
                return;
            var u = new Utils() { Owner = this };
            // Chosen groups and computers go straight into the item's Symbolics; the refill below
            // shows them.
            u.DialogAddToIList(sel.Symbolics, ObjectTypes.Groups | ObjectTypes.Computers, _locations);
            _lrUpdating = true;
            PopulateLogonRestrictionsHelper();
            _lrUpdating = false;
            LogonRestrictionsGo.Enabled = true;
        }

        private void LogonRestrictionsAddIPRange_Click(object sender, EventArgs e)
        {
            var sel = LogonRestrictionsGroupSelector.SelectedItem as LogonRestrictionsGroupSelectorItem;
            var dialog = new EditIPSubnet();
            if (sel != null && dialog.ShowDialog() == DialogResult.OK)
            {
                // The new range joins the item's Ranges and appears after the accounts on refill.
                sel.Ranges.Add(dialog.range);
                _lrUpdating = true;
                PopulateLogonRestrictionsHelper();
                _lrUpdating = false;
                LogonRestrictionsGo.Enabled = true;
            }
        }

        private void LogonRestrictionsRemove_Click(object sender, EventArgs e)
        {
            var sel = LogonRestrictionsGroupSelector.SelectedItem as LogonRestrictionsGroupSelectorItem;
            if (sel == null)
                return;
            // Each selected entry leaves the collection of its type. Refilling only after the loop
            // keeps SelectedItems unchanged while it is walked.
            foreach (var o in LogonRestrictionsAllowList.SelectedItems)
            {
                if (o is IdentityResolver)
                    sel.Symbolics.Remove(o);
                else if (o is IPAddressRange)
                    sel.Ranges.Remove(o);
            }
            _lrUpdating = true;
            PopulateLogonRestrictionsHelper();
            _lrUpdating = false;
            LogonRestrictionsGo.Enabled = true;
        }

        /// <summary>
        /// Skips items with no group, and items that allow all with no accounts or ranges. For
        /// example, items A (restricted), B (allow all, nothing set) and C (one range) are written
        /// as 1 and 2, and any old 3 and 4 are removed by the cleanup loop. Go is re-enabled only
        /// if a step throws.
        /// </summary>
        private void LogonRestrictionsGo_Click(object sender, EventArgs e)
        {
            using (new PauseExternalSettingsWatcher(this))
            {
                LogonRestrictionsGo.Enabled = false;
                try
                {
                    // As on Forced 2-Factor Computers: groups with something set are numbered
                    // from 1 with no gaps, then the stale numbers are removed.
                    uint i = 1;
                    foreach (LogonRestrictionsGroupSelectorItem item in LogonRestrictionsGroupSelector.Items)
                    {
                        if (item.Group == null || (!item.Restrict && item.Symbolics.Count == 0 && item.Ranges.Count == 0))
                            continue;
                        dm.SetPartitionSetting("LogonRestrictionsSID_" + i, item.Group.Sid.ToString(), false);
                        dm.SetPartitionSetting("LogonRestrictions_" + i, Utils.BuildSDDLFromICollections(item.Symbolics, null), false);
                        dm.SetPartitionSetting("LogonRestrictionsIPRanges_" + i, IPAddressRange.Serialize(Utils.BuildListFromICollection<IPAddressRange>(item.Ranges)), false);
                        dm.SetPartitionSetting("LogonRestrictionsRestrict_" + i, item.Restrict ? "true" : "false", false);
                        i++;
                    }
                    // Removal starts at the first unused number and stops at the first one with no
                    // SID setting, or at 999.
                    for (uint j = i; j < 1000 && dm.GetPartitionSetting("LogonRestrictionsSID_" + j, false) != ""; j++)
                    {
                        dm.RemovePartitionSetting("LogonRestrictionsSID_" + j, false);
                        dm.RemovePartitionSetting("LogonRestrictions_" + j, false);
                        dm.RemovePartitionSetting("LogonRestrictionsIPRanges_" + j, false);
                        dm.RemovePartitionSetting("LogonRestrictionsRestrict_" + j, false);
                    }
                    ReloadSettings();
                    PopulateLogonRestrictions();
                }
                catch (Exception)
                {
                    LogonRestrictionsGo.Enabled = true;
                    throw;
                }
            }
        }

        #endregion

        #region Pretend 2-Factor Computers

        /// <summary>
        /// Go is disabled first, and the rebuild keeps that state, so the freshly loaded tab shows
        /// no unsaved edits.
        /// </summary>
        private void PopulatePretend2FC()
        {
            Pretend2FCGo.Enabled = false;
            tabPretend2FC_Enter(null, null);
        }

        /// <summary>
        /// The first item, "(All AuthLite user groups)", holds the unnumbered settings. Numbered
        /// items follow, read like the logon restrictions but with both SDDL lists filled. Each
        /// 1-factor tag group in _1ftags without a numbered setting is then added as an empty item,
        /// so it can be given settings.
        /// </summary>
        private void tabPretend2FC_Enter(object sender, EventArgs e)
        {
            // Built as tab2FC_Enter builds the Forced 2-Factor Computers selector, with its own
            // setting names.
            _p2fcUpdating = true;
            // Records SIDs already listed, so a 1-factor tag group is not added twice.
            var tags = new Dictionary<string, bool>();
            var wasEnabled = Pretend2FCGo.Enabled;
            var currentSelection = PretendTwoFactorComputersGroupSelector.SelectedItem == null ? null : (PretendTwoFactorComputersGroupSelector.SelectedItem as PretendTwoFactorComputersGroupSelectorItem).Name;
            PretendTwoFactorComputersGroupSelector.BeginUpdate();
            PretendTwoFactorComputersGroupSelector.DisplayMember = "Name";
            PretendTwoFactorComputersGroupSelector.Items.Clear();
            var all = new PretendTwoFactorComputersGroupSelectorItem();
            all.Name = "(All AuthLite user groups)";
            // The SDDL fills two lists: SymbolicsAllow, which this tab shows and edits, and
            // Symbolics, which Go writes back unchanged.
            Utils.PopulateIListsFromSDDL(dm.GetPartitionSetting("PretendTwoFactorComputers", "D:AI", false), all.SymbolicsAllow, all.Symbolics);
            all.Ranges = IPAddressRange.Deserialize(dm.GetPartitionSetting("PretendTwoFactorComputersIPRanges", false));
            PretendTwoFactorComputersGroupSelector.Items.Add(all);
            for (uint i = 1; i < 1000; i++)
            {
                var sid = dm.GetPartitionSetting("PretendTwoFactorComputersSID_" + i, false);
                if (sid == "")
                    break;
                tags[sid] = true;
                var item = new PretendTwoFactorComputersGroupSelectorItem();
                try
                {
                    item.Group = new IdentityResolver(new SecurityIdentifier(sid));
                    item.Name = item.Group.Name;
                }
                catch (COMException ne)
                {
                    if (ne.ErrorCode != unchecked((int)0x80072030) && ne.ErrorCode != unchecked((int)0x80070534))
                    {
                        _p2fcUpdating = false;
                        throw;
                    }
                    MessageBox.Show("The group with SID " + sid + " can no longer be found in the domain, but you have a setting in Pretend Two-Factor Computers tied to it. Please fix your configuration!");
                    item.Name = sid;
                }
                Utils.PopulateIListsFromSDDL(dm.GetPartitionSetting("PretendTwoFactorComputers_" + i, "D:AI", false), item.SymbolicsAllow, item.Symbolics);
                item.Ranges = IPAddressRange.Deserialize(dm.GetPartitionSetting("PretendTwoFactorComputersIPRanges_" + i, false));
                PretendTwoFactorComputersGroupSelector.Items.Add(item);
            }
            // _1ftags is keyed by SID string like the stored SIDs; its values give the group and
            // its name.
            foreach (var key in _1ftags.Keys)
            {
                if (!tags.ContainsKey(key))
                {
                    tags[key] = true;
                    PretendTwoFactorComputersGroupSelector.Items.Add(new PretendTwoFactorComputersGroupSelectorItem() { Name = _1ftags[key].Name, Group = _1ftags[key] });
                }
            }
            // Selecting the All item first keeps the selection from being empty. The old selection
            // replaces it only if that name is still listed.
            PretendTwoFactorComputersGroupSelector.SelectedIndex = 0;
            foreach (PretendTwoFactorComputersGroupSelectorItem item in PretendTwoFactorComputersGroupSelector.Items)
            {
                if (item.Name == currentSelection)
                {
                    PretendTwoFactorComputersGroupSelector.SelectedItem = item;
                    break;
                }
            }
            PretendTwoFactorComputersGroupSelector.EndUpdate();
            Pretend2FCGo.Enabled = wasEnabled;
            PopulatePretend2FCHelper();
            _p2fcUpdating = false;
        }

        /// <summary>
        /// Refills the allow list from the selected item, accounts before ranges, and leaves Go's
        /// state as it was. An item must be selected; the rebuild ensures this by selecting the All
        /// item.
        /// </summary>
        private void PopulatePretend2FCHelper()
        {
            var wasEnabled = Pretend2FCGo.Enabled;
            var sel = PretendTwoFactorComputersGroupSelector.SelectedItem as PretendTwoFactorComputersGroupSelectorItem;
            allowPretend2FC.BeginUpdate();
            allowPretend2FC.DisplayMember = "Name";
            allowPretend2FC.Items.Clear();
            allowPretend2FC.Items.AddRange(sel.SymbolicsAllow.Cast<object>().ToArray());
            allowPretend2FC.Items.AddRange(sel.Ranges.Cast<object>().ToArray());
            allowPretend2FC.EndUpdate();
            Pretend2FCGo.Enabled = wasEnabled;
        }

        private void PretendTwoFactorComputersGroupSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_p2fcUpdating)
            {
                PopulatePretend2FCHelper();
            }
        }

        /// <summary>
        /// Only SymbolicsAllow is edited on this tab.
        /// </summary>
        private void addPretend2FC_Click(object sender, EventArgs e)
        {
            var sel = PretendTwoFactorComputersGroupSelector.SelectedItem as PretendTwoFactorComputersGroupSelectorItem;
            var u = new Utils() { Owner = this };
            u.DialogAddToIList(sel.SymbolicsAllow, ObjectTypes.Groups | ObjectTypes.Computers, _locations);
            PopulatePretend2FCHelper();
            Pretend2FCGo.Enabled = true;
        }

        private void addPretend2FCNetRange_Click(object sender, EventArgs e)
        {
            var sel = PretendTwoFactorComputersGroupSelector.SelectedItem as PretendTwoFactorComputersGroupSelectorItem;
            var dialog = new EditIPSubnet();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                sel.Ranges.Add(dialog.range);
                PopulatePretend2FCHelper();
                Pretend2FCGo.Enabled = true;
            }
        }

        private void removePretend2FC_Click(object sender, EventArgs e)
        {
            var sel = PretendTwoFactorComputersGroupSelector.SelectedItem as PretendTwoFactorComputersGroupSelectorItem;
            // Resolvers leave SymbolicsAllow and ranges leave Ranges; the list is refilled once
            // after the loop.
            foreach (var o in allowPretend2FC.SelectedItems)
            {
                if (o is IdentityResolver)
                    sel.SymbolicsAllow.Remove(o);
                else if (o is IPAddressRange)
                    sel.Ranges.Remove(o);
            }
            PopulatePretend2FCHelper();
            Pretend2FCGo.Enabled = true;
        }

        /// <summary>
        /// The All item writes the unnumbered settings, or removes them when empty. Other non-empty
        /// items get numbers from 1 in list order, and empty ones, such as tag groups never given
        /// settings, get none. Example: All empty, group X empty, group Y with one range: the
        /// unnumbered settings are removed and Y becomes number 1.
        /// </summary>
        private void Pretend2FCGo_Click(object sender, EventArgs e)
        {
            using (new PauseExternalSettingsWatcher(this))
            {
                Pretend2FCGo.Enabled = false;
                try
                {
                    uint i = 1;
                    foreach (PretendTwoFactorComputersGroupSelectorItem item in PretendTwoFactorComputersGroupSelector.Items)
                    {
                        // As on Forced 2-Factor Computers: the first item is the "all" item.
                        var isAll = item == PretendTwoFactorComputersGroupSelector.Items[0];
                        var suffix = isAll ? "" : "_" + i;
                        if (!item.IsEmpty())
                        {
                            dm.SetPartitionSetting("PretendTwoFactorComputers" + suffix, Utils.BuildSDDLFromICollections(item.SymbolicsAllow, item.Symbolics), false);
                            dm.SetPartitionSetting("PretendTwoFactorComputersIPRanges" + suffix, IPAddressRange.Serialize(Utils.BuildListFromICollection<IPAddressRange>(item.Ranges)), false);
                            if (!isAll)
                            {
                                // An unresolved group's Name holds its SID string from the
                                // rebuild, so both branches store a SID.
                                dm.SetPartitionSetting("PretendTwoFactorComputersSID" + suffix, item.Group == null ? item.Name : item.Group.Sid.ToString(), false);
                                i++;
                            }
                        }
                        else if (isAll)
                        {
                            dm.RemovePartitionSetting("PretendTwoFactorComputers", false);
                            dm.RemovePartitionSetting("PretendTwoFactorComputersIPRanges", false);
                        }
                    }
                    for (uint j = i; j < 1000 && dm.GetPartitionSetting("PretendTwoFactorComputersSID_" + j, false) != ""; j++)
                    {
                        dm.RemovePartitionSetting("PretendTwoFactorComputers_" + j, false);
                        dm.RemovePartitionSetting("PretendTwoFactorComputersIPRanges_" + j, false);
                        dm.RemovePartitionSetting("PretendTwoFactorComputersSID_" + j, false);
                    }
                    ReloadSettings();
                    // PopulatePretend2FC disables Go and rebuilds the tab from what was just
                    // written.
                    PopulatePretend2FC();
                }
                catch (Exception)
                {
                    // On failure Go is re-enabled, so the unsaved edits still show, and the error
                    // is rethrown.
                    Pretend2FCGo.Enabled = true;
                    throw;
                }
            }
        }

        #endregion
    }
}
