/*
 * Keeps one-time-password key records, settings, password hashes and computer records as entries
 * in an LDAP directory partition, through System.DirectoryServices and with handling for Mono's
 * LDAP client. Each call builds a distinguished name from relative names and the configured
 * partition, then turns it into an LDAP URI aimed at either the read or the writeable domain
 * controller. It then opens a short-lived entry or searcher that closes its own connection on
 * dispose. Configure, or the Config setter, must run first, because names, servers and credentials
 * all come from that configuration. The first directory access also opens long-lived partition
 * roots that stay open until Dispose.
 */
using Melvator.AuthLite.DataStore.ActiveDirectory.Configuration;
using Melvator.AuthLite.DataStore.ActiveDirectory.Exceptions;
using Melvator.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.DirectoryServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using ActiveDs;
using Melvator.Util;
using log4net;
using LdapException = Novell.Directory.Ldap.LdapException;

namespace Melvator.AuthLite.DataStore.ActiveDirectory
{
    /// <summary>
    /// A security data storage mechanism for AuthLite
    /// </summary>
    public class ActiveDirectoryDataStore : IDataStore, IConfigurable, IDisposable
    {
        #region constants

        public const string CONFIG_DC_NAME = "DomainControllerName";
        public const string CONFIG_DC_USERNAME = "DomainControllerUsername";
        public const string CONFIG_DC_PASSWORD = "DomainControllerPassword";
        public const string CONFIG_DC_PARTITION = "DomainControllerPartition";

        public const string PARTITION_RN = "DC=AuthLite";
        /// <summary>
        /// Relative names of the per-record containers under the configured partition;
        /// MakeDistinguished puts one of them ahead of config.PartitionName, so each record type
        /// lives in its own container.
        /// </summary>
        public const string KEY_CONTAINER_RN = "CN=AuthLiteKeys";
        public const string SETTINGS_CONTAINER_RN = "CN=AuthLiteSettings";
        public const string SECURE_SETTINGS_CONTAINER_RN = "CN=AuthLiteSecureSettings";
        public const string HASH_CONTAINER_RN = "CN=AuthLiteHashes";
        public const string COMPUTER_CONTAINER_RN = "CN=AuthLiteComputers";

        /// <summary>
        /// Object class and attribute names of the directory schema; the mapping, search and write
        /// code below uses only these names to talk to the directory.
        /// </summary>
        public const string SCHEMA_KEY_CLASS = "melvatorAuthLiteKey";
        const string SCHEMA_PROP_USERNAME = "melvatorAuthLiteUsername";
        const string SCHEMA_PROP_DOMAIN = "melvatorAuthLiteDomain";
        const string SCHEMA_PROP_SECRETID = "melvatorAuthLiteSecretId";
        public const string SCHEMA_PROP_OTPCOUNTER = "melvatorAuthLiteOtpCounter";
        public const string SCHEMA_PROP_TIMESTAMP = "melvatorAuthLiteTimestamp";
        const string SCHEMA_PROP_PUBLICID = "melvatorAuthLitePublicId";
        const string SCHEMA_PROP_PUBLICID_READABLE = "melvatorAuthLitePublicIdReadable";
        const string SCHEMA_PROP_AESKEY = "melvatorAuthLiteAesKey";
        const string SCHEMA_PROP_OATHSECRET = "melvatorAuthLiteOathSecret";
        const string SCHEMA_PROP_OATHINTERVAL = "melvatorAuthLiteOathInterval";
        public const string SCHEMA_PROP_OATHDRIFT = "melvatorAuthLiteOathDrift";
        /// <summary>
        /// modifyTimeStamp and entryCSN are operational attributes, which an LDAP server returns
        /// only when a search names them, so each search that needs one lists it in
        /// PropertiesToLoad or in the searcher's property array.
        /// </summary>
        const string SCHEMA_PROP_MODIFY_TIMESTAMP = "modifyTimeStamp";
        const string SCHEMA_PROP_ENTRY_CSN = "entryCSN";
        const string SCHEMA_PROP_CHALLENGESECRET = "melvatorAuthLiteChallengeSecret";
        const string SCHEMA_PROP_SERIALNUMBER = "melvatorAuthLiteSerialNumber";
        const string SCHEMA_PROP_DESCRIPTIVEID = "melvatorAuthLiteDescriptiveID";
        public const string SCHEMA_PROP_COUNTERUPDATETIMESTAMP = "melvatorAuthLiteCounterUpdateTimeStamp";
        const string SCHEMA_SETTING_CLASS = "melvatorAuthLiteSetting";
        const string SCHEMA_PROP_SETTINGVALUE = "melvatorAuthLiteSettingValue";
        const string SCHEMA_HASH_CLASS = "melvatorAuthLiteHash";
        const string SCHEMA_PROP_PASSWORDHASH = "melvatorAuthLitePasswordHash";
        const string SCHEMA_COMPUTER_CLASS = "melvatorAuthLiteComputer";
        /// <summary>
        /// CN is both the naming attribute of setting and computer entries and a value stored on
        /// them, so the filters and lists below can read names straight from it.
        /// </summary>
        const string SCHEMA_PROP_CN = "CN";
        const string SCHEMA_PROP_IPADDRESS = "melvatorAuthLiteIPAddress";
        #endregion
        
        private static readonly ILog log = LogManager.GetLogger(typeof(ActiveDirectoryDataStore));

        /// <summary>
        /// Accepted forms of generalized time when a timestamp arrives as text: whole seconds, or
        /// seconds followed by a fraction of up to seven digits, both ending in Z.
        /// </summary>
        private static readonly string[] GENERALIZED_TIME_FORMATS = { "yyyyMMddHHmmss'Z'", "yyyyMMddHHmmss.FFFFFFF'Z'" };

        /// <summary>
        /// Set by Configure or the Config setter; every name, URI and credential below reads it, so
        /// it must be set before the first directory call or those reads throw
        /// NullReferenceException.
        /// </summary>
        private ActiveDirectoryDataStoreConfiguration config;

        /// <summary>
        /// Long-lived roots of the partition, opened once by LazyInitializeCachingConnections and
        /// held until Dispose; the writeable one stays null when the read and writeable controllers
        /// have the same name.
        /// </summary>
        private DirectoryEntry partitionRoot;
        private DirectoryEntry partitionRootWriteable;

        /// <summary>
        /// Maps each key attribute name to its AuthLiteKey.Fields flag: BuildPropertyNames walks it
        /// to turn a flag set into attribute names, and StoreAuthLiteKey looks names back up to
        /// find each field's value. The constructor argument is only a starting capacity.
        /// </summary>
        private static readonly Dictionary<string, AuthLiteKey.Fields> propertyNameMap = 
            new Dictionary<string, AuthLiteKey.Fields>(Enum.GetNames(typeof(AuthLiteKey.Fields)).Length - 2);
        /// <summary>
        /// Fills 15 attribute-to-field pairs once, before the type is first used; a field left out
        /// here can be neither loaded by the key searches nor written by StoreAuthLiteKey.
        /// </summary>
        static ActiveDirectoryDataStore()
        {
            propertyNameMap[SCHEMA_PROP_AESKEY] = AuthLiteKey.Fields.AesKey;
            propertyNameMap[SCHEMA_PROP_OATHSECRET] = AuthLiteKey.Fields.OathSecret;
            propertyNameMap[SCHEMA_PROP_OATHINTERVAL] = AuthLiteKey.Fields.OathInterval;
            propertyNameMap[SCHEMA_PROP_OATHDRIFT] = AuthLiteKey.Fields.OathDrift;
            propertyNameMap[SCHEMA_PROP_OTPCOUNTER] = AuthLiteKey.Fields.OtpCounter;
            propertyNameMap[SCHEMA_PROP_USERNAME] = AuthLiteKey.Fields.Username;
            propertyNameMap[SCHEMA_PROP_DOMAIN] = AuthLiteKey.Fields.Domain;
            propertyNameMap[SCHEMA_PROP_TIMESTAMP] = AuthLiteKey.Fields.Timestamp;
            propertyNameMap[SCHEMA_PROP_PUBLICID] = AuthLiteKey.Fields.PublicId;
            propertyNameMap[SCHEMA_PROP_PUBLICID_READABLE] = AuthLiteKey.Fields.PublicIdReadable;
            propertyNameMap[SCHEMA_PROP_SECRETID] = AuthLiteKey.Fields.SecretId;
            propertyNameMap[SCHEMA_PROP_CHALLENGESECRET] = AuthLiteKey.Fields.ChallengeSecret;
            propertyNameMap[SCHEMA_PROP_SERIALNUMBER] = AuthLiteKey.Fields.SerialNumber;
            propertyNameMap[SCHEMA_PROP_DESCRIPTIVEID] = AuthLiteKey.Fields.DescriptiveID;
            propertyNameMap[SCHEMA_PROP_COUNTERUPDATETIMESTAMP] = AuthLiteKey.Fields.CounterUpdateTimeStamp;
        }
        #region properties

