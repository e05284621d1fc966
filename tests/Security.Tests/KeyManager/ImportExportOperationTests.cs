/*
 * Tests the key manager's CSV import, XML export and XML import against a registry store that
 * SetUp connects fresh for each test. Each test writes its input into its own random folder under
 * the temp path, runs the operation synchronously with RunOperation, and then checks the
 * operation's Summary and what the store holds. TearDown removes the two key ids and the one
 * user/domain hash that the tests use, but only those that exist, so a test that fails partway
 * still leaves the registry clean for the next one.
 */
using System.Collections.Generic;
using System.IO;
using AuthLiteManagementUI.Task;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.WindowsRegistry;
using Melvator.Security;
using Melvator.YubiAuth;
using NUnit.Framework;

namespace Security.Tests.KeyManager
{
    /// <summary>
    /// The key manager's file jobs against the registry store: hardware-key CSV import, and XML
    /// export and import.
    /// </summary>
    [TestFixture]
    public class ImportExportOperationTests
    {
        // MD5 of the modhex public id "cccccccccccb" (bytes 00 00 00 00 00 01)
        private const string KEY_ID = "69503798ddf28ee3fa2358a5ab9def30";
        // the token's AES key, stored wrapped under the public id padded to 16 bytes
        private const string KEY_AES = "00112233445566778899aabbccddeeff";
        /// <summary>
        /// The id the tests expect for the third CSV line's public id (cccccccccccd); the XML round
        /// trip also uses it as the second key, and TearDown removes it.
        /// </summary>
        private const string OTHER_ID = "3fd723e4cfdb39c30f6352495b3c023f";

        private RegistryDataStore store;
        private string folder;

        [SetUp]
        public void SetUp()
        {
            store = new RegistryDataStore();
            store.Connect();
            // A random file name under the temp path keeps each test's files apart; TearDown
            // deletes the folder recursively.
            folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(folder);
        }

        [TearDown]
        public void TearDown()
        {
            foreach (string id in new string[] { KEY_ID, OTHER_ID })
            {
                // Fetching only the PublicId field is enough to tell whether the key exists, and
                // removal is skipped when it doesn't, so TearDown does not fail after a test that
                // never created the key or already removed it.
                if (store.RetrieveAuthLiteKey(id, AuthLiteKey.Fields.PublicId) != null)
                {
                    store.RemoveAuthLiteKey(id);
                }
            }
            if (store.RetrieveHash("alice", "EXAMPLE") != null)
            {
                store.RemoveHash("alice", "EXAMPLE");
            }
            store.Dispose();
            System.IO.Directory.Delete(folder, true);
        }

        /// <summary>
        /// Every call writes the same keys.csv in this test's folder, so the lines given replace
        /// any earlier file; the operation is returned so its Summary can be checked.
        /// </summary>
        private CsvImportOperation ImportCsv(bool importSecrets, params string[] lines)
        {
            string csv = Path.Combine(folder, "keys.csv");
            File.WriteAllLines(csv, lines);
            CsvImportOperation op = new CsvImportOperation(csv, importSecrets, store);
            op.RunOperation();
            return op;
        }

        [TestCase(false)]
        [TestCase(true)]
        public void CsvImportStoresEachKeyUnderItsHashedPublicId(bool importSecrets)
        {
            // The two-field second line is ignored rather than counted: the summary below reports
            // one key processed and no failure.
            CsvImportOperation op = ImportCsv(importSecrets,
                "Yubico OTP,cccccccccccb,0a0b0c0d0e0f,00112233445566778899aabbccddeeff,,,EXAMPLE,alice",
                "too,short");

            Assert.AreEqual("Successfully imported 1 keys.", op.Summary.Message);
            Assert.AreEqual(1, op.Summary.TotalProcessed);
            AuthLiteKey key = store.RetrieveAuthLiteKey(KEY_ID, AuthLiteKey.Fields.All);
            // The stored AesKey is hex of a wrapped key, so it is decoded and unwrapped with a key
            // built from the public id bytes; this must give back the CSV's AES column.
            using (AesKey aes = CryptoUtil.DecryptAes(Hex.Decode(key.AesKey), 16, new AesKey(new byte[] { 0, 0, 0, 0, 0, 1 })))
            {
                aes.Unprotect();
                Assert.AreEqual(KEY_AES, Hex.Encode(aes.KeyBytes));
            }
            Assert.AreEqual("alice", key.Username);
            Assert.AreEqual("EXAMPLE", key.Domain);
            // An imported key starts with its OTP counter at zero.
            Assert.AreEqual(0, key.OtpCounter);
            // The secret id and the readable public id (hex of the decoded public id) are stored
            // only when importSecrets is true.
            Assert.AreEqual(importSecrets ? "0a0b0c0d0e0f" : null, key.SecretId);
            Assert.AreEqual(importSecrets ? "000000000001" : null, key.PublicIdReadable);
        }

