using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Melvator.AuthLite.CSALnetClient;
using Melvator.Configuration;
using Melvator.Util;
using Tulpep.ActiveDirectoryObjectPicker;

namespace AuthLiteConfiguration
{
    public partial class Form1 : Form
    {
        private const string LOCAL_MACHINE_PROTECTED_MARKER = ProtectedConfiguration.LOCAL_MACHINE_PROTECTED_MARKER;

        private DataStoreManager dm;
        private CsalClient _client;
        private string _nbDomain;
        private bool _hasDomain;
        private Locations _locations;

        /// <summary>Name to distinguished name, filled by GetDN.</summary>
        private Dictionary<string, string> dns = new Dictionary<string, string>();
        /// <summary>The 1-factor tag groups of the group pairs, by SID string.</summary>
        private Dictionary<string, IdentityResolver> _1ftags = new Dictionary<string, IdentityResolver>();

        private bool _2fcUpdating;
        private bool _2fpUpdating;
        private bool _lrUpdating;
        private bool _p2fcUpdating;

        private string _allowAesCachingSDDL;
        private string _allowOptOutSDDL;
        private string _allowProvisionersSDDL;
        private string _canUseLdapOtpsSDDL;
        private string _canUseStickyOtpsSDDL;

        private IdentityResolver _bootstrapGroup;
        private IdentityResolver _programAndImportGroupIR;
        private IdentityResolver _settingsManagerGroupIR;
        private IdentityResolver _recoveryOtpsGroupIR;
        private IdentityResolver _removedProgramAndImportGroupIR;
        private IdentityResolver _removedsettingsManagerGroupIR;

        /// <summary>Placeholder texts of the OATH page: left as they are, the program makes the value.</summary>
        private string oathAutoSeed = "(generate a random seed)";
        private string oathAutoDesc = "(automatic description)";

        /// <summary>The advanced Event Log values, held here between the dialog and Apply.</summary>
        private string traceOverride;
        private string eventLogSquelch;
        private string logPublicKey;
        private string debugFileRollLines;
        private string debugFileRollSeconds;
        private bool enableCrashDump;
        private bool logLogonProcess;

        private CancellationTokenSource _watcherStop;
        private object _enteredPage;

        public Form1(string[] args)
        {
            InitializeComponent();

            dm = new DataStoreManager(log);
            _client = new CsalClient();
            _nbDomain = RegistryUtilities.GetRegistrySetting("RemoteDomainNetbiosName", "");
            if (_nbDomain == "")
            {
                // The NetBIOS name of the domain above the partition: DC=AuthLite,DC=example,... gives EXAMPLE.
                var partition = RegistryUtilities.GetRegistrySetting("DomainControllerPartition", "").Split(',');
                _nbDomain = partition.Length > 1 ? partition[1].Substring(partition[1].IndexOf('=') + 1).ToUpperInvariant() : "";
            }
            _hasDomain = _nbDomain != "";
            _locations = Locations.JoinedDomain;

            BuildPageTree();
            PopulateAll();

            // Handlers the designer does not wire: without them these pages could not be applied again.
            radiusPort.TextChanged += RadiusChanged;
            radiusSecret.TextChanged += RadiusChanged;
            foreach (var c in new ButtonBase[] { radiusOn, RadiusAuthPap, RadiusAuthOneFactor, RadiusAuthTwoFactor, PermitLaxDomainHandling })
            {
                WireChecked(c, RadiusChanged);
            }
            foreach (var c in new ButtonBase[] { npsOn, npsPapModeOneFactor, npsPapModeTwoFactor, npsPapModeTwoFactorChallenge, npsPapModeOtpAndPin, npsEmptyDomainPermitted })
            {
                WireChecked(c, NPSChanged);
            }
            foreach (var c in new Control[] { RemoteDomainNetbiosName, DomainControllerPartition, DomainControllerName, DomainControllerUsername, DomainControllerPassword })
            {
                c.TextChanged += RemoteDataStoreChanged;
            }
            TreatLdapClientAsSource.CheckedChanged += TreatLdapClientAsSource_CheckedChanged;

            // A page reloads when the focus first enters it after it was chosen. Mono raises Enter
            // again while the focus moves inside the page, which would drop unsaved edits.
            var pageEnter = new Dictionary<TabPage, EventHandler> {
                { tabLicense, tabLicense_Enter }, { tabSplitUsers, tabSplitUsers_Enter }, { tabOathProvision, tabOathProvision_Enter },
                { TwoFactorServices, TwoFactorServices_Enter }, { tabNetworkServers, tab2FC_Enter },
                { tabLogonRestrictions, tabLogonRestrictions_Enter }, { tabPretend2FC, tabPretend2FC_Enter } };
            foreach (var entry in pageEnter)
            {
                var handler = entry.Value;
                entry.Key.Enter -= handler;
                entry.Key.Enter += (s, e) =>
                {
                    if (s != _enteredPage)
                    {
                        _enteredPage = s;
                        handler(s, e);
                    }
                };
            }

            StartExternalSettingsWatcher();
            Disposed += (s, e) => StopExternalSettingsWatcher();
        }

