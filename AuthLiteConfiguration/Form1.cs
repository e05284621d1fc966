/*
 * Runs the AuthLite configuration form's handlers for four areas: programming and registering a
 * blank key for a user, the admin opt-out and force lists, the AuthLite user group pairs, and the
 * forced two-factor computer settings. Each area loads stored partition settings through dm into
 * its controls with a Populate method. Add and remove handlers edit those controls, or in-memory
 * items, and enable that area's Go button. The Go handler writes the settings back through dm
 * inside a PauseExternalSettingsWatcher block, then calls ReloadSettings and repopulates so the
 * controls show what was stored. The _2fcUpdating flag keeps the two-factor computer handlers from
 * reacting while their lists are being rebuilt.
 */
using Melvator.AuthLite.ActiveDirectoryDataStore;
using Melvator.AuthLite.CSALnetClient;
using Melvator.AuthLite.Protocol;
using Melvator.Oath;
using Melvator.Security;
using Melvator.Util;
using Melvator.YubiAuth;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Security.Principal;
using Tulpep.ActiveDirectoryObjectPicker;
using System.Text.RegularExpressions;
using System.Security;
using System.Reflection;
using ThoughtWorks.QRCode.Codec;
using System.Diagnostics;
using System.Web;

namespace AuthLiteConfiguration
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Checks the key's state, validates the domain and user, generates fresh secrets, writes
        /// them to the key, and then registers the same secrets with the server through _client.
        /// Every outcome is reported with a message box. Nothing is thrown out of the handler
        /// except failures from the key-state check and the programming step.
        /// </summary>
        private void SplitGo_Click(object sender, EventArgs e)
        {
            // The watcher object is disposed only after the inner finally has restored the cursor
            // and button, so it covers the whole operation, including early returns.
            using (var p = new PauseExternalSettingsWatcher(this))
            {
                bool yubiKeyStateOK = false;
                Cursor.Current = Cursors.WaitCursor;
                UseWaitCursor = true;
                SplitGo.Enabled = false;
                // DoEvents lets the wait cursor and the disabled button repaint before the
                // blocking key and server calls start.
                Application.DoEvents();

                try
                {
                    var keyState = Client.GetYubiKeyState();
                    // Missing, and any state not listed here, leave yubiKeyStateOK false, so
                    // nothing further happens after the message.
                    switch (keyState)
                    {
                        case Client.KeyState.Missing:
                            MessageBox.Show("Please insert a blank AuthLite key before proceeding");
                            break;
                        case Client.KeyState.Blank:
                            yubiKeyStateOK = true;
                            break;
                        case Client.KeyState.Configured:
                            // The default button is No (Button2), so pressing Enter keeps the
                            // key's existing identity.
                            yubiKeyStateOK = DialogResult.Yes == MessageBox.Show(
                                "This key is already set up!  If you are using this key for something else, please choose \"No\".\r\n\r\nShould I DELETE the identity on the key and set it up with your account?",
                                "*Overwrite Warning*", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                            break;
                        case Client.KeyState.SomethingLegacy:
                            yubiKeyStateOK = DialogResult.Yes == MessageBox.Show(
                                "This key may already be set up (too old to tell).  If you are using this key for something else, please choose \"No\".\r\n\r\nShould I DELETE the identity on the key and set it up with your account?",
                                "*Overwrite Warning*", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                            break;
                    }

                    if (yubiKeyStateOK)
                    {
                        // When DUIsValid returns false, the key is not touched and no request is
                        // sent.
                        if (DUIsValid(domainName.Text, userName.Text))
                        {
                            // When challenge-response is off, pw stays a zero-length array, and
                            // its encoding is still passed to ProgramYubiKey.
                            byte[] pw = new byte[0];
                            if (setUpCR.Checked)
                            {
                                pw = CryptoUtil.GetRandomBytes(20);
                            }

                            byte[] keyId = CryptoUtil.GetRandomBytes(6);
                            byte[] aesKeyBytes = CryptoUtil.GetRandomBytes(16);
                            // PublicIDLength is halved because each random byte becomes two hex
                            // characters. For example, the default "32" gives 16 bytes, which
                            // encode to 32 characters, and "33" also gives 16. A non-numeric
                            // setting makes int.Parse throw.
                            byte[] publicId = CryptoUtil.GetRandomBytes(int.Parse(dm.GetPartitionSetting("PublicIDLength", "32", false)) / 2);
                            // Filled by ProgramYubiKey and later sent as the token's SerialNumber.
                            uint nameOut;

                            Client.YKLIB_RC yrc = Client.ProgramYubiKey(Hex.Encode(aesKeyBytes), Hex.Encode(publicId), Hex.Encode(keyId), Hex.Encode(pw), out nameOut);

                            // Returning here means the server never records a token for a key that
                            // failed to program; the finally block still restores the UI.
                            if (yrc != Client.YKLIB_RC.YKLIB_NO_ERROR)
                            {
                                MessageBox.Show(string.Format("Programming the YubiKey failed, status: {0}", yrc.ToString()));
                                return;
                            }



                            // The request carries the exact AES key, public ID and
                            // challenge-response secret just written to the key, so the key and
                            // the server share them.
                            var aptp = new AuthLiteProvisionTokenRequest();
                            aptp.AesKey = aesKeyBytes;
                            // Checked means Force; unchecked means AllowIfFirst.
                            aptp.BootstrapOperation = bootstrap.Checked ? AuthLiteBootstrapOperation.Force : AuthLiteBootstrapOperation.AllowIfFirst;
                            if (setUpCR.Checked)
                            {
                                aptp.ChallengeResponseSecret = pw;
                            }
                            aptp.Domain = domainName.Text;
                            aptp.ProvisionType = AuthLiteProvisionTokenType.New;
                            aptp.PublicId = publicId;
                            aptp.SerialNumber = (long)nameOut;
                            aptp.TokenType = AuthLiteTokenType.YubiKey;
                            aptp.Username = userName.Text;
                            var req = new AuthLiteInfrastructureRequest();
                            // The outer request uses _nbDomain, while the inner token request uses
                            // the domain text the user typed.
                            req.Domain = _nbDomain;
                            req.ProvisionTokenRequest = aptp;

                            string errorPrefix = "Could not set up YubiKey";
                            try
                            {
                                // The response is read in a fixed order: any token response wins
                                // and returns whatever its status, then an error message, and
                                // otherwise "nothing in response" is shown.
                                var resp = _client.ProcessRequest(req);
                                var aptr = resp.ProvisionTokenResponse;
                                var aem = resp.ErrorMessage;
                                if (aptr != null)
                                {
                                    if (aptr.Status == AuthLiteProvisionStatus.Success)
                                    {
                                        MessageBox.Show("Done!\r\n\r\nThis YubiKey has been programmed.");
                                    }
                                    else if (aptr.Status == AuthLiteProvisionStatus.SuccessNewUserNotAdded)
                                    {
                                        // The token is still assigned in this case; only the group
                                        // membership step failed.
                                        MessageBox.Show("WARNING: Token was assigned, but could not add this user to the New Users Group");
                                    }
                                    else
                                    {
                                        MessageBox.Show(string.Format("{0}, status: {1}", errorPrefix, aptr.Status.ToString()));
                                    }
                                    return;
                                }
                                if (aem != null)
                                {
                                    MessageBox.Show(string.Format("{0}, operation error: {1} {2}", errorPrefix, aem.Code, aem.Message));
                                    return;
                                }
                                MessageBox.Show(string.Format("{0}, nothing in response", errorPrefix));
                            }
                            catch (LsaOperationException x)
                            {
                                MessageBox.Show(string.Format("{0}, LSA exception: {1}", errorPrefix, x.ToString()));
                            }
                            catch (Exception x)
                            {
                                MessageBox.Show(string.Format("{0}, exception: {1}", errorPrefix, x.ToString()));
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on every path, including the early returns, so the button is never left
                    // disabled.
                    Cursor.Current = Cursors.Default;
                    UseWaitCursor = false;
                    SplitGo.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Lets the user pick users or groups into the opt-out list. adminForceGo is the single
        /// save button for both the opt-out list and the force list.
        /// </summary>
        private void adminOptOutAdd_Click(object sender, EventArgs e)
        {
            Utils ul = new Utils();
            ul.Owner = this;
            ul.AddToList(adminOptOutGroupsUsers,
                Tulpep.ActiveDirectoryObjectPicker.ObjectTypes.Users |
                Tulpep.ActiveDirectoryObjectPicker.ObjectTypes.Groups,
                _locations);
            adminForceGo.Enabled = true;
        }

        private void adminForceAdd_Click(object sender, EventArgs e)
        {
            Utils ul = new Utils() { Owner = this };
            ul.AddToList(adminForceGroupsUsers,
                 Tulpep.ActiveDirectoryObjectPicker.ObjectTypes.Users |
                 Tulpep.ActiveDirectoryObjectPicker.ObjectTypes.Groups,
                 _locations);
            adminForceGo.Enabled = true;
        }

        /// <summary>
        /// Removing from either list enables the shared save button. Nothing is stored until
        /// adminForceGo is clicked.
        /// </summary>
        private void adminOptOutRemove_Click(object sender, EventArgs e)
        {
            Utils.RemoveFromList(adminOptOutGroupsUsers);
            adminForceGo.Enabled = true;
        }

        private void adminForceRemove_Click(object sender, EventArgs e)
        {
            Utils.RemoveFromList(adminForceGroupsUsers);
            adminForceGo.Enabled = true;
        }

        /// <summary>
        /// Loads the AllowOptOut SDDL and splits its entries between the opt-out list and the force
        /// list. Any exception is shown to the user instead of being thrown.
        /// </summary>
        private void PopulateForceIntegrated()
        {
            try
            {
                _allowOptOutSDDL = dm.GetPartitionSetting("AllowOptOut", false);
                // Only an empty string falls back to the default SDDL; any other value is parsed
                // as stored.
                if (_allowOptOutSDDL == "")
                {
                    _allowOptOutSDDL = "D:AI(A;;FR;;;WD)";
                }
                Utils.PopulateListFromSDDL(_allowOptOutSDDL, adminOptOutGroupsUsers, adminForceGroupsUsers);
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        /// <summary>
        /// Rebuilds one SDDL from both lists and stores it as AllowOptOut. It then reloads and
        /// repopulates, so the lists show the stored result rather than the edits.
        /// </summary>
        private void adminForceGo_Click(object sender, EventArgs e)
        {
            using (new PauseExternalSettingsWatcher(this))
            {
                dm.SetPartitionSetting("AllowOptOut",
                   Utils.BuildSDDLFromLists(adminOptOutGroupsUsers, adminForceGroupsUsers),
                   false);
                adminForceGo.Enabled = false;
                ReloadSettings();
                PopulateForceIntegrated();
            }
        }

        /// <summary>
        /// Returns the distinguished name for the resolver's NT4-style name, caching it in dns. On
        /// a cache miss, NameTranslate is initialized against the global catalog, converts the NT4
        /// name to RFC 1779 form, and the result is passed through FixDNForADSI before it is
        /// cached. Translation errors propagate to the caller.
        /// </summary>
        private string GetDN(IdentityResolver ir)
        {
            try
            {
                return dns[ir.Name];
            }
            catch (KeyNotFoundException)
            {
                var nt = new ActiveDs.NameTranslateClass();
                nt.Init((int)ActiveDs.ADS_NAME_INITTYPE_ENUM.ADS_NAME_INITTYPE_GC, "");
                nt.Set((int)ActiveDs.ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4, ir.Name);
                dns[ir.Name] = Melvator.Util.StringUtil.FixDNForADSI(nt.Get((int)ActiveDs.ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_1779));
            }
            return dns[ir.Name];
        }

        /// <summary>
        /// Both groups must pass VerifyGroupProperties. A pair is then rejected when the groups
        /// differ in global versus universal type or come from different domains.
        /// </summary>
        private bool VerifyGroupPairProperties(IdentityResolver ir1f, IdentityResolver ir2f, bool autoYes = false)
        {
            DirectoryEntry de1f;
            bool ok1f = VerifyGroupProperties(ir1f, false, out de1f);
            DirectoryEntry de2f;
            bool ok2f = VerifyGroupProperties(ir2f, true, out de2f);
            // Both verifications run before this check, so a bad pair can show a message for each
            // group.
            if (!ok1f || !ok2f) return false;
            // A null entry means a group could not be read. Returning true here skips both the
            // type comparison and the domain comparison.
            if (de1f == null || de2f == null) return true;
            var gt1f = ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP;
            var gt2f = ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP;
            // groupType is read as a signed int (Mono gives its text) and reinterpreted as
            // unsigned so the bit tests work on the raw flags. Both groups start as global and are marked universal when bit
            // 0x8 is set.
            uint u = unchecked((uint)Convert.ToInt32(de1f.Properties["groupType"][0]));
            if ((u & (uint)ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0) gt1f = ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
            u = unchecked((uint)Convert.ToInt32(de2f.Properties["groupType"][0]));
            if ((u & (uint)ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0) gt2f = ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
            // For example, a global one-factor group paired with a universal two-factor group is
            // refused.
            if (gt1f != gt2f)
            {
                MessageBox.Show("The groups are not the same type (Global or Universal) so cannot be paired together.");
                return false;
            }
            // IsEqualDomainSid compares only the domain part of the two SIDs, so any two groups
            // from one domain pass.
            if (!ir1f.Sid.IsEqualDomainSid(ir2f.Sid))
            {
                MessageBox.Show("The groups are not in the same Domain, so cannot be paired together.");
                return false;

            }
            return true;
        }

        /// <summary>
        /// Returns false, after showing a message, for a non-group account, a group that is neither
        /// global nor universal, or a group that can no longer be found. groupOut is set only when
        /// the entry's groupType could be read.
        /// </summary>
        private bool VerifyGroupProperties(IdentityResolver ir, bool twoFactorGroup, out DirectoryEntry groupOut)
        {
            groupOut = null;

            try
            {
                // Rejects non-group accounts before any directory lookup is made.
                if (ir.AccountType != AccountType.Group)
                {
                    MessageBox.Show(string.Format("The principal {0} is not a Global or Universal group, so it cannot be used in the AuthLite Group Pairs. Please see documentation.", ir.Name));
                    return false;
                }
                var de = DirectoryEntryFor(GetDN(ir));
                groupOut = de;
                uint u = unchecked((uint)Convert.ToInt32(de.Properties["groupType"][0]));
                // The properties stay loaded in the entry for the caller's checks.
                LdapConnectionUtil.Close(de);
                // Either the global bit or the universal bit is enough; any other group type is
                // refused.
                if ((u & (uint)ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) == 0 && (u & (uint)ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) == 0)
                {
                    MessageBox.Show("The group " + ir.Name + " is not a Global or Universal group, so it cannot be used in the AuthLite Group Pairs. Please see documentation.");
                    return false;
                }
                return true;
            }
            catch (COMException x)
            {
                // These two error codes are treated as the group no longer existing in the domain.
                if (x.ErrorCode == unchecked((int)0x80072030) ||
                     x.ErrorCode == unchecked((int)0x80070534))
                {
                    MessageBox.Show("The group with SID " + ir.Sid.ToString() + " can no longer be found in the domain, so it cannot be used in AuthLite Group Pairs. Please fix your configuration!");
                    return false;
                }
                // This code is accepted with a null entry, so the pair check skips its type and
                // domain tests. Any other COM error is rethrown.
                if (x.ErrorCode == unchecked((int)0x8007202B))
                {
                    groupOut = null;
                    return true;
                }
                throw;

            }
            catch (UnauthorizedAccessException)
            {
                // Accepted unread, as above: the caller skips the checks on a null entry.
                groupOut = null;
                return true;
            }

        }

        /// <summary>
        /// Opens the pair dialog with the form's default locations plus the joined, enterprise and
        /// external domain locations. A pair is added only when both groups were chosen and the
        /// pair passes verification.
        /// </summary>
        private void AddGroupPair_Click(object sender, EventArgs e)
        {
            AuthLiteGroupPairs.ClearSelected();
            AddGroupPair agp = new AddGroupPair();
            agp._locations = Locations.JoinedDomain | Locations.EnterpriseDomain | Locations.ExternalDomain;
            agp._defaultLocations = _locations;
            if (agp.ShowDialog() == DialogResult.OK)
            {

                if (agp.oneFactorTag != null && agp.twoFactorTag != null)
                {
                    // The save button is enabled even when verification then rejects the pair.
                    GroupPairsGo.Enabled = true;
                    if (VerifyGroupPairProperties(agp.oneFactorTag, agp.twoFactorTag))
                    {
                        AuthLiteGroupPairs.Items.Add(new IdentityResolverPair(agp.oneFactorTag, agp.twoFactorTag));
                    }
                }
            }
        }

        /// <summary>
        /// The selected pairs are copied first because removing items while enumerating
        /// SelectedItems would change the collection being enumerated.
        /// </summary>
        private void RemoveGroupPairs_Click(object sender, EventArgs e)
        {
            List<IdentityResolverPair> toRemove = new List<IdentityResolverPair>();
            foreach (IdentityResolverPair irp in AuthLiteGroupPairs.SelectedItems)
            {
                toRemove.Add(irp);
            }
            AuthLiteGroupPairs.BeginUpdate();
            foreach (var v in toRemove)
            {
                AuthLiteGroupPairs.Items.Remove(v);
            }
            AuthLiteGroupPairs.EndUpdate();
            GroupPairsGo.Enabled = true;
        }

        private void Nest2FTagGroups_CheckedChanged(object sender, EventArgs e)
        {
            GroupPairsGo.Enabled = true;
        }

        /// <summary>
        /// Rebuilds the pair list and the _1ftags map from dm.GetGroupPairs and sets the nesting
        /// check box. First, it warns when NonAuthLiteUsers holds something other than the default
        /// SDDL while SessionTagSid_0 is empty. Exceptions are shown, not thrown.
        /// </summary>
        private void PopulateAuthLiteGroupPairs()
        {
            try
            {
                var nonAuthLiteUsers = dm.GetPartitionSetting("NonAuthLiteUsers", false);
                var sessionTagSid = dm.GetPartitionSetting("SessionTagSid_0", false);
                if (nonAuthLiteUsers != null && nonAuthLiteUsers.Length > 0)
                {
                    if (!(nonAuthLiteUsers == "D:AI(A;;FR;;;WD)"))
                    {
                        if (sessionTagSid == null || sessionTagSid.Length == 0)
                        {
                            MessageBox.Show("VERY IMPORTANT: AuthLite v2.0.16 and later have a new way of determing who is an AuthLite user.\r\n\r\nPlease go to the \"AuthLite User Group Pairs\" item and set up appropriate groups.");

                        }
                    }
                }

                AuthLiteGroupPairs.BeginUpdate();
                AuthLiteGroupPairs.Items.Clear();
                // _1ftags maps each one-factor tag SID string to its resolver. tab2FC_Enter reads
                // it to offer those groups as computer-group choices.
                _1ftags.Clear();
                AuthLiteGroupPairs.DisplayMember = "ToString";
                foreach (var v in dm.GetGroupPairs())
                {
                    var p = new IdentityResolverPair(
                        new IdentityResolver(new SecurityIdentifier(v.OneFactorTag)),
                        new IdentityResolver(new SecurityIdentifier(v.TwoFactorTag)));
                    try
                    {
                        _1ftags.Add(v.OneFactorTag, p.oneFactorTag);
                    }
                    catch (ArgumentException)
                    {
                        // Ignore duplicate key errors.
                    }

                    // The result is ignored; a stored pair is listed even when verification shows
                    // a message about it.
                    VerifyGroupPairProperties(p.oneFactorTag, p.twoFactorTag, true);
                    AuthLiteGroupPairs.Items.Add(p);
                }
                AuthLiteGroupPairs.EndUpdate();
                Nest2FTagGroups.Checked = (dm.GetPartitionSetting("Nested2FTagSupport", false) == "true");
                // The list now matches the stored settings, so there is nothing to save yet.
                GroupPairsGo.Enabled = false;
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        /// <summary>
        /// Stores the pairs, then stores NonAuthLiteUsers as an SDDL built from Everyone in the
        /// first collection and every paired group, both one-factor and two-factor, in the second.
        /// It stores the nesting flag last, then reloads and repopulates.
        /// </summary>
        private void GroupPairsGo_Click(object sender, EventArgs e)
        {
            using (new PauseExternalSettingsWatcher(this))
            {

                GroupPairsGo.Enabled = false;
                var pairSettings = new List<GroupPairSetting>();
                foreach (IdentityResolverPair v in AuthLiteGroupPairs.Items)
                {
                    pairSettings.Add(new GroupPairSetting()
                    {
                        OneFactorTag = v.oneFactorTag.Sid.Value,
                        TwoFactorTag = v.twoFactorTag.Sid.Value
                    });
                }
                dm.SetGroupPairs(pairSettings, true);

                var everyone = new List<IdentityResolver>();
                // WorldSid is the well-known Everyone SID.
                everyone.Add(new IdentityResolver(new SecurityIdentifier(WellKnownSidType.WorldSid, null)));
                List<IdentityResolver> pairedGroups = new List<IdentityResolver>();
                foreach (IdentityResolverPair v in AuthLiteGroupPairs.Items)
                {
                    pairedGroups.Add(v.oneFactorTag);
                    pairedGroups.Add(v.twoFactorTag);
                }
                dm.SetPartitionSetting("NonAuthLiteUsers",
                    Utils.BuildSDDLFromICollections(
                        everyone,
                        pairedGroups),
                    false);

                // Set Nested2FTagSupport
                dm.SetPartitionSetting("Nested2FTagSupport", (Nest2FTagGroups.Checked ? "true" : "false"), false);

                ReloadSettings();
                PopulateAuthLiteGroupPairs();
            }
        }

        /// <summary>
        /// Loads the LDAP-client check box, clears the pending-save state, and rebuilds the
        /// computer-group selector by calling the tab's Enter handler directly.
        /// </summary>
        private void PopulateForced2FC()
        {
            TreatLdapClientAsSource.Checked = (dm.GetPartitionSetting("TreatLDAPClientAsSource", false) == "true");
            Forced2FCGo.Enabled = false;
            tab2FC_Enter(null, null);
        }

        /// <summary>
        /// Rebuilds the selector in three steps. First comes the "all" item from the unsuffixed
        /// settings. Next come the numbered items from TwoFactorComputersSID_1 upward. Last come
        /// the one-factor tag groups from _1ftags that are not already listed. The previous
        /// selection is restored by name. _2fcUpdating stays true throughout and is cleared before
        /// any rethrow.
        /// </summary>
        private void tab2FC_Enter(object sender, EventArgs e)
        {
            log.Debug("tab2FC_Enter");
            _2fcUpdating = true;
            var tags = new Dictionary<string, bool>();

            // Rebuilding is not an edit, so the save button's state is kept and restored at the
            // end.
            var wasEnabled = Forced2FCGo.Enabled;
            // The selection is remembered by Name because every item object is recreated below.
            var currentSelection = TwoFactorComputersGroupSelector.SelectedItem == null ? null : (TwoFactorComputersGroupSelector.SelectedItem as TwoFactorComputersGroupSelectorItem).Name;
            TwoFactorComputersGroupSelector.BeginUpdate();
            TwoFactorComputersGroupSelector.DisplayMember = "Name";
            TwoFactorComputersGroupSelector.Items.Clear();
            var all = new TwoFactorComputersGroupSelectorItem();
            all.Name = "(All AuthLite user groups)";
            all.Group = null;
            var allSddl = dm.GetPartitionSetting("AllowOneFactorLogon", false);
            if (allSddl == "")
            {
                allSddl = "D:AI(A;;FR;;;WD)";
            }
            Utils.PopulateIListsFromSDDL(allSddl, all.SymbolicsAllow, all.Symbolics);
            var allRanges = dm.GetPartitionSetting("Force2FCIPRanges", false);
            if (allRanges != null && allRanges != "")
            {
                all.Ranges = Melvator.Util.IPAddressRange.Deserialize(allRanges);
            }
            // For "all", anything other than "false" counts as true, so a missing or empty setting
            // gives true. The numbered items below use the opposite rule: only "true" counts.
            all.Force2FAForUnknownHosts = dm.GetPartitionSetting("Force2FAForUnknownHosts", false) != "false";
            log.DebugFormat("Adding {0}", HttpUtility.HtmlEncode(all.ToString()));
            TwoFactorComputersGroupSelector.Items.Add(all);
            uint i;
            // Loading stops at the first missing SID. For example, with _1 and _3 set and _2
            // empty, only _1 is loaded.
            for (i = 1; i < 1000; i++)
            {
                var sid = dm.GetPartitionSetting("TwoFactorComputersSID_" + i.ToString(), false);
                if (sid == null || sid == "")
                {
                    log.DebugFormat("No more entries");
                    break;
                }
                // A SID stored under two numbers makes this Add throw ArgumentException, which is
                // not caught here.
                tags.Add(sid, true);
                var tfcgsi = new TwoFactorComputersGroupSelectorItem();
                try
                {
                    var resolver = new IdentityResolver(new SecurityIdentifier(sid));
                    tfcgsi.Name = resolver.Name;
                    tfcgsi.Group = resolver;
                }
                catch (COMException ne)
                {
                    if (ne.ErrorCode == unchecked((int)0x80072030) ||
                         ne.ErrorCode == unchecked((int)0x80070534))
                    {
                        MessageBox.Show("The group with SID " + sid + " can no longer be found in the domain, but you have a setting in Forced Two-Factor Computers tied to it. Please fix your configuration!");
                        // The item keeps the SID as its Name with a null Group. Forced2FCGo_Click
                        // writes that Name back as the SID, so the entry survives a save.
                        tfcgsi.Name = sid;
                    }
                    else
                    {
                        // The flag is cleared before rethrowing so later selection and check-box
                        // events are not suppressed.
                        _2fcUpdating = false;
                        throw;
                    }
                }
                var itemSddl = dm.GetPartitionSetting(string.Format("{0}_{1}", "AllowOneFactorLogon", i), false);
                if (itemSddl == "")
                {
                    itemSddl = "D:AI(A;;FR;;;WD)";
                }
                Utils.PopulateIListsFromSDDL(itemSddl, tfcgsi.SymbolicsAllow, tfcgsi.Symbolics);
                var itemRanges = dm.GetPartitionSetting(string.Format("{0}_{1}", "Force2FCIPRanges", i), false);
                tfcgsi.Ranges = Melvator.Util.IPAddressRange.Deserialize(itemRanges);
                tfcgsi.Force2FAForUnknownHosts = dm.GetPartitionSetting(string.Format("{0}_{1}", "Force2FAForUnknownHosts", i), false) == "true";
                log.DebugFormat("Adding {0}", HttpUtility.HtmlEncode(tfcgsi.ToString()));
                TwoFactorComputersGroupSelector.Items.Add(tfcgsi);
            }
            // Each one-factor tag group that has no stored settings gets an item with the default
            // SDDL, no stored ranges, and unknown hosts not forced.
            foreach (var key in _1ftags.Keys)
            {
                if (!tags.ContainsKey(key))
                {
                    tags.Add(key, true);
                    try
                    {
                        var tfcgsi = new TwoFactorComputersGroupSelectorItem();
                        var resolver = new IdentityResolver(new SecurityIdentifier(key));
                        tfcgsi.Name = resolver.Name;
                        tfcgsi.Group = resolver;
                        Utils.PopulateIListsFromSDDL(
                            "D:AI(A;;FR;;;WD)",
                            tfcgsi.SymbolicsAllow, tfcgsi.Symbolics);
                        tfcgsi.Force2FAForUnknownHosts = false;
                        TwoFactorComputersGroupSelector.Items.Add(tfcgsi);
                        log.DebugFormat("Adding {0}", HttpUtility.HtmlEncode(tfcgsi.ToString()));
                    }
                    catch (COMException ne)
                    {
                        // Unlike the numbered loop, a missing group here is skipped silently and
                        // gets no item.
                        if (ne.ErrorCode != unchecked((int)0x80072030) &&
                             ne.ErrorCode != unchecked((int)0x80070534))
                        {
                            _2fcUpdating = false;
                            throw;
                        }
                    }
                }
            }
            // Index 0 is selected first, so the "all" item stays selected when the remembered name
            // no longer exists.
            TwoFactorComputersGroupSelector.SelectedIndex = 0;
            foreach (TwoFactorComputersGroupSelectorItem item in TwoFactorComputersGroupSelector.Items)
            {
                if (item.Name == currentSelection)
                {
                    TwoFactorComputersGroupSelector.SelectedItem = item;
                    break;
                }
            }
            TwoFactorComputersGroupSelector.EndUpdate();
            Forced2FCGo.Enabled = wasEnabled;
            PopulateTwoFactorComputersHelper();
            _2fcUpdating = false;
        }

        /// <summary>
        /// Fills the entry list with the selected item's identities, then its IP ranges, and sets
        /// the unknown-hosts check box. Setting that check box can raise its CheckedChanged
        /// handler, which enables Forced2FCGo when _2fcUpdating is false, as on a plain selection
        /// change. Restoring wasEnabled keeps a selection change from looking like an unsaved edit.
        /// </summary>
        private void PopulateTwoFactorComputersHelper()
        {
            var wasEnabled = Forced2FCGo.Enabled;
            var sel = TwoFactorComputersGroupSelector.SelectedItem as TwoFactorComputersGroupSelectorItem;
            log.DebugFormat("Selecting {0}", HttpUtility.HtmlEncode(sel.ToString()));
            denyAllowOneFactorLogon.BeginUpdate();
            denyAllowOneFactorLogon.DisplayMember = "Name";
            denyAllowOneFactorLogon.Items.Clear();
            if (sel.Symbolics != null)
            {
                denyAllowOneFactorLogon.Items.AddRange(sel.Symbolics.Cast<IdentityResolver>().ToArray());
            }
            if (sel.Ranges != null)
            {
                denyAllowOneFactorLogon.Items.AddRange(sel.Ranges.Cast<IPAddressRange>().ToArray());
            }
            denyAllowOneFactorLogon.EndUpdate();
            Force2FAForUnknownHosts.Checked = sel.Force2FAForUnknownHosts;
            Forced2FCGo.Enabled = wasEnabled;
        }

        private void TwoFactorComputersGroupSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilding the selector changes its selection; tab2FC_Enter calls the helper itself
            // once at the end.
            if (!_2fcUpdating)
            {
                PopulateTwoFactorComputersHelper();
            }
        }

        /// <summary>
        /// Adds picked groups or computers to the selected item's Symbolics list in memory, then
        /// redraws the entry list and marks the form as changed. The flag is raised around the
        /// redraw so the check-box handler does not run during it.
        /// </summary>
        private void addDenyAllowOneFactorLogon_Click(object sender, EventArgs e)
        {
            if (!_2fcUpdating)
            {
                var sel = TwoFactorComputersGroupSelector.SelectedItem as TwoFactorComputersGroupSelectorItem;
                var u = new Utils();
                u.Owner = this;
                u.DialogAddToIList(sel.Symbolics,
                     Tulpep.ActiveDirectoryObjectPicker.ObjectTypes.Groups |
                     Tulpep.ActiveDirectoryObjectPicker.ObjectTypes.Computers,
                     _locations);
                _2fcUpdating = true;
                PopulateTwoFactorComputersHelper();
                _2fcUpdating = false;
                Forced2FCGo.Enabled = true;
            }
        }

        /// <summary>
        /// Appends the range from the dialog to the selected item's in-memory Ranges; nothing is
        /// stored until the save button is clicked.
        /// </summary>
        private void add2FCNetRange_Click(object sender, EventArgs e)
        {
            var sel = TwoFactorComputersGroupSelector.SelectedItem as TwoFactorComputersGroupSelectorItem;
            var dialog = new EditIPSubnet();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                sel.Ranges.Add(dialog.range);
                _2fcUpdating = true;
                PopulateTwoFactorComputersHelper();
                _2fcUpdating = false;
                Forced2FCGo.Enabled = true;
            }
        }

        /// <summary>
        /// Each selected entry is removed from whichever collection matches its type, either an
        /// identity or an IP range.
        /// </summary>
        private void removeDenyAllowOneFactorLogon_Click(object sender, EventArgs e)
        {
            var sel = TwoFactorComputersGroupSelector.SelectedItem as TwoFactorComputersGroupSelectorItem;
            foreach (var o in denyAllowOneFactorLogon.SelectedItems)
            {
                var ir = o as IdentityResolver;
                var range = o as IPAddressRange;
                if (ir != null)
                {
                    sel.Symbolics.Remove(ir);
                }
                else if (range != null)
                {
                    sel.Ranges.Remove(range);
                }
            }
            _2fcUpdating = true;
            PopulateTwoFactorComputersHelper();
            _2fcUpdating = false;
            Forced2FCGo.Enabled = true;
        }

        /// <summary>
        /// Changes only the selected item in memory. The flag check keeps the programmatic updates
        /// in PopulateTwoFactorComputersHelper from counting as edits.
        /// </summary>
        private void Force2FAForUnknownHosts_CheckedChanged(object sender, EventArgs e)
        {
            if (!_2fcUpdating)
            {
                var sel = TwoFactorComputersGroupSelector.SelectedItem as TwoFactorComputersGroupSelectorItem;
                sel.Force2FAForUnknownHosts = Force2FAForUnknownHosts.Checked;
                Forced2FCGo.Enabled = true;
            }
        }

        private void TreatLdapClientAsSource_CheckedChanged(object sender, EventArgs e)
        {
            Forced2FCGo.Enabled = true;
        }

        /// <summary>
        /// Writes each non-empty numbered item under consecutive numbers starting at 1, in list
        /// order, so gaps left by empty items close up. Leftover numbered settings past the last
        /// written number are then removed. On any exception the save button is re-enabled before
        /// rethrowing, so the user can retry.
        /// </summary>
        private void Forced2FCGo_Click(object sender, EventArgs e)
        {
            using (new PauseExternalSettingsWatcher(this))
            {

                Forced2FCGo.Enabled = false;
                try
                {
                    uint i = 1;
                    foreach (TwoFactorComputersGroupSelectorItem item in TwoFactorComputersGroupSelector.Items)
                    {
                        // The "all" item, always the first, writes the unsuffixed setting names.
                        // Every other item writes names ending in "_<num>"; a group no longer
                        // found in the domain has no Group and keeps its SID as its Name.
                        var isAll = item == TwoFactorComputersGroupSelector.Items[0];
                        var sep = isAll ? "" : "_";
                        var num = isAll ? "" : i.ToString();
                        // IsEmpty is passed isAll because the "all" item is judged differently
                        // from the numbered items.
                        if (!item.IsEmpty(isAll))
                        {
                            dm.SetPartitionSetting(String.Format("{0}{1}{2}",
                                "AllowOneFactorLogon", sep, num),
                                Utils.BuildSDDLFromICollections(item.SymbolicsAllow, item.Symbolics),
                                false);
                            var ranges = Utils.BuildListFromICollection<IPAddressRange>(item.Ranges);
                            dm.SetPartitionSetting(String.Format("{0}{1}{2}",
                                "Force2FCIPRanges", sep, num),
                                IPAddressRange.Serialize(ranges),
                                false);
                            dm.SetPartitionSetting(String.Format("{0}{1}{2}",
                                "Force2FAForUnknownHosts", sep, num),
                                (item.Force2FAForUnknownHosts ? "true" : "false"),
                                false);
                            if (!isAll)
                            {
                                dm.SetPartitionSetting(String.Format("{0}{1}",
                                    "TwoFactorComputersSID_", num),
                                    item.Group == null ? item.Name : item.Group.Sid.ToString(),
                                    false);
                                // Only items that were written use up a number. For example, with
                                // the items all, A (empty) and B, B is stored as _1.
                                i++;
                            }
                        }
                        else
                        {
                            // An empty "all" item removes its unsuffixed settings. An empty
                            // numbered item writes nothing, and the cleanup loop below removes its
                            // old number.
                            if (isAll)
                            {
                                dm.RemovePartitionSetting(String.Format("{0}{1}{2}",
                                    "AllowOneFactorLogon", sep, num), false);
                                dm.RemovePartitionSetting(String.Format("{0}{1}{2}",
                                    "Force2FCIPRanges", sep, num), false);
                                dm.RemovePartitionSetting(String.Format("{0}{1}{2}",
                                    "Force2FAForUnknownHosts", sep, num), false);
                                dm.RemovePartitionSetting(String.Format("{0}{1}",
                                    "TwoFactorComputersSID_", num), false);
                            }
                        }
                    }
                    // For example, with three numbered entries stored before and one written now,
                    // i is 2. The loop removes _2 and _3, then stops at _4 because it has no SID.
                    for (uint j = i; j < 1000; j++)
                    {
                        var sid = dm.GetPartitionSetting("TwoFactorComputersSID_" + j.ToString(), false);
                        var sep = "_";
                        var num = j.ToString();
                        if (sid != null && sid.Length > 0)
                        {
                            log.DebugFormat("Removing 2FC settings for {0}", HttpUtility.UrlEncode(sid));
                            dm.RemovePartitionSetting(String.Format("{0}{1}{2}",
                                    "AllowOneFactorLogon", sep, num),
                                    false);
                            dm.RemovePartitionSetting(String.Format("{0}{1}{2}",
                                "Force2FCIPRanges", sep, num), false);
                            dm.RemovePartitionSetting(String.Format("{0}{1}{2}",
                                 "Force2FAForUnknownHosts", sep, num), false);
                            dm.RemovePartitionSetting(String.Format("{0}{1}",
                                 "TwoFactorComputersSID_", num), false);
                        } else
                        {
                            log.DebugFormat("No more old 2FC settings to remove");
                            break;
                        }
                    }
                    // Stored after the group settings, followed by a reload and a repopulate so
                    // the tab shows the stored result.
                    dm.SetPartitionSetting("TreatLDAPClientAsSource", (TreatLdapClientAsSource.Checked ? "true" : "false"), false);
                    Forced2FCGo.Enabled = false;
                    ReloadSettings();
                    PopulateForced2FC();
                }
                catch (Exception)
                {
                    Forced2FCGo.Enabled = true;
                    throw;
                }
            }
        }

        /// <summary>
        /// Rebuilding the logon restrictions is done by the tab's Enter handler, called directly
        /// with null arguments.
        /// </summary>
        private void PopulateLogonRestrictions()
        {
            tabLogonRestrictions_Enter(null, null);
        }
    }
}