        [Test]
        public void CsvImportCountsAMalformedLineAndGoesOn()
        {
            // The second line's AES column contains an 'x', so that key fails. Unlike a short line
            // it is counted: 3 processed, 2 imported, 1 failed, and the third line is still
            // imported.
            CsvImportOperation op = ImportCsv(false,
                "Yubico OTP,cccccccccccb,0a0b0c0d0e0f,00112233445566778899aabbccddeeff,,,EXAMPLE,alice",
                "Yubico OTP,cccccccccccc,0a0b0c0d0e0f,0011223344556677889xaabbccddeeff,,,EXAMPLE,alice",
                "Yubico OTP,cccccccccccd,0a0b0c0d0e10,00112233445566778899aabbccddee00,,,EXAMPLE,bob");

            Assert.AreEqual("Successfully imported 2 keys; failed import of 1 keys.", op.Summary.Message);
            Assert.AreEqual(3, op.Summary.TotalProcessed);
            Assert.AreEqual("bob", store.RetrieveAuthLiteKey(OTHER_ID, AuthLiteKey.Fields.All).Username);
        }

        [Test]
        public void XmlExportWritesWhatXmlImportRestores()
        {
            // Both keys get the same plain AES hex and counter 7, so the restored values can be
            // compared directly.
            foreach (string id in new string[] { KEY_ID, OTHER_ID })
            {
                AuthLiteKey created = new AuthLiteKey();
                created.PublicId = id;
                created.Username = "alice";
                created.Domain = "EXAMPLE";
                created.AesKey = KEY_AES;
                created.OtpCounter = 7;
                store.CreateAuthLiteKey(id, created, AuthLiteKey.Fields.All);
            }
            AuthLiteHash hash = new AuthLiteHash();
            hash.Username = "alice";
            hash.Domain = "EXAMPLE";
            hash.PasswordHash = "0123456789abcdef";
            store.CreateHash(hash);

            // The form hands over the keys as listed: loaded without their AES keys.
            List<AuthLiteKey> listed = new List<AuthLiteKey>();
            // The mask removes the AesKey flag from All, so the listed keys carry no AES key; the
            // export must read the AES keys from the store itself, or the restored AesKey checked
            // below could not match.
            listed.Add(store.RetrieveAuthLiteKey(KEY_ID, AuthLiteKey.Fields.All & ~AuthLiteKey.Fields.AesKey));
            listed.Add(store.RetrieveAuthLiteKey(OTHER_ID, AuthLiteKey.Fields.All & ~AuthLiteKey.Fields.AesKey));
            string xml = Path.Combine(folder, "AuthLite Data.xml");
            XmlExportOperation export = new XmlExportOperation(xml, store, listed);
            export.RunOperation();
            // The key count comes from the list of two; the hash count covers the one hash in the
            // store.
            Assert.AreEqual("Successfully exported 2 keys and 1 hashes.", export.Summary.Message);

            // Removing everything first means the values checked below can only have come from the
            // XML file.
            store.RemoveAuthLiteKey(KEY_ID);
            store.RemoveAuthLiteKey(OTHER_ID);
            store.RemoveHash("alice", "EXAMPLE");

            XmlImportOperation import = new XmlImportOperation(xml, store);
            import.RunOperation();

            Assert.AreEqual("Successfully imported 2 keys and 1 hashes.", import.Summary.Message);
            AuthLiteKey key = store.RetrieveAuthLiteKey(KEY_ID, AuthLiteKey.Fields.All);
            Assert.AreEqual(KEY_AES, key.AesKey);
            Assert.AreEqual(7, key.OtpCounter);
            Assert.AreEqual("alice", key.Username);
            Assert.AreEqual("0123456789abcdef", store.RetrieveHash("alice", "EXAMPLE").PasswordHash);
        }
    }
}