        private static void WireChecked(ButtonBase c, EventHandler handler)
        {
            if (c is RadioButton)
                ((RadioButton)c).CheckedChanged += handler;
            else
                ((CheckBox)c).CheckedChanged += handler;
        }

        /// <summary>
        /// The page tree: one node per category named in the pages' Tag, one child per page. Each
        /// page's Tag becomes its node, and the tab headers are hidden: the tree chooses the page.
        /// </summary>
        private void BuildPageTree()
        {
            TheTreeView.BeginUpdate();
            TheTreeView.Nodes.Clear();
            foreach (TabPage page in TheTabControl.TabPages)
            {
                var category = page.Tag as string ?? "";
                var parent = TheTreeView.Nodes[category] ?? TheTreeView.Nodes.Add(category, category);
                var node = parent.Nodes.Add(page.Name, page.Text);
                node.Tag = page;
                page.Tag = node;
            }
            TheTreeView.ExpandAll();
            TheTreeView.EndUpdate();
            TheTreeView.AfterSelect += (s, e) =>
            {
                var page = e.Node.Tag as TabPage;
                if (page == null && e.Node.Nodes.Count > 0)
                {
                    TheTreeView.SelectedNode = e.Node.Nodes[0];
                    return;
                }
                if (page != null)
                {
                    _enteredPage = null;
                    TheTabControl.SelectedTab = page;
                    SelectedPageName.Text = page.Text;
                }
            };

            // The header rows of 25 pages would fill the tab control: make them one pixel high.
            TheTabControl.Multiline = false;
            TheTabControl.Appearance = TabAppearance.FlatButtons;
            TheTabControl.SizeMode = TabSizeMode.Fixed;
            TheTabControl.ItemSize = new System.Drawing.Size(0, 1);
            TheTreeView.SelectedNode = (TheTabControl.TabPages[0].Tag as TreeNode);
        }

