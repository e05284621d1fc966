/*
 * Imports keys from a comma-separated file into the data store, one key per line. For each line,
 * the modhex public id is hashed with MD5 to form the stored id, and the hex private id is
 * encrypted under the padded public id. The key is then created with a set of flags naming the
 * fields to write; the set grows when account columns are present or secret import was requested.
 * Failures on a line are counted and logged in the summary without stopping the run, and the
 * summary message and total are set once the whole file has been read.
 */
using System;
using System.DirectoryServices;
using System.IO;
using System.Security.Cryptography;
using Melvator.YubiAuth;
using Melvator.Security;
using Melvator.Util;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.Adsi;

namespace AuthLiteManagementUI.Task
{
    class CsvImportOperation : ImportExportOperation 
    {
        #region Class Members
        /// <summary>
        /// When true, the secret id column and a hex copy of the public id are stored as well.
        /// </summary>
        private bool importSecretData;
        #endregion

        #region Constructors
        public CsvImportOperation(string filepath, bool importSecrets, IDataStore dataStore)
            : base(filepath, dataStore)
        {
            importSecretData = importSecrets;
        }
        #endregion

        #region Public Properties
        public override ImportExportOperationType OperationType
        {
            get { return ImportExportOperationType.Import; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the MD5 digest of the bytes as a hex string; the 16-byte digest gives 32 hex
        /// characters.
        /// </summary>
        private string ComputeMd5(byte[] bytes)
        {
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                return Hex.Encode(md5.ComputeHash(bytes));
            }
        }

		override protected void DoImportExport()
        {
            int success = 0;
            int failure = 0;
            try
            {
                using (StreamReader stream = new StreamReader(FilePath))
                {
                    string line;
                    while ((line = stream.ReadLine()) != null)
                    {
                        AuthLiteKey key = new AuthLiteKey();
                        try
                        {
                            string[] values = line.Split(',');
                            // Lines with fewer than four fields, blank lines included, are skipped
                            // and counted neither as a success nor as a failure.
                            if(values.Length < 4)
                            {
                                continue;
                            }
                            // compute key data
                            byte[] publicId = ModHex.Decode(values[1]);
                            // The stored public id is the hash of the decoded bytes, not the
                            // modhex text.
                            key.PublicId = ComputeMd5(publicId);
                            byte[] paddedPublicId = ByteUtil.Pad(publicId, 16);
                            // encrypt
                            byte[] privateId = Hex.Decode(values[3]);
                            // wrapped as every program stores AES keys, under the padded public id
                            byte[] aesKey = CryptoUtil.EncryptAes(privateId, new AesKey(paddedPublicId));
                            // join up data
                            key.AesKey = Hex.Encode(aesKey);
                            // Counter and timestamp start at zero for every imported key, whatever
                            // the file holds.
                            key.OtpCounter = 0;
                            key.Timestamp = 0;
                            // These flags are always sent; the ones below are added only when
                            // their data has been set on the key.
                            AuthLiteKey.Fields processFields = AuthLiteKey.Fields.StandardHash | AuthLiteKey.Fields.Otp | AuthLiteKey.Fields.OtpKey | AuthLiteKey.Fields.Attributes;
                            // if there's account info, process it
                            if (values.Length >= 8)
                            {
                                // Fields 6 and 7 hold the domain and username; fields 4 and 5 are
                                // not read.
                                key.Domain = values[6];
                                key.Username = values[7];
                                processFields |= (AuthLiteKey.Fields.Domain | AuthLiteKey.Fields.Username);
                            }
                            if (importSecretData)
                            {
                                // Field 2 is stored as the secret id text without decoding.
                                key.SecretId = values[2];
                                key.PublicIdReadable = Hex.Encode(publicId);
                                // ensure that the secret fields are set to flag store updates
                                processFields |= (AuthLiteKey.Fields.SecretId | AuthLiteKey.Fields.PublicIdReadable) ;
                            }
                            // commit
                            DataStore.CreateAuthLiteKey(key.PublicId, key, processFields);
                            // Counted only after the create call returns.
                            success++;
                            Summary.Details.Add(string.Format("Success: {0}", key.PublicId));
                        }
                        catch (Exception ex)
                        {
                            // Store errors and bad modhex, hex or cipher input are counted per
                            // line, and the next line is read.
                            failure++;
                            // An extended directory error of 8305 wrapped inside the exception is
                            // reported as a key that already exists; any other failure logs its
                            // own message.
                            DirectoryServicesCOMException adEx = ex.InnerException as DirectoryServicesCOMException;
                            if (adEx != null && adEx.ExtendedError == 8305)
                            {
                                Summary.Details.Add(string.Format("Key already exists: {0}", key.PublicId));
                            }
                            else
                            {
                                Summary.Details.Add(ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure opening or reading the file ends the loop here, and lines already
                // handled keep their counts.
                Summary.Details.Add(ex.Message);
            }
            
            // For example, three created lines and one failed line give "Successfully imported 3
            // keys; failed import of 1 keys." and a total of 4. A file of only skipped lines gives
            // the no-keys message and a total of 0.
            if (success == 0 && failure == 0)
            {
                Summary.TotalProcessed = 0;
                Summary.Message = "No keys were found to import.";
            }
            else if (failure == 0)
            {
                Summary.Message = string.Format("Successfully imported {0} keys.", success);
            }
            else if (failure != 0)
            {
                Summary.Message = string.Format("Successfully imported {0} keys; failed import of {1} keys.", success, failure);
            }
			// Always overwrites the total, which is also zero in the no-keys branch.
			Summary.TotalProcessed = success + failure;
        }
        #endregion
    }
}
