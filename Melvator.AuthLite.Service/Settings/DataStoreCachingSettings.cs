/*
 * Keeps a registry copy of server settings under the DSCache subkey, answers reads from it and
 * refreshes it by revision number. On a domain controller the copy is checked against an
 * IDataStore and rebuilt from it; on a domain member it is requested as a serialized blob through
 * a COM client. One ReaderWriterLock guards the registry copy, the NetBIOS-to-FQDN map and the
 * parsed IP range lists. An explicit refresh must call AcquireWriteLock, then LoadCache, then
 * ReleaseWriteLock on one thread. GetString loads the cache itself on first use, and the read
 * methods refuse to run on a thread holding the writer lock.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Runtime.InteropServices;

using ActiveDs;
using ProtoBuf;

using Melvator.Util;
using Melvator.AuthLite;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Settings;
using Melvator.AuthLite.Interop;
using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Service.Settings
{
    /// <summary>
    /// This class caches selected server settings in the local registry
    /// and acts as an interface to this cached registry.
    /// </summary>
    public class DataStoreCachingSettings : ICacheCoordinated, ISettings, IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DataStoreCachingSettings));
        public const string CACHE_SUBKEY = "DSCache";
        public const string REVISION_NUMBER = "RevisionNumber";

        /// <summary>
        /// Shared by every member. The writer lock covers LoadCache, the COM release in Dispose and
        /// updates to both dictionaries, and readers hold the reader lock while reading. Lock
        /// ownership is per thread, which the IsWriterLockHeld checks below rely on.
        /// </summary>
        private ReaderWriterLock settingsLock = new ReaderWriterLock();
        private IDataStore dataStore = null;
        /// <summary>
        /// Set for the length of a LoadCache run, so a re-entrant call on the same thread returns
        /// at once without doing any work.
        /// </summary>
        private bool operationPending = false;
        /// <summary>
        /// True once the registry copy is known to match the source revision. It is false after a
        /// failed member-side fetch, which makes GetString try another load on its next call.
        /// </summary>
        private bool isCacheLoaded = false;

        /// <summary>
        /// Map from NetBIOS domain name to FQDN, filled by GetFqdnDomain; LoadCache does not clear
        /// it.
        /// </summary>
        private Dictionary<string, string> domains;

        private IClient csaClient;
        private lsaHandle lsaHandle;
        
        /// <summary>
        /// Captured by each LoadCache run; GetFqdnDomain and GetDomainInfo read it, so they reflect
        /// the last load.
        /// </summary>
        private DomainConfigUtil.DomainInfo di;

        /// <summary>
        /// Map from setting name to parsed IP ranges. MatchesIPAddressRangeList fills it lazily,
        /// and each LoadCache run empties it so ranges are parsed again from the refreshed registry
        /// values.
        /// </summary>
        private Dictionary<string, List<IPAddressRange>> ipRangeLists;

        public DataStoreCachingSettings()
        {
            domains = new Dictionary<string, string>();
            csaClient = new ClientClass();
            lsaHandle = new lsaHandleClass();
            ipRangeLists = new Dictionary<string, List<IPAddressRange>>();
        }

        ~DataStoreCachingSettings()
        {
            Dispose();
        }

        /// <summary>
        /// The underlying data source we're caching settings from.
        /// </summary>
        public IDataStore DataStore
        {
            get { return dataStore; }
            set { dataStore = value; }
        }

        /// <summary>
        /// Release all COM interface references.
        /// </summary>
        public virtual void Dispose()
        {
            log.Debug("Dispose");

            // Taken so the COM objects are not released while a LoadCache run holding the writer
            // lock is using them.
            settingsLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                if (lsaHandle != null)
                {
                    if (Marshal.IsComObject(lsaHandle))
                        Marshal.ReleaseComObject(lsaHandle);
                    // Nulling the fields makes a second Dispose skip the release.
                    lsaHandle = null;
                }

                if (csaClient != null)
                {
                    if (Marshal.IsComObject(csaClient))
                        Marshal.ReleaseComObject(csaClient);
                    csaClient = null;
                }
            }
            finally
            {
                settingsLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Blocks with no timeout and must be paired with ReleaseWriteLock on the same thread;
        /// LoadCache requires this lock to be held.
        /// </summary>
        public void AcquireWriteLock()
        {
            log.Debug("AcquireWriteLock");

            settingsLock.AcquireWriterLock(Timeout.Infinite);
        }

        public void LoadCache()
        {
            log.Debug("LoadCache");

            if (!settingsLock.IsWriterLockHeld)
            {
                throw new InvalidOperationException("Write lock is not held");
            }

            if (dataStore == null)
            {
                throw new InvalidOperationException("No data store set.");
            }

            if (operationPending)
            {
                return;
            }
            operationPending = true;
            // Range lists are dropped even when the revision turns out to be current, so the next
            // MatchesIPAddressRangeList call parses them again.
            ipRangeLists.Clear();

            try
            {
                uint cachedRevNum = 0;
                // MachineRole decides where settings come from: the data store on a domain
                // controller, the COM client on a member.
                di = DomainConfigUtil.GetDomainInfo();
                
                switch (di.MachineRole)
                {
                    /* Not joined to a domain */
                    case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleStandaloneWorkstation:
                    case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleStandaloneServer:
                        /* this shouldn't be possible as the server ensures we're joined to a domain */
                        throw new System.NotImplementedException();

                    /* Domain Controller */
                    case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RolePrimaryDomainController:
                    case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleBackupDomainController:

                        // With the "0" fallback, a first run compares the source revision against
                        // 0. A non-numeric registry value throws FormatException out of LoadCache.
                        cachedRevNum = uint.Parse(
                            RegistryUtilities.GetRegistrySetting(
                                "Software\\Melvator Software\\AuthLite\\Settings",
                                CACHE_SUBKEY,
                                REVISION_NUMBER,
                                "0"));

                        // The same name is used for the data store setting and the registry value,
                        // so the revision is compared across both.
                        AuthLiteSetting revNumSetting = this.DataStore.RetrieveSetting(REVISION_NUMBER);

                        if (revNumSetting != null && revNumSetting.Value != "")
                        {
                            // Parsed as long and compared with the uint after widening. For
                            // example, data store "7" against registry "7" marks the cache loaded
                            // and returns without touching the registry, while "8" against "7"
                            // rebuilds it.
                            long dsRevNum = long.Parse(revNumSetting.Value);
                            log.DebugFormat("Compare ds revision {0} to cached {1}", dsRevNum, cachedRevNum);

                            if (dsRevNum == cachedRevNum)
                            {
                                isCacheLoaded = true;
                                return;
                            }
                        }
                        else
                        {
                            log.DebugFormat("No revision number in data store; skipping compare");
                        }

                        /* just clear the whole cache and read it from the datastore */
                        RegistryUtilities.ClearSubKey("Software\\Melvator Software\\AuthLite\\Settings",
                            CACHE_SUBKEY);

                        // The subkey has just been emptied, so settings removed from the data
                        // store do not linger. Each listed name is then fetched individually and
                        // written back.
                        IList<string> settingNameList = this.DataStore.ListSettings();
                        foreach (string settingName in settingNameList)
                        {
                            RegistryUtilities.SetRegistrySetting 
                                ("Software\\Melvator Software\\AuthLite\\Settings",
                                CACHE_SUBKEY, settingName,
                                this.DataStore.RetrieveSetting(settingName).Value);
                        }

                        /* and we're done */
                        isCacheLoaded = true;

                        break;

                    /* Domain members */
                    default:
                        /// This will be DsRole_RoleMemberWorkstation or DsRole_RoleMemberServer
                        /// (joined to a domain).
                        /// Read from the registry the cached revision number for the Settings Container
                        /// from the Active Directory. If it's current, exit. If it's not, clear the local
                        /// cache and read the new revision and everything else we want.
                        cachedRevNum = uint.Parse(
                            RegistryUtilities.GetRegistrySetting(
                                "Software\\Melvator Software\\AuthLite\\Settings",
                                CACHE_SUBKEY,
                                REVISION_NUMBER,
                                "0"));

                        uint settingsStatus = 0;
                        uint errorCode = 0;
                        uint nativeErrorCode = 0;
                        string errorMessage = "";
                        byte[]settingsBlob = null;
                        // The call is given the cached revision. The code below treats status 2 as
                        // the cache being current and status 1 as a fresh blob being returned.
                        csaClient.GetSettingsBlob(lsaHandle, cachedRevNum, out settingsStatus, out errorCode,
                            out errorMessage, out settingsBlob, out nativeErrorCode);

                        // Any nonzero error code, or a status other than 1 or 2, leaves the
                        // registry copy untouched and isCacheLoaded false. GetString then serves
                        // the last stored values and tries another load on a later call.
                        if (nativeErrorCode != 0 ||
                            errorCode != 0 || (settingsStatus != 1 && settingsStatus != 2))
                        {
                            log.DebugFormat("GetSettingsBlob FAILED, Status {0}, ErrorStatus {1}, SettingsStatus {2}",
                                nativeErrorCode, errorCode, settingsStatus);
                            isCacheLoaded = false;
                            return;
                        }

                        if (settingsStatus == 1) /* STATUS_SUCCESS */
                        {
                            /* just clear the whole cache and read it from the blob */
                            RegistryUtilities.ClearSubKey("Software\\Melvator Software\\AuthLite\\Settings",
                                CACHE_SUBKEY);

                            AuthLiteSettingsResponse settingsResponse;
                            try
                            {
                                // The blob is a protobuf-net serialized AuthLiteSettingsResponse.
                                // Any failure here, including a null blob, is rethrown as
                                // AuthLiteProtocolException after the subkey has already been
                                // cleared, which leaves it empty.
                                Serializer.Serialize<AuthLiteSettingsResponse>(new MemoryStream(),
                                    new AuthLiteSettingsResponse());
                                settingsResponse =
                                    Serializer.Deserialize<AuthLiteSettingsResponse>(
                                        new MemoryStream(settingsBlob));
                            }
                            catch (Exception x)
                            {
                                throw new Protocol.AuthLiteProtocolException("Unable to deserialize settings blob.", x);
                            }

                            log.DebugFormat("Have {0} settings returned in the blob", settingsResponse.SettingPairs.Count);

                            // Values are written exactly as returned. The revision stored in the
                            // registry changes only if the blob carries a RevisionNumber pair.
                            foreach (AuthLiteSettingPair settingItem in settingsResponse.SettingPairs)
                            {
                                RegistryUtilities.SetRegistrySetting("Software\\Melvator Software\\AuthLite\\Settings",
                                    CACHE_SUBKEY, settingItem.SettingName, settingItem.SettingValue);
                            }
                        }
                        else if (settingsStatus == 2) /* STATUS_NEWREVISION */
                        {
                            /* Our revision is current - fall through and exit */
                            log.DebugFormat("Our revision {0} is current", cachedRevNum);
                        }

                        /* and we're done */
                        isCacheLoaded = true;

                        break;
                }
            }
            finally
            {
                // Cleared even when an exception escapes, so a later LoadCache can run again.
                operationPending = false;
            }
        }

        public void ReleaseWriteLock()
        {
            log.Debug("ReleaseWriteLock");

            // Releasing only when held makes an unmatched call a no-op instead of throwing.
            if (settingsLock.IsWriterLockHeld)
            {
                settingsLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Return the specified setting, or throw <see cref="KeyNotFoundException"/> if it does not exist.
        /// </summary>
        /// <param name="name">Setting key to retrieve.</param>
        /// <returns>System setting value.</returns>
        public string GetString(string name)
        {
            log.Debug("GetString");

            // Reading is refused on a thread that holds the writer lock, for example between
            // AcquireWriteLock and ReleaseWriteLock.
            if (settingsLock.IsWriterLockHeld) /* we don't play nice with the writer lock */
            {
                throw new InvalidOperationException("Cannot read while the writer lock is held");
            }

            settingsLock.AcquireReaderLock(Timeout.Infinite);
            if (!isCacheLoaded)
            {
                log.Debug("Cache not loaded yet, try now");
                // The reader lock is dropped before the writer lock is taken. Another thread may
                // load in that gap, in which case LoadCache runs again here.
                settingsLock.ReleaseReaderLock();

                /* drop reader lock, try to acquire writer lock and try again */
                try
                {
                    // If LoadCache throws, the finally releases the writer lock and the exception
                    // leaves GetString with no lock held.
                    settingsLock.AcquireWriterLock(Timeout.Infinite);
                    LoadCache();
                }
                finally
                {
                    settingsLock.ReleaseWriterLock();
                }


                /* should we pick up reading lock again... */
                settingsLock.AcquireReaderLock(Timeout.Infinite);
                // A load that still failed does not stop the read: values left in the registry by
                // an earlier successful load are served.
                if (!isCacheLoaded)
                {
                    log.Debug("Cache STILL not loaded, for now we will use whatever is in the registry from last successful load");
                }
            }
            try
            {
                string rsetting = RegistryUtilities.GetRegistrySetting(
                    "Software\\Melvator Software\\AuthLite\\Settings",
                    CACHE_SUBKEY,
                    name,
                    null);
                
                // The null fallback marks an absent value, which becomes KeyNotFoundException; an
                // empty stored value is returned as is.
                if (rsetting == null)
                {
                    throw new KeyNotFoundException();
                }

                return rsetting;
            }
            finally
            {
                settingsLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Return the specified setting, or the supplied default value if it does not exist.
        /// </summary>
        /// <param name="name">Setting key to retrieve.</param>
        /// <param name="defaultValue">Default value to return.</param>
        /// <returns>System setting value, or the supplied default if it does not exist.</returns>
        public string GetString(string name, string defaultValue)
        {
            // Only a missing key maps to the default; lock misuse and load failures still throw.
            try
            {
                return GetString(name);
            }
            catch (KeyNotFoundException)
            {
                return defaultValue;
            }
        }

        public string GetFqdnDomain(string netbiosDomain)
        {            
            log.DebugFormat("GetFqdnDomain for {0}", netbiosDomain);

            if (settingsLock.IsWriterLockHeld) /* we don't play nice with the writer lock */
            {
                throw new InvalidOperationException("Cannot read while the writer lock is held");
            }
            
            /* we may get COM errors if we're not connected to an AD forest */
            /* we need to answer for that */
            try
            {
                // di comes from the last LoadCache, so this role check relies on a load having run
                // first.
                switch (di.MachineRole)
                {
                    /* Domain Controller */
                    case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RolePrimaryDomainController:
                    case DomainConfigUtil.DSROLE_MACHINE_ROLE.DsRole_RoleBackupDomainController:
                        try
                        {
                            settingsLock.AcquireReaderLock(Timeout.Infinite);
                            try
                            {
                                // A missing name throws KeyNotFoundException from the indexer. The
                                // inner finally releases the reader lock before the outer catch
                                // performs the lookup.
                                return (domains[netbiosDomain]);
                            }
                            finally
                            {
                                settingsLock.ReleaseReaderLock();
                            }
                        }
                        catch (KeyNotFoundException)
                        {
                            NameTranslate objTrans = new NameTranslateClass();

                            // Resolves through the global catalog, translating the NT4-style name
                            // of the domain with an empty account part into the canonical form.
                            // For netbiosDomain "SALES" the Set argument is "SALES\".
                            objTrans.Init((int)ADS_NAME_INITTYPE_ENUM.ADS_NAME_INITTYPE_GC, "");
                            objTrans.Set((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4, string.Format("{0}\\", netbiosDomain));
                            string fqdn = objTrans.Get((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_CANONICAL_EX);

                            // The translation runs with no lock held, so two threads missing the
                            // same name both translate it and the later write wins.
                            settingsLock.AcquireWriterLock(Timeout.Infinite);
                            try
                            {
                                domains[netbiosDomain] = fqdn;
                            }
                            finally
                            {
                                settingsLock.ReleaseWriterLock();
                            }
                            return fqdn;
                        }
                        
                    /* workstation or member server, no attempt to map netbios obviously */
                    default:
                        // Member machines always get NotImplementedException here. It is not a
                        // COMException, so it passes the catch below without being logged.
                        log.DebugFormat("This machine is not a DC, skipping FQDN mapping");
                        throw new System.NotImplementedException();
                }
            }
            catch (COMException x)
            {
                // Logged and then rethrown with the original stack trace.
                log.DebugFormat("Caught {0}", x.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns the role information captured by the last LoadCache.
        /// </summary>
        public DomainConfigUtil.DomainInfo GetDomainInfo()
        {
            return di;
        }

        public bool MatchesIPAddressRangeList(string settingName, IPAddress candidate)
        {
            log.Debug("MatchesIPAddressRangeList");
            if (settingsLock.IsWriterLockHeld) /* we don't play nice with the writer lock */
            {
                throw new InvalidOperationException("Cannot read while the writer lock is held");
            }

            settingsLock.AcquireReaderLock(Timeout.Infinite);

            // A hit is matched while the reader lock is held; a miss releases the lock before
            // reading the setting.
            if (ipRangeLists.ContainsKey(settingName))
            {
                try
                {
                    /* cache hit */
                    return (IPMatchLoop(ipRangeLists[settingName], candidate));
                }
                finally
                {
                    settingsLock.ReleaseReaderLock();
                }
            }

            // parse the range list from the settings and cache it
            settingsLock.ReleaseReaderLock();
            // GetString may run LoadCache itself, which clears ipRangeLists; the list parsed here
            // is stored after that.
            string value = GetString(settingName, "");

            // An absent or empty setting matches nothing and is not cached, so every later call
            // reads it again.
            if (value != null && value.Length > 0)
            {
                List<IPAddressRange> lr = IPAddressRange.Deserialize(value);
                // Parsing happens with no lock held, and the writer lock is held only for the
                // store. Concurrent misses may both parse and store, and the later one wins.
                AcquireWriteLock();
                ipRangeLists[settingName] = lr;
                ReleaseWriteLock();

                settingsLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    // The match uses the local list lr rather than the dictionary, so a LoadCache
                    // clearing the map in the meantime does not change this result.
                    return (IPMatchLoop(lr, candidate));
                }
                finally
                {
                    settingsLock.ReleaseReaderLock();
                }

            }
            return false;
        }

        /// <summary>
        /// Linear scan that returns on the first range containing the candidate, and false for an
        /// empty list. For ranges [A, B] with the candidate inside B, it tests A, logs False, then
        /// returns true at B.
        /// </summary>
        private bool IPMatchLoop(List<IPAddressRange>lr, IPAddress candidate)
        {
            foreach (IPAddressRange range in lr)
            {
                log.DebugFormat("Test range {0} for {1}", range.ToString(), candidate.ToString());
                if (range.IsInRange(candidate))
                {
                    log.Debug("True");
                    return true;
                }
                log.Debug("False");
            }
            return false;
        }
    }
}
