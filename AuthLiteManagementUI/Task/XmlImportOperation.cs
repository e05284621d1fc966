/*
 * Imports keys and hash records from an XML file deserialized as a DataStoreBucketV1. Keys are
 * created first and hashes second, each in its own loop that counts successes and failures and
 * adds one detail line per entry. The four counts then pick one of several summary messages. Only
 * data store exceptions are handled per entry, so a deserialization error or any other exception
 * ends the run.
 */
using System.DirectoryServices;
using System.IO;
using System.Xml.Serialization;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.Adsi;
using Melvator.AuthLite.DataStore.Serialization;

namespace AuthLiteManagementUI.Task
{
    class XmlImportOperation: ImportExportOperation 
    {
        #region Constructors
        public XmlImportOperation(string filepath, IDataStore dataStore)
            : base(filepath, dataStore)
        { }
        #endregion

        #region Public Properties
        public override ImportExportOperationType OperationType
        {
            get { return ImportExportOperationType.Import; }
        }
        #endregion

        #region Private Methods
		override protected void DoImportExport()
        {
            // The whole file is deserialized before anything is written, so a malformed file
            // creates nothing.
            XmlSerializer xs = new XmlSerializer(typeof(DataStoreBucketV1));
            DataStoreBucketV1 bucket;
            using (StreamReader str = new StreamReader(FilePath))
            {
                bucket = (DataStoreBucketV1)xs.Deserialize(str);
            }
            
            int success = 0;
            int failure = 0;
            int hashSuccess = 0;
            int hashFailure = 0;
            // Missing arrays are replaced with empty ones, so neither the loops nor the final
            // length sum ever see null.
            if (bucket.Keys == null)
            {
                bucket.Keys = new AuthLiteKey[0];
            }
            if (bucket.Hashes == null)
            {
                bucket.Hashes = new AuthLiteHash[0];
            }

            if (bucket.Keys.Length > 0)
            {
                foreach (AuthLiteKey key in bucket.Keys)
                {
                    string message;
                    // A null domain or username appears as <not set> in the log line, for example
                    // DOMAIN\<not set>.
                    string accountName = string.Format("{0}\\{1}", (key.Domain ==  null?"<not set>": key.Domain), (key.Username == null ? "<not set>":key.Username));
                    try
                    {
                        // The complement of the two flags asks for every field except the secret
                        // id and the readable public id, so those two are not imported from XML.
                        DataStore.CreateAuthLiteKey(key.PublicId, key, ~(AuthLiteKey.Fields.SecretId | AuthLiteKey.Fields.PublicIdReadable));
                        success++;
                        message = string.Format("Success: {0} {1}", accountName, key.PublicId);
                    }
                    catch (DataStoreException ex)
                    {
                        failure++;
                        DirectoryServicesCOMException adEx = ex.InnerException as DirectoryServicesCOMException;
                        // An extended error of 8305 is reported as a duplicate key; other store
                        // errors log their own message.
                        if (adEx != null && adEx.ExtendedError == 8305)
                        {
                            message = string.Format("Key already exists: {0} {1}", accountName, key.PublicId);
                        }
                        else
                        {
                            message = ex.Message;
                        }
                    }
					Summary.Details.Add(message);
                }
            }

            if (bucket.Hashes.Length > 0)
            {
                foreach (AuthLiteHash hash in bucket.Hashes)
                {
                    string message;
                    // Unlike keys, hash domain and username are used as they stand, so a null
                    // shows as empty text.
                    string accountName = string.Format("{0}\\{1}", hash.Domain, hash.Username);
                    try
                    {
                        DataStore.CreateHash(hash);
                        hashSuccess++;
                        message = string.Format("Success: {0} hash", accountName);
                    }
                    catch (DataStoreException ex)
                    {
                        hashFailure++;
                        DirectoryServicesCOMException adEx = ex.InnerException as DirectoryServicesCOMException;
                        if (adEx != null && adEx.ExtendedError == 8305)
                        {
                            message = string.Format("Hash already exists for user: {0}", accountName);
                        }
                        else
                        {
                            message = ex.Message;
                        }
                    }
					Summary.Details.Add(message);
                }
            }

            // Emptiness is judged by array lengths, so a file whose entries all failed still gets
            // one of the count messages.
            if (bucket.Keys.Length == 0 && bucket.Hashes.Length == 0)
            {
                Summary.TotalProcessed = 0;
                Summary.Message = "No keys or hashes were found to import.";
            }
            else if (failure == 0 && hashFailure == 0)
            {
                Summary.Message = string.Format("Successfully imported {0} keys and {1} hashes.", success, hashSuccess);
            }
            else if (failure != 0 && hashFailure == 0)
            {
                Summary.Message = string.Format("Successfully imported {0} keys; failed import of {1} keys.  Successfully imported {2} hashes.", success, failure, hashSuccess);
            }
            else if (failure == 0 && hashFailure != 0)
            {
                // For example, two keys created and one hash rejected as already existing give
                // this message with 2 keys, 0 hashes imported and 1 hash failed; the last branch
                // covers failures in both loops.
                Summary.Message = string.Format("Successfully imported {0} keys.  Successfully imported {1} hashes; failed import of {2} hashes.", success, hashSuccess, hashFailure);
            }
            else
            {
                Summary.Message = string.Format("Successfully imported {0} keys; failed import of {1} keys.  Successfully imported {2} hashes; failed import of {3} hashes.", success, failure, hashSuccess, hashFailure);
            }
			// The total counts every entry in the file, whether or not it was imported.
			Summary.TotalProcessed = bucket.Keys.Length + bucket.Hashes.Length;
        }
        #endregion
    }
}
