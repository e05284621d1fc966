/*
 * Builds the configuration window: a tree view beside a multiline tab control whose pages carry
 * category names in Tag, with handlers wired per control; oathAutoSeed must be set before this
 * runs.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Windows.Forms;
using System.Diagnostics;
using System.DirectoryServices;

using Microsoft.Win32;

using ThoughtWorks.QRCode.Codec;

using log4net;
using log4net.Config;

using Melvator.AuthLite.Common;

using Melvator.AuthLite.ActiveDirectoryDataStore;
using System.Linq;

namespace AuthLiteConfiguration
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Layout is suspended on each container first and resumed only after every child is
        /// placed, so positions are applied in one pass.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.TheTabControl = new System.Windows.Forms.TabControl();
            this.tabLicense = new System.Windows.Forms.TabPage();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.licenseShow = new System.Windows.Forms.Button();
            this.licenseGo = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.licenseKey = new System.Windows.Forms.TextBox();
            this.licenseID = new System.Windows.Forms.TextBox();
            this.licenseEnterLabel = new System.Windows.Forms.Label();
            this.licenseUsageGroups = new System.Windows.Forms.TextBox();
            this.licenseUsageTokens = new System.Windows.Forms.TextBox();
            this.licenseInfo = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label102 = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabSplitUsers = new System.Windows.Forms.TabPage();
            this.SplitGo = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.yubikeySelectUser = new System.Windows.Forms.Button();
            this.label94 = new System.Windows.Forms.Label();
            this.setUpCR = new System.Windows.Forms.CheckBox();
            this.bootstrap = new System.Windows.Forms.CheckBox();
            this.userName = new System.Windows.Forms.TextBox();
            this.domainName = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.tabOathProvision = new System.Windows.Forms.TabPage();
            this.label69 = new System.Windows.Forms.Label();
            this.label68 = new System.Windows.Forms.Label();
            this.label67 = new System.Windows.Forms.Label();
            this.oathSecretHex = new System.Windows.Forms.TextBox();
            this.oathKeySecret = new System.Windows.Forms.TextBox();
            this.picEncoded = new System.Windows.Forms.PictureBox();
            this.oathProvisionGo = new System.Windows.Forms.Button();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.oathSelectUser = new System.Windows.Forms.Button();
            this.oathProvisionForOffline = new System.Windows.Forms.RadioButton();
            this.oathProvisionForOnline = new System.Windows.Forms.RadioButton();
            this.oathProvisionBootstrap = new System.Windows.Forms.CheckBox();
            this.oathProvisionInterval = new System.Windows.Forms.TextBox();
            this.oathProvisionSeed = new System.Windows.Forms.TextBox();
            this.oathProvisionKeyID = new System.Windows.Forms.TextBox();
            this.oathProvisionUsername = new System.Windows.Forms.TextBox();
            this.oathProvisionDomain = new System.Windows.Forms.TextBox();
            this.label88 = new System.Windows.Forms.Label();
            this.label89 = new System.Windows.Forms.Label();
            this.label71 = new System.Windows.Forms.Label();
            this.label70 = new System.Windows.Forms.Label();
            this.label66 = new System.Windows.Forms.Label();
            this.label53 = new System.Windows.Forms.Label();
            this.label54 = new System.Windows.Forms.Label();
            this.label56 = new System.Windows.Forms.Label();
            this.TwoFactorServices = new System.Windows.Forms.TabPage();
            this.twoFPMachineName = new System.Windows.Forms.TextBox();
            this.TwoFactorProcessGroupSelector = new System.Windows.Forms.ComboBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.label51 = new System.Windows.Forms.Label();
            this.TwoFactorProcessList = new System.Windows.Forms.ListBox();
            this.TwoFactorProcessSystem = new System.Windows.Forms.CheckBox();
            this.label93 = new System.Windows.Forms.Label();
            this.TwoFactorProcessRDP = new System.Windows.Forms.CheckBox();
            this.TwoFactorProcessAdd = new System.Windows.Forms.Button();
            this.TwoFactorProcessRemove = new System.Windows.Forms.Button();
            this.ViewActiveLogonProcesses = new System.Windows.Forms.Button();
            this.TwoFactorServicesGo = new System.Windows.Forms.Button();
            this.label45 = new System.Windows.Forms.Label();
            this.label41 = new System.Windows.Forms.Label();
            this.tabNPS = new System.Windows.Forms.TabPage();
            this.npsMachineName = new System.Windows.Forms.TextBox();
            this.label44 = new System.Windows.Forms.Label();
            this.npsGo = new System.Windows.Forms.Button();
            this.npsOn = new System.Windows.Forms.CheckBox();
            this.npsGroup = new System.Windows.Forms.GroupBox();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.npsPapModeTwoFactorChallenge = new System.Windows.Forms.RadioButton();
            this.npsPapModeOtpAndPin = new System.Windows.Forms.RadioButton();
            this.npsPapModeTwoFactor = new System.Windows.Forms.RadioButton();
            this.npsPapModeOneFactor = new System.Windows.Forms.RadioButton();
            this.npsEmptyDomainPermitted = new System.Windows.Forms.CheckBox();
            this.label43 = new System.Windows.Forms.Label();
            this.tabRemoteDataStore = new System.Windows.Forms.TabPage();
            this.label38 = new System.Windows.Forms.Label();
            this.RemoteDataStoreGo = new System.Windows.Forms.Button();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.ShowRDSSecret = new System.Windows.Forms.Button();
            this.DomainControllerPassword = new System.Windows.Forms.TextBox();
            this.DomainControllerUsername = new System.Windows.Forms.TextBox();
            this.label37 = new System.Windows.Forms.Label();
            this.RemoteDomainNetbiosName = new System.Windows.Forms.TextBox();
            this.DomainControllerName = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.DomainControllerPartition = new System.Windows.Forms.TextBox();
            this.label35 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.tabNetworkUsers = new System.Windows.Forms.TabPage();
            this.Nest2FTagGroups = new System.Windows.Forms.CheckBox();
            this.RemoveGroupPairs = new System.Windows.Forms.Button();
            this.AddGroupPair = new System.Windows.Forms.Button();
            this.label26 = new System.Windows.Forms.Label();
            this.AuthLiteGroupPairs = new System.Windows.Forms.ListBox();
            this.GroupPairsGo = new System.Windows.Forms.Button();
            this.removeAuthLiteUsers = new System.Windows.Forms.Button();
            this.addAuthLiteUsers = new System.Windows.Forms.Button();
            this.removeNonAuthLiteUsers = new System.Windows.Forms.Button();
            this.addNonAuthLiteUsers = new System.Windows.Forms.Button();
            this.AuthLiteUsers = new System.Windows.Forms.ListBox();
            this.NonAuthLiteUsers = new System.Windows.Forms.ListBox();
            this.label28 = new System.Windows.Forms.Label();
            this.tabBootstrap = new System.Windows.Forms.TabPage();
            this.bootstrapClearGroup = new System.Windows.Forms.Button();
            this.label42 = new System.Windows.Forms.Label();
            this.bootstrapGo = new System.Windows.Forms.Button();
            this.bootstrapChooseGroup = new System.Windows.Forms.Button();
            this.bootstrapGroup = new System.Windows.Forms.TextBox();
            this.label55 = new System.Windows.Forms.Label();
            this.label52 = new System.Windows.Forms.Label();
            this.tabProvisioners = new System.Windows.Forms.TabPage();
            this.settingsManagerGroupSelect = new System.Windows.Forms.Button();
            this.recoveryOtpGroupSelect = new System.Windows.Forms.Button();
            this.settingsManagerGroupClear = new System.Windows.Forms.Button();
            this.recoveryOtpsGroupClear = new System.Windows.Forms.Button();
            this.programAndImportGroupClear = new System.Windows.Forms.Button();
            this.programAndImportGroupSelect = new System.Windows.Forms.Button();
            this.settingsManagerGroup = new System.Windows.Forms.TextBox();
            this.recoveryOtpsGroup = new System.Windows.Forms.TextBox();
            this.programAndImportGroup = new System.Windows.Forms.TextBox();
            this.label48 = new System.Windows.Forms.Label();
            this.ProvisionersGo = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label90 = new System.Windows.Forms.Label();
            this.label92 = new System.Windows.Forms.Label();
            this.label91 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.tabLogonUI = new System.Windows.Forms.TabPage();
            this.treatCKTLogonAs2FA = new System.Windows.Forms.CheckBox();
            this.treatCertificateLogonAs2FA = new System.Windows.Forms.CheckBox();
            this.logonSettingsCredprovForceDefault = new System.Windows.Forms.CheckBox();
            this.logonSettingsUPNSupport = new System.Windows.Forms.CheckBox();
            this.logonUIGo = new System.Windows.Forms.Button();
            this.groupBox14 = new System.Windows.Forms.GroupBox();
            this.logonUIOTPCleartext = new System.Windows.Forms.CheckBox();
            this.logonUISecondChance = new System.Windows.Forms.CheckBox();
            this.logonUIAlwaysShow = new System.Windows.Forms.RadioButton();
            this.label95 = new System.Windows.Forms.Label();
            this.logonUISmart = new System.Windows.Forms.RadioButton();
            this.logonUIDefault = new System.Windows.Forms.RadioButton();
            this.label96 = new System.Windows.Forms.Label();
            this.tabNetworkServers = new System.Windows.Forms.TabPage();
            this.TwoFactorComputersGroupSelector = new System.Windows.Forms.ComboBox();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.label31 = new System.Windows.Forms.Label();
            this.denyAllowOneFactorLogon = new System.Windows.Forms.ListBox();
            this.addDenyAllowOneFactorLogon = new System.Windows.Forms.Button();
            this.add2FCNetRange = new System.Windows.Forms.Button();
            this.removeDenyAllowOneFactorLogon = new System.Windows.Forms.Button();
            this.Force2FAForUnknownHosts = new System.Windows.Forms.CheckBox();
            this.label29 = new System.Windows.Forms.Label();
            this.TreatLdapClientAsSource = new System.Windows.Forms.CheckBox();
            this.Forced2FCGo = new System.Windows.Forms.Button();
            this.label30 = new System.Windows.Forms.Label();
            this.tabLogonRestrictions = new System.Windows.Forms.TabPage();
            this.LogonRestrictionsAddItemGroup = new System.Windows.Forms.Button();
            this.LogonRestrictionsGroupSelector = new System.Windows.Forms.ComboBox();
            this.LogonRestrictionsControlGroup = new System.Windows.Forms.GroupBox();
            this.LogonRestrictionsRestrict = new System.Windows.Forms.RadioButton();
            this.LogonRestrictionsAllowAll = new System.Windows.Forms.RadioButton();
            this.LogonRestrictionsAllowList = new System.Windows.Forms.ListBox();
            this.LogonRestrictionsAddSymbolic = new System.Windows.Forms.Button();
            this.LogonRestrictionsAddIPRange = new System.Windows.Forms.Button();
            this.LogonRestrictionsRemove = new System.Windows.Forms.Button();
            this.label100 = new System.Windows.Forms.Label();
            this.LogonRestrictionsGo = new System.Windows.Forms.Button();
            this.label101 = new System.Windows.Forms.Label();
            this.tabReplayBehavior = new System.Windows.Forms.TabPage();
            this.label81 = new System.Windows.Forms.Label();
            this.npsPapCanReplay = new System.Windows.Forms.CheckBox();
            this.inferReplayWindow = new System.Windows.Forms.CheckBox();
            this.replayBehaviorGo = new System.Windows.Forms.Button();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.treatBadReplayAs1FA = new System.Windows.Forms.RadioButton();
            this.treatBadReplayAsFail = new System.Windows.Forms.RadioButton();
            this.label27 = new System.Windows.Forms.Label();
            this.tabReplayWindow = new System.Windows.Forms.TabPage();
            this.ReplayWindowRemove = new System.Windows.Forms.Button();
            this.ReplayWindowEdit = new System.Windows.Forms.Button();
            this.ReplayWindowAdd = new System.Windows.Forms.Button();
            this.label49 = new System.Windows.Forms.Label();
            this.ReplayWindowsList = new System.Windows.Forms.ListBox();
            this.ReplayWindowGo = new System.Windows.Forms.Button();
            this.label40 = new System.Windows.Forms.Label();
            this.tabLdapPermissions = new System.Windows.Forms.TabPage();
            this.ldapAddIPRange = new System.Windows.Forms.Button();
            this.ldapCacheSeconds = new System.Windows.Forms.TextBox();
            this.label65 = new System.Windows.Forms.Label();
            this.label58 = new System.Windows.Forms.Label();
            this.LdapGo = new System.Windows.Forms.Button();
            this.ldapRemove = new System.Windows.Forms.Button();
            this.ldapAdd = new System.Windows.Forms.Button();
            this.label59 = new System.Windows.Forms.Label();
            this.allowedLdap = new System.Windows.Forms.ListBox();
            this.tabSticky2FA = new System.Windows.Forms.TabPage();
            this.sticky2FAAddIPRange = new System.Windows.Forms.Button();
            this.label61 = new System.Windows.Forms.Label();
            this.Sticky2FAGo = new System.Windows.Forms.Button();
            this.sticky2FARemove = new System.Windows.Forms.Button();
            this.sticky2FAAdd = new System.Windows.Forms.Button();
            this.label62 = new System.Windows.Forms.Label();
            this.allowedStickyOtp = new System.Windows.Forms.ListBox();
            this.tabPretend2FC = new System.Windows.Forms.TabPage();
            this.PretendTwoFactorComputersGroupSelector = new System.Windows.Forms.ComboBox();
            this.groupBox15 = new System.Windows.Forms.GroupBox();
            this.label97 = new System.Windows.Forms.Label();
            this.allowPretend2FC = new System.Windows.Forms.ListBox();
            this.addPretend2FC = new System.Windows.Forms.Button();
            this.addPretend2FCNetRange = new System.Windows.Forms.Button();
            this.removePretend2FC = new System.Windows.Forms.Button();
            this.label98 = new System.Windows.Forms.Label();
            this.Pretend2FCGo = new System.Windows.Forms.Button();
            this.label99 = new System.Windows.Forms.Label();
            this.tabNameResolution = new System.Windows.Forms.TabPage();
            this.nameResolutionGo = new System.Windows.Forms.Button();
            this.useDnsForTracking = new System.Windows.Forms.CheckBox();
            this.label60 = new System.Windows.Forms.Label();
            this.tabTokenSettings = new System.Windows.Forms.TabPage();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.label87 = new System.Windows.Forms.Label();
            this.label83 = new System.Windows.Forms.Label();
            this.OktaAPIKey = new System.Windows.Forms.TextBox();
            this.OktaBaseUrl = new System.Windows.Forms.TextBox();
            this.tokenSettingsGo = new System.Windows.Forms.Button();
            this.oathTokenDigits = new System.Windows.Forms.TextBox();
            this.label64 = new System.Windows.Forms.Label();
            this.yubikeyPublicIDBytes = new System.Windows.Forms.TextBox();
            this.label63 = new System.Windows.Forms.Label();
            this.label57 = new System.Windows.Forms.Label();
            this.tabEventLog = new System.Windows.Forms.TabPage();
            this.AdvancedDebugLogSettings = new System.Windows.Forms.Button();
            this.UNCLogPath = new System.Windows.Forms.TextBox();
            this.label84 = new System.Windows.Forms.Label();
            this.label82 = new System.Windows.Forms.Label();
            this.eventLogGo = new System.Windows.Forms.Button();
            this.label76 = new System.Windows.Forms.Label();
            this.label75 = new System.Windows.Forms.Label();
            this.label74 = new System.Windows.Forms.Label();
            this.label80 = new System.Windows.Forms.Label();
            this.label79 = new System.Windows.Forms.Label();
            this.label78 = new System.Windows.Forms.Label();
            this.label86 = new System.Windows.Forms.Label();
            this.label77 = new System.Windows.Forms.Label();
            this.label85 = new System.Windows.Forms.Label();
            this.label73 = new System.Windows.Forms.Label();
            this.eventLevel = new System.Windows.Forms.TrackBar();
            this.label72 = new System.Windows.Forms.Label();
            this.tabPageAdminControl = new System.Windows.Forms.TabPage();
            this.label50 = new System.Windows.Forms.Label();
            this.tabExtraKeys = new System.Windows.Forms.TabPage();
            this.CloneGo = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.Password = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.AuthLiteKey = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tabRadius = new System.Windows.Forms.TabPage();
            this.label22 = new System.Windows.Forms.Label();
            this.radiusOn = new System.Windows.Forms.CheckBox();
            this.radiusGo = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.ShowRadiusSecret = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.PermitLaxDomainHandling = new System.Windows.Forms.CheckBox();
            this.RadiusAuthPap = new System.Windows.Forms.RadioButton();
            this.RadiusAuthOneFactor = new System.Windows.Forms.RadioButton();
            this.RadiusAuthTwoFactor = new System.Windows.Forms.RadioButton();
            this.radiusSecret = new System.Windows.Forms.TextBox();
            this.radiusPort = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.tabForceIntegrated = new System.Windows.Forms.TabPage();
            this.adminForceGo = new System.Windows.Forms.Button();
            this.adminForceRemove = new System.Windows.Forms.Button();
            this.adminForceAdd = new System.Windows.Forms.Button();
            this.adminOptOutRemove = new System.Windows.Forms.Button();
            this.adminOptOutAdd = new System.Windows.Forms.Button();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.adminForceGroupsUsers = new System.Windows.Forms.ListBox();
            this.adminOptOutGroupsUsers = new System.Windows.Forms.ListBox();
            this.label17 = new System.Windows.Forms.Label();
            this.tabOfflineUsers = new System.Windows.Forms.TabPage();
            this.aesCachingGo = new System.Windows.Forms.Button();
            this.aesCachingDenyRemove = new System.Windows.Forms.Button();
            this.aesCachingDenyAdd = new System.Windows.Forms.Button();
            this.aesCachingAllowRemove = new System.Windows.Forms.Button();
            this.aesCachingAllowAdd = new System.Windows.Forms.Button();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.aesCachingDeny = new System.Windows.Forms.ListBox();
            this.aesCachingAllow = new System.Windows.Forms.ListBox();
            this.label25 = new System.Windows.Forms.Label();
            this.TheTreeView = new System.Windows.Forms.TreeView();
            this.SelectedPageName = new System.Windows.Forms.Label();
            this.TheTabControl.SuspendLayout();
            this.tabLicense.SuspendLayout();
            this.tabSplitUsers.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tabOathProvision.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picEncoded)).BeginInit();
            this.groupBox8.SuspendLayout();
            this.TwoFactorServices.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.tabNPS.SuspendLayout();
            this.npsGroup.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.tabRemoteDataStore.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.tabNetworkUsers.SuspendLayout();
            this.tabBootstrap.SuspendLayout();
            this.tabProvisioners.SuspendLayout();
            this.tabLogonUI.SuspendLayout();
            this.groupBox14.SuspendLayout();
            this.tabNetworkServers.SuspendLayout();
            this.groupBox13.SuspendLayout();
            this.tabLogonRestrictions.SuspendLayout();
            this.LogonRestrictionsControlGroup.SuspendLayout();
            this.tabReplayBehavior.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.tabReplayWindow.SuspendLayout();
            this.tabLdapPermissions.SuspendLayout();
            this.tabSticky2FA.SuspendLayout();
            this.tabPretend2FC.SuspendLayout();
            this.groupBox15.SuspendLayout();
            this.tabNameResolution.SuspendLayout();
            this.tabTokenSettings.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.tabEventLog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventLevel)).BeginInit();
            this.tabPageAdminControl.SuspendLayout();
            this.tabExtraKeys.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabRadius.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tabForceIntegrated.SuspendLayout();
            this.tabOfflineUsers.SuspendLayout();
            this.SuspendLayout();

            // TheTabControl
            this.TheTabControl.Controls.Add(this.tabLicense);
            this.TheTabControl.Controls.Add(this.tabSplitUsers);
            this.TheTabControl.Controls.Add(this.tabOathProvision);
            this.TheTabControl.Controls.Add(this.TwoFactorServices);
            this.TheTabControl.Controls.Add(this.tabNPS);
            this.TheTabControl.Controls.Add(this.tabRemoteDataStore);
            this.TheTabControl.Controls.Add(this.tabNetworkUsers);
            this.TheTabControl.Controls.Add(this.tabBootstrap);
            this.TheTabControl.Controls.Add(this.tabProvisioners);
            this.TheTabControl.Controls.Add(this.tabLogonUI);
            this.TheTabControl.Controls.Add(this.tabNetworkServers);
            this.TheTabControl.Controls.Add(this.tabLogonRestrictions);
            this.TheTabControl.Controls.Add(this.tabReplayBehavior);
            this.TheTabControl.Controls.Add(this.tabReplayWindow);
            this.TheTabControl.Controls.Add(this.tabLdapPermissions);
            this.TheTabControl.Controls.Add(this.tabSticky2FA);
            this.TheTabControl.Controls.Add(this.tabPretend2FC);
            this.TheTabControl.Controls.Add(this.tabNameResolution);
            this.TheTabControl.Controls.Add(this.tabTokenSettings);
            this.TheTabControl.Controls.Add(this.tabEventLog);
            this.TheTabControl.Controls.Add(this.tabPageAdminControl);
            this.TheTabControl.Controls.Add(this.tabExtraKeys);
            this.TheTabControl.Controls.Add(this.tabRadius);
            this.TheTabControl.Controls.Add(this.tabForceIntegrated);
            this.TheTabControl.Controls.Add(this.tabOfflineUsers);
            this.TheTabControl.Location = new System.Drawing.Point(224, 25);
            this.TheTabControl.Multiline = true;
            this.TheTabControl.Name = "TheTabControl";
            this.TheTabControl.Padding = new System.Drawing.Point(16, 3);
            this.TheTabControl.SelectedIndex = 0;
            this.TheTabControl.Size = new System.Drawing.Size(474, 625);
            this.TheTabControl.TabIndex = 0;
            this.TheTabControl.Tag = "";
            this.TheTabControl.SelectedIndexChanged += new System.EventHandler(this.TheTabControl_SelectedIndexChanged);

            //
            // tabLicense
            //
            this.tabLicense.Controls.Add(this.linkLabel2);
            this.tabLicense.Controls.Add(this.linkLabel1);
            this.tabLicense.Controls.Add(this.licenseShow);
            this.tabLicense.Controls.Add(this.licenseGo);
            this.tabLicense.Controls.Add(this.label4);
            this.tabLicense.Controls.Add(this.label3);
            this.tabLicense.Controls.Add(this.licenseKey);
            this.tabLicense.Controls.Add(this.licenseID);
            this.tabLicense.Controls.Add(this.licenseEnterLabel);
            this.tabLicense.Controls.Add(this.licenseUsageGroups);
            this.tabLicense.Controls.Add(this.licenseUsageTokens);
            this.tabLicense.Controls.Add(this.licenseInfo);
            this.tabLicense.Controls.Add(this.label5);
            this.tabLicense.Controls.Add(this.label102);
            this.tabLicense.Controls.Add(this.label46);
            this.tabLicense.Controls.Add(this.label1);
            this.tabLicense.Location = new System.Drawing.Point(4, 166);
            this.tabLicense.Name = "tabLicense";
            this.tabLicense.Padding = new System.Windows.Forms.Padding(3);
            this.tabLicense.Size = new System.Drawing.Size(466, 455);
            this.tabLicense.TabIndex = 0;
            this.tabLicense.Tag = "Management Tasks";
            this.tabLicense.Text = "License Information";
            this.tabLicense.UseVisualStyleBackColor = true;
            this.tabLicense.Enter += new System.EventHandler(this.tabLicense_Enter);
            //
            // linkLabel2
            //
            this.linkLabel2.AutoSize = true;
            this.linkLabel2.Location = new System.Drawing.Point(216, 227);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(130, 13);
            this.linkLabel2.TabIndex = 8;
            this.linkLabel2.TabStop = true;
            this.linkLabel2.Text = "Go to Group Configuration";
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
            //
            // linkLabel1
            //
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(216, 199);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(112, 13);
            this.linkLabel1.TabIndex = 8;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Go to Token Manager";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            //
            // licenseShow
            //
            this.licenseShow.Location = new System.Drawing.Point(148, 135);
            this.licenseShow.Name = "licenseShow";
            this.licenseShow.Size = new System.Drawing.Size(119, 23);
            this.licenseShow.TabIndex = 5;
            this.licenseShow.Text = "Change License";
            this.licenseShow.UseVisualStyleBackColor = true;
            this.licenseShow.Click += new System.EventHandler(this.licenseShow_Click);
            //
            // licenseGo
            //
            this.licenseGo.Enabled = false;
            this.licenseGo.Location = new System.Drawing.Point(305, 133);
            this.licenseGo.Name = "licenseGo";
            this.licenseGo.Size = new System.Drawing.Size(75, 23);
            this.licenseGo.TabIndex = 7;
            this.licenseGo.Text = "&Apply";
            this.licenseGo.UseVisualStyleBackColor = true;
            this.licenseGo.Visible = false;
            this.licenseGo.Click += new System.EventHandler(this.licenseGo_Click);
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(22, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(262, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "To manage license keys, visit:  vendor.example/License ";
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(22, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(362, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "To purchase (or increase) your permanent license, visit: vendor.example/Store";
            //
            // licenseKey
            //
            this.licenseKey.Location = new System.Drawing.Point(148, 135);
            this.licenseKey.Name = "licenseKey";
            this.licenseKey.Size = new System.Drawing.Size(151, 20);
            this.licenseKey.TabIndex = 6;
            this.licenseKey.Visible = false;
            this.licenseKey.TextChanged += new System.EventHandler(this.licenseKey_TextChanged);
            //
            // licenseID
            //
            this.licenseID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.licenseID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.licenseID.ForeColor = System.Drawing.Color.DarkGreen;
            this.licenseID.Location = new System.Drawing.Point(148, 83);
            this.licenseID.Name = "licenseID";
            this.licenseID.ReadOnly = true;
            this.licenseID.Size = new System.Drawing.Size(232, 13);
            this.licenseID.TabIndex = 1;
            //
            // licenseEnterLabel
            //
            this.licenseEnterLabel.AutoSize = true;
            this.licenseEnterLabel.Location = new System.Drawing.Point(20, 138);
            this.licenseEnterLabel.Name = "licenseEnterLabel";
            this.licenseEnterLabel.Size = new System.Drawing.Size(119, 13);
            this.licenseEnterLabel.TabIndex = 0;
            this.licenseEnterLabel.Text = "Enter new License Key:";
            this.licenseEnterLabel.Visible = false;
            //
            // licenseUsageGroups
            //
            this.licenseUsageGroups.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.licenseUsageGroups.Location = new System.Drawing.Point(148, 227);
            this.licenseUsageGroups.Name = "licenseUsageGroups";
            this.licenseUsageGroups.ReadOnly = true;
            this.licenseUsageGroups.Size = new System.Drawing.Size(62, 13);
            this.licenseUsageGroups.TabIndex = 2;
            //
            // licenseUsageTokens
            //
            this.licenseUsageTokens.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.licenseUsageTokens.Location = new System.Drawing.Point(148, 199);
            this.licenseUsageTokens.Name = "licenseUsageTokens";
            this.licenseUsageTokens.ReadOnly = true;
            this.licenseUsageTokens.Size = new System.Drawing.Size(62, 13);
            this.licenseUsageTokens.TabIndex = 2;
            //
            // licenseInfo
            //
            this.licenseInfo.Location = new System.Drawing.Point(148, 111);
            this.licenseInfo.Name = "licenseInfo";
            this.licenseInfo.Size = new System.Drawing.Size(232, 13);
            this.licenseInfo.TabIndex = 2;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(44, 82);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(95, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Your License I.D. :";
            //
            // label102
            //
            this.label102.AutoSize = true;
            this.label102.Location = new System.Drawing.Point(14, 227);
            this.label102.Name = "label102";
            this.label102.Size = new System.Drawing.Size(125, 13);
            this.label102.TabIndex = 0;
            this.label102.Text = "Users in AuthLite groups:";
            //
            // label46
            //
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(45, 199);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(94, 13);
            this.label46.TabIndex = 0;
            this.label46.Text = "Users with tokens:";
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(55, 110);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Current License:";
            //
            // tabSplitUsers
            //
            this.tabSplitUsers.Controls.Add(this.SplitGo);
            this.tabSplitUsers.Controls.Add(this.groupBox4);
            this.tabSplitUsers.Controls.Add(this.label14);
            this.tabSplitUsers.Location = new System.Drawing.Point(4, 166);
            this.tabSplitUsers.Name = "tabSplitUsers";
            this.tabSplitUsers.Padding = new System.Windows.Forms.Padding(3);
            this.tabSplitUsers.Size = new System.Drawing.Size(466, 455);
            this.tabSplitUsers.TabIndex = 2;
            this.tabSplitUsers.Tag = "Management Tasks";
            this.tabSplitUsers.Text = "Set up a YubiKey Token";
            this.tabSplitUsers.UseVisualStyleBackColor = true;
            this.tabSplitUsers.Enter += new System.EventHandler(this.tabSplitUsers_Enter);
            //
            // SplitGo
            //
            this.SplitGo.Location = new System.Drawing.Point(161, 327);
            this.SplitGo.Name = "SplitGo";
            this.SplitGo.Size = new System.Drawing.Size(145, 23);
            this.SplitGo.TabIndex = 6;
            this.SplitGo.Text = "&Program AuthLite key";
            this.SplitGo.UseVisualStyleBackColor = true;
            this.SplitGo.Click += new System.EventHandler(this.SplitGo_Click);
            //
            // groupBox4
            //
            this.groupBox4.Controls.Add(this.yubikeySelectUser);
            this.groupBox4.Controls.Add(this.label94);
            this.groupBox4.Controls.Add(this.setUpCR);
            this.groupBox4.Controls.Add(this.bootstrap);
            this.groupBox4.Controls.Add(this.userName);
            this.groupBox4.Controls.Add(this.domainName);
            this.groupBox4.Controls.Add(this.label16);
            this.groupBox4.Controls.Add(this.label15);
            this.groupBox4.Location = new System.Drawing.Point(25, 150);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(407, 156);
            this.groupBox4.TabIndex = 1;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Enter user information";
            //
            // yubikeySelectUser
            //
            this.yubikeySelectUser.Location = new System.Drawing.Point(246, 47);
            this.yubikeySelectUser.Name = "yubikeySelectUser";
            this.yubikeySelectUser.Size = new System.Drawing.Size(86, 23);
            this.yubikeySelectUser.TabIndex = 3;
            this.yubikeySelectUser.Text = "Select User...";
            this.yubikeySelectUser.UseVisualStyleBackColor = true;
            this.yubikeySelectUser.Click += new System.EventHandler(this.yubikeySelectUser_Click);
            //
            // label94
            //
            this.label94.AutoSize = true;
            this.label94.Location = new System.Drawing.Point(116, 93);
            this.label94.Name = "label94";
            this.label94.Size = new System.Drawing.Size(203, 13);
            this.label94.TabIndex = 4;
            this.label94.Text = "( program slot 2 for Challenge/Response )";
            //
            // setUpCR
            //
            this.setUpCR.AutoSize = true;
            this.setUpCR.Checked = true;
            this.setUpCR.CheckState = System.Windows.Forms.CheckState.Checked;
            this.setUpCR.Location = new System.Drawing.Point(99, 75);
            this.setUpCR.Name = "setUpCR";
            this.setUpCR.Size = new System.Drawing.Size(246, 17);
            this.setUpCR.TabIndex = 3;
            this.setUpCR.Text = "Support offline workstation logons with this key";
            this.setUpCR.UseVisualStyleBackColor = true;
            //
            // bootstrap
            //
            this.bootstrap.AutoSize = true;
            this.bootstrap.Checked = true;
            this.bootstrap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.bootstrap.Location = new System.Drawing.Point(99, 116);
            this.bootstrap.Name = "bootstrap";
            this.bootstrap.Size = new System.Drawing.Size(282, 17);
            this.bootstrap.TabIndex = 5;
            this.bootstrap.Text = "Add this user to the configured \"Group for New Users\"";
            this.bootstrap.UseVisualStyleBackColor = true;
            //
            // userName
            //
            this.userName.Location = new System.Drawing.Point(99, 49);
            this.userName.Name = "userName";
            this.userName.Size = new System.Drawing.Size(141, 20);
            this.userName.TabIndex = 2;
            //
            // domainName
            //
            this.domainName.Location = new System.Drawing.Point(99, 23);
            this.domainName.Name = "domainName";
            this.domainName.Size = new System.Drawing.Size(141, 20);
            this.domainName.TabIndex = 1;
            //
            // label16
            //
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(35, 52);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(58, 13);
            this.label16.TabIndex = 2;
            this.label16.Text = "Username:";
            //
            // label15
            //
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(18, 26);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(75, 13);
            this.label15.TabIndex = 2;
            this.label15.Text = "Domain name:";
            //
            // label14
            //
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(22, 22);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(374, 104);
            this.label14.TabIndex = 1;
            this.label14.Text = resources.GetString("label14.Text");
            //
            // tabOathProvision
            //
            this.tabOathProvision.Controls.Add(this.label69);
            this.tabOathProvision.Controls.Add(this.label68);
            this.tabOathProvision.Controls.Add(this.label67);
            this.tabOathProvision.Controls.Add(this.oathSecretHex);
            this.tabOathProvision.Controls.Add(this.oathKeySecret);
            this.tabOathProvision.Controls.Add(this.picEncoded);
            this.tabOathProvision.Controls.Add(this.oathProvisionGo);
            this.tabOathProvision.Controls.Add(this.groupBox8);
            this.tabOathProvision.Controls.Add(this.label56);
            this.tabOathProvision.Location = new System.Drawing.Point(4, 166);
            this.tabOathProvision.Name = "tabOathProvision";
            this.tabOathProvision.Padding = new System.Windows.Forms.Padding(3);
            this.tabOathProvision.Size = new System.Drawing.Size(466, 455);
            this.tabOathProvision.TabIndex = 18;
            this.tabOathProvision.Tag = "Management Tasks";
            this.tabOathProvision.Text = "Set up an OATH Token";
            this.tabOathProvision.UseVisualStyleBackColor = true;
            this.tabOathProvision.Enter += new System.EventHandler(this.tabOathProvision_Enter);
            //
            // label69
            //
            this.label69.AutoSize = true;
            this.label69.Location = new System.Drawing.Point(228, 391);
            this.label69.Name = "label69";
            this.label69.Size = new System.Drawing.Size(96, 13);
            this.label69.TabIndex = 9;
            this.label69.Text = "Base16 Hex Seed:";
            //
            // label68
            //
            this.label68.AutoSize = true;
            this.label68.Location = new System.Drawing.Point(228, 319);
            this.label68.Name = "label68";
            this.label68.Size = new System.Drawing.Size(74, 13);
            this.label68.TabIndex = 9;
            this.label68.Text = "Base32 Seed:";
            //
            // label67
            //
            this.label67.AutoSize = true;
            this.label67.Location = new System.Drawing.Point(22, 319);
            this.label67.Name = "label67";
            this.label67.Size = new System.Drawing.Size(130, 13);
            this.label67.TabIndex = 9;
            this.label67.Text = "QR Code for Soft Tokens:";
            //
            // oathSecretHex
            //
            this.oathSecretHex.Location = new System.Drawing.Point(231, 407);
            this.oathSecretHex.Multiline = true;
            this.oathSecretHex.Name = "oathSecretHex";
            this.oathSecretHex.ReadOnly = true;
            this.oathSecretHex.Size = new System.Drawing.Size(186, 51);
            this.oathSecretHex.TabIndex = 8;
            //
            // oathKeySecret
            //
            this.oathKeySecret.Location = new System.Drawing.Point(231, 335);
            this.oathKeySecret.Multiline = true;
            this.oathKeySecret.Name = "oathKeySecret";
            this.oathKeySecret.ReadOnly = true;
            this.oathKeySecret.Size = new System.Drawing.Size(186, 51);
            this.oathKeySecret.TabIndex = 8;
            //
            // picEncoded
            //
            this.picEncoded.Location = new System.Drawing.Point(25, 335);
            this.picEncoded.Name = "picEncoded";
            this.picEncoded.Size = new System.Drawing.Size(150, 150);
            this.picEncoded.TabIndex = 3;
            this.picEncoded.TabStop = false;
            //
            // oathProvisionGo
            //
            this.oathProvisionGo.Location = new System.Drawing.Point(155, 282);
            this.oathProvisionGo.Name = "oathProvisionGo";
            this.oathProvisionGo.Size = new System.Drawing.Size(145, 23);
            this.oathProvisionGo.TabIndex = 100;
            this.oathProvisionGo.Text = "&Set up OATH Token";
            this.oathProvisionGo.UseVisualStyleBackColor = true;
            this.oathProvisionGo.Click += new System.EventHandler(this.oathProvisionGo_Click);
            //
            // groupBox8
            //
            this.groupBox8.Controls.Add(this.oathSelectUser);
            this.groupBox8.Controls.Add(this.oathProvisionForOffline);
            this.groupBox8.Controls.Add(this.oathProvisionForOnline);
            this.groupBox8.Controls.Add(this.oathProvisionBootstrap);
            this.groupBox8.Controls.Add(this.oathProvisionInterval);
            this.groupBox8.Controls.Add(this.oathProvisionSeed);
            this.groupBox8.Controls.Add(this.oathProvisionKeyID);
            this.groupBox8.Controls.Add(this.oathProvisionUsername);
            this.groupBox8.Controls.Add(this.oathProvisionDomain);
            this.groupBox8.Controls.Add(this.label88);
            this.groupBox8.Controls.Add(this.label89);
            this.groupBox8.Controls.Add(this.label71);
            this.groupBox8.Controls.Add(this.label70);
            this.groupBox8.Controls.Add(this.label66);
            this.groupBox8.Controls.Add(this.label53);
            this.groupBox8.Controls.Add(this.label54);
            this.groupBox8.Location = new System.Drawing.Point(25, 62);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(413, 209);
            this.groupBox8.TabIndex = 6;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Enter token information";
            //
            // oathSelectUser
            //
            this.oathSelectUser.Location = new System.Drawing.Point(313, 47);
            this.oathSelectUser.Name = "oathSelectUser";
            this.oathSelectUser.Size = new System.Drawing.Size(86, 23);
            this.oathSelectUser.TabIndex = 11;
            this.oathSelectUser.Text = "Select User...";
            this.oathSelectUser.UseVisualStyleBackColor = true;
            this.oathSelectUser.Click += new System.EventHandler(this.oathSelectUser_Click);
            //
            // oathProvisionForOffline
            //
            this.oathProvisionForOffline.AutoSize = true;
            this.oathProvisionForOffline.Location = new System.Drawing.Point(237, 154);
            this.oathProvisionForOffline.Name = "oathProvisionForOffline";
            this.oathProvisionForOffline.Size = new System.Drawing.Size(146, 17);
            this.oathProvisionForOffline.TabIndex = 7;
            this.oathProvisionForOffline.Text = "Offline (cached) auth only";
            this.oathProvisionForOffline.UseVisualStyleBackColor = true;
            //
            // oathProvisionForOnline
            //
            this.oathProvisionForOnline.AutoSize = true;
            this.oathProvisionForOnline.Checked = true;
            this.oathProvisionForOnline.Location = new System.Drawing.Point(106, 154);
            this.oathProvisionForOnline.Name = "oathProvisionForOnline";
            this.oathProvisionForOnline.Size = new System.Drawing.Size(125, 17);
            this.oathProvisionForOnline.TabIndex = 6;
            this.oathProvisionForOnline.TabStop = true;
            this.oathProvisionForOnline.Text = "Online authentication";
            this.oathProvisionForOnline.UseVisualStyleBackColor = true;
            //
            // oathProvisionBootstrap
            //
            this.oathProvisionBootstrap.AutoSize = true;
            this.oathProvisionBootstrap.Checked = true;
            this.oathProvisionBootstrap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.oathProvisionBootstrap.Location = new System.Drawing.Point(106, 180);
            this.oathProvisionBootstrap.Name = "oathProvisionBootstrap";
            this.oathProvisionBootstrap.Size = new System.Drawing.Size(282, 17);
            this.oathProvisionBootstrap.TabIndex = 10;
            this.oathProvisionBootstrap.Text = "Add this user to the configured \"Group for New Users\"";
            this.oathProvisionBootstrap.UseVisualStyleBackColor = true;
            //
            // oathProvisionInterval
            //
            this.oathProvisionInterval.Location = new System.Drawing.Point(106, 127);
            this.oathProvisionInterval.Name = "oathProvisionInterval";
            this.oathProvisionInterval.Size = new System.Drawing.Size(44, 20);
            this.oathProvisionInterval.TabIndex = 5;
            this.oathProvisionInterval.Text = "30";
            //
            // oathProvisionSeed
            //
            this.oathProvisionSeed.Location = new System.Drawing.Point(106, 101);
            this.oathProvisionSeed.Name = "oathProvisionSeed";
            this.oathProvisionSeed.Size = new System.Drawing.Size(201, 20);
            this.oathProvisionSeed.TabIndex = 4;
            this.oathProvisionSeed.Text = this.oathAutoSeed;
            this.oathProvisionSeed.Enter += new System.EventHandler(this.oathProvisionSeed_Enter);
            this.oathProvisionSeed.Leave += new System.EventHandler(this.oathProvisionSeed_Leave);
            //
            // oathProvisionKeyID
            //
            this.oathProvisionKeyID.Location = new System.Drawing.Point(106, 75);
            this.oathProvisionKeyID.Name = "oathProvisionKeyID";
            this.oathProvisionKeyID.Size = new System.Drawing.Size(201, 20);
            this.oathProvisionKeyID.TabIndex = 3;
            this.oathProvisionKeyID.Enter += new System.EventHandler(this.oathProvisionKeyID_Enter);
            this.oathProvisionKeyID.Leave += new System.EventHandler(this.oathProvisionKeyID_Leave);
            //
            // oathProvisionUsername
            //
            this.oathProvisionUsername.Location = new System.Drawing.Point(106, 49);
            this.oathProvisionUsername.Name = "oathProvisionUsername";
            this.oathProvisionUsername.Size = new System.Drawing.Size(201, 20);
            this.oathProvisionUsername.TabIndex = 2;
            //
            // oathProvisionDomain
            //
            this.oathProvisionDomain.Location = new System.Drawing.Point(106, 23);
            this.oathProvisionDomain.Name = "oathProvisionDomain";
            this.oathProvisionDomain.Size = new System.Drawing.Size(201, 20);
            this.oathProvisionDomain.TabIndex = 1;
            //
            // label88
            //
            this.label88.AutoSize = true;
            this.label88.Location = new System.Drawing.Point(156, 130);
            this.label88.Name = "label88";
            this.label88.Size = new System.Drawing.Size(166, 13);
            this.label88.TabIndex = 2;
            this.label88.Text = "<-- Leave as 30 for Soft Tokens!!!";
            //
            // label89
            //
            this.label89.AutoSize = true;
            this.label89.Location = new System.Drawing.Point(18, 156);
            this.label89.Name = "label89";
            this.label89.Size = new System.Drawing.Size(82, 13);
            this.label89.TabIndex = 2;
            this.label89.Text = "Token used for:";
            //
            // label71
            //
            this.label71.AutoSize = true;
            this.label71.Location = new System.Drawing.Point(12, 130);
            this.label71.Name = "label71";
            this.label71.Size = new System.Drawing.Size(88, 13);
            this.label71.TabIndex = 2;
            this.label71.Text = "Interval seconds:";
            //
            // label70
            //
            this.label70.AutoSize = true;
            this.label70.Location = new System.Drawing.Point(65, 104);
            this.label70.Name = "label70";
            this.label70.Size = new System.Drawing.Size(35, 13);
            this.label70.TabIndex = 2;
            this.label70.Text = "Seed:";
            //
            // label66
            //
            this.label66.AutoSize = true;
            this.label66.Location = new System.Drawing.Point(6, 78);
            this.label66.Name = "label66";
            this.label66.Size = new System.Drawing.Size(94, 13);
            this.label66.TabIndex = 2;
            this.label66.Text = "Description/Serial:";
            //
            // label53
            //
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(42, 52);
            this.label53.Name = "label53";
            this.label53.Size = new System.Drawing.Size(58, 13);
            this.label53.TabIndex = 2;
            this.label53.Text = "Username:";
            //
            // label54
            //
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(25, 26);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(75, 13);
            this.label54.TabIndex = 2;
            this.label54.Text = "Domain name:";
            //
            // label56
            //
            this.label56.AutoSize = true;
            this.label56.Location = new System.Drawing.Point(22, 22);
            this.label56.Name = "label56";
            this.label56.Size = new System.Drawing.Size(323, 26);
            this.label56.TabIndex = 5;
            this.label56.Text = "This operation adds a new OATH token to the AuthLite data store, \r\nassociated to" +
    " the domain\\user you specify below.  ";
            //
            // TwoFactorServices
            //
            this.TwoFactorServices.Controls.Add(this.twoFPMachineName);
            this.TwoFactorServices.Controls.Add(this.TwoFactorProcessGroupSelector);
            this.TwoFactorServices.Controls.Add(this.groupBox12);
            this.TwoFactorServices.Controls.Add(this.ViewActiveLogonProcesses);
            this.TwoFactorServices.Controls.Add(this.TwoFactorServicesGo);
            this.TwoFactorServices.Controls.Add(this.label45);
            this.TwoFactorServices.Controls.Add(this.label41);
            this.TwoFactorServices.Location = new System.Drawing.Point(4, 166);
            this.TwoFactorServices.Name = "TwoFactorServices";
            this.TwoFactorServices.Padding = new System.Windows.Forms.Padding(3);
            this.TwoFactorServices.Size = new System.Drawing.Size(466, 455);
            this.TwoFactorServices.TabIndex = 12;
            this.TwoFactorServices.Tag = "Local Machine Config";
            this.TwoFactorServices.Text = "Forced 2-Factor Processes";
            this.TwoFactorServices.UseVisualStyleBackColor = true;
            this.TwoFactorServices.Enter += new System.EventHandler(this.TwoFactorServices_Enter);
            //
            // twoFPMachineName
            //
            this.twoFPMachineName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.twoFPMachineName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.twoFPMachineName.Location = new System.Drawing.Point(25, 18);
            this.twoFPMachineName.Name = "twoFPMachineName";
            this.twoFPMachineName.ReadOnly = true;
            this.twoFPMachineName.Size = new System.Drawing.Size(397, 13);
            this.twoFPMachineName.TabIndex = 31;
            //
            // TwoFactorProcessGroupSelector
            //
            this.TwoFactorProcessGroupSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TwoFactorProcessGroupSelector.FormattingEnabled = true;
            this.TwoFactorProcessGroupSelector.Location = new System.Drawing.Point(25, 220);
            this.TwoFactorProcessGroupSelector.Name = "TwoFactorProcessGroupSelector";
            this.TwoFactorProcessGroupSelector.Size = new System.Drawing.Size(253, 21);
            this.TwoFactorProcessGroupSelector.TabIndex = 24;
            this.TwoFactorProcessGroupSelector.SelectedIndexChanged += new System.EventHandler(this.TwoFactorProcessGroupSelector_SelectedIndexChanged);
            //
            // groupBox12
            //
            this.groupBox12.Controls.Add(this.label51);
            this.groupBox12.Controls.Add(this.TwoFactorProcessList);
            this.groupBox12.Controls.Add(this.TwoFactorProcessSystem);
            this.groupBox12.Controls.Add(this.label93);
            this.groupBox12.Controls.Add(this.TwoFactorProcessRDP);
            this.groupBox12.Controls.Add(this.TwoFactorProcessAdd);
            this.groupBox12.Controls.Add(this.TwoFactorProcessRemove);
            this.groupBox12.Location = new System.Drawing.Point(16, 226);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Size = new System.Drawing.Size(439, 200);
            this.groupBox12.TabIndex = 25;
            this.groupBox12.TabStop = false;
            //
            // label51
            //
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(6, 28);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(353, 13);
            this.label51.TabIndex = 18;
            this.label51.Text = "Block One-Factor logon if logon process contains any of these substrings:";
            //
            // TwoFactorProcessList
            //
            this.TwoFactorProcessList.FormattingEnabled = true;
            this.TwoFactorProcessList.Location = new System.Drawing.Point(9, 44);
            this.TwoFactorProcessList.Name = "TwoFactorProcessList";
            this.TwoFactorProcessList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.TwoFactorProcessList.Size = new System.Drawing.Size(253, 95);
            this.TwoFactorProcessList.Sorted = true;
            this.TwoFactorProcessList.TabIndex = 25;
            //
            // TwoFactorProcessSystem
            //
            this.TwoFactorProcessSystem.AutoSize = true;
            this.TwoFactorProcessSystem.Location = new System.Drawing.Point(73, 170);
            this.TwoFactorProcessSystem.Name = "TwoFactorProcessSystem";
            this.TwoFactorProcessSystem.Size = new System.Drawing.Size(177, 17);
            this.TwoFactorProcessSystem.TabIndex = 29;
            this.TwoFactorProcessSystem.Text = "&System Process Authentications";
            this.TwoFactorProcessSystem.UseVisualStyleBackColor = true;
            this.TwoFactorProcessSystem.CheckedChanged += new System.EventHandler(this.TwoFactorProcessSystem_CheckedChanged);
            //
            // label93
            //
            this.label93.AutoSize = true;
            this.label93.Location = new System.Drawing.Point(6, 148);
            this.label93.Name = "label93";
            this.label93.Size = new System.Drawing.Size(61, 13);
            this.label93.TabIndex = 18;
            this.label93.Text = "also block: ";
            //
            // TwoFactorProcessRDP
            //
            this.TwoFactorProcessRDP.AutoSize = true;
            this.TwoFactorProcessRDP.Location = new System.Drawing.Point(73, 147);
            this.TwoFactorProcessRDP.Name = "TwoFactorProcessRDP";
            this.TwoFactorProcessRDP.Size = new System.Drawing.Size(182, 17);
            this.TwoFactorProcessRDP.TabIndex = 28;
            this.TwoFactorProcessRDP.Text = "&Remote Desktop Authentications";
            this.TwoFactorProcessRDP.UseVisualStyleBackColor = true;
            this.TwoFactorProcessRDP.CheckedChanged += new System.EventHandler(this.TwoFactorProcessRDP_CheckedChanged);
            //
            // TwoFactorProcessAdd
            //
            this.TwoFactorProcessAdd.Location = new System.Drawing.Point(268, 44);
            this.TwoFactorProcessAdd.Name = "TwoFactorProcessAdd";
            this.TwoFactorProcessAdd.Size = new System.Drawing.Size(138, 23);
            this.TwoFactorProcessAdd.TabIndex = 26;
            this.TwoFactorProcessAdd.Text = "A&dd process";
            this.TwoFactorProcessAdd.UseVisualStyleBackColor = true;
            this.TwoFactorProcessAdd.Click += new System.EventHandler(this.TwoFactorProcessAdd_Click);
            //
            // TwoFactorProcessRemove
            //
            this.TwoFactorProcessRemove.Location = new System.Drawing.Point(268, 73);
            this.TwoFactorProcessRemove.Name = "TwoFactorProcessRemove";
            this.TwoFactorProcessRemove.Size = new System.Drawing.Size(138, 23);
            this.TwoFactorProcessRemove.TabIndex = 27;
            this.TwoFactorProcessRemove.Text = "R&emove selected";
            this.TwoFactorProcessRemove.UseVisualStyleBackColor = true;
            this.TwoFactorProcessRemove.Click += new System.EventHandler(this.TwoFactorProcessRemove_Click);
            //
            // ViewActiveLogonProcesses
            //
            this.ViewActiveLogonProcesses.Location = new System.Drawing.Point(25, 164);
            this.ViewActiveLogonProcesses.Name = "ViewActiveLogonProcesses";
            this.ViewActiveLogonProcesses.Size = new System.Drawing.Size(167, 23);
            this.ViewActiveLogonProcesses.TabIndex = 23;
            this.ViewActiveLogonProcesses.Text = "&View active logon processes";
            this.ViewActiveLogonProcesses.UseVisualStyleBackColor = true;
            this.ViewActiveLogonProcesses.Click += new System.EventHandler(this.ViewActiveLogonProcesses_Click);
            //
            // TwoFactorServicesGo
            //
            this.TwoFactorServicesGo.Enabled = false;
            this.TwoFactorServicesGo.Location = new System.Drawing.Point(164, 439);
            this.TwoFactorServicesGo.Name = "TwoFactorServicesGo";
            this.TwoFactorServicesGo.Size = new System.Drawing.Size(138, 23);
            this.TwoFactorServicesGo.TabIndex = 30;
            this.TwoFactorServicesGo.Text = "&Apply changes";
            this.TwoFactorServicesGo.UseVisualStyleBackColor = true;
            this.TwoFactorServicesGo.Click += new System.EventHandler(this.TwoFactorProcessesGo_Click);
            //
            // label45
            //
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(22, 204);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(187, 13);
            this.label45.TabIndex = 18;
            this.label45.Text = "For users in this One-Factor tag group:";
            //
            // label41
            //
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(22, 49);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(378, 104);
            this.label41.TabIndex = 1;
            this.label41.Text = resources.GetString("label41.Text");
            //
            // tabNPS
            //
            this.tabNPS.Controls.Add(this.npsMachineName);
            this.tabNPS.Controls.Add(this.label44);
            this.tabNPS.Controls.Add(this.npsGo);
            this.tabNPS.Controls.Add(this.npsOn);
            this.tabNPS.Controls.Add(this.npsGroup);
            this.tabNPS.Controls.Add(this.label43);
            this.tabNPS.Location = new System.Drawing.Point(4, 166);
            this.tabNPS.Name = "tabNPS";
            this.tabNPS.Padding = new System.Windows.Forms.Padding(3);
            this.tabNPS.Size = new System.Drawing.Size(466, 455);
            this.tabNPS.TabIndex = 10;
            this.tabNPS.Tag = "Local Machine Config";
            this.tabNPS.Text = "IAS/NPS Plugin";
            this.tabNPS.UseVisualStyleBackColor = true;
            //
            // npsMachineName
            //
            this.npsMachineName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.npsMachineName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.npsMachineName.Location = new System.Drawing.Point(25, 18);
            this.npsMachineName.Name = "npsMachineName";
            this.npsMachineName.ReadOnly = true;
            this.npsMachineName.Size = new System.Drawing.Size(397, 13);
            this.npsMachineName.TabIndex = 32;
            //
            // label44
            //
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(91, 348);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(284, 13);
            this.label44.TabIndex = 8;
            this.label44.Text = "(Takes effect after AuthLite *and* IAS/NPS service restart)";
            //
            // npsGo
            //
            this.npsGo.Location = new System.Drawing.Point(179, 322);
            this.npsGo.Name = "npsGo";
            this.npsGo.Size = new System.Drawing.Size(108, 23);
            this.npsGo.TabIndex = 9;
            this.npsGo.Text = "&Apply changes";
            this.npsGo.UseVisualStyleBackColor = true;
            this.npsGo.Click += new System.EventHandler(this.npsGo_Click);
            //
            // npsOn
            //
            this.npsOn.AutoSize = true;
            this.npsOn.Location = new System.Drawing.Point(32, 135);
            this.npsOn.Name = "npsOn";
            this.npsOn.Size = new System.Drawing.Size(210, 17);
            this.npsOn.TabIndex = 4;
            this.npsOn.Text = "Enable IAS/NPS support on this server";
            this.npsOn.UseVisualStyleBackColor = true;
            this.npsOn.CheckedChanged += new System.EventHandler(this.npsOn_CheckedChanged);
            //
            // npsGroup
            //
            this.npsGroup.Controls.Add(this.groupBox9);
            this.npsGroup.Controls.Add(this.npsEmptyDomainPermitted);
            this.npsGroup.Location = new System.Drawing.Point(22, 137);
            this.npsGroup.Name = "npsGroup";
            this.npsGroup.Size = new System.Drawing.Size(417, 179);
            this.npsGroup.TabIndex = 3;
            this.npsGroup.TabStop = false;
            this.npsGroup.Text = "                                                                   ";
            //
            // groupBox9
            //
            this.groupBox9.Controls.Add(this.npsPapModeTwoFactorChallenge);
            this.groupBox9.Controls.Add(this.npsPapModeOtpAndPin);
            this.groupBox9.Controls.Add(this.npsPapModeTwoFactor);
            this.groupBox9.Controls.Add(this.npsPapModeOneFactor);
            this.groupBox9.Location = new System.Drawing.Point(16, 50);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(376, 119);
            this.groupBox9.TabIndex = 6;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "PAP mode option";
            //
            // npsPapModeTwoFactorChallenge
            //
            this.npsPapModeTwoFactorChallenge.AutoSize = true;
            this.npsPapModeTwoFactorChallenge.Location = new System.Drawing.Point(6, 67);
            this.npsPapModeTwoFactorChallenge.Name = "npsPapModeTwoFactorChallenge";
            this.npsPapModeTwoFactorChallenge.Size = new System.Drawing.Size(355, 17);
            this.npsPapModeTwoFactorChallenge.TabIndex = 2;
            this.npsPapModeTwoFactorChallenge.TabStop = true;
            this.npsPapModeTwoFactorChallenge.Text = "Two-factor with separate Access-Challenge (VPN client must support!)";
            this.npsPapModeTwoFactorChallenge.UseVisualStyleBackColor = true;
            //
            // npsPapModeOtpAndPin
            //
            this.npsPapModeOtpAndPin.AutoSize = true;
            this.npsPapModeOtpAndPin.Location = new System.Drawing.Point(6, 90);
            this.npsPapModeOtpAndPin.Name = "npsPapModeOtpAndPin";
            this.npsPapModeOtpAndPin.Size = new System.Drawing.Size(212, 17);
            this.npsPapModeOtpAndPin.TabIndex = 3;
            this.npsPapModeOtpAndPin.TabStop = true;
            this.npsPapModeOtpAndPin.Text = "OTP and AuthLite PIN in password field";
            this.npsPapModeOtpAndPin.UseVisualStyleBackColor = true;
            //
            // npsPapModeTwoFactor
            //
            this.npsPapModeTwoFactor.AutoSize = true;
            this.npsPapModeTwoFactor.Location = new System.Drawing.Point(6, 44);
            this.npsPapModeTwoFactor.Name = "npsPapModeTwoFactor";
            this.npsPapModeTwoFactor.Size = new System.Drawing.Size(262, 17);
            this.npsPapModeTwoFactor.TabIndex = 1;
            this.npsPapModeTwoFactor.TabStop = true;
            this.npsPapModeTwoFactor.Text = "Two-factor (OTP and AD Password both included)";
            this.npsPapModeTwoFactor.UseVisualStyleBackColor = true;
            //
            // npsPapModeOneFactor
            //
            this.npsPapModeOneFactor.AutoSize = true;
            this.npsPapModeOneFactor.Location = new System.Drawing.Point(6, 21);
            this.npsPapModeOneFactor.Name = "npsPapModeOneFactor";
            this.npsPapModeOneFactor.Size = new System.Drawing.Size(187, 17);
            this.npsPapModeOneFactor.TabIndex = 0;
            this.npsPapModeOneFactor.TabStop = true;
            this.npsPapModeOneFactor.Text = "One-factor (OTP in password field)";
            this.npsPapModeOneFactor.UseVisualStyleBackColor = true;
            //
            // npsEmptyDomainPermitted
            //
            this.npsEmptyDomainPermitted.AutoSize = true;
            this.npsEmptyDomainPermitted.Location = new System.Drawing.Point(21, 27);
            this.npsEmptyDomainPermitted.Name = "npsEmptyDomainPermitted";
            this.npsEmptyDomainPermitted.Size = new System.Drawing.Size(255, 17);
            this.npsEmptyDomainPermitted.TabIndex = 5;
            this.npsEmptyDomainPermitted.Text = "Permit requests that don\'t send the domain name";
            this.npsEmptyDomainPermitted.UseVisualStyleBackColor = true;
            //
            // label43
            //
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(22, 49);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(0, 13);
            this.label43.TabIndex = 1;
            //
            // tabRemoteDataStore
            //
            this.tabRemoteDataStore.Controls.Add(this.label38);
            this.tabRemoteDataStore.Controls.Add(this.RemoteDataStoreGo);
            this.tabRemoteDataStore.Controls.Add(this.groupBox7);
            this.tabRemoteDataStore.Location = new System.Drawing.Point(4, 166);
            this.tabRemoteDataStore.Name = "tabRemoteDataStore";
            this.tabRemoteDataStore.Padding = new System.Windows.Forms.Padding(3);
            this.tabRemoteDataStore.Size = new System.Drawing.Size(466, 455);
            this.tabRemoteDataStore.TabIndex = 8;
            this.tabRemoteDataStore.Tag = "Local Machine Config";
            this.tabRemoteDataStore.Text = "Remote Data Store";
            this.tabRemoteDataStore.UseVisualStyleBackColor = true;
            //
            // label38
            //
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(151, 302);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(165, 13);
            this.label38.TabIndex = 8;
            this.label38.Text = "(Takes effect after system reboot)";
            //
            // RemoteDataStoreGo
            //
            this.RemoteDataStoreGo.Location = new System.Drawing.Point(179, 276);
            this.RemoteDataStoreGo.Name = "RemoteDataStoreGo";
            this.RemoteDataStoreGo.Size = new System.Drawing.Size(108, 23);
            this.RemoteDataStoreGo.TabIndex = 6;
            this.RemoteDataStoreGo.Text = "&Apply changes";
            this.RemoteDataStoreGo.UseVisualStyleBackColor = true;
            this.RemoteDataStoreGo.Click += new System.EventHandler(this.RemoteDataStoreGo_Click);
            //
            // groupBox7
            //
            this.groupBox7.Controls.Add(this.ShowRDSSecret);
            this.groupBox7.Controls.Add(this.DomainControllerPassword);
            this.groupBox7.Controls.Add(this.DomainControllerUsername);
            this.groupBox7.Controls.Add(this.label37);
            this.groupBox7.Controls.Add(this.RemoteDomainNetbiosName);
            this.groupBox7.Controls.Add(this.DomainControllerName);
            this.groupBox7.Controls.Add(this.label36);
            this.groupBox7.Controls.Add(this.label39);
            this.groupBox7.Controls.Add(this.DomainControllerPartition);
            this.groupBox7.Controls.Add(this.label35);
            this.groupBox7.Controls.Add(this.label34);
            this.groupBox7.Controls.Add(this.label33);
            this.groupBox7.Controls.Add(this.label32);
            this.groupBox7.Location = new System.Drawing.Point(22, 21);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(417, 249);
            this.groupBox7.TabIndex = 0;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Remote Data Store configuration";
            //
            // ShowRDSSecret
            //
            this.ShowRDSSecret.Location = new System.Drawing.Point(341, 214);
            this.ShowRDSSecret.Name = "ShowRDSSecret";
            this.ShowRDSSecret.Size = new System.Drawing.Size(49, 23);
            this.ShowRDSSecret.TabIndex = 6;
            this.ShowRDSSecret.Text = "(show)";
            this.ShowRDSSecret.UseVisualStyleBackColor = true;
            this.ShowRDSSecret.Click += new System.EventHandler(this.ShowRDSSecret_Click);
            //
            // DomainControllerPassword
            //
            this.DomainControllerPassword.Location = new System.Drawing.Point(177, 216);
            this.DomainControllerPassword.Name = "DomainControllerPassword";
            this.DomainControllerPassword.PasswordChar = '*';
            this.DomainControllerPassword.Size = new System.Drawing.Size(158, 20);
            this.DomainControllerPassword.TabIndex = 5;
            //
            // DomainControllerUsername
            //
            this.DomainControllerUsername.Location = new System.Drawing.Point(177, 190);
            this.DomainControllerUsername.Name = "DomainControllerUsername";
            this.DomainControllerUsername.Size = new System.Drawing.Size(213, 20);
            this.DomainControllerUsername.TabIndex = 4;
            //
            // label37
            //
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(19, 219);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(127, 13);
            this.label37.TabIndex = 1;
            this.label37.Text = "Password for connection:";
            //
            // RemoteDomainNetbiosName
            //
            this.RemoteDomainNetbiosName.Location = new System.Drawing.Point(177, 138);
            this.RemoteDomainNetbiosName.Name = "RemoteDomainNetbiosName";
            this.RemoteDomainNetbiosName.Size = new System.Drawing.Size(213, 20);
            this.RemoteDomainNetbiosName.TabIndex = 2;
            //
            // DomainControllerName
            //
            this.DomainControllerName.Location = new System.Drawing.Point(177, 164);
            this.DomainControllerName.Name = "DomainControllerName";
            this.DomainControllerName.Size = new System.Drawing.Size(213, 20);
            this.DomainControllerName.TabIndex = 3;
            //
            // label36
            //
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(19, 193);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(129, 13);
            this.label36.TabIndex = 1;
            this.label36.Text = "Username for connection:";
            //
            // label39
            //
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(19, 141);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(132, 13);
            this.label39.TabIndex = 1;
            this.label39.Text = "Domain\'s NETBIOS name:";
            //
            // DomainControllerPartition
            //
            this.DomainControllerPartition.Location = new System.Drawing.Point(22, 89);
            this.DomainControllerPartition.Name = "DomainControllerPartition";
            this.DomainControllerPartition.Size = new System.Drawing.Size(368, 20);
            this.DomainControllerPartition.TabIndex = 1;
            //
            // label35
            //
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(19, 167);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(152, 13);
            this.label35.TabIndex = 1;
            this.label35.Text = "Domain controller\'s IP address:";
            //
            // label34
            //
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(19, 112);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(335, 13);
            this.label34.TabIndex = 1;
            this.label34.Text = "(example: DC=data,DC=sandbox,DC=corp,DC=example)";
            //
            // label33
            //
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(19, 73);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(173, 13);
            this.label33.TabIndex = 1;
            this.label33.Text = "Data partition\'s distinguished name:";
            //
            // label32
            //
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(19, 25);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(339, 39);
            this.label32.TabIndex = 0;
            this.label32.Text = "Use LDAP to connect this AuthLite service to a data store on a remote\r\nDomain Con" +
    "troller\r\n\r\n";
            //
            // tabNetworkUsers
            //
            this.tabNetworkUsers.Controls.Add(this.Nest2FTagGroups);
            this.tabNetworkUsers.Controls.Add(this.RemoveGroupPairs);
            this.tabNetworkUsers.Controls.Add(this.AddGroupPair);
            this.tabNetworkUsers.Controls.Add(this.label26);
            this.tabNetworkUsers.Controls.Add(this.AuthLiteGroupPairs);
            this.tabNetworkUsers.Controls.Add(this.GroupPairsGo);
            this.tabNetworkUsers.Controls.Add(this.removeAuthLiteUsers);
            this.tabNetworkUsers.Controls.Add(this.addAuthLiteUsers);
            this.tabNetworkUsers.Controls.Add(this.removeNonAuthLiteUsers);
            this.tabNetworkUsers.Controls.Add(this.addNonAuthLiteUsers);
            this.tabNetworkUsers.Controls.Add(this.AuthLiteUsers);
            this.tabNetworkUsers.Controls.Add(this.NonAuthLiteUsers);
            this.tabNetworkUsers.Controls.Add(this.label28);
            this.tabNetworkUsers.Location = new System.Drawing.Point(4, 166);
            this.tabNetworkUsers.Name = "tabNetworkUsers";
            this.tabNetworkUsers.Padding = new System.Windows.Forms.Padding(3);
            this.tabNetworkUsers.Size = new System.Drawing.Size(466, 455);
            this.tabNetworkUsers.TabIndex = 6;
            this.tabNetworkUsers.Tag = "Global Configuration";
            this.tabNetworkUsers.Text = "AuthLite User Group Pairs";
            this.tabNetworkUsers.UseVisualStyleBackColor = true;
            //
            // Nest2FTagGroups
            //
            this.Nest2FTagGroups.AutoSize = true;
            this.Nest2FTagGroups.Location = new System.Drawing.Point(25, 319);
            this.Nest2FTagGroups.Name = "Nest2FTagGroups";
            this.Nest2FTagGroups.Size = new System.Drawing.Size(185, 17);
            this.Nest2FTagGroups.TabIndex = 15;
            this.Nest2FTagGroups.Text = "Support &Nesting in 2F Tag groups";
            this.Nest2FTagGroups.UseVisualStyleBackColor = true;
            this.Nest2FTagGroups.CheckedChanged += new System.EventHandler(this.Nest2FTagGroups_CheckedChanged);
            //
            // RemoveGroupPairs
            //
            this.RemoveGroupPairs.Location = new System.Drawing.Point(137, 166);
            this.RemoveGroupPairs.Name = "RemoveGroupPairs";
            this.RemoveGroupPairs.Size = new System.Drawing.Size(106, 23);
            this.RemoveGroupPairs.TabIndex = 14;
            this.RemoveGroupPairs.Text = "&Remove Selected";
            this.RemoveGroupPairs.UseVisualStyleBackColor = true;
            this.RemoveGroupPairs.Click += new System.EventHandler(this.RemoveGroupPairs_Click);
            //
            // AddGroupPair
            //
            this.AddGroupPair.Location = new System.Drawing.Point(25, 166);
            this.AddGroupPair.Name = "AddGroupPair";
            this.AddGroupPair.Size = new System.Drawing.Size(106, 23);
            this.AddGroupPair.TabIndex = 13;
            this.AddGroupPair.Text = "&Add Group Pair";
            this.AddGroupPair.UseVisualStyleBackColor = true;
            this.AddGroupPair.Click += new System.EventHandler(this.AddGroupPair_Click);
            //
            // label26
            //
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(22, 192);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(315, 13);
            this.label26.TabIndex = 12;
            this.label26.Text = "AuthLite  [One-Factor tag group]  /  [Two-Factor tag group]  pairs:";
            //
            // AuthLiteGroupPairs
            //
            this.AuthLiteGroupPairs.FormattingEnabled = true;
            this.AuthLiteGroupPairs.HorizontalScrollbar = true;
            this.AuthLiteGroupPairs.Location = new System.Drawing.Point(25, 208);
            this.AuthLiteGroupPairs.Name = "AuthLiteGroupPairs";
            this.AuthLiteGroupPairs.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.AuthLiteGroupPairs.Size = new System.Drawing.Size(428, 95);
            this.AuthLiteGroupPairs.Sorted = true;
            this.AuthLiteGroupPairs.TabIndex = 11;
            //
            // GroupPairsGo
            //
            this.GroupPairsGo.Enabled = false;
            this.GroupPairsGo.Location = new System.Drawing.Point(164, 428);
            this.GroupPairsGo.Name = "GroupPairsGo";
            this.GroupPairsGo.Size = new System.Drawing.Size(138, 23);
            this.GroupPairsGo.TabIndex = 10;
            this.GroupPairsGo.Text = "A&pply changes";
            this.GroupPairsGo.UseVisualStyleBackColor = true;
            this.GroupPairsGo.Click += new System.EventHandler(this.GroupPairsGo_Click);
            //
            // removeAuthLiteUsers
            //
            this.removeAuthLiteUsers.Location = new System.Drawing.Point(433, 347);
            this.removeAuthLiteUsers.Name = "removeAuthLiteUsers";
            this.removeAuthLiteUsers.Size = new System.Drawing.Size(20, 23);
            this.removeAuthLiteUsers.TabIndex = 9;
            this.removeAuthLiteUsers.Text = "R&emove selected";
            this.removeAuthLiteUsers.UseVisualStyleBackColor = true;
            this.removeAuthLiteUsers.Visible = false;
            //
            // addAuthLiteUsers
            //
            this.addAuthLiteUsers.Location = new System.Drawing.Point(430, 318);
            this.addAuthLiteUsers.Name = "addAuthLiteUsers";
            this.addAuthLiteUsers.Size = new System.Drawing.Size(23, 23);
            this.addAuthLiteUsers.TabIndex = 8;
            this.addAuthLiteUsers.Text = "A&dd groups/users";
            this.addAuthLiteUsers.UseVisualStyleBackColor = true;
            this.addAuthLiteUsers.Visible = false;
            //
            // removeNonAuthLiteUsers
            //
            this.removeNonAuthLiteUsers.Location = new System.Drawing.Point(433, 409);
            this.removeNonAuthLiteUsers.Name = "removeNonAuthLiteUsers";
            this.removeNonAuthLiteUsers.Size = new System.Drawing.Size(22, 23);
            this.removeNonAuthLiteUsers.TabIndex = 6;
            this.removeNonAuthLiteUsers.Text = "&Remove selected";
            this.removeNonAuthLiteUsers.UseVisualStyleBackColor = true;
            this.removeNonAuthLiteUsers.Visible = false;
            //
            // addNonAuthLiteUsers
            //
            this.addNonAuthLiteUsers.Location = new System.Drawing.Point(433, 380);
            this.addNonAuthLiteUsers.Name = "addNonAuthLiteUsers";
            this.addNonAuthLiteUsers.Size = new System.Drawing.Size(22, 23);
            this.addNonAuthLiteUsers.TabIndex = 5;
            this.addNonAuthLiteUsers.Text = "&Add groups/users";
            this.addNonAuthLiteUsers.UseVisualStyleBackColor = true;
            this.addNonAuthLiteUsers.Visible = false;
            //
            // AuthLiteUsers
            //
            this.AuthLiteUsers.FormattingEnabled = true;
            this.AuthLiteUsers.Location = new System.Drawing.Point(372, 340);
            this.AuthLiteUsers.Name = "AuthLiteUsers";
            this.AuthLiteUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.AuthLiteUsers.Size = new System.Drawing.Size(50, 56);
            this.AuthLiteUsers.Sorted = true;
            this.AuthLiteUsers.TabIndex = 7;
            this.AuthLiteUsers.Visible = false;
            //
            // NonAuthLiteUsers
            //
            this.NonAuthLiteUsers.FormattingEnabled = true;
            this.NonAuthLiteUsers.Location = new System.Drawing.Point(372, 402);
            this.NonAuthLiteUsers.Name = "NonAuthLiteUsers";
            this.NonAuthLiteUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.NonAuthLiteUsers.Size = new System.Drawing.Size(50, 30);
            this.NonAuthLiteUsers.Sorted = true;
            this.NonAuthLiteUsers.TabIndex = 4;
            this.NonAuthLiteUsers.Visible = false;
            //
            // label28
            //
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(22, 20);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(410, 130);
            this.label28.TabIndex = 8;
            this.label28.Text = resources.GetString("label28.Text");
            //
            // tabBootstrap
            //
            this.tabBootstrap.Controls.Add(this.bootstrapClearGroup);
            this.tabBootstrap.Controls.Add(this.label42);
            this.tabBootstrap.Controls.Add(this.bootstrapGo);
            this.tabBootstrap.Controls.Add(this.bootstrapChooseGroup);
            this.tabBootstrap.Controls.Add(this.bootstrapGroup);
            this.tabBootstrap.Controls.Add(this.label55);
            this.tabBootstrap.Controls.Add(this.label52);
            this.tabBootstrap.Location = new System.Drawing.Point(4, 166);
            this.tabBootstrap.Name = "tabBootstrap";
            this.tabBootstrap.Padding = new System.Windows.Forms.Padding(3);
            this.tabBootstrap.Size = new System.Drawing.Size(466, 455);
            this.tabBootstrap.TabIndex = 13;
            this.tabBootstrap.Tag = "Global Configuration";
            this.tabBootstrap.Text = "Group for New Users";
            this.tabBootstrap.UseVisualStyleBackColor = true;
            //
            // bootstrapClearGroup
            //
            this.bootstrapClearGroup.Location = new System.Drawing.Point(397, 183);
            this.bootstrapClearGroup.Name = "bootstrapClearGroup";
            this.bootstrapClearGroup.Size = new System.Drawing.Size(30, 23);
            this.bootstrapClearGroup.TabIndex = 25;
            this.bootstrapClearGroup.Text = "X";
            this.bootstrapClearGroup.UseVisualStyleBackColor = true;
            this.bootstrapClearGroup.Click += new System.EventHandler(this.bootstrapClearGroup_Click);
            //
            // label42
            //
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(22, 59);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(384, 78);
            this.label42.TabIndex = 24;
            this.label42.Text = resources.GetString("label42.Text");
            //
            // bootstrapGo
            //
            this.bootstrapGo.Enabled = false;
            this.bootstrapGo.Location = new System.Drawing.Point(164, 428);
            this.bootstrapGo.Name = "bootstrapGo";
            this.bootstrapGo.Size = new System.Drawing.Size(138, 23);
            this.bootstrapGo.TabIndex = 23;
            this.bootstrapGo.Text = "&Apply changes";
            this.bootstrapGo.UseVisualStyleBackColor = true;
            this.bootstrapGo.Click += new System.EventHandler(this.bootstrapGo_Click);
            //
            // bootstrapChooseGroup
            //
            this.bootstrapChooseGroup.Location = new System.Drawing.Point(293, 183);
            this.bootstrapChooseGroup.Name = "bootstrapChooseGroup";
            this.bootstrapChooseGroup.Size = new System.Drawing.Size(98, 23);
            this.bootstrapChooseGroup.TabIndex = 6;
            this.bootstrapChooseGroup.Text = "Select Group...";
            this.bootstrapChooseGroup.UseVisualStyleBackColor = true;
            this.bootstrapChooseGroup.Click += new System.EventHandler(this.bootstrapChooseGroup_Click);
            //
            // bootstrapGroup
            //
            this.bootstrapGroup.Location = new System.Drawing.Point(25, 185);
            this.bootstrapGroup.Name = "bootstrapGroup";
            this.bootstrapGroup.ReadOnly = true;
            this.bootstrapGroup.Size = new System.Drawing.Size(262, 20);
            this.bootstrapGroup.TabIndex = 5;
            //
            // label55
            //
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(22, 169);
            this.label55.Name = "label55";
            this.label55.Size = new System.Drawing.Size(230, 13);
            this.label55.TabIndex = 3;
            this.label55.Text = "Automatically add new OTP users to this group:";
            //
            // label52
            //
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(22, 22);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(410, 26);
            this.label52.TabIndex = 2;
            this.label52.Text = "When a token is associated to a user account, that user will be added to this s" +
    "ecurity \r\ngroup.  Usually the \"AuthLite Users\" group";
            //
            // tabProvisioners
            //
            this.tabProvisioners.Controls.Add(this.settingsManagerGroupSelect);
            this.tabProvisioners.Controls.Add(this.recoveryOtpGroupSelect);
            this.tabProvisioners.Controls.Add(this.settingsManagerGroupClear);
            this.tabProvisioners.Controls.Add(this.recoveryOtpsGroupClear);
            this.tabProvisioners.Controls.Add(this.programAndImportGroupClear);
            this.tabProvisioners.Controls.Add(this.programAndImportGroupSelect);
            this.tabProvisioners.Controls.Add(this.settingsManagerGroup);
            this.tabProvisioners.Controls.Add(this.recoveryOtpsGroup);
            this.tabProvisioners.Controls.Add(this.programAndImportGroup);
            this.tabProvisioners.Controls.Add(this.label48);
            this.tabProvisioners.Controls.Add(this.ProvisionersGo);
            this.tabProvisioners.Controls.Add(this.label6);
            this.tabProvisioners.Controls.Add(this.label2);
            this.tabProvisioners.Controls.Add(this.label90);
            this.tabProvisioners.Controls.Add(this.label92);
            this.tabProvisioners.Controls.Add(this.label91);
            this.tabProvisioners.Controls.Add(this.label47);
            this.tabProvisioners.Location = new System.Drawing.Point(4, 166);
            this.tabProvisioners.Name = "tabProvisioners";
            this.tabProvisioners.Padding = new System.Windows.Forms.Padding(3);
            this.tabProvisioners.Size = new System.Drawing.Size(466, 455);
            this.tabProvisioners.TabIndex = 11;
            this.tabProvisioners.Tag = "Global Configuration";
            this.tabProvisioners.Text = "Administrative Groups";
            this.tabProvisioners.UseVisualStyleBackColor = true;
            //
            // settingsManagerGroupSelect
            //
            this.settingsManagerGroupSelect.Location = new System.Drawing.Point(304, 236);
            this.settingsManagerGroupSelect.Name = "settingsManagerGroupSelect";
            this.settingsManagerGroupSelect.Size = new System.Drawing.Size(98, 23);
            this.settingsManagerGroupSelect.TabIndex = 20;
            this.settingsManagerGroupSelect.Text = "Select Group...";
            this.settingsManagerGroupSelect.UseVisualStyleBackColor = true;
            this.settingsManagerGroupSelect.Click += new System.EventHandler(this.settingsManagerGroupSelect_Click);
            //
            // recoveryOtpGroupSelect
            //
            this.recoveryOtpGroupSelect.Location = new System.Drawing.Point(304, 159);
            this.recoveryOtpGroupSelect.Name = "recoveryOtpGroupSelect";
            this.recoveryOtpGroupSelect.Size = new System.Drawing.Size(98, 23);
            this.recoveryOtpGroupSelect.TabIndex = 17;
            this.recoveryOtpGroupSelect.Text = "Select Group...";
            this.recoveryOtpGroupSelect.UseVisualStyleBackColor = true;
            this.recoveryOtpGroupSelect.Click += new System.EventHandler(this.recoveryOtpsGroupSelect_Click);
            //
            // settingsManagerGroupClear
            //
            this.settingsManagerGroupClear.Location = new System.Drawing.Point(408, 236);
            this.settingsManagerGroupClear.Name = "settingsManagerGroupClear";
            this.settingsManagerGroupClear.Size = new System.Drawing.Size(30, 23);
            this.settingsManagerGroupClear.TabIndex = 21;
            this.settingsManagerGroupClear.Text = "X";
            this.settingsManagerGroupClear.UseVisualStyleBackColor = true;
            this.settingsManagerGroupClear.Click += new System.EventHandler(this.settingsManagerGroupClear_Click);
            //
            // recoveryOtpsGroupClear
            //
            this.recoveryOtpsGroupClear.Location = new System.Drawing.Point(408, 159);
            this.recoveryOtpsGroupClear.Name = "recoveryOtpsGroupClear";
            this.recoveryOtpsGroupClear.Size = new System.Drawing.Size(30, 23);
            this.recoveryOtpsGroupClear.TabIndex = 18;
            this.recoveryOtpsGroupClear.Text = "X";
            this.recoveryOtpsGroupClear.UseVisualStyleBackColor = true;
            this.recoveryOtpsGroupClear.Click += new System.EventHandler(this.recoveryOtpsGroupClear_Click);
            //
            // programAndImportGroupClear
            //
            this.programAndImportGroupClear.Location = new System.Drawing.Point(408, 82);
            this.programAndImportGroupClear.Name = "programAndImportGroupClear";
            this.programAndImportGroupClear.Size = new System.Drawing.Size(30, 23);
            this.programAndImportGroupClear.TabIndex = 15;
            this.programAndImportGroupClear.Text = "X";
            this.programAndImportGroupClear.UseVisualStyleBackColor = true;
            this.programAndImportGroupClear.Click += new System.EventHandler(this.programAndImportGroupClear_Click);
            //
            // programAndImportGroupSelect
            //
            this.programAndImportGroupSelect.Location = new System.Drawing.Point(304, 82);
            this.programAndImportGroupSelect.Name = "programAndImportGroupSelect";
            this.programAndImportGroupSelect.Size = new System.Drawing.Size(98, 23);
            this.programAndImportGroupSelect.TabIndex = 14;
            this.programAndImportGroupSelect.Text = "Select Group...";
            this.programAndImportGroupSelect.UseVisualStyleBackColor = true;
            this.programAndImportGroupSelect.Click += new System.EventHandler(this.programAndImportGroupSelect_Click);
            //
            // settingsManagerGroup
            //
            this.settingsManagerGroup.Location = new System.Drawing.Point(36, 238);
            this.settingsManagerGroup.Name = "settingsManagerGroup";
            this.settingsManagerGroup.ReadOnly = true;
            this.settingsManagerGroup.Size = new System.Drawing.Size(262, 20);
            this.settingsManagerGroup.TabIndex = 19;
            //
            // recoveryOtpsGroup
            //
            this.recoveryOtpsGroup.Location = new System.Drawing.Point(36, 161);
            this.recoveryOtpsGroup.Name = "recoveryOtpsGroup";
            this.recoveryOtpsGroup.ReadOnly = true;
            this.recoveryOtpsGroup.Size = new System.Drawing.Size(262, 20);
            this.recoveryOtpsGroup.TabIndex = 16;
            //
            // programAndImportGroup
            //
            this.programAndImportGroup.Location = new System.Drawing.Point(36, 84);
            this.programAndImportGroup.Name = "programAndImportGroup";
            this.programAndImportGroup.ReadOnly = true;
            this.programAndImportGroup.Size = new System.Drawing.Size(262, 20);
            this.programAndImportGroup.TabIndex = 13;
            //
            // label48
            //
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(22, 22);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(384, 26);
            this.label48.TabIndex = 12;
            this.label48.Text = "Here, you can choose groups of users that are delegated control over managing\r\nto" +
    "kens, viewing Recovery OTPs, and managing settings in this application.";
            //
            // ProvisionersGo
            //
            this.ProvisionersGo.Enabled = false;
            this.ProvisionersGo.Location = new System.Drawing.Point(164, 428);
            this.ProvisionersGo.Name = "ProvisionersGo";
            this.ProvisionersGo.Size = new System.Drawing.Size(138, 23);
            this.ProvisionersGo.TabIndex = 30;
            this.ProvisionersGo.Tag = "";
            this.ProvisionersGo.Text = "A&pply changes";
            this.ProvisionersGo.UseVisualStyleBackColor = true;
            this.ProvisionersGo.Click += new System.EventHandler(this.ProvisionersGo_Click);
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(33, 222);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(249, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Allowed to Manage AuthLite Configuration Settings:";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(33, 261);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(178, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "(Domain Admins are always allowed)";
            //
            // label90
            //
            this.label90.AutoSize = true;
            this.label90.Location = new System.Drawing.Point(33, 145);
            this.label90.Name = "label90";
            this.label90.Size = new System.Drawing.Size(158, 13);
            this.label90.TabIndex = 5;
            this.label90.Text = "Allowed to see Recovery OTPs:";
            //
            // label92
            //
            this.label92.AutoSize = true;
            this.label92.Location = new System.Drawing.Point(33, 184);
            this.label92.Name = "label92";
            this.label92.Size = new System.Drawing.Size(178, 13);
            this.label92.TabIndex = 5;
            this.label92.Text = "(Domain Admins are always allowed)";
            //
            // label91
            //
            this.label91.AutoSize = true;
            this.label91.Location = new System.Drawing.Point(33, 107);
            this.label91.Name = "label91";
            this.label91.Size = new System.Drawing.Size(178, 13);
            this.label91.TabIndex = 5;
            this.label91.Text = "(Domain Admins are always allowed)";
            //
            // label47
            //
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(33, 68);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(219, 13);
            this.label47.TabIndex = 5;
            this.label47.Text = "Allowed to program and import AuthLite keys:";
            //
            // tabLogonUI
            //
            this.tabLogonUI.Controls.Add(this.treatCKTLogonAs2FA);
            this.tabLogonUI.Controls.Add(this.treatCertificateLogonAs2FA);
            this.tabLogonUI.Controls.Add(this.logonSettingsCredprovForceDefault);
            this.tabLogonUI.Controls.Add(this.logonSettingsUPNSupport);
            this.tabLogonUI.Controls.Add(this.logonUIGo);
            this.tabLogonUI.Controls.Add(this.groupBox14);
            this.tabLogonUI.Controls.Add(this.label96);
            this.tabLogonUI.Location = new System.Drawing.Point(4, 166);
            this.tabLogonUI.Name = "tabLogonUI";
            this.tabLogonUI.Padding = new System.Windows.Forms.Padding(3);
            this.tabLogonUI.Size = new System.Drawing.Size(466, 455);
            this.tabLogonUI.TabIndex = 22;
            this.tabLogonUI.Tag = "Global Configuration";
            this.tabLogonUI.Text = "Logon Settings";
            this.tabLogonUI.UseVisualStyleBackColor = true;
            //
            // treatCKTLogonAs2FA
            //
            this.treatCKTLogonAs2FA.AutoSize = true;
            this.treatCKTLogonAs2FA.Location = new System.Drawing.Point(31, 311);
            this.treatCKTLogonAs2FA.Name = "treatCKTLogonAs2FA";
            this.treatCKTLogonAs2FA.Size = new System.Drawing.Size(318, 17);
            this.treatCKTLogonAs2FA.TabIndex = 15;
            this.treatCKTLogonAs2FA.Text = "Treat Cloud &Kerberos Trust Logons as 2-Factor Authentication";
            this.treatCKTLogonAs2FA.UseVisualStyleBackColor = true;
            this.treatCKTLogonAs2FA.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // treatCertificateLogonAs2FA
            //
            this.treatCertificateLogonAs2FA.AutoSize = true;
            this.treatCertificateLogonAs2FA.Location = new System.Drawing.Point(31, 288);
            this.treatCertificateLogonAs2FA.Name = "treatCertificateLogonAs2FA";
            this.treatCertificateLogonAs2FA.Size = new System.Drawing.Size(266, 17);
            this.treatCertificateLogonAs2FA.TabIndex = 14;
            this.treatCertificateLogonAs2FA.Text = "T&reat Certificate Logons as 2-Factor Authentication";
            this.treatCertificateLogonAs2FA.UseVisualStyleBackColor = true;
            this.treatCertificateLogonAs2FA.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // logonSettingsCredprovForceDefault
            //
            this.logonSettingsCredprovForceDefault.AutoSize = true;
            this.logonSettingsCredprovForceDefault.Location = new System.Drawing.Point(31, 251);
            this.logonSettingsCredprovForceDefault.Name = "logonSettingsCredprovForceDefault";
            this.logonSettingsCredprovForceDefault.Size = new System.Drawing.Size(224, 17);
            this.logonSettingsCredprovForceDefault.TabIndex = 13;
            this.logonSettingsCredprovForceDefault.Text = "&Force Credential provider default selection";
            this.logonSettingsCredprovForceDefault.UseVisualStyleBackColor = true;
            this.logonSettingsCredprovForceDefault.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // logonSettingsUPNSupport
            //
            this.logonSettingsUPNSupport.AutoSize = true;
            this.logonSettingsUPNSupport.Location = new System.Drawing.Point(31, 228);
            this.logonSettingsUPNSupport.Name = "logonSettingsUPNSupport";
            this.logonSettingsUPNSupport.Size = new System.Drawing.Size(205, 17);
            this.logonSettingsUPNSupport.TabIndex = 12;
            this.logonSettingsUPNSupport.Text = "&User Principal Name (UPN) translation";
            this.logonSettingsUPNSupport.UseVisualStyleBackColor = true;
            this.logonSettingsUPNSupport.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // logonUIGo
            //
            this.logonUIGo.Enabled = false;
            this.logonUIGo.Location = new System.Drawing.Point(164, 369);
            this.logonUIGo.Name = "logonUIGo";
            this.logonUIGo.Size = new System.Drawing.Size(138, 23);
            this.logonUIGo.TabIndex = 24;
            this.logonUIGo.Tag = "";
            this.logonUIGo.Text = "A&pply changes";
            this.logonUIGo.UseVisualStyleBackColor = true;
            this.logonUIGo.Click += new System.EventHandler(this.logonUIGo_Click);
            //
            // groupBox14
            //
            this.groupBox14.Controls.Add(this.logonUIOTPCleartext);
            this.groupBox14.Controls.Add(this.logonUISecondChance);
            this.groupBox14.Controls.Add(this.logonUIAlwaysShow);
            this.groupBox14.Controls.Add(this.label95);
            this.groupBox14.Controls.Add(this.logonUISmart);
            this.groupBox14.Controls.Add(this.logonUIDefault);
            this.groupBox14.Location = new System.Drawing.Point(25, 49);
            this.groupBox14.Name = "groupBox14";
            this.groupBox14.Size = new System.Drawing.Size(391, 163);
            this.groupBox14.TabIndex = 22;
            this.groupBox14.TabStop = false;
            this.groupBox14.Text = "Windows Logon UI behavior:";
            //
            // logonUIOTPCleartext
            //
            this.logonUIOTPCleartext.AutoSize = true;
            this.logonUIOTPCleartext.Location = new System.Drawing.Point(6, 135);
            this.logonUIOTPCleartext.Name = "logonUIOTPCleartext";
            this.logonUIOTPCleartext.Size = new System.Drawing.Size(222, 17);
            this.logonUIOTPCleartext.TabIndex = 11;
            this.logonUIOTPCleartext.Text = "Show &characters of OTP field in clear-text";
            this.logonUIOTPCleartext.UseVisualStyleBackColor = true;
            this.logonUIOTPCleartext.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // logonUISecondChance
            //
            this.logonUISecondChance.AutoSize = true;
            this.logonUISecondChance.Location = new System.Drawing.Point(24, 112);
            this.logonUISecondChance.Name = "logonUISecondChance";
            this.logonUISecondChance.Size = new System.Drawing.Size(244, 17);
            this.logonUISecondChance.TabIndex = 10;
            this.logonUISecondChance.Text = "Suppor&t two-step authentication (for RDP etc.)";
            this.logonUISecondChance.UseVisualStyleBackColor = true;
            this.logonUISecondChance.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // logonUIAlwaysShow
            //
            this.logonUIAlwaysShow.AutoSize = true;
            this.logonUIAlwaysShow.Location = new System.Drawing.Point(6, 89);
            this.logonUIAlwaysShow.Name = "logonUIAlwaysShow";
            this.logonUIAlwaysShow.Size = new System.Drawing.Size(133, 17);
            this.logonUIAlwaysShow.TabIndex = 1;
            this.logonUIAlwaysShow.TabStop = true;
            this.logonUIAlwaysShow.Text = "&Always show OTP field";
            this.logonUIAlwaysShow.UseVisualStyleBackColor = true;
            this.logonUIAlwaysShow.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // label95
            //
            this.label95.AutoSize = true;
            this.label95.Location = new System.Drawing.Point(6, 16);
            this.label95.Name = "label95";
            this.label95.Size = new System.Drawing.Size(378, 13);
            this.label95.TabIndex = 21;
            this.label95.Text = "NOTE: OTP field can only be shown with AuthLite installed on client machines.";
            //
            // logonUISmart
            //
            this.logonUISmart.AutoSize = true;
            this.logonUISmart.Location = new System.Drawing.Point(6, 66);
            this.logonUISmart.Name = "logonUISmart";
            this.logonUISmart.Size = new System.Drawing.Size(335, 17);
            this.logonUISmart.TabIndex = 1;
            this.logonUISmart.TabStop = true;
            this.logonUISmart.Text = "&Show OTP field to AuthLite users, support two-step authentication";
            this.logonUISmart.UseVisualStyleBackColor = true;
            this.logonUISmart.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // logonUIDefault
            //
            this.logonUIDefault.AutoSize = true;
            this.logonUIDefault.Location = new System.Drawing.Point(6, 43);
            this.logonUIDefault.Name = "logonUIDefault";
            this.logonUIDefault.Size = new System.Drawing.Size(375, 17);
            this.logonUIDefault.TabIndex = 1;
            this.logonUIDefault.TabStop = true;
            this.logonUIDefault.Text = "&Enter OTP in Username or Password field (allows override by Group policy)";
            this.logonUIDefault.UseVisualStyleBackColor = true;
            this.logonUIDefault.CheckedChanged += new System.EventHandler(this.logonUIItem_CheckedChanged);
            //
            // label96
            //
            this.label96.AutoSize = true;
            this.label96.Location = new System.Drawing.Point(22, 22);
            this.label96.Name = "label96";
            this.label96.Size = new System.Drawing.Size(271, 13);
            this.label96.TabIndex = 21;
            this.label96.Text = "Setting affecting the logon experience of AuthLite users.\r\n";
            //
            // tabNetworkServers
            //
            this.tabNetworkServers.Controls.Add(this.TwoFactorComputersGroupSelector);
            this.tabNetworkServers.Controls.Add(this.groupBox13);
            this.tabNetworkServers.Controls.Add(this.label29);
            this.tabNetworkServers.Controls.Add(this.TreatLdapClientAsSource);
            this.tabNetworkServers.Controls.Add(this.Forced2FCGo);
            this.tabNetworkServers.Controls.Add(this.label30);
            this.tabNetworkServers.Location = new System.Drawing.Point(4, 166);
            this.tabNetworkServers.Name = "tabNetworkServers";
            this.tabNetworkServers.Padding = new System.Windows.Forms.Padding(3);
            this.tabNetworkServers.Size = new System.Drawing.Size(466, 455);
            this.tabNetworkServers.TabIndex = 7;
            this.tabNetworkServers.Tag = "Global Configuration";
            this.tabNetworkServers.Text = "Forced 2-Factor Computers";
            this.tabNetworkServers.UseVisualStyleBackColor = true;
            this.tabNetworkServers.Enter += new System.EventHandler(this.tab2FC_Enter);
            //
            // TwoFactorComputersGroupSelector
            //
            this.TwoFactorComputersGroupSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TwoFactorComputersGroupSelector.FormattingEnabled = true;
            this.TwoFactorComputersGroupSelector.Location = new System.Drawing.Point(22, 196);
            this.TwoFactorComputersGroupSelector.Name = "TwoFactorComputersGroupSelector";
            this.TwoFactorComputersGroupSelector.Size = new System.Drawing.Size(253, 21);
            this.TwoFactorComputersGroupSelector.TabIndex = 14;
            this.TwoFactorComputersGroupSelector.SelectedIndexChanged += new System.EventHandler(this.TwoFactorComputersGroupSelector_SelectedIndexChanged);
            //
            // groupBox13
            //
            this.groupBox13.Controls.Add(this.label31);
            this.groupBox13.Controls.Add(this.denyAllowOneFactorLogon);
            this.groupBox13.Controls.Add(this.addDenyAllowOneFactorLogon);
            this.groupBox13.Controls.Add(this.add2FCNetRange);
            this.groupBox13.Controls.Add(this.removeDenyAllowOneFactorLogon);
            this.groupBox13.Controls.Add(this.Force2FAForUnknownHosts);
            this.groupBox13.Location = new System.Drawing.Point(17, 201);
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.Size = new System.Drawing.Size(420, 192);
            this.groupBox13.TabIndex = 34;
            this.groupBox13.TabStop = false;
            //
            // label31
            //
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(6, 26);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(290, 13);
            this.label31.TabIndex = 30;
            this.label31.Text = "Block One-Factor logon if the requesting computer matches:";
            //
            // denyAllowOneFactorLogon
            //
            this.denyAllowOneFactorLogon.FormattingEnabled = true;
            this.denyAllowOneFactorLogon.Location = new System.Drawing.Point(8, 42);
            this.denyAllowOneFactorLogon.Name = "denyAllowOneFactorLogon";
            this.denyAllowOneFactorLogon.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.denyAllowOneFactorLogon.Size = new System.Drawing.Size(253, 121);
            this.denyAllowOneFactorLogon.Sorted = true;
            this.denyAllowOneFactorLogon.TabIndex = 15;
            //
            // addDenyAllowOneFactorLogon
            //
            this.addDenyAllowOneFactorLogon.Location = new System.Drawing.Point(267, 71);
            this.addDenyAllowOneFactorLogon.Name = "addDenyAllowOneFactorLogon";
            this.addDenyAllowOneFactorLogon.Size = new System.Drawing.Size(138, 23);
            this.addDenyAllowOneFactorLogon.TabIndex = 27;
            this.addDenyAllowOneFactorLogon.Text = "A&dd groups/computers";
            this.addDenyAllowOneFactorLogon.UseVisualStyleBackColor = true;
            this.addDenyAllowOneFactorLogon.Click += new System.EventHandler(this.addDenyAllowOneFactorLogon_Click);
            //
            // add2FCNetRange
            //
            this.add2FCNetRange.Location = new System.Drawing.Point(267, 42);
            this.add2FCNetRange.Name = "add2FCNetRange";
            this.add2FCNetRange.Size = new System.Drawing.Size(138, 23);
            this.add2FCNetRange.TabIndex = 26;
            this.add2FCNetRange.Text = "A&dd &IP Net/Range";
            this.add2FCNetRange.UseVisualStyleBackColor = true;
            this.add2FCNetRange.Click += new System.EventHandler(this.add2FCNetRange_Click);
            //
            // removeDenyAllowOneFactorLogon
            //
            this.removeDenyAllowOneFactorLogon.Location = new System.Drawing.Point(267, 100);
            this.removeDenyAllowOneFactorLogon.Name = "removeDenyAllowOneFactorLogon";
            this.removeDenyAllowOneFactorLogon.Size = new System.Drawing.Size(138, 23);
            this.removeDenyAllowOneFactorLogon.TabIndex = 28;
            this.removeDenyAllowOneFactorLogon.Text = "R&emove selected";
            this.removeDenyAllowOneFactorLogon.UseVisualStyleBackColor = true;
            this.removeDenyAllowOneFactorLogon.Click += new System.EventHandler(this.removeDenyAllowOneFactorLogon_Click);
            //
            // Force2FAForUnknownHosts
            //
            this.Force2FAForUnknownHosts.AutoSize = true;
            this.Force2FAForUnknownHosts.Location = new System.Drawing.Point(8, 169);
            this.Force2FAForUnknownHosts.Name = "Force2FAForUnknownHosts";
            this.Force2FAForUnknownHosts.Size = new System.Drawing.Size(275, 17);
            this.Force2FAForUnknownHosts.TabIndex = 29;
            this.Force2FAForUnknownHosts.Text = "Treat all unknown machines as if they were in this list";
            this.Force2FAForUnknownHosts.UseVisualStyleBackColor = true;
            this.Force2FAForUnknownHosts.Visible = false;
            this.Force2FAForUnknownHosts.CheckedChanged += new System.EventHandler(this.Force2FAForUnknownHosts_CheckedChanged);
            //
            // label29
            //
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(19, 180);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(187, 13);
            this.label29.TabIndex = 32;
            this.label29.Text = "For users in this One-Factor tag group:";
            //
            // TreatLdapClientAsSource
            //
            this.TreatLdapClientAsSource.AutoSize = true;
            this.TreatLdapClientAsSource.Location = new System.Drawing.Point(25, 399);
            this.TreatLdapClientAsSource.Name = "TreatLdapClientAsSource";
            this.TreatLdapClientAsSource.Size = new System.Drawing.Size(348, 17);
            this.TreatLdapClientAsSource.TabIndex = 30;
            this.TreatLdapClientAsSource.Text = "For LDAP authentications, use client IP as the authentication source";
            this.TreatLdapClientAsSource.UseVisualStyleBackColor = true;
            //
            // Forced2FCGo
            //
            this.Forced2FCGo.Enabled = false;
            this.Forced2FCGo.Location = new System.Drawing.Point(164, 428);
            this.Forced2FCGo.Name = "Forced2FCGo";
            this.Forced2FCGo.Size = new System.Drawing.Size(138, 23);
            this.Forced2FCGo.TabIndex = 31;
            this.Forced2FCGo.Text = "A&pply changes";
            this.Forced2FCGo.UseVisualStyleBackColor = true;
            this.Forced2FCGo.Click += new System.EventHandler(this.Forced2FCGo_Click);
            //
            // label30
            //
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(22, 22);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(424, 143);
            this.label30.TabIndex = 16;
            this.label30.Text = resources.GetString("label30.Text");
            //
            // tabLogonRestrictions
            //
            this.tabLogonRestrictions.Controls.Add(this.LogonRestrictionsAddItemGroup);
            this.tabLogonRestrictions.Controls.Add(this.LogonRestrictionsGroupSelector);
            this.tabLogonRestrictions.Controls.Add(this.LogonRestrictionsControlGroup);
            this.tabLogonRestrictions.Controls.Add(this.label100);
            this.tabLogonRestrictions.Controls.Add(this.LogonRestrictionsGo);
            this.tabLogonRestrictions.Controls.Add(this.label101);
            this.tabLogonRestrictions.Location = new System.Drawing.Point(4, 166);
            this.tabLogonRestrictions.Name = "tabLogonRestrictions";
            this.tabLogonRestrictions.Padding = new System.Windows.Forms.Padding(3);
            this.tabLogonRestrictions.Size = new System.Drawing.Size(466, 455);
            this.tabLogonRestrictions.TabIndex = 24;
            this.tabLogonRestrictions.Tag = "Global Configuration";
            this.tabLogonRestrictions.Text = "Extra Logon Restrictions";
            this.tabLogonRestrictions.UseVisualStyleBackColor = true;
            this.tabLogonRestrictions.Enter += new System.EventHandler(this.tabLogonRestrictions_Enter);
            //
            // LogonRestrictionsAddItemGroup
            //
            this.LogonRestrictionsAddItemGroup.Location = new System.Drawing.Point(286, 183);
            this.LogonRestrictionsAddItemGroup.Name = "LogonRestrictionsAddItemGroup";
            this.LogonRestrictionsAddItemGroup.Size = new System.Drawing.Size(120, 23);
            this.LogonRestrictionsAddItemGroup.TabIndex = 21;
            this.LogonRestrictionsAddItemGroup.Text = "&Add Account Group";
            this.LogonRestrictionsAddItemGroup.UseVisualStyleBackColor = true;
            this.LogonRestrictionsAddItemGroup.Click += new System.EventHandler(this.LogonRestrictionsAddItemGroup_Click);
            //
            // LogonRestrictionsGroupSelector
            //
            this.LogonRestrictionsGroupSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LogonRestrictionsGroupSelector.FormattingEnabled = true;
            this.LogonRestrictionsGroupSelector.Location = new System.Drawing.Point(24, 185);
            this.LogonRestrictionsGroupSelector.Name = "LogonRestrictionsGroupSelector";
            this.LogonRestrictionsGroupSelector.Size = new System.Drawing.Size(253, 21);
            this.LogonRestrictionsGroupSelector.TabIndex = 20;
            this.LogonRestrictionsGroupSelector.SelectedIndexChanged += new System.EventHandler(this.LogonRestrictionsGroupSelector_SelectedIndexChanged);
            //
            // LogonRestrictionsControlGroup
            //
            this.LogonRestrictionsControlGroup.Controls.Add(this.LogonRestrictionsRestrict);
            this.LogonRestrictionsControlGroup.Controls.Add(this.LogonRestrictionsAllowAll);
            this.LogonRestrictionsControlGroup.Controls.Add(this.LogonRestrictionsAllowList);
            this.LogonRestrictionsControlGroup.Controls.Add(this.LogonRestrictionsAddSymbolic);
            this.LogonRestrictionsControlGroup.Controls.Add(this.LogonRestrictionsAddIPRange);
            this.LogonRestrictionsControlGroup.Controls.Add(this.LogonRestrictionsRemove);
            this.LogonRestrictionsControlGroup.Location = new System.Drawing.Point(19, 190);
            this.LogonRestrictionsControlGroup.Name = "LogonRestrictionsControlGroup";
            this.LogonRestrictionsControlGroup.Size = new System.Drawing.Size(420, 201);
            this.LogonRestrictionsControlGroup.TabIndex = 40;
            this.LogonRestrictionsControlGroup.TabStop = false;
            //
            // LogonRestrictionsRestrict
            //
            this.LogonRestrictionsRestrict.AutoSize = true;
            this.LogonRestrictionsRestrict.Location = new System.Drawing.Point(6, 47);
            this.LogonRestrictionsRestrict.Name = "LogonRestrictionsRestrict";
            this.LogonRestrictionsRestrict.Size = new System.Drawing.Size(160, 17);
            this.LogonRestrictionsRestrict.TabIndex = 32;
            this.LogonRestrictionsRestrict.TabStop = true;
            this.LogonRestrictionsRestrict.Text = "&Restrict to logon ONLY from:";
            this.LogonRestrictionsRestrict.UseVisualStyleBackColor = true;
            this.LogonRestrictionsRestrict.CheckedChanged += new System.EventHandler(this.LogonRestrictionsAllowAll_CheckedChanged);
            //
            // LogonRestrictionsAllowAll
            //
            this.LogonRestrictionsAllowAll.AutoSize = true;
            this.LogonRestrictionsAllowAll.Location = new System.Drawing.Point(6, 30);
            this.LogonRestrictionsAllowAll.Name = "LogonRestrictionsAllowAll";
            this.LogonRestrictionsAllowAll.Size = new System.Drawing.Size(157, 17);
            this.LogonRestrictionsAllowAll.TabIndex = 31;
            this.LogonRestrictionsAllowAll.TabStop = true;
            this.LogonRestrictionsAllowAll.Text = "&Do not add extra restrictions";
            this.LogonRestrictionsAllowAll.UseVisualStyleBackColor = true;
            this.LogonRestrictionsAllowAll.CheckedChanged += new System.EventHandler(this.LogonRestrictionsAllowAll_CheckedChanged);
            //
            // LogonRestrictionsAllowList
            //
            this.LogonRestrictionsAllowList.FormattingEnabled = true;
            this.LogonRestrictionsAllowList.Location = new System.Drawing.Point(8, 70);
            this.LogonRestrictionsAllowList.Name = "LogonRestrictionsAllowList";
            this.LogonRestrictionsAllowList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.LogonRestrictionsAllowList.Size = new System.Drawing.Size(253, 121);
            this.LogonRestrictionsAllowList.Sorted = true;
            this.LogonRestrictionsAllowList.TabIndex = 33;
            //
            // LogonRestrictionsAddSymbolic
            //
            this.LogonRestrictionsAddSymbolic.Location = new System.Drawing.Point(267, 99);
            this.LogonRestrictionsAddSymbolic.Name = "LogonRestrictionsAddSymbolic";
            this.LogonRestrictionsAddSymbolic.Size = new System.Drawing.Size(138, 23);
            this.LogonRestrictionsAddSymbolic.TabIndex = 35;
            this.LogonRestrictionsAddSymbolic.Text = "A&dd computer/group";
            this.LogonRestrictionsAddSymbolic.UseVisualStyleBackColor = true;
            this.LogonRestrictionsAddSymbolic.Click += new System.EventHandler(this.LogonRestrictionsAddSymbolic_Click);
            //
            // LogonRestrictionsAddIPRange
            //
            this.LogonRestrictionsAddIPRange.Location = new System.Drawing.Point(267, 70);
            this.LogonRestrictionsAddIPRange.Name = "LogonRestrictionsAddIPRange";
            this.LogonRestrictionsAddIPRange.Size = new System.Drawing.Size(138, 23);
            this.LogonRestrictionsAddIPRange.TabIndex = 34;
            this.LogonRestrictionsAddIPRange.Text = "A&dd &IP Net/Range";
            this.LogonRestrictionsAddIPRange.UseVisualStyleBackColor = true;
            this.LogonRestrictionsAddIPRange.Click += new System.EventHandler(this.LogonRestrictionsAddIPRange_Click);
            //
            // LogonRestrictionsRemove
            //
            this.LogonRestrictionsRemove.Location = new System.Drawing.Point(267, 128);
            this.LogonRestrictionsRemove.Name = "LogonRestrictionsRemove";
            this.LogonRestrictionsRemove.Size = new System.Drawing.Size(138, 23);
            this.LogonRestrictionsRemove.TabIndex = 36;
            this.LogonRestrictionsRemove.Text = "R&emove selected";
            this.LogonRestrictionsRemove.UseVisualStyleBackColor = true;
            this.LogonRestrictionsRemove.Click += new System.EventHandler(this.LogonRestrictionsRemove_Click);
            //
            // label100
            //
            this.label100.AutoSize = true;
            this.label100.Location = new System.Drawing.Point(21, 169);
            this.label100.Name = "label100";
            this.label100.Size = new System.Drawing.Size(152, 13);
            this.label100.TabIndex = 39;
            this.label100.Text = "For users in this security group:";
            //
            // LogonRestrictionsGo
            //
            this.LogonRestrictionsGo.Enabled = false;
            this.LogonRestrictionsGo.Location = new System.Drawing.Point(166, 397);
            this.LogonRestrictionsGo.Name = "LogonRestrictionsGo";
            this.LogonRestrictionsGo.Size = new System.Drawing.Size(138, 23);
            this.LogonRestrictionsGo.TabIndex = 50;
            this.LogonRestrictionsGo.Text = "A&pply changes";
            this.LogonRestrictionsGo.UseVisualStyleBackColor = true;
            this.LogonRestrictionsGo.Click += new System.EventHandler(this.LogonRestrictionsGo_Click);
            //
            // label101
            //
            this.label101.AutoSize = true;
            this.label101.Location = new System.Drawing.Point(24, 22);
            this.label101.Name = "label101";
            this.label101.Size = new System.Drawing.Size(403, 130);
            this.label101.TabIndex = 36;
            this.label101.Text = resources.GetString("label101.Text");
            //
            // tabReplayBehavior
            //
            this.tabReplayBehavior.Controls.Add(this.label81);
            this.tabReplayBehavior.Controls.Add(this.npsPapCanReplay);
            this.tabReplayBehavior.Controls.Add(this.inferReplayWindow);
            this.tabReplayBehavior.Controls.Add(this.replayBehaviorGo);
            this.tabReplayBehavior.Controls.Add(this.groupBox10);
            this.tabReplayBehavior.Controls.Add(this.label27);
            this.tabReplayBehavior.Location = new System.Drawing.Point(4, 166);
            this.tabReplayBehavior.Name = "tabReplayBehavior";
            this.tabReplayBehavior.Padding = new System.Windows.Forms.Padding(3);
            this.tabReplayBehavior.Size = new System.Drawing.Size(466, 455);
            this.tabReplayBehavior.TabIndex = 20;
            this.tabReplayBehavior.Tag = "Global Configuration";
            this.tabReplayBehavior.Text = "Replay Behavior";
            this.tabReplayBehavior.UseVisualStyleBackColor = true;
            //
            // label81
            //
            this.label81.AutoSize = true;
            this.label81.Location = new System.Drawing.Point(48, 301);
            this.label81.Name = "label81";
            this.label81.Size = new System.Drawing.Size(349, 13);
            this.label81.TabIndex = 20;
            this.label81.Text = "(This feature requires the time to be closely synchronized across all DCs!)";
            //
            // npsPapCanReplay
            //
            this.npsPapCanReplay.AutoSize = true;
            this.npsPapCanReplay.Location = new System.Drawing.Point(31, 323);
            this.npsPapCanReplay.Name = "npsPapCanReplay";
            this.npsPapCanReplay.Size = new System.Drawing.Size(350, 17);
            this.npsPapCanReplay.TabIndex = 19;
            this.npsPapCanReplay.Text = "Allow NPS 1-factor PAP validations to participate in Replay Windows";
            this.npsPapCanReplay.UseVisualStyleBackColor = true;
            this.npsPapCanReplay.CheckedChanged += new System.EventHandler(this.replayBehavior_CheckedChanged);
            //
            // inferReplayWindow
            //
            this.inferReplayWindow.AutoSize = true;
            this.inferReplayWindow.Location = new System.Drawing.Point(31, 284);
            this.inferReplayWindow.Name = "inferReplayWindow";
            this.inferReplayWindow.Size = new System.Drawing.Size(265, 17);
            this.inferReplayWindow.TabIndex = 18;
            this.inferReplayWindow.Text = "Infer Replay Windows between Domain Controllers";
            this.inferReplayWindow.UseVisualStyleBackColor = true;
            this.inferReplayWindow.CheckedChanged += new System.EventHandler(this.replayBehavior_CheckedChanged);
            //
            // replayBehaviorGo
            //
            this.replayBehaviorGo.Enabled = false;
            this.replayBehaviorGo.Location = new System.Drawing.Point(164, 358);
            this.replayBehaviorGo.Name = "replayBehaviorGo";
            this.replayBehaviorGo.Size = new System.Drawing.Size(138, 23);
            this.replayBehaviorGo.TabIndex = 20;
            this.replayBehaviorGo.Tag = "";
            this.replayBehaviorGo.Text = "A&pply changes";
            this.replayBehaviorGo.UseVisualStyleBackColor = true;
            this.replayBehaviorGo.Click += new System.EventHandler(this.replayBehaviorGo_Click);
            //
            // groupBox10
            //
            this.groupBox10.Controls.Add(this.treatBadReplayAs1FA);
            this.groupBox10.Controls.Add(this.treatBadReplayAsFail);
            this.groupBox10.Location = new System.Drawing.Point(25, 189);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new System.Drawing.Size(391, 79);
            this.groupBox10.TabIndex = 3;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "When a replayed OTP is rejected:";
            //
            // treatBadReplayAs1FA
            //
            this.treatBadReplayAs1FA.AutoSize = true;
            this.treatBadReplayAs1FA.Location = new System.Drawing.Point(6, 47);
            this.treatBadReplayAs1FA.Name = "treatBadReplayAs1FA";
            this.treatBadReplayAs1FA.Size = new System.Drawing.Size(258, 17);
            this.treatBadReplayAs1FA.TabIndex = 1;
            this.treatBadReplayAs1FA.TabStop = true;
            this.treatBadReplayAs1FA.Text = "Retry as if it was a 1-factor authentication attempt";
            this.treatBadReplayAs1FA.UseVisualStyleBackColor = true;
            this.treatBadReplayAs1FA.CheckedChanged += new System.EventHandler(this.replayBehavior_CheckedChanged);
            //
            // treatBadReplayAsFail
            //
            this.treatBadReplayAsFail.AutoSize = true;
            this.treatBadReplayAsFail.Location = new System.Drawing.Point(6, 24);
            this.treatBadReplayAsFail.Name = "treatBadReplayAsFail";
            this.treatBadReplayAsFail.Size = new System.Drawing.Size(194, 17);
            this.treatBadReplayAsFail.TabIndex = 1;
            this.treatBadReplayAsFail.TabStop = true;
            this.treatBadReplayAsFail.Text = "Make the authentication attempt fail";
            this.treatBadReplayAsFail.UseVisualStyleBackColor = true;
            this.treatBadReplayAsFail.CheckedChanged += new System.EventHandler(this.replayBehavior_CheckedChanged);
            //
            // label27
            //
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(22, 22);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(375, 143);
            this.label27.TabIndex = 0;
            this.label27.Text = resources.GetString("label27.Text");
            //
            // tabReplayWindow
            //
            this.tabReplayWindow.Controls.Add(this.ReplayWindowRemove);
            this.tabReplayWindow.Controls.Add(this.ReplayWindowEdit);
            this.tabReplayWindow.Controls.Add(this.ReplayWindowAdd);
            this.tabReplayWindow.Controls.Add(this.label49);
            this.tabReplayWindow.Controls.Add(this.ReplayWindowsList);
            this.tabReplayWindow.Controls.Add(this.ReplayWindowGo);
            this.tabReplayWindow.Controls.Add(this.label40);
            this.tabReplayWindow.Location = new System.Drawing.Point(4, 166);
            this.tabReplayWindow.Name = "tabReplayWindow";
            this.tabReplayWindow.Padding = new System.Windows.Forms.Padding(3);
            this.tabReplayWindow.Size = new System.Drawing.Size(466, 455);
            this.tabReplayWindow.TabIndex = 9;
            this.tabReplayWindow.Tag = "Global Configuration";
            this.tabReplayWindow.Text = "Replay Windows";
            this.tabReplayWindow.UseVisualStyleBackColor = true;
            //
            // ReplayWindowRemove
            //
            this.ReplayWindowRemove.Location = new System.Drawing.Point(335, 272);
            this.ReplayWindowRemove.Name = "ReplayWindowRemove";
            this.ReplayWindowRemove.Size = new System.Drawing.Size(83, 42);
            this.ReplayWindowRemove.TabIndex = 12;
            this.ReplayWindowRemove.Text = "&Remove selected";
            this.ReplayWindowRemove.UseVisualStyleBackColor = true;
            this.ReplayWindowRemove.Click += new System.EventHandler(this.ReplayWindowRemove_Click);
            //
            // ReplayWindowEdit
            //
            this.ReplayWindowEdit.Location = new System.Drawing.Point(335, 224);
            this.ReplayWindowEdit.Name = "ReplayWindowEdit";
            this.ReplayWindowEdit.Size = new System.Drawing.Size(83, 42);
            this.ReplayWindowEdit.TabIndex = 11;
            this.ReplayWindowEdit.Text = "&Edit window";
            this.ReplayWindowEdit.UseVisualStyleBackColor = true;
            this.ReplayWindowEdit.Click += new System.EventHandler(this.ReplayWindowEdit_Click);
            //
            // ReplayWindowAdd
            //
            this.ReplayWindowAdd.Location = new System.Drawing.Point(335, 176);
            this.ReplayWindowAdd.Name = "ReplayWindowAdd";
            this.ReplayWindowAdd.Size = new System.Drawing.Size(83, 42);
            this.ReplayWindowAdd.TabIndex = 11;
            this.ReplayWindowAdd.Text = "Add &window";
            this.ReplayWindowAdd.UseVisualStyleBackColor = true;
            this.ReplayWindowAdd.Click += new System.EventHandler(this.ReplayWindowAdd_Click);
            //
            // label49
            //
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(22, 160);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(87, 13);
            this.label49.TabIndex = 10;
            this.label49.Text = "Replay Windows";
            //
            // ReplayWindowsList
            //
            this.ReplayWindowsList.FormatString = "{0} seconds";
            this.ReplayWindowsList.FormattingEnabled = true;
            this.ReplayWindowsList.HorizontalScrollbar = true;
            this.ReplayWindowsList.Location = new System.Drawing.Point(25, 176);
            this.ReplayWindowsList.Name = "ReplayWindowsList";
            this.ReplayWindowsList.Size = new System.Drawing.Size(304, 173);
            this.ReplayWindowsList.Sorted = true;
            this.ReplayWindowsList.TabIndex = 9;
            //
            // ReplayWindowGo
            //
            this.ReplayWindowGo.Location = new System.Drawing.Point(178, 368);
            this.ReplayWindowGo.Name = "ReplayWindowGo";
            this.ReplayWindowGo.Size = new System.Drawing.Size(108, 23);
            this.ReplayWindowGo.TabIndex = 30;
            this.ReplayWindowGo.Text = "&Apply changes";
            this.ReplayWindowGo.UseVisualStyleBackColor = true;
            this.ReplayWindowGo.Click += new System.EventHandler(this.ReplayWindowGo_Click);
            //
            // label40
            //
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(22, 22);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(411, 78);
            this.label40.TabIndex = 0;
            this.label40.Text = resources.GetString("label40.Text");
            //
            // tabLdapPermissions
            //
            this.tabLdapPermissions.Controls.Add(this.ldapAddIPRange);
            this.tabLdapPermissions.Controls.Add(this.ldapCacheSeconds);
            this.tabLdapPermissions.Controls.Add(this.label65);
            this.tabLdapPermissions.Controls.Add(this.label58);
            this.tabLdapPermissions.Controls.Add(this.LdapGo);
            this.tabLdapPermissions.Controls.Add(this.ldapRemove);
            this.tabLdapPermissions.Controls.Add(this.ldapAdd);
            this.tabLdapPermissions.Controls.Add(this.label59);
            this.tabLdapPermissions.Controls.Add(this.allowedLdap);
            this.tabLdapPermissions.Location = new System.Drawing.Point(4, 166);
            this.tabLdapPermissions.Name = "tabLdapPermissions";
            this.tabLdapPermissions.Padding = new System.Windows.Forms.Padding(3);
            this.tabLdapPermissions.Size = new System.Drawing.Size(466, 455);
            this.tabLdapPermissions.TabIndex = 14;
            this.tabLdapPermissions.Tag = "Global Configuration";
            this.tabLdapPermissions.Text = "LDAP Permissions";
            this.tabLdapPermissions.UseVisualStyleBackColor = true;
            //
            // ldapAddIPRange
            //
            this.ldapAddIPRange.Location = new System.Drawing.Point(295, 183);
            this.ldapAddIPRange.Name = "ldapAddIPRange";
            this.ldapAddIPRange.Size = new System.Drawing.Size(138, 23);
            this.ldapAddIPRange.TabIndex = 14;
            this.ldapAddIPRange.Text = "A&dd &IP Net/Range";
            this.ldapAddIPRange.UseVisualStyleBackColor = true;
            this.ldapAddIPRange.Click += new System.EventHandler(this.ldapAddIPRange_Click);
            //
            // ldapCacheSeconds
            //
            this.ldapCacheSeconds.Location = new System.Drawing.Point(36, 318);
            this.ldapCacheSeconds.Name = "ldapCacheSeconds";
            this.ldapCacheSeconds.Size = new System.Drawing.Size(62, 20);
            this.ldapCacheSeconds.TabIndex = 17;
            this.ldapCacheSeconds.TextChanged += new System.EventHandler(this.ldapCacheSeconds_TextChanged);
            //
            // label65
            //
            this.label65.AutoSize = true;
            this.label65.Location = new System.Drawing.Point(33, 302);
            this.label65.Name = "label65";
            this.label65.Size = new System.Drawing.Size(208, 13);
            this.label65.TabIndex = 19;
            this.label65.Text = "Number of seconds to cache LDAP OTPs:";
            //
            // label58
            //
            this.label58.AutoSize = true;
            this.label58.Location = new System.Drawing.Point(22, 22);
            this.label58.Name = "label58";
            this.label58.Size = new System.Drawing.Size(419, 104);
            this.label58.TabIndex = 18;
            this.label58.Text = resources.GetString("label58.Text");
            //
            // LdapGo
            //
            this.LdapGo.Enabled = false;
            this.LdapGo.Location = new System.Drawing.Point(164, 428);
            this.LdapGo.Name = "LdapGo";
            this.LdapGo.Size = new System.Drawing.Size(138, 23);
            this.LdapGo.TabIndex = 18;
            this.LdapGo.Tag = "";
            this.LdapGo.Text = "A&pply changes";
            this.LdapGo.UseVisualStyleBackColor = true;
            this.LdapGo.Click += new System.EventHandler(this.LdapGo_Click);
            //
            // ldapRemove
            //
            this.ldapRemove.Location = new System.Drawing.Point(295, 241);
            this.ldapRemove.Name = "ldapRemove";
            this.ldapRemove.Size = new System.Drawing.Size(138, 23);
            this.ldapRemove.TabIndex = 16;
            this.ldapRemove.Text = "&Remove selected";
            this.ldapRemove.UseVisualStyleBackColor = true;
            this.ldapRemove.Click += new System.EventHandler(this.ldapRemove_Click);
            //
            // ldapAdd
            //
            this.ldapAdd.Location = new System.Drawing.Point(295, 212);
            this.ldapAdd.Name = "ldapAdd";
            this.ldapAdd.Size = new System.Drawing.Size(138, 23);
            this.ldapAdd.TabIndex = 15;
            this.ldapAdd.Text = "&Add groups/computers";
            this.ldapAdd.UseVisualStyleBackColor = true;
            this.ldapAdd.Click += new System.EventHandler(this.ldapAdd_Click);
            //
            // label59
            //
            this.label59.AutoSize = true;
            this.label59.Location = new System.Drawing.Point(33, 168);
            this.label59.Name = "label59";
            this.label59.Size = new System.Drawing.Size(273, 13);
            this.label59.TabIndex = 14;
            this.label59.Text = "Client computers allowed to use OTP from LDAP lookup:";
            //
            // allowedLdap
            //
            this.allowedLdap.FormattingEnabled = true;
            this.allowedLdap.Location = new System.Drawing.Point(36, 184);
            this.allowedLdap.Name = "allowedLdap";
            this.allowedLdap.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.allowedLdap.Size = new System.Drawing.Size(253, 95);
            this.allowedLdap.Sorted = true;
            this.allowedLdap.TabIndex = 13;
            //
            // tabSticky2FA
            //
            this.tabSticky2FA.Controls.Add(this.sticky2FAAddIPRange);
            this.tabSticky2FA.Controls.Add(this.label61);
            this.tabSticky2FA.Controls.Add(this.Sticky2FAGo);
            this.tabSticky2FA.Controls.Add(this.sticky2FARemove);
            this.tabSticky2FA.Controls.Add(this.sticky2FAAdd);
            this.tabSticky2FA.Controls.Add(this.label62);
            this.tabSticky2FA.Controls.Add(this.allowedStickyOtp);
            this.tabSticky2FA.Location = new System.Drawing.Point(4, 166);
            this.tabSticky2FA.Name = "tabSticky2FA";
            this.tabSticky2FA.Padding = new System.Windows.Forms.Padding(3);
            this.tabSticky2FA.Size = new System.Drawing.Size(466, 455);
            this.tabSticky2FA.TabIndex = 16;
            this.tabSticky2FA.Tag = "Global Configuration";
            this.tabSticky2FA.Text = "Sticky 2-Factor Computers";
            this.tabSticky2FA.UseVisualStyleBackColor = true;
            //
            // sticky2FAAddIPRange
            //
            this.sticky2FAAddIPRange.Location = new System.Drawing.Point(295, 193);
            this.sticky2FAAddIPRange.Name = "sticky2FAAddIPRange";
            this.sticky2FAAddIPRange.Size = new System.Drawing.Size(138, 23);
            this.sticky2FAAddIPRange.TabIndex = 20;
            this.sticky2FAAddIPRange.Text = "A&dd &IP Net/Range";
            this.sticky2FAAddIPRange.UseVisualStyleBackColor = true;
            this.sticky2FAAddIPRange.Click += new System.EventHandler(this.sticky2FAAddIPRange_Click);
            //
            // label61
            //
            this.label61.AutoSize = true;
            this.label61.Location = new System.Drawing.Point(22, 22);
            this.label61.Name = "label61";
            this.label61.Size = new System.Drawing.Size(425, 130);
            this.label61.TabIndex = 24;
            this.label61.Text = resources.GetString("label61.Text");
            //
            // Sticky2FAGo
            //
            this.Sticky2FAGo.Enabled = false;
            this.Sticky2FAGo.Location = new System.Drawing.Point(164, 428);
            this.Sticky2FAGo.Name = "Sticky2FAGo";
            this.Sticky2FAGo.Size = new System.Drawing.Size(138, 23);
            this.Sticky2FAGo.TabIndex = 23;
            this.Sticky2FAGo.Tag = "";
            this.Sticky2FAGo.Text = "A&pply changes";
            this.Sticky2FAGo.UseVisualStyleBackColor = true;
            this.Sticky2FAGo.Click += new System.EventHandler(this.Sticky2FAGo_Click);
            //
            // sticky2FARemove
            //
            this.sticky2FARemove.Location = new System.Drawing.Point(295, 251);
            this.sticky2FARemove.Name = "sticky2FARemove";
            this.sticky2FARemove.Size = new System.Drawing.Size(138, 23);
            this.sticky2FARemove.TabIndex = 22;
            this.sticky2FARemove.Text = "&Remove selected";
            this.sticky2FARemove.UseVisualStyleBackColor = true;
            this.sticky2FARemove.Click += new System.EventHandler(this.sticky2FARemove_Click);
            //
            // sticky2FAAdd
            //
            this.sticky2FAAdd.Location = new System.Drawing.Point(295, 222);
            this.sticky2FAAdd.Name = "sticky2FAAdd";
            this.sticky2FAAdd.Size = new System.Drawing.Size(138, 23);
            this.sticky2FAAdd.TabIndex = 21;
            this.sticky2FAAdd.Text = "&Add groups/computers";
            this.sticky2FAAdd.UseVisualStyleBackColor = true;
            this.sticky2FAAdd.Click += new System.EventHandler(this.sticky2FAAdd_Click);
            //
            // label62
            //
            this.label62.AutoSize = true;
            this.label62.Location = new System.Drawing.Point(33, 177);
            this.label62.Name = "label62";
            this.label62.Size = new System.Drawing.Size(219, 13);
            this.label62.TabIndex = 20;
            this.label62.Text = "Client computers allowed to use sticky OTPs:";
            //
            // allowedStickyOtp
            //
            this.allowedStickyOtp.FormattingEnabled = true;
            this.allowedStickyOtp.Location = new System.Drawing.Point(36, 193);
            this.allowedStickyOtp.Name = "allowedStickyOtp";
            this.allowedStickyOtp.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.allowedStickyOtp.Size = new System.Drawing.Size(253, 95);
            this.allowedStickyOtp.Sorted = true;
            this.allowedStickyOtp.TabIndex = 19;
            //
            // tabPretend2FC
            //
            this.tabPretend2FC.Controls.Add(this.PretendTwoFactorComputersGroupSelector);
            this.tabPretend2FC.Controls.Add(this.groupBox15);
            this.tabPretend2FC.Controls.Add(this.label98);
            this.tabPretend2FC.Controls.Add(this.Pretend2FCGo);
            this.tabPretend2FC.Controls.Add(this.label99);
            this.tabPretend2FC.Location = new System.Drawing.Point(4, 166);
            this.tabPretend2FC.Name = "tabPretend2FC";
            this.tabPretend2FC.Padding = new System.Windows.Forms.Padding(3);
            this.tabPretend2FC.Size = new System.Drawing.Size(466, 455);
            this.tabPretend2FC.TabIndex = 23;
            this.tabPretend2FC.Tag = "Global Configuration";
            this.tabPretend2FC.Text = "Pretend 2-Factor Computers";
            this.tabPretend2FC.UseVisualStyleBackColor = true;
            this.tabPretend2FC.Enter += new System.EventHandler(this.tabPretend2FC_Enter);
            //
            // PretendTwoFactorComputersGroupSelector
            //
            this.PretendTwoFactorComputersGroupSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PretendTwoFactorComputersGroupSelector.FormattingEnabled = true;
            this.PretendTwoFactorComputersGroupSelector.Location = new System.Drawing.Point(22, 196);
            this.PretendTwoFactorComputersGroupSelector.Name = "PretendTwoFactorComputersGroupSelector";
            this.PretendTwoFactorComputersGroupSelector.Size = new System.Drawing.Size(253, 21);
            this.PretendTwoFactorComputersGroupSelector.TabIndex = 14;
            this.PretendTwoFactorComputersGroupSelector.SelectedIndexChanged += new System.EventHandler(this.PretendTwoFactorComputersGroupSelector_SelectedIndexChanged);
            //
            // groupBox15
            //
            this.groupBox15.Controls.Add(this.label97);
            this.groupBox15.Controls.Add(this.allowPretend2FC);
            this.groupBox15.Controls.Add(this.addPretend2FC);
            this.groupBox15.Controls.Add(this.addPretend2FCNetRange);
            this.groupBox15.Controls.Add(this.removePretend2FC);
            this.groupBox15.Location = new System.Drawing.Point(17, 201);
            this.groupBox15.Name = "groupBox15";
            this.groupBox15.Size = new System.Drawing.Size(420, 178);
            this.groupBox15.TabIndex = 34;
            this.groupBox15.TabStop = false;
            //
            // label97
            //
            this.label97.AutoSize = true;
            this.label97.Location = new System.Drawing.Point(6, 26);
            this.label97.Name = "label97";
            this.label97.Size = new System.Drawing.Size(290, 13);
            this.label97.TabIndex = 30;
            this.label97.Text = "Block One-Factor logon if the requesting computer matches:";
            //
            // allowPretend2FC
            //
            this.allowPretend2FC.FormattingEnabled = true;
            this.allowPretend2FC.Location = new System.Drawing.Point(8, 42);
            this.allowPretend2FC.Name = "allowPretend2FC";
            this.allowPretend2FC.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.allowPretend2FC.Size = new System.Drawing.Size(253, 121);
            this.allowPretend2FC.Sorted = true;
            this.allowPretend2FC.TabIndex = 15;
            //
            // addPretend2FC
            //
            this.addPretend2FC.Location = new System.Drawing.Point(267, 71);
            this.addPretend2FC.Name = "addPretend2FC";
            this.addPretend2FC.Size = new System.Drawing.Size(138, 23);
            this.addPretend2FC.TabIndex = 27;
            this.addPretend2FC.Text = "A&dd groups/computers";
            this.addPretend2FC.UseVisualStyleBackColor = true;
            this.addPretend2FC.Click += new System.EventHandler(this.addPretend2FC_Click);
            //
            // addPretend2FCNetRange
            //
            this.addPretend2FCNetRange.Location = new System.Drawing.Point(267, 42);
            this.addPretend2FCNetRange.Name = "addPretend2FCNetRange";
            this.addPretend2FCNetRange.Size = new System.Drawing.Size(138, 23);
            this.addPretend2FCNetRange.TabIndex = 26;
            this.addPretend2FCNetRange.Text = "A&dd &IP Net/Range";
            this.addPretend2FCNetRange.UseVisualStyleBackColor = true;
            this.addPretend2FCNetRange.Click += new System.EventHandler(this.addPretend2FCNetRange_Click);
            //
            // removePretend2FC
            //
            this.removePretend2FC.Location = new System.Drawing.Point(267, 100);
            this.removePretend2FC.Name = "removePretend2FC";
            this.removePretend2FC.Size = new System.Drawing.Size(138, 23);
            this.removePretend2FC.TabIndex = 28;
            this.removePretend2FC.Text = "R&emove selected";
            this.removePretend2FC.UseVisualStyleBackColor = true;
            this.removePretend2FC.Click += new System.EventHandler(this.removePretend2FC_Click);
            //
            // label98
            //
            this.label98.AutoSize = true;
            this.label98.Location = new System.Drawing.Point(19, 180);
            this.label98.Name = "label98";
            this.label98.Size = new System.Drawing.Size(187, 13);
            this.label98.TabIndex = 32;
            this.label98.Text = "For users in this One-Factor tag group:";
            //
            // Pretend2FCGo
            //
            this.Pretend2FCGo.Enabled = false;
            this.Pretend2FCGo.Location = new System.Drawing.Point(164, 399);
            this.Pretend2FCGo.Name = "Pretend2FCGo";
            this.Pretend2FCGo.Size = new System.Drawing.Size(138, 23);
            this.Pretend2FCGo.TabIndex = 31;
            this.Pretend2FCGo.Text = "A&pply changes";
            this.Pretend2FCGo.UseVisualStyleBackColor = true;
            this.Pretend2FCGo.Click += new System.EventHandler(this.Pretend2FCGo_Click);
            //
            // label99
            //
            this.label99.AutoSize = true;
            this.label99.Location = new System.Drawing.Point(22, 22);
            this.label99.Name = "label99";
            this.label99.Size = new System.Drawing.Size(418, 143);
            this.label99.TabIndex = 16;
            this.label99.Text = resources.GetString("label99.Text");
            //
            // tabNameResolution
            //
            this.tabNameResolution.Controls.Add(this.nameResolutionGo);
            this.tabNameResolution.Controls.Add(this.useDnsForTracking);
            this.tabNameResolution.Controls.Add(this.label60);
            this.tabNameResolution.Location = new System.Drawing.Point(4, 166);
            this.tabNameResolution.Name = "tabNameResolution";
            this.tabNameResolution.Padding = new System.Windows.Forms.Padding(3);
            this.tabNameResolution.Size = new System.Drawing.Size(466, 455);
            this.tabNameResolution.TabIndex = 15;
            this.tabNameResolution.Tag = "Global Configuration";
            this.tabNameResolution.Text = "Computer Name Tracking";
            this.tabNameResolution.UseVisualStyleBackColor = true;
            //
            // nameResolutionGo
            //
            this.nameResolutionGo.Enabled = false;
            this.nameResolutionGo.Location = new System.Drawing.Point(164, 428);
            this.nameResolutionGo.Name = "nameResolutionGo";
            this.nameResolutionGo.Size = new System.Drawing.Size(138, 23);
            this.nameResolutionGo.TabIndex = 24;
            this.nameResolutionGo.Text = "&Apply changes";
            this.nameResolutionGo.UseVisualStyleBackColor = true;
            this.nameResolutionGo.Click += new System.EventHandler(this.nameResolutionGo_Click);
            //
            // useDnsForTracking
            //
            this.useDnsForTracking.AutoSize = true;
            this.useDnsForTracking.Location = new System.Drawing.Point(25, 161);
            this.useDnsForTracking.Name = "useDnsForTracking";
            this.useDnsForTracking.Size = new System.Drawing.Size(389, 17);
            this.useDnsForTracking.TabIndex = 2;
            this.useDnsForTracking.Text = "Cache IP addresses of symbolic computer names using DNS forward lookups";
            this.useDnsForTracking.UseVisualStyleBackColor = true;
            this.useDnsForTracking.CheckedChanged += new System.EventHandler(this.trackComputerIPs_CheckedChanged);
            //
            // label60
            //
            this.label60.AutoSize = true;
            this.label60.Location = new System.Drawing.Point(22, 22);
            this.label60.Name = "label60";
            this.label60.Size = new System.Drawing.Size(444, 117);
            this.label60.TabIndex = 0;
            this.label60.Text = resources.GetString("label60.Text");
            //
            // tabTokenSettings
            //
            this.tabTokenSettings.Controls.Add(this.groupBox11);
            this.tabTokenSettings.Controls.Add(this.tokenSettingsGo);
            this.tabTokenSettings.Controls.Add(this.oathTokenDigits);
            this.tabTokenSettings.Controls.Add(this.label64);
            this.tabTokenSettings.Controls.Add(this.yubikeyPublicIDBytes);
            this.tabTokenSettings.Controls.Add(this.label63);
            this.tabTokenSettings.Controls.Add(this.label57);
            this.tabTokenSettings.Location = new System.Drawing.Point(4, 166);
            this.tabTokenSettings.Name = "tabTokenSettings";
            this.tabTokenSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabTokenSettings.Size = new System.Drawing.Size(466, 455);
            this.tabTokenSettings.TabIndex = 19;
            this.tabTokenSettings.Tag = "Global Configuration";
            this.tabTokenSettings.Text = "Token Settings";
            this.tabTokenSettings.UseVisualStyleBackColor = true;
            //
            // groupBox11
            //
            this.groupBox11.Controls.Add(this.label87);
            this.groupBox11.Controls.Add(this.label83);
            this.groupBox11.Controls.Add(this.OktaAPIKey);
            this.groupBox11.Controls.Add(this.OktaBaseUrl);
            this.groupBox11.Location = new System.Drawing.Point(25, 163);
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.Size = new System.Drawing.Size(412, 128);
            this.groupBox11.TabIndex = 19;
            this.groupBox11.TabStop = false;
            this.groupBox11.Text = "Okta cloud service OTP Integration  ( Note: OATH digits must = 6 )";
            //
            // label87
            //
            this.label87.AutoSize = true;
            this.label87.Location = new System.Drawing.Point(14, 72);
            this.label87.Name = "label87";
            this.label87.Size = new System.Drawing.Size(152, 13);
            this.label87.TabIndex = 0;
            this.label87.Text = "Okta API Key ( Read access ):";
            //
            // label83
            //
            this.label83.AutoSize = true;
            this.label83.Location = new System.Drawing.Point(14, 24);
            this.label83.Name = "label83";
            this.label83.Size = new System.Drawing.Size(191, 13);
            this.label83.TabIndex = 0;
            this.label83.Text = "Okta subdomain URL in  https://  form:";
            //
            // OktaAPIKey
            //
            this.OktaAPIKey.Location = new System.Drawing.Point(17, 88);
            this.OktaAPIKey.Name = "OktaAPIKey";
            this.OktaAPIKey.PasswordChar = '*';
            this.OktaAPIKey.Size = new System.Drawing.Size(377, 20);
            this.OktaAPIKey.TabIndex = 4;
            this.OktaAPIKey.TextChanged += new System.EventHandler(this.TokenSettingsChanged);
            //
            // OktaBaseUrl
            //
            this.OktaBaseUrl.Location = new System.Drawing.Point(17, 40);
            this.OktaBaseUrl.Name = "OktaBaseUrl";
            this.OktaBaseUrl.Size = new System.Drawing.Size(377, 20);
            this.OktaBaseUrl.TabIndex = 3;
            this.OktaBaseUrl.TextChanged += new System.EventHandler(this.TokenSettingsChanged);
            //
            // tokenSettingsGo
            //
            this.tokenSettingsGo.Enabled = false;
            this.tokenSettingsGo.Location = new System.Drawing.Point(152, 315);
            this.tokenSettingsGo.Name = "tokenSettingsGo";
            this.tokenSettingsGo.Size = new System.Drawing.Size(138, 23);
            this.tokenSettingsGo.TabIndex = 18;
            this.tokenSettingsGo.Tag = "";
            this.tokenSettingsGo.Text = "A&pply changes";
            this.tokenSettingsGo.UseVisualStyleBackColor = true;
            this.tokenSettingsGo.Click += new System.EventHandler(this.tokenSettingsGo_Click);
            //
            // oathTokenDigits
            //
            this.oathTokenDigits.Location = new System.Drawing.Point(25, 127);
            this.oathTokenDigits.Name = "oathTokenDigits";
            this.oathTokenDigits.Size = new System.Drawing.Size(46, 20);
            this.oathTokenDigits.TabIndex = 2;
            this.oathTokenDigits.TextChanged += new System.EventHandler(this.TokenSettingsChanged);
            //
            // label64
            //
            this.label64.AutoSize = true;
            this.label64.Location = new System.Drawing.Point(22, 111);
            this.label64.Name = "label64";
            this.label64.Size = new System.Drawing.Size(181, 13);
            this.label64.TabIndex = 0;
            this.label64.Text = "OATH token digits (6-8, 0 to disable):";
            //
            // yubikeyPublicIDBytes
            //
            this.yubikeyPublicIDBytes.Location = new System.Drawing.Point(25, 77);
            this.yubikeyPublicIDBytes.Name = "yubikeyPublicIDBytes";
            this.yubikeyPublicIDBytes.Size = new System.Drawing.Size(46, 20);
            this.yubikeyPublicIDBytes.TabIndex = 1;
            this.yubikeyPublicIDBytes.TextChanged += new System.EventHandler(this.TokenSettingsChanged);
            //
            // label63
            //
            this.label63.AutoSize = true;
            this.label63.Location = new System.Drawing.Point(22, 61);
            this.label63.Name = "label63";
            this.label63.Size = new System.Drawing.Size(176, 13);
            this.label63.TabIndex = 0;
            this.label63.Text = "Yubikey Public ID byte length (2-16)";
            //
            // label57
            //
            this.label57.AutoSize = true;
            this.label57.Location = new System.Drawing.Point(22, 22);
            this.label57.Name = "label57";
            this.label57.Size = new System.Drawing.Size(345, 13);
            this.label57.TabIndex = 0;
            this.label57.Text = "Configure the details of the OTP tokens will be used in this environment.";
            //
            // tabEventLog
            //
            this.tabEventLog.Controls.Add(this.AdvancedDebugLogSettings);
            this.tabEventLog.Controls.Add(this.UNCLogPath);
            this.tabEventLog.Controls.Add(this.label84);
            this.tabEventLog.Controls.Add(this.label82);
            this.tabEventLog.Controls.Add(this.eventLogGo);
            this.tabEventLog.Controls.Add(this.label76);
            this.tabEventLog.Controls.Add(this.label75);
            this.tabEventLog.Controls.Add(this.label74);
            this.tabEventLog.Controls.Add(this.label80);
            this.tabEventLog.Controls.Add(this.label79);
            this.tabEventLog.Controls.Add(this.label78);
            this.tabEventLog.Controls.Add(this.label86);
            this.tabEventLog.Controls.Add(this.label77);
            this.tabEventLog.Controls.Add(this.label85);
            this.tabEventLog.Controls.Add(this.label73);
            this.tabEventLog.Controls.Add(this.eventLevel);
            this.tabEventLog.Controls.Add(this.label72);
            this.tabEventLog.Location = new System.Drawing.Point(4, 166);
            this.tabEventLog.Name = "tabEventLog";
            this.tabEventLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabEventLog.Size = new System.Drawing.Size(466, 455);
            this.tabEventLog.TabIndex = 21;
            this.tabEventLog.Tag = "Global Configuration";
            this.tabEventLog.Text = "Event Log";
            this.tabEventLog.UseVisualStyleBackColor = true;
            //
            // AdvancedDebugLogSettings
            //
            this.AdvancedDebugLogSettings.Location = new System.Drawing.Point(28, 354);
            this.AdvancedDebugLogSettings.Name = "AdvancedDebugLogSettings";
            this.AdvancedDebugLogSettings.Size = new System.Drawing.Size(181, 23);
            this.AdvancedDebugLogSettings.TabIndex = 21;
            this.AdvancedDebugLogSettings.Text = "Advanced Logging Settings";
            this.AdvancedDebugLogSettings.UseVisualStyleBackColor = true;
            this.AdvancedDebugLogSettings.Click += new System.EventHandler(this.AdvancedDebugLogSettings_Click);
            //
            // UNCLogPath
            //
            this.UNCLogPath.Location = new System.Drawing.Point(28, 306);
            this.UNCLogPath.Name = "UNCLogPath";
            this.UNCLogPath.Size = new System.Drawing.Size(400, 20);
            this.UNCLogPath.TabIndex = 10;
            this.UNCLogPath.TextChanged += new System.EventHandler(this.EventLog_TextChanged);
            //
            // label84
            //
            this.label84.AutoSize = true;
            this.label84.Location = new System.Drawing.Point(25, 329);
            this.label84.Name = "label84";
            this.label84.Size = new System.Drawing.Size(340, 13);
            this.label84.TabIndex = 20;
            this.label84.Text = "( If blank, logs will go to each host\'s Network Service %TEMP% folder )";
            //
            // label82
            //
            this.label82.AutoSize = true;
            this.label82.Location = new System.Drawing.Point(25, 290);
            this.label82.Name = "label82";
            this.label82.Size = new System.Drawing.Size(351, 13);
            this.label82.TabIndex = 20;
            this.label82.Text = "\\\\UNC-named Shared folder to collect debug logs from all AuthLite hosts:";
            //
            // eventLogGo
            //
            this.eventLogGo.Enabled = false;
            this.eventLogGo.Location = new System.Drawing.Point(164, 424);
            this.eventLogGo.Name = "eventLogGo";
            this.eventLogGo.Size = new System.Drawing.Size(138, 23);
            this.eventLogGo.TabIndex = 19;
            this.eventLogGo.Tag = "";
            this.eventLogGo.Text = "A&pply changes";
            this.eventLogGo.UseVisualStyleBackColor = true;
            this.eventLogGo.Click += new System.EventHandler(this.eventLogGo_Click);
            //
            // label76
            //
            this.label76.AutoSize = true;
            this.label76.Location = new System.Drawing.Point(180, 248);
            this.label76.Name = "label76";
            this.label76.Size = new System.Drawing.Size(29, 13);
            this.label76.TabIndex = 5;
            this.label76.Text = "Error";
            //
            // label75
            //
            this.label75.AutoSize = true;
            this.label75.Location = new System.Drawing.Point(162, 209);
            this.label75.Name = "label75";
            this.label75.Size = new System.Drawing.Size(47, 13);
            this.label75.TabIndex = 4;
            this.label75.Text = "Warning";
            //
            // label74
            //
            this.label74.AutoSize = true;
            this.label74.Location = new System.Drawing.Point(150, 174);
            this.label74.Name = "label74";
            this.label74.Size = new System.Drawing.Size(59, 13);
            this.label74.TabIndex = 3;
            this.label74.Text = "Information";
            //
            // label80
            //
            this.label80.AutoSize = true;
            this.label80.Location = new System.Drawing.Point(257, 248);
            this.label80.Name = "label80";
            this.label80.Size = new System.Drawing.Size(61, 13);
            this.label80.TabIndex = 2;
            this.label80.Text = "(only errors)";
            //
            // label79
            //
            this.label79.AutoSize = true;
            this.label79.Location = new System.Drawing.Point(260, 209);
            this.label79.Name = "label79";
            this.label79.Size = new System.Drawing.Size(91, 13);
            this.label79.TabIndex = 2;
            this.label79.Text = "(important events)";
            //
            // label78
            //
            this.label78.AutoSize = true;
            this.label78.Location = new System.Drawing.Point(260, 174);
            this.label78.Name = "label78";
            this.label78.Size = new System.Drawing.Size(58, 13);
            this.label78.TabIndex = 2;
            this.label78.Text = "(all events)";
            //
            // label86
            //
            this.label86.AutoSize = true;
            this.label86.Location = new System.Drawing.Point(260, 99);
            this.label86.Name = "label86";
            this.label86.Size = new System.Drawing.Size(100, 13);
            this.label86.TabIndex = 2;
            this.label86.Text = "(for troubleshooting)";
            //
            // label77
            //
            this.label77.AutoSize = true;
            this.label77.Location = new System.Drawing.Point(260, 136);
            this.label77.Name = "label77";
            this.label77.Size = new System.Drawing.Size(100, 13);
            this.label77.TabIndex = 2;
            this.label77.Text = "(for troubleshooting)";
            //
            // label85
            //
            this.label85.AutoSize = true;
            this.label85.Location = new System.Drawing.Point(170, 99);
            this.label85.Name = "label85";
            this.label85.Size = new System.Drawing.Size(35, 13);
            this.label85.TabIndex = 2;
            this.label85.Text = "Trace";
            //
            // label73
            //
            this.label73.AutoSize = true;
            this.label73.Location = new System.Drawing.Point(170, 136);
            this.label73.Name = "label73";
            this.label73.Size = new System.Drawing.Size(39, 13);
            this.label73.TabIndex = 2;
            this.label73.Text = "Debug";
            //
            // eventLevel
            //
            this.eventLevel.LargeChange = 1;
            this.eventLevel.Location = new System.Drawing.Point(213, 93);
            this.eventLevel.Maximum = 4;
            this.eventLevel.Name = "eventLevel";
            this.eventLevel.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.eventLevel.Size = new System.Drawing.Size(45, 176);
            this.eventLevel.TabIndex = 1;
            this.eventLevel.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.eventLevel.Value = 2;
            this.eventLevel.ValueChanged += new System.EventHandler(this.eventLevel_ValueChanged);
            //
            // label72
            //
            this.label72.AutoSize = true;
            this.label72.Location = new System.Drawing.Point(22, 22);
            this.label72.Name = "label72";
            this.label72.Size = new System.Drawing.Size(406, 52);
            this.label72.TabIndex = 0;
            this.label72.Text = "AuthLite logs events into the \"AuthLite Security\" Event Log on each system where" +
    " it \r\nis installed.\r\n\r\nYou can adjust the global level of logging here.";
            //
            // tabPageAdminControl
            //
            this.tabPageAdminControl.Controls.Add(this.label50);
            this.tabPageAdminControl.Location = new System.Drawing.Point(4, 166);
            this.tabPageAdminControl.Name = "tabPageAdminControl";
            this.tabPageAdminControl.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAdminControl.Size = new System.Drawing.Size(466, 455);
            this.tabPageAdminControl.TabIndex = 17;
            this.tabPageAdminControl.Tag = "Configuration";
            this.tabPageAdminControl.Text = "Admin Control";
            this.tabPageAdminControl.UseVisualStyleBackColor = true;
            //
            // label50
            //
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(20, 20);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(313, 39);
            this.label50.TabIndex = 0;
            this.label50.Text = "Welcome to AuthLite!\r\n\r\nThe configuration is being managed by your system admin" +
    "istrator.";
            //
            // tabExtraKeys
            //
            this.tabExtraKeys.Controls.Add(this.CloneGo);
            this.tabExtraKeys.Controls.Add(this.groupBox3);
            this.tabExtraKeys.Controls.Add(this.groupBox2);
            this.tabExtraKeys.Controls.Add(this.groupBox1);
            this.tabExtraKeys.Controls.Add(this.label7);
            this.tabExtraKeys.Location = new System.Drawing.Point(4, 166);
            this.tabExtraKeys.Name = "tabExtraKeys";
            this.tabExtraKeys.Padding = new System.Windows.Forms.Padding(3);
            this.tabExtraKeys.Size = new System.Drawing.Size(466, 455);
            this.tabExtraKeys.TabIndex = 1;
            this.tabExtraKeys.Tag = "Management Tasks";
            this.tabExtraKeys.Text = "My Integrated Keys";
            this.tabExtraKeys.UseVisualStyleBackColor = true;
            //
            // CloneGo
            //
            this.CloneGo.Location = new System.Drawing.Point(147, 419);
            this.CloneGo.Name = "CloneGo";
            this.CloneGo.Size = new System.Drawing.Size(173, 23);
            this.CloneGo.TabIndex = 3;
            this.CloneGo.Text = "&Program integrated-mode key";
            this.CloneGo.UseVisualStyleBackColor = true;
            //
            // groupBox3
            //
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Location = new System.Drawing.Point(25, 339);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(379, 57);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "STEP 3 : ";
            //
            // label13
            //
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(18, 25);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(339, 13);
            this.label13.TabIndex = 2;
            this.label13.Text = "Plug in a new, BLANK key that you want to associate to your account.";
            //
            // groupBox2
            //
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Location = new System.Drawing.Point(25, 268);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(379, 57);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "STEP 2 : ";
            //
            // label12
            //
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(18, 25);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(265, 13);
            this.label12.TabIndex = 2;
            this.label12.Text = "UNPLUG your existing AuthLite key from the USB port.";
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.Password);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.AuthLiteKey);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Location = new System.Drawing.Point(25, 88);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(379, 168);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "STEP 1 : ";
            //
            // label11
            //
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(44, 133);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(80, 13);
            this.label11.TabIndex = 3;
            this.label11.Text = "Your password:";
            //
            // Password
            //
            this.Password.Location = new System.Drawing.Point(130, 130);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '*';
            this.Password.Size = new System.Drawing.Size(198, 20);
            this.Password.TabIndex = 2;
            //
            // label9
            //
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(18, 76);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(106, 13);
            this.label9.TabIndex = 3;
            this.label9.Text = "Current AuthLite key:";
            //
            // AuthLiteKey
            //
            this.AuthLiteKey.Location = new System.Drawing.Point(130, 73);
            this.AuthLiteKey.Name = "AuthLiteKey";
            this.AuthLiteKey.PasswordChar = 'l';
            this.AuthLiteKey.Size = new System.Drawing.Size(198, 20);
            this.AuthLiteKey.TabIndex = 1;
            this.AuthLiteKey.GotFocus += new System.EventHandler(this.AuthLiteKey_GotFocus);
            //
            // label10
            //
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(18, 107);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(182, 13);
            this.label10.TabIndex = 2;
            this.label10.Text = "Next, enter your account\'s password.";
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(18, 24);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(306, 39);
            this.label8.TabIndex = 2;
            this.label8.Text = "Plug in a working key that is programmed to your account now. \r\nClick the text b" +
    "ox below and and touch the key\'s green ring \r\nto enter the secure AuthLite toke" +
    "n.";
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(22, 22);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(417, 39);
            this.label7.TabIndex = 0;
            this.label7.Text = "Here you can program additional AuthLite keys to work with your Windows account" +
    ".\r\n\r\n(To set up the FIRST key, press CTRL+ALT+DELETE and select \"Change Password" +
    "\")";
            //
            // tabRadius
            //
            this.tabRadius.Controls.Add(this.label22);
            this.tabRadius.Controls.Add(this.radiusOn);
            this.tabRadius.Controls.Add(this.radiusGo);
            this.tabRadius.Controls.Add(this.groupBox5);
            this.tabRadius.Location = new System.Drawing.Point(4, 166);
            this.tabRadius.Name = "tabRadius";
            this.tabRadius.Padding = new System.Windows.Forms.Padding(3);
            this.tabRadius.Size = new System.Drawing.Size(466, 455);
            this.tabRadius.TabIndex = 4;
            this.tabRadius.Tag = "Local Machine Config";
            this.tabRadius.Text = "Built-in RADIUS Service";
            this.tabRadius.UseVisualStyleBackColor = true;
            //
            // label22
            //
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(129, 296);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(208, 13);
            this.label22.TabIndex = 6;
            this.label22.Text = "(Takes effect after AuthLite service restart)";
            //
            // radiusOn
            //
            this.radiusOn.AutoSize = true;
            this.radiusOn.BackColor = System.Drawing.Color.Transparent;
            this.radiusOn.Location = new System.Drawing.Point(33, 18);
            this.radiusOn.Name = "radiusOn";
            this.radiusOn.Size = new System.Drawing.Size(294, 17);
            this.radiusOn.TabIndex = 1;
            this.radiusOn.Text = "AuthLite\'s built-in RADIUS service is active on this server";
            this.radiusOn.UseVisualStyleBackColor = false;
            this.radiusOn.CheckedChanged += new System.EventHandler(this.radiusOn_CheckedChanged);
            //
            // radiusGo
            //
            this.radiusGo.Location = new System.Drawing.Point(179, 270);
            this.radiusGo.Name = "radiusGo";
            this.radiusGo.Size = new System.Drawing.Size(108, 23);
            this.radiusGo.TabIndex = 7;
            this.radiusGo.Text = "&Apply changes";
            this.radiusGo.UseVisualStyleBackColor = true;
            this.radiusGo.Click += new System.EventHandler(this.radiusGo_Click);
            //
            // groupBox5
            //
            this.groupBox5.Controls.Add(this.ShowRadiusSecret);
            this.groupBox5.Controls.Add(this.groupBox6);
            this.groupBox5.Controls.Add(this.radiusSecret);
            this.groupBox5.Controls.Add(this.radiusPort);
            this.groupBox5.Controls.Add(this.label21);
            this.groupBox5.Controls.Add(this.label20);
            this.groupBox5.Location = new System.Drawing.Point(22, 21);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(417, 243);
            this.groupBox5.TabIndex = 2;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "                                                                   ";
            //
            // ShowRadiusSecret
            //
            this.ShowRadiusSecret.Location = new System.Drawing.Point(342, 47);
            this.ShowRadiusSecret.Name = "ShowRadiusSecret";
            this.ShowRadiusSecret.Size = new System.Drawing.Size(49, 23);
            this.ShowRadiusSecret.TabIndex = 5;
            this.ShowRadiusSecret.Text = "(show)";
            this.ShowRadiusSecret.UseVisualStyleBackColor = true;
            this.ShowRadiusSecret.Click += new System.EventHandler(this.ShowRadiusSecret_Click);
            //
            // groupBox6
            //
            this.groupBox6.Controls.Add(this.PermitLaxDomainHandling);
            this.groupBox6.Controls.Add(this.RadiusAuthPap);
            this.groupBox6.Controls.Add(this.RadiusAuthOneFactor);
            this.groupBox6.Controls.Add(this.RadiusAuthTwoFactor);
            this.groupBox6.Location = new System.Drawing.Point(24, 86);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(367, 122);
            this.groupBox6.TabIndex = 6;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Authentication mode";
            //
            // PermitLaxDomainHandling
            //
            this.PermitLaxDomainHandling.AutoSize = true;
            this.PermitLaxDomainHandling.Location = new System.Drawing.Point(30, 92);
            this.PermitLaxDomainHandling.Name = "PermitLaxDomainHandling";
            this.PermitLaxDomainHandling.Size = new System.Drawing.Size(255, 17);
            this.PermitLaxDomainHandling.TabIndex = 3;
            this.PermitLaxDomainHandling.Text = "Permit requests that don\'t send the domain name";
            this.PermitLaxDomainHandling.UseVisualStyleBackColor = true;
            //
            // RadiusAuthPap
            //
            this.RadiusAuthPap.AutoSize = true;
            this.RadiusAuthPap.Location = new System.Drawing.Point(14, 69);
            this.RadiusAuthPap.Name = "RadiusAuthPap";
            this.RadiusAuthPap.Size = new System.Drawing.Size(322, 17);
            this.RadiusAuthPap.TabIndex = 2;
            this.RadiusAuthPap.TabStop = true;
            this.RadiusAuthPap.Text = "One factor PAP: Domain\\username, and OTP in password field";
            this.RadiusAuthPap.UseVisualStyleBackColor = true;
            this.RadiusAuthPap.CheckedChanged += new System.EventHandler(this.RadiusAuthPap_CheckedChanged);
            //
            // RadiusAuthOneFactor
            //
            this.RadiusAuthOneFactor.AutoSize = true;
            this.RadiusAuthOneFactor.Location = new System.Drawing.Point(14, 46);
            this.RadiusAuthOneFactor.Name = "RadiusAuthOneFactor";
            this.RadiusAuthOneFactor.Size = new System.Drawing.Size(328, 17);
            this.RadiusAuthOneFactor.TabIndex = 1;
            this.RadiusAuthOneFactor.TabStop = true;
            this.RadiusAuthOneFactor.Text = "One factor MS-CHAPv2: OTP in username field, blank password";
            this.RadiusAuthOneFactor.UseVisualStyleBackColor = true;
            //
            // RadiusAuthTwoFactor
            //
            this.RadiusAuthTwoFactor.AutoSize = true;
            this.RadiusAuthTwoFactor.Location = new System.Drawing.Point(14, 23);
            this.RadiusAuthTwoFactor.Name = "RadiusAuthTwoFactor";
            this.RadiusAuthTwoFactor.Size = new System.Drawing.Size(321, 17);
            this.RadiusAuthTwoFactor.TabIndex = 0;
            this.RadiusAuthTwoFactor.TabStop = true;
            this.RadiusAuthTwoFactor.Text = "Two factor MS-CHAPv2: OTP in username field, and password";
            this.RadiusAuthTwoFactor.UseVisualStyleBackColor = true;
            //
            // radiusSecret
            //
            this.radiusSecret.Location = new System.Drawing.Point(117, 49);
            this.radiusSecret.Name = "radiusSecret";
            this.radiusSecret.PasswordChar = '*';
            this.radiusSecret.Size = new System.Drawing.Size(223, 20);
            this.radiusSecret.TabIndex = 4;
            //
            // radiusPort
            //
            this.radiusPort.Location = new System.Drawing.Point(117, 23);
            this.radiusPort.Name = "radiusPort";
            this.radiusPort.Size = new System.Drawing.Size(79, 20);
            this.radiusPort.TabIndex = 3;
            //
            // label21
            //
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(21, 52);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(90, 13);
            this.label21.TabIndex = 3;
            this.label21.Text = "Preshared secret:";
            //
            // label20
            //
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(82, 26);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(29, 13);
            this.label20.TabIndex = 3;
            this.label20.Text = "Port:";
            //
            // tabForceIntegrated
            //
            this.tabForceIntegrated.Controls.Add(this.adminForceGo);
            this.tabForceIntegrated.Controls.Add(this.adminForceRemove);
            this.tabForceIntegrated.Controls.Add(this.adminForceAdd);
            this.tabForceIntegrated.Controls.Add(this.adminOptOutRemove);
            this.tabForceIntegrated.Controls.Add(this.adminOptOutAdd);
            this.tabForceIntegrated.Controls.Add(this.label19);
            this.tabForceIntegrated.Controls.Add(this.label18);
            this.tabForceIntegrated.Controls.Add(this.adminForceGroupsUsers);
            this.tabForceIntegrated.Controls.Add(this.adminOptOutGroupsUsers);
            this.tabForceIntegrated.Controls.Add(this.label17);
            this.tabForceIntegrated.Location = new System.Drawing.Point(4, 166);
            this.tabForceIntegrated.Name = "tabForceIntegrated";
            this.tabForceIntegrated.Padding = new System.Windows.Forms.Padding(3);
            this.tabForceIntegrated.Size = new System.Drawing.Size(466, 455);
            this.tabForceIntegrated.TabIndex = 3;
            this.tabForceIntegrated.Tag = "Global Configuration";
            this.tabForceIntegrated.Text = "Integrated User Forcing";
            this.tabForceIntegrated.UseVisualStyleBackColor = true;
            //
            // adminForceGo
            //
            this.adminForceGo.Enabled = false;
            this.adminForceGo.Location = new System.Drawing.Point(164, 428);
            this.adminForceGo.Name = "adminForceGo";
            this.adminForceGo.Size = new System.Drawing.Size(138, 23);
            this.adminForceGo.TabIndex = 7;
            this.adminForceGo.Text = "A&pply changes";
            this.adminForceGo.UseVisualStyleBackColor = true;
            this.adminForceGo.Click += new System.EventHandler(this.adminForceGo_Click);
            //
            // adminForceRemove
            //
            this.adminForceRemove.Location = new System.Drawing.Point(284, 345);
            this.adminForceRemove.Name = "adminForceRemove";
            this.adminForceRemove.Size = new System.Drawing.Size(138, 23);
            this.adminForceRemove.TabIndex = 6;
            this.adminForceRemove.Text = "R&emove selected";
            this.adminForceRemove.UseVisualStyleBackColor = true;
            this.adminForceRemove.Click += new System.EventHandler(this.adminForceRemove_Click);
            //
            // adminForceAdd
            //
            this.adminForceAdd.Location = new System.Drawing.Point(284, 316);
            this.adminForceAdd.Name = "adminForceAdd";
            this.adminForceAdd.Size = new System.Drawing.Size(138, 23);
            this.adminForceAdd.TabIndex = 5;
            this.adminForceAdd.Text = "A&dd groups/users";
            this.adminForceAdd.UseVisualStyleBackColor = true;
            this.adminForceAdd.Click += new System.EventHandler(this.adminForceAdd_Click);
            //
            // adminOptOutRemove
            //
            this.adminOptOutRemove.Location = new System.Drawing.Point(284, 224);
            this.adminOptOutRemove.Name = "adminOptOutRemove";
            this.adminOptOutRemove.Size = new System.Drawing.Size(138, 23);
            this.adminOptOutRemove.TabIndex = 3;
            this.adminOptOutRemove.Text = "&Remove selected";
            this.adminOptOutRemove.UseVisualStyleBackColor = true;
            this.adminOptOutRemove.Click += new System.EventHandler(this.adminOptOutRemove_Click);
            //
            // adminOptOutAdd
            //
            this.adminOptOutAdd.Location = new System.Drawing.Point(284, 195);
            this.adminOptOutAdd.Name = "adminOptOutAdd";
            this.adminOptOutAdd.Size = new System.Drawing.Size(138, 23);
            this.adminOptOutAdd.TabIndex = 2;
            this.adminOptOutAdd.Text = "&Add groups/users";
            this.adminOptOutAdd.UseVisualStyleBackColor = true;
            this.adminOptOutAdd.Click += new System.EventHandler(this.adminOptOutAdd_Click);
            //
            // label19
            //
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(22, 300);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(266, 13);
            this.label19.TabIndex = 2;
            this.label19.Text = "Forced to use AuthLite keys when changing password:";
            //
            // label18
            //
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(22, 179);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(233, 13);
            this.label18.TabIndex = 2;
            this.label18.Text = "Allowed to set passwords without AuthLite keys:";
            //
            // adminForceGroupsUsers
            //
            this.adminForceGroupsUsers.FormattingEnabled = true;
            this.adminForceGroupsUsers.Location = new System.Drawing.Point(25, 316);
            this.adminForceGroupsUsers.Name = "adminForceGroupsUsers";
            this.adminForceGroupsUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.adminForceGroupsUsers.Size = new System.Drawing.Size(253, 95);
            this.adminForceGroupsUsers.Sorted = true;
            this.adminForceGroupsUsers.TabIndex = 4;
            //
            // adminOptOutGroupsUsers
            //
            this.adminOptOutGroupsUsers.FormattingEnabled = true;
            this.adminOptOutGroupsUsers.Location = new System.Drawing.Point(25, 195);
            this.adminOptOutGroupsUsers.Name = "adminOptOutGroupsUsers";
            this.adminOptOutGroupsUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.adminOptOutGroupsUsers.Size = new System.Drawing.Size(253, 95);
            this.adminOptOutGroupsUsers.Sorted = true;
            this.adminOptOutGroupsUsers.TabIndex = 1;
            //
            // label17
            //
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(22, 22);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(395, 130);
            this.label17.TabIndex = 0;
            this.label17.Text = resources.GetString("label17.Text");
            //
            // tabOfflineUsers
            //
            this.tabOfflineUsers.Controls.Add(this.aesCachingGo);
            this.tabOfflineUsers.Controls.Add(this.aesCachingDenyRemove);
            this.tabOfflineUsers.Controls.Add(this.aesCachingDenyAdd);
            this.tabOfflineUsers.Controls.Add(this.aesCachingAllowRemove);
            this.tabOfflineUsers.Controls.Add(this.aesCachingAllowAdd);
            this.tabOfflineUsers.Controls.Add(this.label23);
            this.tabOfflineUsers.Controls.Add(this.label24);
            this.tabOfflineUsers.Controls.Add(this.aesCachingDeny);
            this.tabOfflineUsers.Controls.Add(this.aesCachingAllow);
            this.tabOfflineUsers.Controls.Add(this.label25);
            this.tabOfflineUsers.Location = new System.Drawing.Point(4, 166);
            this.tabOfflineUsers.Name = "tabOfflineUsers";
            this.tabOfflineUsers.Padding = new System.Windows.Forms.Padding(3);
            this.tabOfflineUsers.Size = new System.Drawing.Size(466, 455);
            this.tabOfflineUsers.TabIndex = 5;
            this.tabOfflineUsers.Tag = "Global Configuration";
            this.tabOfflineUsers.Text = "Offline Logon Permissions";
            this.tabOfflineUsers.UseVisualStyleBackColor = true;
            //
            // aesCachingGo
            //
            this.aesCachingGo.Enabled = false;
            this.aesCachingGo.Location = new System.Drawing.Point(164, 428);
            this.aesCachingGo.Name = "aesCachingGo";
            this.aesCachingGo.Size = new System.Drawing.Size(138, 23);
            this.aesCachingGo.TabIndex = 17;
            this.aesCachingGo.Text = "A&pply changes";
            this.aesCachingGo.UseVisualStyleBackColor = true;
            this.aesCachingGo.Click += new System.EventHandler(this.aesCachingGo_Click);
            //
            // aesCachingDenyRemove
            //
            this.aesCachingDenyRemove.Location = new System.Drawing.Point(284, 345);
            this.aesCachingDenyRemove.Name = "aesCachingDenyRemove";
            this.aesCachingDenyRemove.Size = new System.Drawing.Size(138, 23);
            this.aesCachingDenyRemove.TabIndex = 16;
            this.aesCachingDenyRemove.Text = "R&emove selected";
            this.aesCachingDenyRemove.UseVisualStyleBackColor = true;
            this.aesCachingDenyRemove.Click += new System.EventHandler(this.aesCachingDenyRemove_Click);
            //
            // aesCachingDenyAdd
            //
            this.aesCachingDenyAdd.Location = new System.Drawing.Point(284, 316);
            this.aesCachingDenyAdd.Name = "aesCachingDenyAdd";
            this.aesCachingDenyAdd.Size = new System.Drawing.Size(138, 23);
            this.aesCachingDenyAdd.TabIndex = 15;
            this.aesCachingDenyAdd.Text = "A&dd users/computers";
            this.aesCachingDenyAdd.UseVisualStyleBackColor = true;
            this.aesCachingDenyAdd.Click += new System.EventHandler(this.aesCachingDenyAdd_Click);
            //
            // aesCachingAllowRemove
            //
            this.aesCachingAllowRemove.Location = new System.Drawing.Point(284, 224);
            this.aesCachingAllowRemove.Name = "aesCachingAllowRemove";
            this.aesCachingAllowRemove.Size = new System.Drawing.Size(138, 23);
            this.aesCachingAllowRemove.TabIndex = 13;
            this.aesCachingAllowRemove.Text = "&Remove selected";
            this.aesCachingAllowRemove.UseVisualStyleBackColor = true;
            this.aesCachingAllowRemove.Click += new System.EventHandler(this.aesCachingAllowRemove_Click);
            //
            // aesCachingAllowAdd
            //
            this.aesCachingAllowAdd.Location = new System.Drawing.Point(284, 195);
            this.aesCachingAllowAdd.Name = "aesCachingAllowAdd";
            this.aesCachingAllowAdd.Size = new System.Drawing.Size(138, 23);
            this.aesCachingAllowAdd.TabIndex = 12;
            this.aesCachingAllowAdd.Text = "&Add users/computers";
            this.aesCachingAllowAdd.UseVisualStyleBackColor = true;
            this.aesCachingAllowAdd.Click += new System.EventHandler(this.aesCachingAllowAdd_Click);
            //
            // label23
            //
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(22, 300);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(273, 13);
            this.label23.TabIndex = 10;
            this.label23.Text = "NOT allowed to use offline AuthLite logon (more secure):";
            //
            // label24
            //
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(22, 179);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(269, 13);
            this.label24.TabIndex = 11;
            this.label24.Text = "Allowed to use offline AuthLite logon (more convenient):";
            //
            // aesCachingDeny
            //
            this.aesCachingDeny.FormattingEnabled = true;
            this.aesCachingDeny.Location = new System.Drawing.Point(25, 316);
            this.aesCachingDeny.Name = "aesCachingDeny";
            this.aesCachingDeny.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.aesCachingDeny.Size = new System.Drawing.Size(253, 95);
            this.aesCachingDeny.Sorted = true;
            this.aesCachingDeny.TabIndex = 14;
            //
            // aesCachingAllow
            //
            this.aesCachingAllow.FormattingEnabled = true;
            this.aesCachingAllow.Location = new System.Drawing.Point(25, 195);
            this.aesCachingAllow.Name = "aesCachingAllow";
            this.aesCachingAllow.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.aesCachingAllow.Size = new System.Drawing.Size(253, 95);
            this.aesCachingAllow.Sorted = true;
            this.aesCachingAllow.TabIndex = 9;
            //
            // label25
            //
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(22, 22);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(400, 143);
            this.label25.TabIndex = 8;
            this.label25.Text = resources.GetString("label25.Text");
            //
            // TheTreeView
            //
            this.TheTreeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheTreeView.HideSelection = false;
            this.TheTreeView.Location = new System.Drawing.Point(0, 0);
            this.TheTreeView.Name = "TheTreeView";
            this.TheTreeView.ShowPlusMinus = false;
            this.TheTreeView.Size = new System.Drawing.Size(222, 525);
            this.TheTreeView.TabIndex = 1;
            //
            // SelectedPageName
            //
            this.SelectedPageName.AutoSize = true;
            this.SelectedPageName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SelectedPageName.Location = new System.Drawing.Point(228, 9);
            this.SelectedPageName.MinimumSize = new System.Drawing.Size(300, 0);
            this.SelectedPageName.Name = "SelectedPageName";
            this.SelectedPageName.Size = new System.Drawing.Size(300, 16);
            this.SelectedPageName.TabIndex = 2;
            this.SelectedPageName.Text = "Selected Page";
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 625);
            this.Controls.Add(this.SelectedPageName);
            this.Controls.Add(this.TheTreeView);
            this.Controls.Add(this.TheTabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 521);
            this.Name = "Form1";
            this.Text = "AuthLite Configuration";
            this.TheTabControl.ResumeLayout(false);
            this.tabLicense.ResumeLayout(false);
            this.tabLicense.PerformLayout();
            this.tabSplitUsers.ResumeLayout(false);
            this.tabSplitUsers.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tabOathProvision.ResumeLayout(false);
            this.tabOathProvision.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picEncoded)).EndInit();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.TwoFactorServices.ResumeLayout(false);
            this.TwoFactorServices.PerformLayout();
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            this.tabNPS.ResumeLayout(false);
            this.tabNPS.PerformLayout();
            this.npsGroup.ResumeLayout(false);
            this.npsGroup.PerformLayout();
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.tabRemoteDataStore.ResumeLayout(false);
            this.tabRemoteDataStore.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.tabNetworkUsers.ResumeLayout(false);
            this.tabNetworkUsers.PerformLayout();
            this.tabBootstrap.ResumeLayout(false);
            this.tabBootstrap.PerformLayout();
            this.tabProvisioners.ResumeLayout(false);
            this.tabProvisioners.PerformLayout();
            this.tabLogonUI.ResumeLayout(false);
            this.tabLogonUI.PerformLayout();
            this.groupBox14.ResumeLayout(false);
            this.groupBox14.PerformLayout();
            this.tabNetworkServers.ResumeLayout(false);
            this.tabNetworkServers.PerformLayout();
            this.groupBox13.ResumeLayout(false);
            this.groupBox13.PerformLayout();
            this.tabLogonRestrictions.ResumeLayout(false);
            this.tabLogonRestrictions.PerformLayout();
            this.LogonRestrictionsControlGroup.ResumeLayout(false);
            this.LogonRestrictionsControlGroup.PerformLayout();
            this.tabReplayBehavior.ResumeLayout(false);
            this.tabReplayBehavior.PerformLayout();
            this.groupBox10.ResumeLayout(false);
            this.groupBox10.PerformLayout();
            this.tabReplayWindow.ResumeLayout(false);
            this.tabReplayWindow.PerformLayout();
            this.tabLdapPermissions.ResumeLayout(false);
            this.tabLdapPermissions.PerformLayout();
            this.tabSticky2FA.ResumeLayout(false);
            this.tabSticky2FA.PerformLayout();
            this.tabPretend2FC.ResumeLayout(false);
            this.tabPretend2FC.PerformLayout();
            this.groupBox15.ResumeLayout(false);
            this.groupBox15.PerformLayout();
            this.tabNameResolution.ResumeLayout(false);
            this.tabNameResolution.PerformLayout();
            this.tabTokenSettings.ResumeLayout(false);
            this.tabTokenSettings.PerformLayout();
            this.groupBox11.ResumeLayout(false);
            this.groupBox11.PerformLayout();
            this.tabEventLog.ResumeLayout(false);
            this.tabEventLog.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventLevel)).EndInit();
            this.tabPageAdminControl.ResumeLayout(false);
            this.tabPageAdminControl.PerformLayout();
            this.tabExtraKeys.ResumeLayout(false);
            this.tabExtraKeys.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabRadius.ResumeLayout(false);
            this.tabRadius.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.tabForceIntegrated.ResumeLayout(false);
            this.tabForceIntegrated.PerformLayout();
            this.tabOfflineUsers.ResumeLayout(false);
            this.tabOfflineUsers.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