        public ActiveDirectoryDataStoreConfiguration Config
        {
            get { return config; }
            set { config = value; }
        }

        #endregion
        
        /// <summary>
        /// Opens the long-lived partition roots ahead of time; calling it is optional, since each
        /// GetAuthLiteDirectoryEntry(uri) call runs the same lazy initialisation.
        /// </summary>
        public void Connect()
        {
            LazyInitializeCachingConnections();
        }

        /// <summary>
        /// Releases only the two long-lived roots; each short-lived entry and searcher is released
        /// by the using block that opened it.
        /// </summary>
        public void Dispose()
        {
            log.Debug("Disposing long-lived DirectoryEntry.");
            DisposeUtil.SafeDispose(partitionRoot);
            DisposeUtil.SafeDispose(partitionRootWriteable);
        }

        /// <summary>
        /// Works in two phases: a bare entry named CN=publicId is added to the key container on the
        /// writeable controller, then StoreAuthLiteKey writes the requested fields into it.
        /// Directory errors in the first phase become DataStoreException; StoreAuthLiteKey wraps
        /// its own directory errors the same way, and a LicenseException from it removes the entry
        /// again.
        /// </summary>
        public virtual void CreateAuthLiteKey(string publicId, AuthLiteKey dataToStore, AuthLiteKey.Fields fieldsToStore)
        {
            log.InfoFormat("Creating data with id: {0}", publicId);

            try
            {
                // create the entry
                using (var keyContainerEntry = GetAuthLiteKeyContainerEntry(true))
                {
                    // A new child shares the container's connection, which the container closes.
                    var newDataEntry = keyContainerEntry.Children.Add("CN=" + publicId, SCHEMA_KEY_CLASS);
                    {
                        // Counter and timestamp start as the text "0"; the public id is stored as
                        // an attribute as well as in the CN, because RetrieveAuthLiteKey searches
                        // on that attribute.
                        newDataEntry.Properties["objectClass"].Value = SCHEMA_KEY_CLASS;
                        newDataEntry.Properties[SCHEMA_PROP_OTPCOUNTER].Value = "0";
                        newDataEntry.Properties[SCHEMA_PROP_TIMESTAMP].Value = "0";
                        newDataEntry.Properties[SCHEMA_PROP_PUBLICID].Value = publicId;
                        newDataEntry.Properties[SCHEMA_PROP_AESKEY].Value = new String('0', 32);
                        // The first commit creates the entry; RemoveAccess then edits its security
                        // descriptor, and the second commit writes that change.
                        newDataEntry.CommitChanges();

                        //Hide entries from everyone except domain admins
                        SecurityIdentifier authenticatedUsers = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
                        RemoveAccess(newDataEntry, authenticatedUsers);
                        newDataEntry.CommitChanges();
                    }

                    keyContainerEntry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                // ExtendedErrorMessage carries the server's own error text, which is kept in the
                // message while the original exception rides along as the inner one.
                string message = string.Format("Could not create entry for id: {0} ({1})", publicId, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
            catch (LdapException e)
            {
                // The Novell LDAP exception is wrapped too, so callers see DataStoreException for
                // a directory failure from either client.
                throw new DataStoreException(string.Format("Could not create entry for id: {0} ({1})", publicId, e.Message), e);
            }

            // The license check in StoreAuthLiteKey runs after the entry has been created; a
            // refused license takes the placeholder entry away again.
            try
            {
                StoreAuthLiteKey(publicId, dataToStore, fieldsToStore);
            }
            catch (LicenseException)
            {
                // RemoveAuthLiteKey deletes the placeholder made above; throw; rethrows the same
                // LicenseException with its stack intact.
                RemoveAuthLiteKey(publicId);
                throw;
            }
        }

        /// <summary>
        /// Finds a key by an equality filter on the public-id attribute, with the value escaped by
        /// LdapFilterEscape, searching the read controller; null means no entry matched.
        /// </summary>
        public virtual AuthLiteKey RetrieveAuthLiteKey(string publicIdHash, AuthLiteKey.Fields requestedFields)
        {   
            log.InfoFormat("Retrieving data with ID hash: {0}", publicIdHash);
            
            AuthLiteKey data = null;

            // build the filter
            string filter = string.Format("({0}={1})", SCHEMA_PROP_PUBLICID, LdapFilterEscape(publicIdHash));
            
            // get the data
            data = RetrieveAuthLiteKeyByFilter(filter, requestedFields);
            
            return data;
        }


        /// <summary>
        /// Returns every key assigned to a user; a null or empty domain drops the domain clause, so
        /// that username's keys in all domains match. Example: username bob with domain corp gives
        /// (&amp;(melvatorAuthLiteUsername=bob)(melvatorAuthLiteDomain=corp)). No match gives an
        /// empty list rather than null.
        /// </summary>
        public virtual IList<AuthLiteKey> RetrieveAuthLiteKeys(string username, string domain, AuthLiteKey.Fields requestedFields)
        {
            log.InfoFormat("Retrieving data with username and domain: {0}\\{1}", domain, username);

            // we always want to load the publicId
            requestedFields |= AuthLiteKey.Fields.PublicId;

            // build the filter
            string filter;
            if (domain == null || domain.Length <= 0)
            {
                filter = string.Format("({0}={1})", SCHEMA_PROP_USERNAME, LdapFilterEscape(username));
            }
            else
            {
                filter = string.Format("(&({0}={1})({2}={3}))", SCHEMA_PROP_USERNAME, LdapFilterEscape(username), SCHEMA_PROP_DOMAIN, LdapFilterEscape(domain));
            }

            // get path
            string uri = MakeUri(MakeDistinguished(KEY_CONTAINER_RN), false);

            // results object
            List<AuthLiteKey> results = new List<AuthLiteKey>();

            // search with the filter and parse results into data
            using (DirectoryEntry authLiteContainer = GetAuthLiteDirectoryEntry(uri))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(authLiteContainer, filter))
            {
                // Only the attributes for the requested flags are loaded, plus modifyTimeStamp for
                // LastModified; fields not loaded come back from SearchResult2Key as null, or
                // DateTime.MinValue for the date fields.
                searcher.PropertiesToLoad.AddRange(BuildPropertyNames(requestedFields));
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_MODIFY_TIMESTAMP);

                // The collection FindAll returns holds unmanaged search resources, hence its own
                // using block; each result is copied into an AuthLiteKey before the block ends.
                using (SearchResultCollection searchResults = searcher.FindAll())
                {
                    foreach (SearchResult searchResult in searchResults)
                    {
                        results.Add(SearchResult2Key(searchResult));
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Shared search for a single key: FindOne returns the first entry that matches the filter,
        /// or null when there is none, in which case the method returns null.
        /// </summary>
        private AuthLiteKey RetrieveAuthLiteKeyByFilter(string filter, AuthLiteKey.Fields requestedFields)
        {
            AuthLiteKey data = null;

            // get path
            string uri = MakeUri(MakeDistinguished(KEY_CONTAINER_RN), false);

            // search with the filter and parse results into data
            using (DirectoryEntry authLiteContainer = GetAuthLiteDirectoryEntry(uri))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(authLiteContainer, filter))
            {
                searcher.PropertiesToLoad.AddRange(BuildPropertyNames(requestedFields));
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_MODIFY_TIMESTAMP);

                SearchResult searchResult = searcher.FindOne();
                if (searchResult != null)
                {
                    data = SearchResult2Key(searchResult);
                }
            }

            return data;
        }

        /// <summary>
        /// Writes the chosen fields into the existing entry CN=publicIdHash on the writeable
        /// controller: a field with a value is written as text by ToDirectoryValue, a null field
        /// clears its attribute. When Username or Domain is written the license is checked before
        /// CommitChanges, so a refused license leaves the stored entry unchanged; the
        /// LicenseException is not wrapped.
        /// </summary>
        public virtual void StoreAuthLiteKey(string publicIdHash, AuthLiteKey keyToStore, AuthLiteKey.Fields fieldsToStore)
        {
            log.InfoFormat("Storing data with ID hash: {0}", publicIdHash);

            // Attribute names for the flag set; each came out of propertyNameMap, so the
            // propertyNameMap[property] lookups below always find their field.
            string[] properties = BuildPropertyNames(fieldsToStore);

            bool needsLicenseCheck = false;
            try
            {
                // get the entry
                string relativeName = "CN=" + publicIdHash;
                string distinguishedName = MakeDistinguished(relativeName, KEY_CONTAINER_RN);
                string uri = MakeUri(distinguishedName, true);

                using (DirectoryEntry dirEntry = GetAuthLiteDirectoryEntry(uri))
                {
                    // set the available properties in the dir entry
                    foreach (string property in properties)
                    {
                        if (keyToStore[propertyNameMap[property]] != null)
                        {
                            log.DebugFormat("Storing property {0}", property);
                            // Example: an OtpCounter of 42 is written as the text "42", and a
                            // DateTime field is written as generalized time in UTC.
                            dirEntry.Properties[property].Value = ToDirectoryValue(keyToStore[propertyNameMap[property]]);

                            //Need a license check if this is a registration
                            if (property == SCHEMA_PROP_DOMAIN || property == SCHEMA_PROP_USERNAME)
                            {
                                needsLicenseCheck = true;
                            }
                        }
                        else
                        {
                            log.DebugFormat("Property {0} has null value", property);
                            // Assigning null to Value clears the attribute when the change is
                            // committed, so asking to store a field that is null on keyToStore
                            // erases it from the directory.
                            dirEntry.Properties[property].Value = null;
                        }
                    }

                    // Only a write that sets a username or a domain, the fields that assign a key
                    // to a user, reaches the license check; counter or timestamp updates never do.
                    if (needsLicenseCheck)
                    {
                        // Grab the current license
                        log.Debug("This operation implicates the current license, so check it");
                        // The license is read from the ordinary settings container; a missing
                        // setting or an empty value falls to the else branch and throws
                        // LicenseException.
                        AuthLiteSetting licenseSetting = RetrieveSetting("License");
                        if (licenseSetting != null && licenseSetting.Value != "")
                        {
                            LicenseUtil.ParsedLicense currentLicense = LicenseUtil.ParseLicense(licenseSetting.Value);
                            // Expired, blank and invalid licenses refuse the write outright;
                            // seat-based and limited ones compare the seat count with the distinct
                            // users counted; any other mode passes.
                            switch (currentLicense.Mode)
                            {
                                case LicenseUtil.LicenseMode.Expired:
                                case LicenseUtil.LicenseMode.Blank:
                                case LicenseUtil.LicenseMode.Invalid:
                                    throw new LicenseException("License was expired, blank, or invalid");

                                case LicenseUtil.LicenseMode.SeatBased:
                                case LicenseUtil.LicenseMode.Limited:
                                    {
                                        // The count runs before CommitChanges, so it covers the
                                        // users already stored and not the one being assigned now.
                                        // Example: a 10-seat license with 10 distinct users
                                        // counted passes; with 11 counted it throws.
                                        int usedSeats = CountAuthLiteUsers();
                                        if (usedSeats > currentLicense.Seats)
                                        {
                                            throw new LicenseException(string.Format("License allows {0} seats but {1} seats are used", currentLicense.Seats, usedSeats));
                                        }

                                        break;
                                    }

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            throw new LicenseException("License was blank or unreadable");
                        }
                    }

                    // Reached only after the license check, if one was needed, has passed; all
                    // property changes go to the server in this single commit.
                    dirEntry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not store key for ID hash: {0} ({1})", publicIdHash, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
            catch (LdapException e)
            {
                throw new DataStoreException(string.Format("Could not store key for ID hash: {0} ({1})", publicIdHash, e.Message), e);
            }
        }

        /// <summary>
        /// Returns the public id of every key entry; PageSize 1000 turns on paged searching, so a
        /// container larger than the server's per-search size limit is still read in full.
        /// </summary>
        public virtual IList<string> ListAuthLiteKeys()
        {
            log.InfoFormat("Listing all data IDs.");

            // get path
            string uri = MakeUri(MakeDistinguished(KEY_CONTAINER_RN), false);

            // results object
            IList<string> results;

            // search with the filter and parse results into data
            using (DirectoryEntry authLiteContainer = GetAuthLiteDirectoryEntry(uri))
            {
                // build the filter
                string filter = string.Format("(objectClass={0})", SCHEMA_KEY_CLASS);

                using (DirectorySearcher searcher = new ClosingDirectorySearcher(authLiteContainer, filter))
                {
                    searcher.PageSize = 1000;
                    searcher.PropertiesToLoad.Add(SCHEMA_PROP_PUBLICID);

                    using (SearchResultCollection searchResults = searcher.FindAll())
                    {
                        results = new List<string>(searchResults.Count);

                        foreach (SearchResult searchResult in searchResults)
                        {
                            // Each key entry is expected to hold a public id, which
                            // CreateAuthLiteKey always sets; an entry without one would make the
                            // [0] index throw.
                            results.Add(searchResult.Properties[SCHEMA_PROP_PUBLICID][0].ToString());
                        }
                    }
                }
            }

            return results;
        }

        private int CountAuthLiteUsers()
        {
            log.InfoFormat("Counting all AuthLite users by key assignment.");

            // get path
            string uri = MakeUri(MakeDistinguished(KEY_CONTAINER_RN), false);

            Dictionary<String, Boolean> userCount = new Dictionary<string, bool>();
            
            // search with the filter and parse results into data
            using (DirectoryEntry authLiteContainer = GetAuthLiteDirectoryEntry(uri))
            {
                // build the filter
                string filter = string.Format("(objectClass={0})", SCHEMA_KEY_CLASS);

                string username, domain, userKey;

                using (DirectorySearcher searcher = new ClosingDirectorySearcher(authLiteContainer, filter))
                {
                    searcher.PageSize = 1000;
                    searcher.PropertiesToLoad.Add(SCHEMA_PROP_DOMAIN);
                    searcher.PropertiesToLoad.Add(SCHEMA_PROP_USERNAME);

                    using (SearchResultCollection searchResults = searcher.FindAll())
                    {
                        foreach (SearchResult searchResult in searchResults)
                        {
                            if (searchResult.Properties.Contains(SCHEMA_PROP_DOMAIN) 
                                && searchResult.Properties[SCHEMA_PROP_DOMAIN].Count > 0
                                && searchResult.Properties.Contains(SCHEMA_PROP_USERNAME)
                                && searchResult.Properties[SCHEMA_PROP_USERNAME].Count > 0)
                            {
                                // Names are lower-cased so that the same username in a different case isn't counted twice
                                username = searchResult.Properties[SCHEMA_PROP_USERNAME][0].ToString().ToLowerInvariant();
                                domain = searchResult.Properties[SCHEMA_PROP_DOMAIN][0].ToString().ToLowerInvariant();

                                // The backslash joins the two parts, so domain corp and username
                                // bob give the key corp\bob.
                                userKey = domain + @"\" + username;

                                // Add the userKey to a distinct count of users
                                userCount[userKey] = true;
                            }
                        }
                    }
                }
            }

            log.DebugFormat("{0} AuthLite users counted.", userCount.Count);
            return userCount.Count;
        }

        /// <summary>
        /// Deletes the entry CN=publicId and anything beneath it on the writeable controller;
        /// directory errors are wrapped in DataStoreException.
        /// </summary>
        public virtual void RemoveAuthLiteKey(string publicId)
        {
            log.InfoFormat("Removing data with ID: {0}", publicId);

            try
            {
                // get uri
                string relativeName = "CN=" + publicId;
                string distinguishedName = MakeDistinguished(relativeName, KEY_CONTAINER_RN);
                string uri = MakeUri(distinguishedName, true);

                // remove the entry
                using (DirectoryEntry dirEntry = GetAuthLiteDirectoryEntry(uri))
                {
                    dirEntry.DeleteTree();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not remove data for ID: {0} ({1})", publicId, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
            catch (LdapException e)
            {
                throw new DataStoreException(string.Format("Could not remove data for ID: {0} ({1})", publicId, e.Message), e);
            }
        }

        #region setting

        /// <summary>
        /// Each public setting method delegates to a private overload with the ordinary container;
        /// the secure variants below pass SECURE_SETTINGS_CONTAINER_RN instead, so both sets share
        /// one implementation.
        /// </summary>
        public virtual void CreateSetting(AuthLiteSetting setting)
        {
            CreateSetting(setting, SETTINGS_CONTAINER_RN);
        }

        public virtual AuthLiteSetting RetrieveSetting(string name)
        {
            return RetrieveSetting(name, SETTINGS_CONTAINER_RN);
        }

        public virtual void StoreSetting(AuthLiteSetting setting)
        {
            StoreSetting(setting, SETTINGS_CONTAINER_RN);
        }

        public virtual IList<string> ListSettings()
        {
            return ListSettings(SETTINGS_CONTAINER_RN);
        }

        public virtual void RemoveSetting(string name)
        {
            RemoveSetting(name, SETTINGS_CONTAINER_RN);
        }

        /// <summary>
        /// Secure settings are settings kept in their own container, CN=AuthLiteSecureSettings.
        /// </summary>
        public virtual void CreateSecureSetting(AuthLiteSetting setting)
        {
            CreateSetting(setting, SECURE_SETTINGS_CONTAINER_RN);
        }

        public virtual AuthLiteSetting RetrieveSecureSetting(string name)
        {
            return RetrieveSetting(name, SECURE_SETTINGS_CONTAINER_RN);
        }

        public virtual void StoreSecureSetting(AuthLiteSetting setting)
        {
            StoreSetting(setting, SECURE_SETTINGS_CONTAINER_RN);
        }

        public virtual IList<string> ListSecureSettings()
        {
            return ListSettings(SECURE_SETTINGS_CONTAINER_RN);
        }

        public virtual void RemoveSecureSetting(string name)
        {
            RemoveSetting(name, SECURE_SETTINGS_CONTAINER_RN);
        }

        /// <summary>
        /// Changes whenever a setting is created, changed or removed: the number of settings and
        /// the newest change stamp (entryCSN) among them.
        /// </summary>
        public virtual string GetSettingsLocalCommitNumber()
        {
            return GetLocalCommitNumber(SETTINGS_CONTAINER_RN);
        }

        /// <summary>
        /// Same stamp as GetSettingsLocalCommitNumber, taken over the secure settings container.
        /// </summary>
        public virtual string GetSecureSettingsLocalCommitNumber()
        {
            return GetLocalCommitNumber(SECURE_SETTINGS_CONTAINER_RN);
        }

        /// <summary>
        /// Builds "count/newest" from one search on the read controller: the number of setting
        /// entries and the largest entryCSN by ordinal comparison. Example: three settings give
        /// "3/" followed by the largest of their three stamps; an empty container gives "0/". A
        /// removal lowers the count even when the newest stamp stays the same, so the string still
        /// changes.
        /// </summary>
        private string GetLocalCommitNumber(string containerRN)
        {
            int count = 0;
            string newest = "";

            using (DirectoryEntry settingsContainerEntry = GetAuthLiteSettingsContainerEntry(false, containerRN))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(settingsContainerEntry, string.Format("(objectClass={0})", SCHEMA_SETTING_CLASS), new string[] { SCHEMA_PROP_ENTRY_CSN }))
            using (SearchResultCollection searchResults = searcher.FindAll())
            {
                foreach (SearchResult searchResult in searchResults)
                {
                    count++;
                    // An entry without entryCSN counts as an empty string, which never compares
                    // greater than the current newest.
                    string csn = GetPropertyString(searchResult, SCHEMA_PROP_ENTRY_CSN) ?? "";
                    if (string.CompareOrdinal(csn, newest) > 0) newest = csn;
                }
            }

            return count + "/" + newest;
        }

        /// <summary>
        /// Adds CN=name with the setting class to the given container on the writeable controller;
        /// a null value leaves the value attribute out, and RetrieveSetting later returns such a
        /// setting with a null Value.
        /// </summary>
        private void CreateSetting(AuthLiteSetting setting, string containerRN)
        {
            log.InfoFormat("Creating setting with name: {0}", setting.Name);

            try
            {
                // create the entry
                using (DirectoryEntry settingContainerEntry = GetAuthLiteSettingsContainerEntry(true, containerRN))
                {
                    // A new child shares the container's connection, which the container closes.
                    DirectoryEntry newDataEntry = settingContainerEntry.Children.Add("CN=" + setting.Name, SCHEMA_SETTING_CLASS);
                    {
                        newDataEntry.Properties["objectClass"].Value = SCHEMA_SETTING_CLASS;
                        newDataEntry.Properties[SCHEMA_PROP_CN].Value = setting.Name;
                        if (setting.Value != null) newDataEntry.Properties[SCHEMA_PROP_SETTINGVALUE].Value = setting.Value;
                        // Committing the child writes it to the directory; the container's own
                        // commit afterwards carries no changes of its own.
                        newDataEntry.CommitChanges();
                    }

                    settingContainerEntry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not create setting for name: {0} ({1})", setting.Name, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
            catch (LdapException e)
            {
                throw new DataStoreException(string.Format("Could not create setting for name: {0} ({1})", setting.Name, e.Message), e);
            }
        }

        /// <summary>
        /// Looks the name up by CN inside the given container on the read controller; null means no
        /// such setting, while a found setting without a value attribute comes back with a null
        /// Value.
        /// </summary>
        private AuthLiteSetting RetrieveSetting(string name, string containerRN)
        {
            log.InfoFormat("Retrieving setting with name: {0}", name);

            AuthLiteSetting setting = null;
            
            // build the filter
            string filter = string.Format("(CN={0})", LdapFilterEscape(name));
            
            // search with the filter and parse results into setting
            using (DirectoryEntry authLiteSettingsContainerEntry = GetAuthLiteSettingsContainerEntry(false, containerRN))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(authLiteSettingsContainerEntry, filter))
            {
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_SETTINGVALUE);

                SearchResult searchResult = searcher.FindOne();
                if (searchResult != null)
                {
                    // The returned setting carries the name as passed in, not the CN read from the
                    // directory.
                    setting = new AuthLiteSetting(name, GetPropertyString(searchResult, SCHEMA_PROP_SETTINGVALUE));
                }
            }

            return setting;
        }

        /// <summary>
        /// Overwrites the value of an existing entry CN=setting.Name in the given container on the
        /// writeable controller; the entry must already have been made by CreateSetting, and a null
        /// Value clears the attribute.
        /// </summary>
        private void StoreSetting(AuthLiteSetting setting, string containerRN)
        {
            log.InfoFormat("Storing setting with name: {0}", setting.Name);

            try
            {
                // get the entry
                string relativeName = "CN=" + setting.Name;
                string distinguishedName = MakeDistinguished(relativeName, containerRN);
                string uri = MakeUri(distinguishedName, true);

                using (DirectoryEntry dirEntry = GetAuthLiteDirectoryEntry(uri))
                {
                    // set the available properties in the dir entry
                    dirEntry.Properties[SCHEMA_PROP_SETTINGVALUE].Value = setting.Value;
                    dirEntry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not store setting with name: {0} ({1})", setting.Name, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
            catch (LdapException e)
            {
                throw new DataStoreException(string.Format("Could not store setting with name: {0} ({1})", setting.Name, e.Message), e);
            }
        }

        /// <summary>
        /// Returns the CN of every setting entry in the container, read from the read controller;
        /// an empty container gives an empty list.
        /// </summary>
        private IList<string> ListSettings(string containerRN)
        {
            log.InfoFormat("Listing all settings.");

            IList<string> results;
            
            // search with the filter and parse results into data
            using (DirectoryEntry authLiteSettingsContainerEntry = GetAuthLiteSettingsContainerEntry(false, containerRN))
            {
                // build the filter
                string filter = string.Format("(objectClass={0})", SCHEMA_SETTING_CLASS);

                using (DirectorySearcher searcher = new ClosingDirectorySearcher(authLiteSettingsContainerEntry, filter))
                {
                    searcher.PropertiesToLoad.Add(SCHEMA_PROP_CN);

                    using (SearchResultCollection searchResults = searcher.FindAll())
                    {
                        results = new List<string>(searchResults.Count);

                        foreach (SearchResult searchResult in searchResults)
                        {
                            results.Add(searchResult.Properties[SCHEMA_PROP_CN][0].ToString());
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Deletes the setting entry and anything beneath it on the writeable controller, wrapping
        /// directory errors in DataStoreException.
        /// </summary>
        private void RemoveSetting(string name, string containerRN)
        {
            log.InfoFormat("Removing setting with name: {0}", name);

            try
            {
                // get uri
                string relativeName = "CN=" + name;
                string distinguishedName = MakeDistinguished(relativeName, containerRN);
                string uri = MakeUri(distinguishedName, true);

                // remove the entry
                using (DirectoryEntry dirEntry = GetAuthLiteDirectoryEntry(uri))
                {
                    dirEntry.DeleteTree();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not remove setting for name: {0} ({1})", name, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
            catch (LdapException e)
            {
                throw new DataStoreException(string.Format("Could not remove setting for name: {0} ({1})", name, e.Message), e);
            }
        }

        #endregion

        #region hash

        /// <summary>
        /// Hashes sit one level deeper than other records: CN=username inside a per-domain
        /// container CN=domain under the hash container. The domain container is found by a
        /// case-insensitive CN match among the hash container's children and created as a plain
        /// container when missing. The hash entry is then added and Authenticated Users lose their
        /// allow rules on it.
        /// </summary>
        public virtual void CreateHash(AuthLiteHash hash)
        {
            log.InfoFormat("Creating hash for: {0}", hash);

            try
            {
                // find or create domain container
                log.DebugFormat("Looking for domain container: {0}", hash.Domain);
                using (DirectoryEntry hashContainerEntry = GetAuthLiteHashContainerEntry(true))
                {
                    DirectoryEntry domainContainerEntry = null;
                    foreach (DirectoryEntry child in hashContainerEntry.Children)
                    {
                        // Convert.ToString turns a missing CN, a null Value, into an empty string,
                        // which matches only an empty domain.
                        string cn = Convert.ToString(child.Properties[SCHEMA_PROP_CN].Value);
                        log.DebugFormat("Found domain: {0}", cn);
                        // ignoreCase true: CORP and corp select the same container, so one
                        // domain's hashes aren't split over several containers by spelling.
                        if (String.Compare(cn, hash.Domain, true) == 0)
                        {
                            log.Debug("Match!");
                            domainContainerEntry = child;
                            break;
                        }
                        // Entries that don't match are left undisposed: enumerated children share
                        // the container's connection, and disposing one closes it.
                    }

                    if (domainContainerEntry == null)
                    {
                        log.DebugFormat("Domain container {0} not found.  Creating.", hash.Domain);
                        domainContainerEntry = hashContainerEntry.Children.Add("CN=" + hash.Domain, "container");
                        domainContainerEntry.Properties["objectClass"].Value = "container";
                        // The domain container is committed before the hash entry is added beneath
                        // it, so the child has an existing parent to be created in.
                        domainContainerEntry.CommitChanges();
                    }
                    // Children share the container's connection, which the container closes.
                    {

                        // create the entry
                        log.DebugFormat("Adding {0} entry for data: {1}", SCHEMA_HASH_CLASS, hash);
                        DirectoryEntry newDataEntry = domainContainerEntry.Children.Add("CN=" + hash.Username, SCHEMA_HASH_CLASS);
                        {
                            newDataEntry.Properties["objectClass"].Value = SCHEMA_HASH_CLASS;
                            newDataEntry.Properties[SCHEMA_PROP_CN].Value = hash.Username;
                            newDataEntry.Properties[SCHEMA_PROP_USERNAME].Value = hash.Username;
                            newDataEntry.Properties[SCHEMA_PROP_DOMAIN].Value = hash.Domain;
                            newDataEntry.Properties[SCHEMA_PROP_PASSWORDHASH].Value = hash.PasswordHash;
                            // As with keys, the entry is committed first, then its descriptor is
                            // edited by RemoveAccess and written by the second commit.
                            newDataEntry.CommitChanges();

                            //Hide entries from everyone except domain admins
                            SecurityIdentifier authenticatedUsers = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
                            RemoveAccess(newDataEntry, authenticatedUsers);
                            newDataEntry.CommitChanges();
                        }
                    }
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                // The message names only the user; the server's error text stays in the inner
                // exception.
                string message = string.Format("Unable to create hash for for user: {0}\\{1}", hash.Domain, hash.Username);
                throw new DataStoreException(message, e);
            }
            catch (LdapException e)
            {
                throw new DataStoreException(string.Format("Unable to create hash for for user: {0}\\{1}", hash.Domain, hash.Username), e);
            }
        }

        /// <summary>
        /// Builds a map from domain to the usernames that have a hash, from one search for the hash
        /// class; the searcher's default subtree scope reaches into the per-domain containers.
        /// Example: hashes for corp\a, corp\b and lab\c give corp mapped to [a, b] and lab to [c].
        /// </summary>
        public virtual IDictionary<string, IList<string>> ListHashes()
        {
            log.InfoFormat("Listing hashes.");
            Dictionary<string, IList<string>> hashes = new Dictionary<string, IList<string>>();

            // search with the filter and parse results into data
            using (DirectoryEntry domainEntry = GetAuthLiteHashContainerEntry(false))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(domainEntry, "(objectClass=" + SCHEMA_HASH_CLASS + ")", new string[] { SCHEMA_PROP_USERNAME, SCHEMA_PROP_DOMAIN }))
            {
                using (SearchResultCollection searchResults = searcher.FindAll())
                {
                    foreach (SearchResult searchResult in searchResults)
                    {
                        AuthLiteHash hash = new AuthLiteHash();

                        hash.Username = GetPropertyString(searchResult, SCHEMA_PROP_USERNAME);
                        hash.Domain = GetPropertyString(searchResult, SCHEMA_PROP_DOMAIN);
                        hash.PasswordHash = GetPropertyString(searchResult, SCHEMA_PROP_PASSWORDHASH);

                        // The first username seen for a domain creates that domain's list; later
                        // ones are appended to it.
                        if (hashes.ContainsKey(hash.Domain))
                        {
                            hashes[hash.Domain].Add(hash.Username);
                        }
                        else
                        {
                            hashes[hash.Domain] = new List<string>();
                            hashes[hash.Domain].Add(hash.Username);
                        }
                    }
                }
            }
            return hashes;
        }

        /// <summary>
        /// Finds one hash by username and, when given, domain, searching the read controller; a
        /// null username returns null without searching.
        /// </summary>
        public virtual AuthLiteHash RetrieveHash(string username, string domain)
        {
            log.InfoFormat("Retrieving hash for: {0}\\{1}", domain, username);

            // shortcut if no username was sent
            if (username == null) return null;

            AuthLiteHash hash;
            
            // build the filter
            string filter;
            if (domain == null || domain.Length <= 0)
            {
                // No domain: the username is matched in every domain container, and FindOne
                // returns whichever match comes first.
                filter = string.Format("(&(objectClass={0})({1}={2}))", SCHEMA_HASH_CLASS, SCHEMA_PROP_USERNAME, LdapFilterEscape(username));
            }
            else
            {
                filter = string.Format("(&(objectClass={0})({1}={2})({3}={4}))", SCHEMA_HASH_CLASS, SCHEMA_PROP_USERNAME, LdapFilterEscape(username), SCHEMA_PROP_DOMAIN, LdapFilterEscape(domain));
            }
            
            // search with the filter and parse results into data
            using (DirectoryEntry hashContainerEntry = GetAuthLiteHashContainerEntry(false))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(hashContainerEntry, filter))
            {
                SearchResult searchResult = searcher.FindOne();
                if (searchResult == null)
                {
                    hash = null;
                }
                else
                {
                    hash = new AuthLiteHash();

                    hash.Username = GetPropertyString(searchResult, SCHEMA_PROP_USERNAME);
                    hash.Domain = GetPropertyString(searchResult, SCHEMA_PROP_DOMAIN);
                    hash.PasswordHash = GetPropertyString(searchResult, SCHEMA_PROP_PASSWORDHASH);
                }
            }

            return hash;
        }

        /// <summary>
        /// Rewrites only the password hash of an existing entry, addressed by its full name;
        /// example: bob in corp gives CN=bob,CN=corp,CN=AuthLiteHashes followed by the partition.
        /// </summary>
        public virtual void StoreHash(AuthLiteHash hash)
        {
            log.InfoFormat("Storing hash: {0}", hash);
            try
            {
                // get uri
                string relativeName = "CN=" + hash.Username;
                string domain = "CN=" + hash.Domain;
                string distinguishedName = MakeDistinguished(relativeName, domain, HASH_CONTAINER_RN);
                string uri = MakeUri(distinguishedName, true);

                using (DirectoryEntry dirEntry = GetAuthLiteDirectoryEntry(uri))
                {
                    // set the available properties in the dir entry
                    dirEntry.Properties[SCHEMA_PROP_PASSWORDHASH].Value = hash.PasswordHash;
                    dirEntry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not store hash: {0} ({1})", hash, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
            catch (LdapException e)
            {
                throw new DataStoreException(string.Format("Could not store hash: {0} ({1})", hash, e.Message), e);
            }
        }

        /// <summary>
        /// Deletes every hash entry matching both username and domain, searching from the hash
        /// container on the writeable controller.
        /// </summary>
        public virtual void RemoveHash(string username, string domain)
        {
            log.InfoFormat("Removing hash for: {0}\\{1}", domain, username);

            // build the filter
            string filter = string.Format("(&(objectClass={0})({1}={2})({3}={4}))", SCHEMA_HASH_CLASS, SCHEMA_PROP_USERNAME, LdapFilterEscape(username), SCHEMA_PROP_DOMAIN, LdapFilterEscape(domain));
            
            // search with the filter and parse results into data
            using (DirectoryEntry hashContainerEntry = GetAuthLiteHashContainerEntry(true))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(hashContainerEntry, filter))
            {
                using (SearchResultCollection searchResults = searcher.FindAll())
                {
                    foreach (SearchResult searchResult in searchResults)
                    {
                        // An entry of its own: on Mono the result's entry holds the searcher's connection.
                        using (DirectoryEntry hashEntry = GetAuthLiteDirectoryEntry(searchResult.Path))
                        {
                            // Each result's Path keeps the server of the writeable search root, so
                            // the delete goes to the writeable controller.
                            hashEntry.DeleteTree();
                        }
                    }
                }
            }
        }

        #endregion

        #region computer

        /// <summary>
        /// Adds CN=ComputerName with the computer class and its address to the computer container
        /// on the writeable controller, then calls StoreComputer, which writes the address again
        /// through a fresh entry. Directory COM errors from the create are wrapped in
        /// DataStoreException.
        /// </summary>
        public void CreateComputer(AuthLiteComputer computer)
        {
            log.InfoFormat("Creating computer with name: {0} and address {1}", computer.ComputerName, ByteUtil.ToSafeHexString(computer.IPAddress));

            try
            {
                // create the entry
                using (DirectoryEntry computerContainerEntry = GetAuthLiteComputerContainerEntry(true))
                {
                    // A new child shares the container's connection, which the container closes.
                    DirectoryEntry newComputerEntry = computerContainerEntry.Children.Add("CN=" + computer.ComputerName, SCHEMA_COMPUTER_CLASS);
                    {
                        newComputerEntry.Properties[SCHEMA_PROP_CN].Value = computer.ComputerName;
                        // IPAddress is a byte array and is stored as the attribute's binary value;
                        // the log lines print it through ByteUtil rather than as raw bytes.
                        newComputerEntry.Properties[SCHEMA_PROP_IPADDRESS].Value = computer.IPAddress;
                        newComputerEntry.CommitChanges();
                    }

                    computerContainerEntry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not create entry for name: {0} ({1})", computer.ComputerName, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }

            StoreComputer(computer);
        }

        /// <summary>
        /// Finds a computer by CN on the read controller and returns null when none matches;
        /// LastModified comes from modifyTimeStamp, which is requested explicitly.
        /// </summary>
        public AuthLiteComputer RetrieveComputer(string computername)
        {
            log.InfoFormat("Retrieving computer with name: {0}", computername);

            AuthLiteComputer computer = null;

            // build the filter
            string filter = string.Format("(cn={0})", LdapFilterEscape(computername));

            // get path
            string uri = MakeUri(MakeDistinguished(COMPUTER_CONTAINER_RN), false);

            // search with the filter and parse results into data
            using (DirectoryEntry computerContainerEntry = GetAuthLiteDirectoryEntry(uri))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(computerContainerEntry, filter))
            {
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_CN);
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_IPADDRESS);
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_MODIFY_TIMESTAMP);

                SearchResult searchResult = searcher.FindOne();
                if (searchResult != null)
                {
                    computer = new AuthLiteComputer();
                    computer.ComputerName = GetPropertyString(searchResult, SCHEMA_PROP_CN);
                    // The address comes back as a byte array; a value of any other type reads as
                    // null.
                    computer.IPAddress = GetPropertyOctetString(searchResult, SCHEMA_PROP_IPADDRESS);
                    computer.LastModified = GetPropertyDateTime(searchResult, SCHEMA_PROP_MODIFY_TIMESTAMP);
                }
            }

            return computer;
        }

        /// <summary>
        /// Finds every computer whose address attribute equals the given bytes. Binary values go
        /// into a filter in escaped form, so LdapHexEncode writes every byte as \ plus two hex
        /// digits; example: bytes 0A 00 00 01 give \0a\00\00\01. A null array throws
        /// ArgumentNullException from LdapHexEncode.
        /// </summary>
        public IList<AuthLiteComputer> RetrieveComputers(byte[] ipaddress)
        {
            log.InfoFormat("Retrieving computers with ip address: {0}", ByteUtil.ToSafeHexString(ipaddress));

            // build the filter
            string filter = string.Format("({0}={1})", SCHEMA_PROP_IPADDRESS, LdapHexEncode(ipaddress));

            // get path
            string uri = MakeUri(MakeDistinguished(COMPUTER_CONTAINER_RN), false);

            // results object
            IList<AuthLiteComputer> results = new List<AuthLiteComputer>();

            // search with the filter and parse results into data
            using (DirectoryEntry computerContainerEntry = GetAuthLiteDirectoryEntry(uri))
            using (DirectorySearcher searcher = new ClosingDirectorySearcher(computerContainerEntry, filter))
            {
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_CN);
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_IPADDRESS);
                searcher.PropertiesToLoad.Add(SCHEMA_PROP_MODIFY_TIMESTAMP);

                using (SearchResultCollection searchResults = searcher.FindAll())
                {
                    foreach (SearchResult searchResult in searchResults)
                    {
                        AuthLiteComputer computer = new AuthLiteComputer();
                        computer.ComputerName = GetPropertyString(searchResult, SCHEMA_PROP_CN);
                        computer.IPAddress = GetPropertyOctetString(searchResult, SCHEMA_PROP_IPADDRESS);
                        computer.LastModified = GetPropertyDateTime(searchResult, SCHEMA_PROP_MODIFY_TIMESTAMP);
                        results.Add(computer);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Overwrites the address of an existing computer entry on the writeable controller; the
        /// name is the entry's CN and stays unchanged.
        /// </summary>
        public void StoreComputer(AuthLiteComputer computer)
        {
            log.InfoFormat("Storing computer with name: {0}", computer.ComputerName);

            try
            {
                // get the entry
                string relativeName = "CN=" + computer.ComputerName;
                string distinguishedName = MakeDistinguished(relativeName, COMPUTER_CONTAINER_RN);
                string uri = MakeUri(distinguishedName, true);

                using (DirectoryEntry dirEntry = GetAuthLiteDirectoryEntry(uri))
                {
                    // set the available properties in the dir entry
                    log.DebugFormat("Storing property {0} with value {1}", SCHEMA_PROP_IPADDRESS, ByteUtil.ToSafeHexString(computer.IPAddress));
                    dirEntry.Properties[SCHEMA_PROP_IPADDRESS].Value = computer.IPAddress; 
                    
                    dirEntry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not store computer with name: {0} ({1})", computer.ComputerName, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
        }

        /// <summary>
        /// Deletes the computer entry and anything beneath it on the writeable controller.
        /// </summary>
        public void RemoveComputer(string computername)
        {
            log.InfoFormat("Removing computer with name: {0}", computername);

            try
            {
                // get uri
                string relativeName = "CN=" + computername;
                string distinguishedName = MakeDistinguished(relativeName, COMPUTER_CONTAINER_RN);
                string uri = MakeUri(distinguishedName, true);

                // remove the entry
                using (DirectoryEntry dirEntry = GetAuthLiteDirectoryEntry(uri))
                {
                    dirEntry.DeleteTree();
                }
            }
            catch (DirectoryServicesCOMException e)
            {
                string message = string.Format("Could not remove computer with name: {0} ({1})", computername, e.ExtendedErrorMessage);
                throw new DataStoreException(message, e);
            }
        }

        /// <summary>
        /// Returns the CN of every computer entry, read from the read controller; as with keys,
        /// PageSize turns on paging so a large container is read in full.
        /// </summary>
        public IList<string> ListComputers()
        {
            log.InfoFormat("Listing all computer names.");

            // get path
            string uri = MakeUri(MakeDistinguished(COMPUTER_CONTAINER_RN), false);

            // results object
            IList<string> results;

            // search with the filter and parse results into data
            using (DirectoryEntry authLiteContainer = GetAuthLiteDirectoryEntry(uri))
            {
                // build the filter
                string filter = string.Format("(objectClass={0})", SCHEMA_COMPUTER_CLASS);

                using (DirectorySearcher searcher = new ClosingDirectorySearcher(authLiteContainer, filter))
                {
                    searcher.PageSize = 1000;
                    searcher.PropertiesToLoad.Add(SCHEMA_PROP_CN);

                    using (SearchResultCollection searchResults = searcher.FindAll())
                    {
                        results = new List<string>(searchResults.Count);

                        foreach (SearchResult searchResult in searchResults)
                        {
                            results.Add(searchResult.Properties[SCHEMA_PROP_CN][0].ToString());
                        }
                    }
                }
            }

            return results;
        }

        #endregion

        public virtual void AddUserToBootstrap(string username, string domain)
        {
            log.InfoFormat("AddUserToBootstrap {0}\\{1}", domain, username);
            string sid = "";
            System.DirectoryServices.DirectoryEntry bootstrapGroup = null;
            try
            {
                AuthLiteSetting bootstrapSetting = RetrieveSetting("BootstrapGroup");

                // The ArgumentNullException thrown here serves as a jump to the quiet exit below
                // when no group is configured.
                if (bootstrapSetting == null || bootstrapSetting.Value == "")
                    throw new ArgumentNullException();

                sid = bootstrapSetting.Value;
               
                log.DebugFormat("bootstrap group sid: {0}", sid);

                //Create directory entry for bootstrap group, bind via SID
                bootstrapGroup = new System.DirectoryServices.DirectoryEntry(
                        string.Format("LDAP://{0}/<SID={1}>", Config.WriteableDomainControllerName, sid));

                log.Debug("bound to bootstrap group DirectoryEntry");

                //Create solely for the purpose of DN translation
                ActiveDs.NameTranslateClass nameTranslator = new ActiveDs.NameTranslateClass();
                nameTranslator.Init((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4, "");

                log.Debug("Initialized NameTranslateClass");

                nameTranslator.Set((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4, string.Format("{0}\\{1}", domain, username));

                //Get DN representation, store to result
                string resultDn = nameTranslator.Get((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_1779);

                log.DebugFormat("translated {0}\\{1} to distinguished name {2}", domain, username, resultDn);

                // Add appends to the multi-valued member attribute, so the group's existing
                // members stay.
                bootstrapGroup.Properties["member"].Add(resultDn);
                
                log.Debug("added member");
                
                try
                {
                    bootstrapGroup.CommitChanges();
                    log.InfoFormat("Added {0}\\{1} to bootstrap group.", domain, username);
                }
                catch(System.DirectoryServices.DirectoryServicesCOMException comEx)
                {
                    //Catch in case the user is already in the group so we dont report a false error
                    if (comEx.ErrorCode != LdifBuilder.ADS_ALREADY_EXISTS)
                        throw;
                }

                log.Debug("Committed changes");
            }
            catch (ArgumentNullException)
            {
                log.Debug("Caught ArgumentNullException");
                //Do nothing if we dont have known bootstrapping group
            }
            catch (Exception e)
            {
                // Logged instead of rethrown, so a failed group update leaves the calling
                // operation running.
                log.ErrorFormat("Could not add {0}\\{1} to bootstrap group with sid {2}: {3}", domain, username, sid, e.ToString());
            }
            finally
            {
                // bootstrapGroup is a plain DirectoryEntry rather than ClosingDirectoryEntry, so
                // its connection is closed explicitly through LdapConnectionUtil before Close.
                if (bootstrapGroup != null)
                {
                    LdapConnectionUtil.Close(bootstrapGroup);
                    bootstrapGroup.Close();
                }
            }
        }

        #region not held in the directory

        /// <summary>
        /// Cached key mappings are kept by the machine-local store only; callers treat
        /// NotImplementedException as "no cached mapping".
        /// </summary>
        public virtual void CacheKeyMapping(string publicIdHash, string domain, string username)
        {
            throw new NotImplementedException();
        }

        public virtual AuthLiteKey RetrieveCachedKeyMapping(string publicIdHash)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This store keeps no DPAPI bootstrap keys, so every DPAPI key operation throws
        /// NotSupportedException.
        /// </summary>
        public virtual IList<string> ListDpapiKeys(string domain, string username)
        {
            throw new NotSupportedException();
        }

        public virtual AuthLiteDpapiKey RetrieveDpapiKey(string serialNumber)
        {
            throw new NotSupportedException();
        }

        public virtual void SetDpapiKeysForUser(string domain, string username, string commonChallenge, IList<KeyValuePair<string, string>> serialNumbersAndKeys)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Replaces the whole configuration; long-lived roots that are already open keep pointing
        /// at the controllers of the earlier configuration.
        /// </summary>
        public virtual void Configure(IConfiguration config)
        {
            Config = new ActiveDirectoryDataStoreConfiguration(config);
        }

        #region data entry

        /// <summary>
        /// Collects the attribute name of each map entry whose flag overlaps the requested set.
        /// Example: OtpCounter | Timestamp gives the two attribute names for those fields; an empty
        /// set gives an empty array.
        /// </summary>
        public static string[] BuildPropertyNames(AuthLiteKey.Fields fields)
        {
            List<string> properties = new List<string>();

            foreach (KeyValuePair<string, AuthLiteKey.Fields> nameMapEntry in propertyNameMap)
            {
                // A nonzero bitwise AND means the flag shares a bit with the request, so each of
                // the mapped fields is tested once per call.
                if ((nameMapEntry.Value & fields) != 0)
                {
                    properties.Add(nameMapEntry.Key);
                }
            }

            return properties.ToArray();
        }

        /// <summary>
        /// Fills every field from the result whether it was loaded or not: absent attributes become
        /// null, or DateTime.MinValue for the two date fields, so an unloaded field can't be told
        /// from an empty one.
        /// </summary>
        private AuthLiteKey SearchResult2Key(SearchResult result)
        {
            AuthLiteKey data = new AuthLiteKey();
            data.PublicId = GetPropertyString(result, SCHEMA_PROP_PUBLICID);
            data.PublicIdReadable = GetPropertyString(result, SCHEMA_PROP_PUBLICID_READABLE);
            data.AesKey = GetPropertyString(result, SCHEMA_PROP_AESKEY);
            data.OathSecret = GetPropertyString(result, SCHEMA_PROP_OATHSECRET);
            data.OathInterval = GetPropertyInt32(result, SCHEMA_PROP_OATHINTERVAL);
            data.OathDrift = GetPropertyInt32(result, SCHEMA_PROP_OATHDRIFT);
            data.OtpCounter = GetPropertyInt32(result, SCHEMA_PROP_OTPCOUNTER);
            data.Timestamp = GetPropertyInt32(result, SCHEMA_PROP_TIMESTAMP);
            data.Username = GetPropertyString(result, SCHEMA_PROP_USERNAME);
            data.Domain = GetPropertyString(result, SCHEMA_PROP_DOMAIN);
            data.SecretId = GetPropertyString(result, SCHEMA_PROP_SECRETID);
            data.ChallengeSecret = GetPropertyString(result, SCHEMA_PROP_CHALLENGESECRET);
            data.SerialNumber = GetPropertyInt32(result, SCHEMA_PROP_SERIALNUMBER);
            data.DescriptiveID = GetPropertyString(result, SCHEMA_PROP_DESCRIPTIVEID);
            data.CounterUpdateTimestamp = GetPropertyDateTime(result, SCHEMA_PROP_COUNTERUPDATETIMESTAMP);
            data.LastModified = GetPropertyDateTime(result, SCHEMA_PROP_MODIFY_TIMESTAMP);
            return data;
        }

        /// <summary>
        /// First value of a possibly multi-valued attribute, or null when the result lacks the
        /// attribute or holds no values for it; the typed readers below all go through here.
        /// </summary>
        private object GetProperty(SearchResult result, string name)
        {
            object value;

            if (result.Properties.Contains(name) && result.Properties[name].Count > 0)
            {
                value = result.Properties[name][0];
            }
            else
            {
                value = null;
            }

            return value;
        }

        /// <summary>
        /// Convert.ToDateTime(null) returns DateTime.MinValue, so a missing timestamp reads as
        /// MinValue rather than throwing. Mono's LDAP client hands times over as generalized-time
        /// strings ("20261213115033Z"), read here as UTC.
        /// </summary>
        private DateTime GetPropertyDateTime(SearchResult result, string name)
        {
            // A DateTime value passes through Convert unchanged; only the string case needs
            // parsing.
            object value = GetProperty(result, name);
            if (value is string)
            {
                // AssumeUniversal reads the trailing Z as UTC and AdjustToUniversal keeps the
                // result in UTC with Kind Utc, rather than shifting it to local time.
                return DateTime.ParseExact((string)value, GENERALIZED_TIME_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            }
            return Convert.ToDateTime(value);
        }

        /// <summary>
        /// Mono's LDAP client writes strings only: numbers go as invariant text, times as
        /// generalized time in UTC.
        /// </summary>
        private static string ToDirectoryValue(object value)
        {
            // Times are converted to UTC and written with a fixed .0 fraction; everything else
            // becomes invariant-culture text, so 42 is written as "42" whatever the current
            // culture.
            if (value is DateTime)
            {
                return ((DateTime)value).ToUniversalTime().ToString("yyyyMMddHHmmss'.0Z'", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Mono's DirectoryEntry has no ObjectSecurity (NotImplementedException); there the
        /// directory server's own access rules hide the entry.
        /// </summary>
        private static void RemoveAccess(DirectoryEntry entry, SecurityIdentifier sid)
        {
            try
            {
                // Removes the Allow rules for the SID from the entry's descriptor in memory; the
                // caller's next CommitChanges writes the change.
                entry.ObjectSecurity.RemoveAccess(sid, AccessControlType.Allow);
            }
            catch (NotImplementedException)
            {
                log.Debug("No security descriptor support; the entry keeps the directory's access rules.");
            }
        }

        private int? GetPropertyInt32(SearchResult result, string name)
        {
            object value = GetProperty(result, name);
            if (value != null)
            {
                // Numbers arrive as integers or as text depending on the client; Convert.ToInt32
                // handles both, so "42" becomes 42. A missing attribute yields null, not 0.
                return Convert.ToInt32(value);
            }

            return null;
        }

        private string GetPropertyString(SearchResult result, string name)
        {
            object value = GetProperty(result, name);
            if (value != null)
            {
                // Convert.ToString renders any non-null value as text, so numeric attributes can
                // also be read here.
                return Convert.ToString(value);
            }

            return null;
        }

        private byte[] GetPropertyOctetString(SearchResult result, string name)
        {
            object value = GetProperty(result, name);
            if (value != null)
            {
                // The as cast gives null for a value that isn't a byte array instead of throwing.
                return GetProperty(result, name) as byte[];
            }

            return null;
        }

        #endregion

        #region directory entry

        /// <summary>
        /// Guards the one-time opening of the long-lived roots across threads.
        /// </summary>
        private object cacheInitMonitor = new object();

        private DirectoryEntry GetAuthLiteDirectoryEntry(string dnUri)
        {
            return GetAuthLiteDirectoryEntry(dnUri, true);
        }

        /// <summary>
        /// Opens a short-lived entry for the URI, first making sure the long-lived roots exist
        /// unless the caller is the initialiser itself, which passes false to avoid re-entering.
        /// </summary>
        private DirectoryEntry GetAuthLiteDirectoryEntry(string dnUri, bool lazyInitializeCacheConnection)
        {
            log.DebugFormat("Getting directory entry: {0} ; authenticating to DC using username: {1}", dnUri, config.DomainControllerUsername);

            if (lazyInitializeCacheConnection)
                LazyInitializeCachingConnections();
            
            // A non-empty configured username binds with those credentials; an empty one binds
            // with the process's own security context.
            if (config.DomainControllerUsername != "")
            {
                return new ClosingDirectoryEntry(dnUri, config.DomainControllerUsername, config.DomainControllerPassword);
            }
            
            return new ClosingDirectoryEntry(dnUri);
        }

        /// <summary>
        /// On Mono each entry and searcher opens a connection of its own, and their own Close can
        /// end the process (see LdapConnectionUtil); these close it safely.
        /// </summary>
        private sealed class ClosingDirectoryEntry : DirectoryEntry
        {
            public ClosingDirectoryEntry(string path) : base(path) { }
            public ClosingDirectoryEntry(string path, string username, string password) : base(path, username, password) { }

            protected override void Dispose(bool disposing)
            {
                // The connection is closed during disposal while the object is still usable;
                // finaliser calls, with disposing false, skip it and only run the base.
                if (disposing) LdapConnectionUtil.Close(this);
                base.Dispose(disposing);
            }
        }

        private sealed class ClosingDirectorySearcher : DirectorySearcher
        {
            public ClosingDirectorySearcher(DirectoryEntry root, string filter) : base(root, filter) { }
            public ClosingDirectorySearcher(DirectoryEntry root, string filter, string[] properties) : base(root, filter, properties) { }

            protected override void Dispose(bool disposing)
            {
                if (disposing) LdapConnectionUtil.Close(this);
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Each container helper builds a URI for the read or writeable controller and returns an
        /// entry that the caller must dispose.
        /// </summary>
        private DirectoryEntry GetAuthLiteKeyContainerEntry(bool writeable)
        {
            string uri = MakeUri(MakeDistinguished(KEY_CONTAINER_RN), writeable);
            return GetAuthLiteDirectoryEntry(uri);
        }

        private DirectoryEntry GetAuthLiteSettingsContainerEntry(bool writeable, string containerRN)
        {
            string uri = MakeUri(MakeDistinguished(containerRN), writeable);
            return GetAuthLiteDirectoryEntry(uri);
        }
        
        private DirectoryEntry GetAuthLiteHashContainerEntry(bool writeable)
        {
            string uri = MakeUri(MakeDistinguished(HASH_CONTAINER_RN), writeable);
            return GetAuthLiteDirectoryEntry(uri);
        }
        
        private DirectoryEntry GetAuthLiteComputerContainerEntry(bool writeable)
        {
            string uri = MakeUri(MakeDistinguished(COMPUTER_CONTAINER_RN), writeable);
            return GetAuthLiteDirectoryEntry(uri);
        }

        /// <summary>
        /// Joins the relative names innermost first and ends with the configured partition.
        /// Example: with partition DC=corp,DC=example, the names CN=abc and CN=AuthLiteKeys give
        /// CN=abc,CN=AuthLiteKeys,DC=corp,DC=example. The builder's capacity is only a starting
        /// size.
        /// </summary>
        private string MakeDistinguished(params string[] relativeNames)
        {
            StringBuilder sb = new StringBuilder(config.PartitionName.Length);
            foreach (string relativeName in relativeNames)
            {
                sb.Append(relativeName).Append(',');
            }
            return sb.Append(config.PartitionName).ToString();
        }

        private string MakeUri(string distinguishedName, bool writeable)
        {
            if (writeable)
            {
                return string.Format("LDAP://{0}/{1}", config.WriteableDomainControllerName, distinguishedName);
            }
            else
            {
                return string.Format("LDAP://{0}/{1}", config.DomainControllerName, distinguishedName);
            }
        }

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once a root exists, and the inner
        /// test keeps a thread that waited on the lock from opening a second one. RefreshCache
        /// forces a bind, so the connection opens at once. Failures are logged as warnings and not
        /// thrown, so the calling operation goes on with its own short-lived entry.
        /// </summary>
        private void LazyInitializeCachingConnections()
        {
            if (partitionRoot == null)
            {
                lock (cacheInitMonitor)
                {
                    if (partitionRoot == null)
                    {
                        try
                        {
                            log.Debug("Creating long-lived DirectoryEntry for pooling purposes.");
                            string uri = MakeUri(config.PartitionName, false);
                            partitionRoot = GetAuthLiteDirectoryEntry(uri, false);
                            partitionRoot.RefreshCache();

                            // A second root is kept only when writes go to a different controller,
                            // so each of the two servers has a connection held open.
                            if (config.DomainControllerName != config.WriteableDomainControllerName)
                            {
                                log.Debug("Creating long-lived writeable DirectoryEntry for pooling purposes.");
                                uri = MakeUri(config.PartitionName, true);
                                partitionRootWriteable = GetAuthLiteDirectoryEntry(uri, false);
                                partitionRootWriteable.RefreshCache();
                            }
                        }
                        catch (Exception e)
                        {
                            log.Warn("Caught exception trying to set up long-lived DirectoryEntry: " + e.ToString());
                        }
                    }
                }
            }
        }
        #endregion
        #region LDAP utility methods
        /// <summary>
        /// Writes each byte as a backslash and two lowercase hex digits, the escaped form an LDAP
        /// filter takes for binary values. Example: {0x1F, 0xA0} gives \1f\a0. The output has three
        /// characters per byte, and an empty array gives an empty string.
        /// </summary>
        public static String LdapHexEncode(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            int offset = 0;
            int length = bytes.Length;

            StringBuilder str = new StringBuilder(bytes.Length * 3);
            for (int i = 0; i < length; ++i)
            {
                byte b = bytes[offset + i];

                str.Append("\\");
                // x2 pads to two digits, so the byte 5 becomes 05 and each byte keeps a fixed
                // width.
                str.Append(b.ToString("x2"));
            }

            return str.ToString();
        }

        /// <summary>
        /// Escapes the five characters that have meaning inside a filter value, each as a backslash
        /// and two hex digits. Example: a(b)* gives a\28b\29\2a. Each input character is handled
        /// once, so the backslashes added here are never escaped again. Null returns null, which
        /// string.Format then renders as nothing.
        /// </summary>
        private static string LdapFilterEscape(string value)
        {
            if (value == null)
            {
                return null;
            }

            StringBuilder str = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        str.Append("\\5c");
                        break;
                    case '*':
                        str.Append("\\2a");
                        break;
                    case '(':
                        str.Append("\\28");
                        break;
                    case ')':
                        str.Append("\\29");
                        break;
                    case '\0':
                        str.Append("\\00");
                        break;
                    default:
                        // Any other character, including letters outside ASCII, is copied
                        // unchanged.
                        str.Append(c);
                        break;
                }
            }

            return str.ToString();
        }
        #endregion
    }
}
