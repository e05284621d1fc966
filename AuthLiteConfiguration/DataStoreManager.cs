/*
 * Wraps an Active Directory backed data store so configuration tooling can read and write named
 * settings, replay windows, session tag group pairs and directory permissions. Construction picks
 * a domain controller, builds a registry-based configuration, and configures the store against
 * that controller. Every other member then works through that single store instance. Replay
 * windows and group pairs are flattened into numbered settings that share an index suffix. They
 * are written from index 0 upward, and leftover higher indexes are removed up to the first unused
 * one. The permission methods edit security descriptors on containers inside the store's
 * application partition.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.ActiveDirectory;
using Melvator.Configuration;
using Melvator.Util;
using log4net;
using Microsoft.Win32;

namespace AuthLiteConfiguration
{
    public class DataStoreManager
    {
        /// <summary>
        /// Domain controller the store is pointed at; it must be set before LoadDataStore runs,
        /// because LoadDataStore copies it into the store config.
        /// </summary>
        private string _dcname = "";
        /// <summary>
        /// The single store every public member reads and writes; it is created in LoadDataStore,
        /// so it is non-null once either constructor returns.
        /// </summary>
        private ActiveDirectoryDataStore _ds = null;
        /// <summary>
        /// Optional logger; every use is guarded by a null check, so passing null just disables
        /// logging.
        /// </summary>
        private ILog log = null;

        /// <summary>
        /// Uses the caller's domain controller instead of discovering one; the field is assigned
        /// before LoadDataStore so that value is the one written into the store config.
        /// </summary>
        public DataStoreManager(String dcname, ILog log)
        {
            this.log = log;
            _dcname = dcname;
            LoadDataStore();
        }

        /// <summary>
        /// Discovers a domain controller through GetDCName before loading the store, so the log
        /// passed here already receives the "DC name" line.
        /// </summary>
        public DataStoreManager(ILog log)
        {
            this.log = log;
            _dcname = GetDCName();
            LoadDataStore();
        }

        /// <summary>
        /// Exposes the store through the interface only; callers needing the Active Directory
        /// specific config go through this class's methods.
        /// </summary>
        public IDataStore DataStore
        {
            get { return _ds; }
        }

        /// <summary>
        /// Resolves a controller in three steps. It first asks the computer's domain for a writable
        /// DC. If none is found, it accepts any DC. Where domain lookup is not implemented, it
        /// reads the configured name from the registry, with an empty default.
        /// </summary>
        public String GetDCName()
        {
            String dcName;
            try
            {
                dcName = Domain.GetComputerDomain().FindDomainController(LocatorOptions.WriteableRequired).Name;
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                // Reached only when no writable controller was located; the result may be
                // read-only, so writes through the store could fail later.
                dcName = Domain.GetComputerDomain().FindDomainController().Name;
            }
            catch (NotImplementedException)
            {
                // Where Windows cannot be asked for the domain (Mono), the DC configured in the
                // local Settings is used.
                dcName = RegistryUtilities.GetRegistrySetting("DomainControllerName", "");
            }

            if (log != null)
                log.InfoFormat("DC name: {0}", dcName);

            return dcName;
        }

        /// <summary>
        /// Builds the configuration the store reads its options from. When the policy key exists,
        /// it is chained ahead of the local settings key; otherwise only the local settings key is
        /// used. The result is wrapped in ProtectedConfiguration.
        /// </summary>
        private void LoadDataStore()
        {
            IConfiguration configuration;
            // Opened with writable=false, so policy values are only read here; a null result means
            // no policy key exists on this machine.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Melvator Software\AuthLite", false);
            if (key == null)
            {
                // CreateSubKey opens the settings key, creating it if it is missing, so this
                // branch gets a key even on a fresh machine.
                configuration =
                    new RegistryConfiguration(Registry.LocalMachine.CreateSubKey(@"Software\Melvator Software\AuthLite\Settings",
                        RegistryKeyPermissionCheck.ReadSubTree));
            }
            else
                configuration = new ChainedConfiguration(new RegistryConfiguration(key),
                    new RegistryConfiguration(
                        Registry.LocalMachine.CreateSubKey(@"Software\Melvator Software\AuthLite\Settings",
                            RegistryKeyPermissionCheck.ReadSubTree)));

            // Wrapping happens after the chain is built, so the protection layer applies to values
            // from both the policy and local keys.
            configuration = new ProtectedConfiguration(configuration);

            _ds = new ActiveDirectoryDataStore();
            _ds.Configure(configuration);
            // Assigned after Configure, so the controller chosen by the constructor replaces any
            // controller name the configuration supplied.
            _ds.Config.DomainControllerName = _dcname;
        }

        #region Partition Settings

        /// <summary>
        /// Upserts a named setting in either the plain or the secure list. A null or empty value
        /// removes the setting instead of storing an empty string. Otherwise the current name list
        /// decides between updating an existing entry and creating a new one.
        /// </summary>
        public void SetPartitionSetting(string name, string value, bool secure = false)
        {
            if (value == null || value == "")
            {
                RemovePartitionSetting(name, secure);
                return;
            }
            IList<string> list;
            if (secure)
                list = _ds.ListSecureSettings();
            else
                list = _ds.ListSettings();
            // The store has separate create and update calls, so the existence check selects which
            // one applies; one list fetch is made for each write.
            if (list.Contains(name))
            {
                if (secure)
                    _ds.StoreSecureSetting(new AuthLiteSetting(name, value));
                else
                    _ds.StoreSetting(new AuthLiteSetting(name, value));
            }
            else
            {
                if (secure)
                    _ds.CreateSecureSetting(new AuthLiteSetting(name, value));
                else
                    _ds.CreateSetting(new AuthLiteSetting(name, value));
            }
        }

        /// <summary>
        /// Removes a setting only if its name is currently listed, so removing a missing name is a
        /// silent no-op rather than a store call.
        /// </summary>
        public void RemovePartitionSetting(string name, bool secure = false)
        {
            IList<string> list;
            if (secure)
                list = _ds.ListSecureSettings();
            else
                list = _ds.ListSettings();
            if (list.Contains(name))
            {
                if (secure)
                    _ds.RemoveSecureSetting(name);
                else
                    _ds.RemoveSetting(name);
            }
        }

        /// <summary>
        /// Returns the stored value, or "" when the name is not listed. Callers therefore cannot
        /// tell a missing setting from one stored as empty, and the loops below treat both as the
        /// end of a sequence.
        /// </summary>
        public string GetPartitionSetting(string name, bool secure = false)
        {
            IList<string> list;
            if (secure)
                list = _ds.ListSecureSettings();
            else
                list = _ds.ListSettings();
            if (list.Contains(name))
            {
                if (secure)
                    return _ds.RetrieveSecureSetting(name).Value;
                else
                    return _ds.RetrieveSetting(name).Value;
            }
            return "";
        }

        /// <summary>
        /// Polls the plain and secure local commit numbers every 5 seconds. It returns true as soon
        /// as either differs from the values captured on entry, and false once cancellation is
        /// requested. A change made between two polls is seen on the next poll, up to 5 seconds
        /// later.
        /// </summary>
        public async Task<bool> WaitForRevisionChange(CancellationToken stop)
        {
            var settingsCommit = _ds.GetSettingsLocalCommitNumber();
            var secureCommit = _ds.GetSecureSettingsLocalCommitNumber();
            while (!stop.IsCancellationRequested)
            {
                var newSettingsCommit = _ds.GetSettingsLocalCommitNumber();
                var newSecureCommit = _ds.GetSecureSettingsLocalCommitNumber();

                if (newSettingsCommit != settingsCommit || newSecureCommit != secureCommit)
                    return true;

                // Racing the delay against the cancellation task lets a cancel end the wait
                // immediately instead of after the full 5 seconds; the loop condition then returns
                // false.
                await Task.WhenAny(Task.Delay(5000), AsyncHelper.WhenCanceled(stop));
            }
            return false;
        }

        /// <summary>
        /// Writes newValue unless doing so would only persist the default into an empty slot.
        /// Example with default "5": new "5" and stored "" writes nothing; new "5" and stored "7"
        /// writes "5"; new "9" always writes.
        /// </summary>
        public void SetPartitionSetting(string name, string defaultValue, string newValue, bool secure = false)
        {
            string stored = GetPartitionSetting(name, secure);
            if (newValue != defaultValue || (stored != "" && stored != defaultValue))
                SetPartitionSetting(name, newValue, secure);
        }

        /// <summary>
        /// Same lookup as the single-name overload, but an empty or missing value yields
        /// defaultValue, so "" can never be read back through this overload.
        /// </summary>
        public string GetPartitionSetting(string name, string defaultValue, bool secure = false)
        {
            var value = GetPartitionSetting(name, secure);
            if (value == null || value == "")
                return defaultValue;
            return value;
        }

        /// <summary>
        /// Returns the store's name list directly; the secure flag selects the separate secure
        /// list.
        /// </summary>
        public IList<string> ListPartitionSettings(bool secure = false)
        {
            if (secure)
                return _ds.ListSecureSettings();
            else
                return _ds.ListSettings();
        }

        #endregion

        #region AuthLiteKeys

        /// <summary>
        /// Pass-through to the store; fieldsToStore selects which fields of the key are written.
        /// </summary>
        public void CreateAuthLiteKey(string id, AuthLiteKey key, AuthLiteKey.Fields fieldsToStore)
        {
            _ds.CreateAuthLiteKey(id, key, fieldsToStore);
        }

        #endregion

        #region Windows and Sessions

        /// <summary>
        /// Writes each window as nine settings sharing its position index, then deletes the setting
        /// groups of any higher indexes left from a longer previous list. Durations are stored in
        /// milliseconds. The cleanup stops at the first higher index whose name setting is empty.
        /// </summary>
        public void StoreReplayWindows(IEnumerable<ReplayWindow> windows)
        {
            int i = 0;
            foreach (var window in windows)
            {
                // The names the service's validation handler reads: ReplayName_0, ReplayMS_0, ...
                const string pattern = "Replay{1}_{0}";
                var settings = new
                    {
                        name = String.Format(pattern, i, "Name"),
                        duration = String.Format(pattern, i, "MS"),
                        permission = String.Format(pattern, i, "Permission"),
                        ipRangePermission = String.Format(pattern, i, "IPRangesPermission"),
                        initiator = String.Format(pattern, i, "Initiator"),
                        ipRangeInitiator = String.Format(pattern, i, "IPRangesInitiator"),
                        initiatorDuration = String.Format(pattern, i, "InitiatorMS"),
                        overlapped = String.Format(pattern, i, "Overlapped"),
                        sameSession = String.Format(pattern, i, "SameSession"),
                    };
                var permissionRange = IPAddressRange.Serialize(window.ipRangesPermission);
                var initiatorRange = IPAddressRange.Serialize(window.ipRangesInitiator);
                if (log != null)
                    log.DebugFormat(
                        "Setting window #{0} name {1} {2}/{3} sec: permissions {4} {5} initiators {6} {7}",
                        i,
                        StringUtil.OutputEscape(window.name),
                        window.duration,
                        window.initiatorDuration,
                        StringUtil.OutputEscape(window.sddlPermissions),
                        permissionRange,
                        StringUtil.OutputEscape(window.sddlInitiators),
                        initiatorRange
                        );
                SetPartitionSetting(settings.name, window.name, false);
                // Seconds are stored as milliseconds, so a 30 second window is written as "30000".
                SetPartitionSetting(settings.duration, (window.duration*1000).ToString(),
                    false);
                // A null initiator duration removes the stored value, so no stale milliseconds
                // from an earlier save remain at this index.
                if (window.initiatorDuration != null)
                    SetPartitionSetting(settings.initiatorDuration, (window.initiatorDuration*1000).ToString(), false);
                else
                    RemovePartitionSetting(settings.initiatorDuration, false);
                // A null or empty SDDL string goes through SetPartitionSetting and removes the
                // setting, matching GetReplayWindows, which leaves the field unset when the value
                // reads back as "".
                SetPartitionSetting(settings.permission, window.sddlPermissions, false);
                SetPartitionSetting(settings.initiator, window.sddlInitiators, false);
                SetPartitionSetting(settings.ipRangePermission, permissionRange, false);
                SetPartitionSetting(settings.ipRangeInitiator, initiatorRange, false);
                // Booleans are stored as lowercase "true"/"false" because GetReplayWindows
                // compares against "true" exactly.
                SetPartitionSetting(settings.overlapped, window.overlapped ? "true" : "false", false);
                SetPartitionSetting(settings.sameSession, window.sameSession ? "true" : "false", false);
                i++;
            }
            // Example: five windows saved earlier and two now means indexes 2 to 4 are removed,
            // and the loop breaks at index 5, whose name is empty. A gap in the old sequence stops
            // cleanup early.
            for (int j = i; j < 1000; j++)
            {
                const string pattern = "Replay{1}_{0}";
                var settings = new
                    {
                        name = String.Format(pattern, j, "Name"),
                        duration = String.Format(pattern, j, "MS"),
                        permission = String.Format(pattern, j, "Permission"),
                        ipRangePermission = String.Format(pattern, j, "IPRangesPermission"),
                        initiator = String.Format(pattern, j, "Initiator"),
                        ipRangeInitiator = String.Format(pattern, j, "IPRangesInitiator"),
                        initiatorDuration = String.Format(pattern, j, "InitiatorMS"),
                        overlapped = String.Format(pattern, j, "Overlapped"),
                        sameSession = String.Format(pattern, j, "SameSession"),
                        };
                // Only the name setting decides whether an old index exists; the other eight
                // settings of that index are removed without checking each one.
                string old = this.GetPartitionSetting(settings.name, false);
                if (old != null && old.Length > 0)
                {
                    if (log != null)
                        log.DebugFormat("Removing old window {0} {1}", j, HttpUtility.HtmlEncode(old));
                    RemovePartitionSetting(settings.name, false);
                    RemovePartitionSetting(settings.duration, false);
                    RemovePartitionSetting(settings.initiatorDuration, false);
                    RemovePartitionSetting(settings.permission, false);
                    RemovePartitionSetting(settings.initiator, false);
                    RemovePartitionSetting(settings.ipRangePermission, false);
                    RemovePartitionSetting(settings.ipRangeInitiator, false);
                    RemovePartitionSetting(settings.overlapped, false);
                    RemovePartitionSetting(settings.sameSession, false);
                }
                else
                {
                    if (log != null)
                        log.DebugFormat("No more old windows to remove");
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds windows from index 0 upward and stops at the first index whose name setting is
        /// empty, so a missing name hides all later windows. At most 1000 indexes are read.
        /// </summary>
        public IEnumerable<ReplayWindow> GetReplayWindows()
        {
            var windows = new List<ReplayWindow>();

            for (int i = 0; i < 1000; i++)
            {
                const string pattern = "Replay{1}_{0}";
                var settings =
                    new
                        {
                            name = String.Format(pattern, i, "Name"),
                            duration = String.Format(pattern, i, "MS"),
                            permission = String.Format(pattern, i, "Permission"),
                            ipRangePermission = String.Format(pattern, i, "IPRangesPermission"),
                            initiator = String.Format(pattern, i, "Initiator"),
                            ipRangeInitiator = String.Format(pattern, i, "IPRangesInitiator"),
                            initiatorDuration = String.Format(pattern, i, "InitiatorMS"),
                            overlapped = String.Format(pattern, i, "Overlapped"),
                            sameSession = String.Format(pattern, i, "SameSession"),
                        };
                var name = GetPartitionSetting(settings.name, false);
                var duration = GetPartitionSetting(settings.duration, false);
                var initiatorDuration = GetPartitionSetting(settings.initiatorDuration, false);
                var permission = GetPartitionSetting(settings.permission, false);
                var initiator = GetPartitionSetting(settings.initiator, false);
                var ipRangePermission = GetPartitionSetting(settings.ipRangePermission, false);
                var ipRangeInitiator = GetPartitionSetting(settings.ipRangeInitiator, false);
                // The overload with a default makes a missing flag read as "false" rather than "",
                // so the equality checks below behave the same either way.
                var overlapped = GetPartitionSetting(settings.overlapped, "false", false);
                var sameSession = GetPartitionSetting(settings.sameSession, "false", false);

                if (log != null)
                    log.DebugFormat(
                        "Received window #{0} name {1} {2}sec: permissions {3} {4} initiators {5} {6} overlapped: {7} sameSession: {8}",
                        i,
                        StringUtil.OutputEscape(name),
                        duration,
                        StringUtil.OutputEscape(permission),
                        ipRangePermission,
                        StringUtil.OutputEscape(initiator),
                        ipRangeInitiator,
                        overlapped,
                        sameSession
                        );

                // The log line above is written even for the terminating index, so the last debug
                // line normally shows an empty window.
                if (name == null || name == "")
                {
                    if (log != null)
                        log.DebugFormat("No more entries");
                    break;
                }
                var window = new ReplayWindow();
                window.name = name;
                // Milliseconds are converted back to seconds with integer division, so "1500"
                // reads back as 1. An empty or non-numeric value makes UInt32.Parse throw, and the
                // whole read fails.
                window.duration = UInt32.Parse(duration)/1000;
                window.initiatorDuration = null;
                // An empty initiator setting leaves the field null, mirroring the removal
                // StoreReplayWindows performs for a null initiator duration.
                if (initiatorDuration != String.Empty)
                    window.initiatorDuration = UInt32.Parse(initiatorDuration)/1000;
                if (permission != "")
                    window.sddlPermissions = permission;
                if (initiator != "")
                    window.sddlInitiators = initiator;
                // The serialized ranges come back as "" when absent, and that string is handed to
                // Deserialize unchanged.
                window.ipRangesPermission = IPAddressRange.Deserialize(ipRangePermission);
                window.ipRangesInitiator = IPAddressRange.Deserialize(ipRangeInitiator);
                window.overlapped = (overlapped == "true");
                window.sameSession = (sameSession == "true");

                windows.Add(window);
            }

            return windows;
        }

        /// <summary>
        /// Targets the controller held in the store config, which the constructor set.
        /// </summary>
        private DirectoryContext GetDirectoryContext()
        {
            return GetDirectoryContext(_ds.Config.DomainControllerName);
        }

        /// <summary>
        /// Uses the configured controller credentials when a username is set. Otherwise
        /// DirectoryContext runs under the current process identity.
        /// </summary>
        private DirectoryContext GetDirectoryContext(String dcName)
        {
            DirectoryContext dContext;
            if (_ds.Config.DomainControllerUsername != null && _ds.Config.DomainControllerUsername.Length > 0)
                dContext = new DirectoryContext(DirectoryContextType.DirectoryServer, dcName,
                    _ds.Config.DomainControllerUsername, _ds.Config.DomainControllerPassword);
            else
                dContext = new DirectoryContext(DirectoryContextType.DirectoryServer, dcName);
            return dContext;
        }

        /// <summary>
        /// Schema lookups go to the forest's schema role owner rather than to the configured
        /// controller, still using the configured credentials.
        /// </summary>
        protected DirectoryContext GetSchemaContext()
        {
            String dcName = Domain.GetComputerDomain().Forest.SchemaRoleOwner.Name;
            return GetDirectoryContext(dcName);
        }

        /// <summary>
        /// Grants or revokes a principal's ability to import keys in the partition's key container.
        /// Adding grants create-child for the key object class and generic write inherited by
        /// descendants of that class. Removing strips every allow entry the principal has on the
        /// container.
        /// </summary>
        public void AddRemoveKeyImportPermissionsFor(System.Security.Principal.SecurityIdentifier sid, bool add)
        {
            var partitionName = _ds.Config.PartitionName;
            using (var ap = ApplicationPartition.FindByName(GetDirectoryContext(), partitionName))
            {
                using (var partitionEntry = ap.GetDirectoryEntry())
                {
                    string[] path = { "CN=AuthLiteKeys" };
                    using (var folder = partitionEntry.Children.Find(path[0]))
                    {
                        Guid guidConstrained;
                        // The schema is queried for the class GUID so that both rules apply only
                        // to objects of the key class, not to every child type.
                        using (var schema = ActiveDirectorySchema.GetSchema(GetSchemaContext()))
                        {
                            guidConstrained = schema.FindClass("melvatorAuthLiteKey").SchemaGuid;
                        }
                        var rule = new ActiveDirectoryAccessRule(sid, ActiveDirectoryRights.CreateChild,
                            System.Security.AccessControl.AccessControlType.Allow,
                            guidConstrained);
                        if (add)
                        {
                            folder.ObjectSecurity.AddAccessRule(rule);
                            // Descendents inheritance makes the write right apply to existing and
                            // future key objects under the container, not to the container itself.
                            rule = new ActiveDirectoryAccessRule(sid, ActiveDirectoryRights.GenericWrite,
                                System.Security.AccessControl.AccessControlType.Allow,
                                ActiveDirectorySecurityInheritance.Descendents,
                                guidConstrained);
                            folder.ObjectSecurity.AddAccessRule(rule);
                        }
                        else
                        {
                            // RemoveAccess drops all allow entries for the SID on this container,
                            // including any unrelated to key import.
                            folder.ObjectSecurity.RemoveAccess(sid,
                                System.Security.AccessControl.AccessControlType.Allow);
                        }
                        // Changes to ObjectSecurity are only in memory until CommitChanges writes
                        // the descriptor back to the directory.
                        folder.CommitChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as the key permission method, applied to both the plain and secure settings
        /// containers, using the setting object class. Adding also grants delete-tree on descendant
        /// settings, so the principal can remove settings as well as create and update them.
        /// </summary>
        public void AddRemoveSettingsPermissionsFor(System.Security.Principal.SecurityIdentifier sid, bool add)
        {
            var partitionName = _ds.Config.PartitionName;
            using (var ap = ApplicationPartition.FindByName(GetDirectoryContext(), partitionName))
            {
                using (var partitionEntry = ap.GetDirectoryEntry())
                {
                    string[] paths = { "CN=AuthLiteSettings", "CN=AuthLiteSecureSettings" };
                    foreach (var path in paths)
                    {
                        using (var folder = partitionEntry.Children.Find(path))
                        {
                            Guid guidConstrained;
                            // The schema and class GUID are looked up again for each container,
                            // although both containers use the same class.
                            using (var schema = ActiveDirectorySchema.GetSchema(GetSchemaContext()))
                            {
                                guidConstrained = schema.FindClass("melvatorAuthLiteSetting").SchemaGuid;
                            }
                            var rule = new ActiveDirectoryAccessRule(sid, ActiveDirectoryRights.CreateChild,
                                System.Security.AccessControl.AccessControlType.Allow,
                                guidConstrained);
                            if (add)
                            {
                                folder.ObjectSecurity.AddAccessRule(rule);
                                rule = new ActiveDirectoryAccessRule(sid, ActiveDirectoryRights.GenericWrite,
                                    System.Security.AccessControl.AccessControlType.Allow,
                                    ActiveDirectorySecurityInheritance.Descendents,
                                    guidConstrained);
                                folder.ObjectSecurity.AddAccessRule(rule);
                                rule = new ActiveDirectoryAccessRule(sid, ActiveDirectoryRights.DeleteTree,
                                    System.Security.AccessControl.AccessControlType.Allow,
                                    ActiveDirectorySecurityInheritance.Descendents,
                                    guidConstrained);
                                folder.ObjectSecurity.AddAccessRule(rule);
                            }
                            else
                            {
                                folder.ObjectSecurity.RemoveAccess(sid,
                                    System.Security.AccessControl.AccessControlType.Allow);
                            }
                            folder.CommitChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads numbered "SessionTagSid_N" values of the form "one|two" from index 0 upward. It
        /// stops at the first empty value or the first value that does not split into exactly two
        /// parts, so a malformed entry hides all later pairs.
        /// </summary>
        public IEnumerable<GroupPairSetting> GetGroupPairs()
        {
            var pairs = new List<GroupPairSetting>();
            for (int i = 0; i < 1000; i++)
            {
                var name = "SessionTagSid_" + i;
                var value = GetPartitionSetting(name);
                if (value == null || value == "")
                    break;
                var pieces = value.Split('|');
                // A value such as "a|b|c" gives three pieces and ends the scan, as does a value
                // with no separator.
                if(pieces.Length != 2)
                    break;
                pairs.Add(new GroupPairSetting{Name = name, Number = i, OneFactorTag = pieces[0], TwoFactorTag = pieces[1]});
            }
            return pairs;
        }

        /// <summary>
        /// Writes the given pairs to indexes 0, 1, 2 and so on, then removes tag and nested group
        /// settings at higher indexes until the first index with no tag. This mirrors the replay
        /// window cleanup, including its stop at the first gap.
        /// </summary>
        public void SetGroupPairs(IEnumerable<GroupPairSetting> pairs, bool saveNestedGroups = true)
        {
            int i = 0;
            foreach (var pair in pairs)
            {
                var name = "SessionTagSid_" + i;
                if (log != null)
                    log.DebugFormat("Setting {0} to {1}|{2}", name, HttpUtility.UrlEncode(pair.OneFactorTag), HttpUtility.UrlEncode(pair.TwoFactorTag));
                this.SetGroupPairSetting(pair.OneFactorTag, pair.TwoFactorTag, i, saveNestedGroups);
                i++;
            }
            for (int j = i; j < 1000; j++)
            {
                var name = "SessionTagSid_" + j;
                var addSidsName = "SessionAddSids_" + j;
                string old = this.GetPartitionSetting(name);
                if (old != null && old.Length > 0)
                {
                    if (log != null)
                        log.DebugFormat("Removing {0} with old value {1}", name, HttpUtility.HtmlEncode(old));
                    RemovePartitionSetting(name);
                    // The nested group setting is removed together with its tag so no orphan
                    // "SessionAddSids_N" outlives its pair.
                    RemovePartitionSetting(addSidsName);
                }
                else
                {
                    if (log != null)
                        log.DebugFormat("No more old pairs to remove");
                    break;
                }
            }
        }

        /// <summary>
        /// Stores one pair at an explicit index, or, without one, at the index of an equal existing
        /// pair, or else at the next free index. With saveNestedGroups it also stores the
        /// two-factor tag's transitive memberships under the matching "SessionAddSids_N"; otherwise
        /// that setting is removed.
        /// </summary>
        public void SetGroupPairSetting(string oneftagSid, string twoftagSid, int? pairNumber = null, bool saveNestedGroups = true)
        {
            var newPair = new GroupPairSetting {OneFactorTag = oneftagSid, TwoFactorTag = twoftagSid};
            if (pairNumber.HasValue)
            {
                newPair.Name = "SessionTagSid_" + pairNumber;
                newPair.Number = pairNumber;
            }
            else
            {
                var pairs = GetGroupPairs();
                // Matching uses GroupPairSetting.Equals, so saving an existing pair again reuses
                // its slot instead of appending a duplicate.
                var matchingPair = pairs.FirstOrDefault(p => p.Equals(newPair));
                if (matchingPair != null)
                {
                    newPair.Name = matchingPair.Name;
                    newPair.Number = matchingPair.Number;
                }
                else
                {
                    // The next index is the count of readable pairs; with pairs at 0 and 1, a new
                    // pair goes to index 2. Because reading stops at a malformed entry, this may
                    // overwrite a slot that still holds data.
                    newPair.Name = "SessionTagSid_" + pairs.Count();
                    newPair.Number = pairs.Count();
                }
            }

            // Number is always set by this point, so the nested group name carries the same index
            // as the pair name.
            var addname = "SessionAddSids_" + newPair.Number;

            SetPartitionSetting(newPair.Name, newPair.Value);
            // Nested memberships are computed from the two-factor tag only, at the time of saving,
            // so later group changes are not reflected until the pair is saved again.
            if (saveNestedGroups)
                SetPartitionSetting(addname, LicenseUtil.GetTransitiveMembershipsForSidString(newPair.TwoFactorTag));
            else
                RemovePartitionSetting(addname);
        }

        #endregion
        }
}