        /// <summary>
        /// Loads every page from the settings. A page that fails to load shows its error and the
        /// others still load, so the window opens and the Remote Data Store page can correct a wrong DC.
        /// </summary>
        private void PopulateAll()
        {
            // In this order: the group pairs fill _1ftags, which the process and computer pages list.
            foreach (Action populate in new Action[] { PopulateLicense, PopulateRadius, PopulateNPS, PopulateOfflineUsers,
                PopulateRemoteDataStore, PopulateReplayBehavior, PopulateReplayWindow, PopulateAllowedProvisioners,
                PopulateAuthLiteGroupPairs, PopulateTwoFactorProcesses, PopulateForceIntegrated, PopulateForced2FC,
                PopulateLogonRestrictions, PopulatePretend2FC, PopulateLdap, PopulateNameResolution, PopulateSticky2FA,
                PopulateBootstrap, PopulateOathProvision, PopulateTokenSettings, PopulateEventLog, PopulateLogonUI })
            {
                try
                {
                    populate();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Makes the service pick up the changed settings: its settings cache reloads when the
        /// partition's RevisionNumber differs from the one it loaded.
        /// </summary>
        public void ReloadSettings()
        {
            uint revision;
            uint.TryParse(dm.GetPartitionSetting("RevisionNumber", "0", false), out revision);
            dm.SetPartitionSetting("RevisionNumber", unchecked(revision + 1).ToString(), false);
        }

        /// <summary>
        /// Reloads every page when another program changes the partition settings.
        /// </summary>
        private void StartExternalSettingsWatcher()
        {
            StopExternalSettingsWatcher();
            var stop = new CancellationTokenSource();
            _watcherStop = stop;
            dm.WaitForRevisionChange(stop.Token).ContinueWith(t =>
            {
                if (t.Status != System.Threading.Tasks.TaskStatus.RanToCompletion || !t.Result || stop.IsCancellationRequested || IsDisposed || !IsHandleCreated)
                    return;
                BeginInvoke((MethodInvoker)delegate
                {
                    if (stop.IsCancellationRequested)
                        return;
                    log.Debug("Settings changed outside this program; reloading the pages");
                    PopulateAll();
                    StartExternalSettingsWatcher();
                });
            });
        }

        private void StopExternalSettingsWatcher()
        {
            if (_watcherStop != null)
            {
                _watcherStop.Cancel();
                _watcherStop = null;
            }
        }

        /// <summary>
        /// The directory entry of a distinguished name on the domain controller of the local
        /// Settings, as serverless binding finds it on Windows.
        /// </summary>
        private static DirectoryEntry DirectoryEntryFor(string dn)
        {
            return new DirectoryEntry(string.Format("LDAP://{0}/{1}", RegistryUtilities.GetRegistrySetting("DomainControllerName", ""), dn),
                RegistryUtilities.GetRegistrySetting("DomainControllerUsername", ""),
                ProtectedConfiguration.Unprotect(RegistryUtilities.GetRegistrySetting("DomainControllerPassword", "")));
        }

        /// <summary>
        /// True when the user exists in the domain; otherwise says so.
        /// </summary>
        private bool DUIsValid(string domain, string user)
        {
            if (domain.Trim() == "" || user.Trim() == "")
            {
                MessageBox.Show("Please enter a domain and a user name");
                return false;
            }
            try
            {
                var ir = new IdentityResolver(new NTAccount(domain.Trim(), user.Trim()));
                if (ir.AccountType == AccountType.User)
                    return true;
                MessageBox.Show(string.Format("{0} is not a user", ir.Name));
            }
            catch (COMException)
            {
                MessageBox.Show(string.Format("Could not find the user {0}\\{1}", domain, user));
            }
            return false;
        }

        /// <summary>
        /// Shows the group whose SID a setting holds.
        /// </summary>
        private void LoadGroupControl(string settingName, ref IdentityResolver ir, ref TextBox box, string description)
        {
            ir = null;
            box.Text = "";
            var sid = dm.GetPartitionSetting(settingName, false);
            if (sid == "")
                return;
            try
            {
                ir = new IdentityResolver(new SecurityIdentifier(sid));
                box.Text = ir.Name;
            }
            catch (COMException x)
            {
                if (x.ErrorCode != unchecked((int)0x80072030) && x.ErrorCode != unchecked((int)0x80070534))
                    throw;
                MessageBox.Show(string.Format("The {0} (SID {1}) can no longer be found in the domain. Please choose it again.", description, sid));
                box.Text = sid;
            }
        }

        /// <summary>
        /// Stores the group's SID, or removes the setting when no group is chosen.
        /// </summary>
        private void SaveGroupControl(string settingName, ref IdentityResolver ir)
        {
            if (ir != null)
                dm.SetPartitionSetting(settingName, ir.Sid.Value, false);
            else
                dm.RemovePartitionSetting(settingName, false);
        }

        /// <summary>
        /// Lets the user pick a group; true when one was chosen.
        /// </summary>
        private bool ChooseGroupControl(ref IdentityResolver ir, TextBox box)
        {
            var u = new Utils() { Owner = this };
            var chosen = u.ChooseItem(ObjectTypes.Groups, _locations);
            if (chosen == null)
                return false;
            ir = chosen;
            box.Text = chosen.Name;
            return true;
        }

        private void ClearGroupControl(ref IdentityResolver ir, ref TextBox box)
        {
            ir = null;
            box.Text = "";
        }
    }
}
