/*
 * Runs as an export on the worker thread. Each selected key is fetched again by public ID and
 * collected with its owner's password hash, and the whole set is serialized as one
 * DataStoreBucketV1 to FilePath. StreamWriter replaces any existing file. Per-key lines go to
 * Summary.Details, and the counts go to Summary.Message and TotalProcessed.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.Serialization;

namespace AuthLiteManagementUI.Task
{
    /// <summary>
    /// Writes keys and their owners' password hashes to one XML bucket file, the form
    /// XmlImportOperation reads. The listed keys were loaded without their AES keys, so each key is
    /// read again from the store with all fields.
    /// </summary>
    class XmlExportOperation : ImportExportOperation
    {
        #region Class Members
        private ICollection<AuthLiteKey> items;
        #endregion

        #region Constructors
        public XmlExportOperation(string filepath, IDataStore dataStore, ICollection<AuthLiteKey> items)
            : base(filepath, dataStore)
        {
            this.items = items;
        }
        #endregion

        #region Public Properties
        public override ImportExportOperationType OperationType
        {
            get { return ImportExportOperationType.Export; }
        }
        #endregion

        #region Private Methods
        override protected void DoImportExport()
        {
            List<AuthLiteKey> keys = new List<AuthLiteKey>(items.Count);
            List<AuthLiteHash> hashes = new List<AuthLiteHash>();
            // Each owner's hash is written once, however many of their keys are exported.
            Dictionary<string, bool> owners = new Dictionary<string, bool>();

            foreach (AuthLiteKey item in items)
            {
                // A key missing from the store is reported and skipped rather than ending the
                // export, so the file can hold fewer keys than were selected.
                AuthLiteKey key = DataStore.RetrieveAuthLiteKey(item.PublicId, AuthLiteKey.Fields.All);
                if (key == null)
                {
                    Summary.Details.Add(string.Format("Key not found: {0}", item.PublicId));
                    continue;
                }
                keys.Add(key);
                // Null parts show as <not set>; for example, domain CORP with no user gives
                // CORP\<not set>. Such a key is still exported but gets no hash lookup below.
                string accountName = string.Format("{0}\\{1}", (key.Domain == null ? "<not set>" : key.Domain), (key.Username == null ? "<not set>" : key.Username));
                Summary.Details.Add(string.Format("Success: {0} {1}", accountName, key.PublicId));

                // The owner is lower-cased, so CORP\alice and corp\Alice count as one owner. A
                // hash the store does not return is left out.
                if (key.Domain != null && key.Username != null && !owners.ContainsKey(accountName.ToLower()))
                {
                    owners[accountName.ToLower()] = true;
                    AuthLiteHash hash = DataStore.RetrieveHash(key.Username, key.Domain);
                    if (hash != null)
                    {
                        hashes.Add(hash);
                    }
                }
            }

            DataStoreBucketV1 bucket = new DataStoreBucketV1();
            bucket.Keys = keys.ToArray();
            bucket.Hashes = hashes.ToArray();
            XmlSerializer xs = new XmlSerializer(typeof(DataStoreBucketV1));
            // A write or serialization error here propagates out of RunOperation after Details
            // already lists the keys as Success.
            using (StreamWriter str = new StreamWriter(FilePath))
            {
                xs.Serialize(str, bucket);
            }

            // For example, with 5 selected and 4 found, the message reports 4 exported and 1
            // failed, and TotalProcessed stays 5.
            if (keys.Count == items.Count)
            {
                Summary.Message = string.Format("Successfully exported {0} keys and {1} hashes.", keys.Count, hashes.Count);
            }
            else
            {
                Summary.Message = string.Format("Successfully exported {0} keys; failed export of {1} keys.  Successfully exported {2} hashes.", keys.Count, items.Count - keys.Count, hashes.Count);
            }
            Summary.TotalProcessed = items.Count;
        }
        #endregion
    }
}
