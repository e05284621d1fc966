/*
 * Runs the directory data store against a local slapd, which SlapdServer starts once for the whole
 * namespace. Each test gets a newly configured and connected store. The tests create, read,
 * update, list and remove keys, settings, secure settings and per-domain hashes. They also check
 * that a key is not tied to a user while the License setting cannot be verified. All tests share
 * one directory, so each removes the entries it creates.
 */
using System;
using System.Collections.Generic;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.ActiveDirectory;
using Melvator.AuthLite.DataStore.ActiveDirectory.Exceptions;
using NUnit.Framework;

namespace Security.Tests.DirectoryStore
{
    /// <summary>
    /// The directory data store against the stand-in directory (slapd).
    /// </summary>
    [TestFixture]
    public class ActiveDirectoryDataStoreTests
    {
        /// <summary>
        /// Every key property that NewKey sets, except user and domain. Creating a key with these
        /// fields succeeds even under an unverifiable licence, as the licence test shows.
        /// </summary>
        private const AuthLiteKey.Fields KeyFields = AuthLiteKey.Fields.PublicId | AuthLiteKey.Fields.AesKey
            | AuthLiteKey.Fields.OtpCounter | AuthLiteKey.Fields.Timestamp | AuthLiteKey.Fields.SerialNumber
            | AuthLiteKey.Fields.DescriptiveID | AuthLiteKey.Fields.CounterUpdateTimeStamp;

        private ActiveDirectoryDataStore store;

        [SetUp]
        public void Open()
        {
            // Each test connects its own store, and Close disposes it after the test.
            store = SlapdServer.NewStore();
        }

        [TearDown]
        public void Close()
        {
            store.Dispose();
        }

        /// <summary>
        /// Builds a key with fixed values and a descriptive id derived from the public id. Each
        /// test passes a different public id, so keys from different tests don't collide.
        /// </summary>
        private static AuthLiteKey NewKey(string publicId)
        {
            AuthLiteKey key = new AuthLiteKey();
            key.PublicId = publicId;
            key.AesKey = "00112233445566778899aabbccddeeff";
            key.OtpCounter = 3;
            key.Timestamp = 1200;
            key.SerialNumber = 4711;
            key.DescriptiveID = "token " + publicId;
            key.CounterUpdateTimestamp = new DateTime(2026, 12, 1, 8, 30, 15, DateTimeKind.Utc);
            return key;
        }

        [Test]
        public void KeysAreCreatedReadUpdatedListedAndRemoved()
        {
            string id = "a1b2c3d4e5f60718293a4b5c6d7e8f90";
            store.CreateAuthLiteKey(id, NewKey(id), KeyFields);

            AuthLiteKey read = store.RetrieveAuthLiteKey(id, AuthLiteKey.Fields.All);
            Assert.That(read.PublicId, Is.EqualTo(id));
            Assert.That(read.AesKey, Is.EqualTo("00112233445566778899aabbccddeeff"));
            Assert.That(read.OtpCounter, Is.EqualTo(3));
            Assert.That(read.SerialNumber, Is.EqualTo(4711));
            Assert.That(read.CounterUpdateTimestamp, Is.EqualTo(new DateTime(2026, 12, 1, 8, 30, 15, DateTimeKind.Utc)));
            // Username stays null because KeyFields does not include it.
            Assert.That(read.Username, Is.Null);
            // LastModified was never set on the key, so the store supplies it. The five-minute
            // tolerance allows for clock difference between the test and the directory.
            Assert.That(read.LastModified, Is.EqualTo(DateTime.UtcNow).Within(TimeSpan.FromMinutes(5)));

            read.OtpCounter = 9;
            read.DescriptiveID = null;
            // DescriptiveID is null and its flag is included, so the attribute is cleared.
            // Timestamp is outside the flags and keeps 1200.
            store.StoreAuthLiteKey(id, read, AuthLiteKey.Fields.OtpCounter | AuthLiteKey.Fields.DescriptiveID);
            AuthLiteKey updated = store.RetrieveAuthLiteKey(id, AuthLiteKey.Fields.All);
            Assert.That(updated.OtpCounter, Is.EqualTo(9));
            Assert.That(updated.DescriptiveID, Is.Null);
            Assert.That(updated.Timestamp, Is.EqualTo(1200));
            Assert.That(store.ListAuthLiteKeys(), Does.Contain(id));

            store.RemoveAuthLiteKey(id);
            Assert.That(store.RetrieveAuthLiteKey(id, AuthLiteKey.Fields.All), Is.Null);
            Assert.That(store.ListAuthLiteKeys(), Does.Not.Contain(id));
        }

        [Test]
        public void AnExistingKeyIsNotCreatedTwiceAndAMissingOneNotRemoved()
        {
            string id = "b1b2c3d4e5f60718293a4b5c6d7e8f90";
            store.CreateAuthLiteKey(id, NewKey(id), KeyFields);

            // A second create of the same id throws, and so does a second remove.
            Assert.Throws<DataStoreException>(() => store.CreateAuthLiteKey(id, NewKey(id), KeyFields));
            store.RemoveAuthLiteKey(id);
            Assert.Throws<DataStoreException>(() => store.RemoveAuthLiteKey(id));
        }

        [Test]
        public void AssigningAKeyToAUserIsRefusedBehindTheLicenceCheck()
        {
            string id = "c1b2c3d4e5f60718293a4b5c6d7e8f90";
            AuthLiteKey key = NewKey(id);
            key.Username = "alice";
            key.Domain = "EXAMPLE";

            // no License setting
            Assert.Throws<LicenseException>(() => store.CreateAuthLiteKey(id, key, KeyFields | AuthLiteKey.Fields.Username | AuthLiteKey.Fields.Domain));
            // The create with user and domain threw LicenseException, and the entry it had begun
            // to write must be gone again.
            Assert.That(store.ListAuthLiteKeys(), Does.Not.Contain(id), "the placeholder entry is taken away again");

            // a License setting that cannot be verified
            store.CreateSetting(new AuthLiteSetting("License", "not-a-verifiable-licence"));
            // The finally block removes the License setting even if an assertion fails, so later
            // tests on the shared directory don't see it.
            try
            {
                // Creating without user fields passes the licence check. Assigning the user
                // afterwards is refused, and the username stays unset.
                store.CreateAuthLiteKey(id, NewKey(id), KeyFields);
                Assert.Throws<LicenseException>(() => store.StoreAuthLiteKey(id, key, AuthLiteKey.Fields.Username | AuthLiteKey.Fields.Domain));
                Assert.That(store.RetrieveAuthLiteKey(id, AuthLiteKey.Fields.All).Username, Is.Null);
                store.RemoveAuthLiteKey(id);
            }
            finally
            {
                store.RemoveSetting("License");
            }
        }

        [Test]
        public void SettingsAreCreatedReadStoredListedAndRemoved()
        {
            // The commit number is captured before the writes, and each create or remove must
            // change it.
            string before = store.GetSettingsLocalCommitNumber();
            store.CreateSetting(new AuthLiteSetting("ReplayWindowCount", "2"));
            store.CreateSetting(new AuthLiteSetting("NoValue", null));
            Assert.That(store.GetSettingsLocalCommitNumber(), Is.Not.EqualTo(before));

            Assert.That(store.RetrieveSetting("ReplayWindowCount").Value, Is.EqualTo("2"));
            // A null value round-trips as null, and a missing name gives null.
            Assert.That(store.RetrieveSetting("NoValue").Value, Is.Null);
            Assert.That(store.RetrieveSetting("Missing"), Is.Null);
            store.StoreSetting(new AuthLiteSetting("ReplayWindowCount", "3"));
            Assert.That(store.RetrieveSetting("ReplayWindowCount").Value, Is.EqualTo("3"));
            // SupersetOf is used because other settings may already exist in the shared directory.
            Assert.That(store.ListSettings(), Is.SupersetOf(new[] { "ReplayWindowCount", "NoValue" }));

            string changed = store.GetSettingsLocalCommitNumber();
            store.RemoveSetting("ReplayWindowCount");
            store.RemoveSetting("NoValue");
            Assert.That(store.ListSettings(), Does.Not.Contain("ReplayWindowCount"));
            // Removing settings also changes the commit number.
            Assert.That(store.GetSettingsLocalCommitNumber(), Is.Not.EqualTo(changed));
        }

        [Test]
        public void SecureSettingsAreKeptApartFromSettings()
        {
            string settings = store.GetSettingsLocalCommitNumber();
            string before = store.GetSecureSettingsLocalCommitNumber();
            store.CreateSecureSetting(new AuthLiteSetting("OktaApiKey", "k1"));
            Assert.That(store.GetSecureSettingsLocalCommitNumber(), Is.Not.EqualTo(before));
            // Creating a secure setting changes only the secure commit number; the ordinary
            // settings commit number stays the same.
            Assert.That(store.GetSettingsLocalCommitNumber(), Is.EqualTo(settings));

            Assert.That(store.ListSecureSettings(), Does.Contain("OktaApiKey"));
            // Secure settings are invisible to the ordinary settings calls, both in the list and
            // by name.
            Assert.That(store.ListSettings(), Does.Not.Contain("OktaApiKey"));
            Assert.That(store.RetrieveSetting("OktaApiKey"), Is.Null);
            store.StoreSecureSetting(new AuthLiteSetting("OktaApiKey", "k2"));
            Assert.That(store.RetrieveSecureSetting("OktaApiKey").Value, Is.EqualTo("k2"));

            store.RemoveSecureSetting("OktaApiKey");
            Assert.That(store.ListSecureSettings(), Does.Not.Contain("OktaApiKey"));
            Assert.That(store.RetrieveSecureSetting("OktaApiKey"), Is.Null);
        }

        [Test]
        public void WritesGoToTheNamedWriteableControllerAfterTheAccountIsSet()
        {
            // reads from a controller that doesn't answer, writes to the stand-in directory
            ActiveDirectoryDataStore split = SlapdServer.NewStore();
            try
            {
                // The read controller points at loopback port 1, where no listener is expected.
                // The create can only succeed through the writeable controller, which points at
                // slapd. The password is assigned after both names and before the first write.
                split.Config.DomainControllerName = "127.0.0.1:1";
                split.Config.WriteableDomainControllerName = "127.0.0.1:" + SlapdServer.Port;
                split.Config.DomainControllerPassword = SlapdServer.Password;

                split.CreateSetting(new AuthLiteSetting("WrittenOnTheWriteableController", "1"));
                // The regular store reads the value back, which shows the write reached slapd.
                Assert.That(store.RetrieveSetting("WrittenOnTheWriteableController").Value, Is.EqualTo("1"));
                store.RemoveSetting("WrittenOnTheWriteableController");
            }
            finally
            {
                split.Dispose();
            }
        }

        [Test]
        public void HashesAreKeptPerDomain()
        {
            store.CreateHash(new AuthLiteHash { Username = "alice", Domain = "EXAMPLE", PasswordHash = "aa11" });
            store.CreateHash(new AuthLiteHash { Username = "alice", Domain = "OTHER", PasswordHash = "bb22" });
            // The domain is lowercase here, but the retrieve below uses "EXAMPLE" and still finds
            // it, so domain matching ignores case.
            store.CreateHash(new AuthLiteHash { Username = "bob", Domain = "example", PasswordHash = "cc33" });

            Assert.That(store.RetrieveHash("alice", "EXAMPLE").PasswordHash, Is.EqualTo("aa11"));
            Assert.That(store.RetrieveHash("alice", "OTHER").PasswordHash, Is.EqualTo("bb22"));
            Assert.That(store.RetrieveHash("bob", "EXAMPLE").PasswordHash, Is.EqualTo("cc33"));
            IDictionary<string, IList<string>> hashes = store.ListHashes();
            // ListHashes groups user names by domain, and OTHER holds only alice.
            Assert.That(hashes["OTHER"], Is.EqualTo(new[] { "alice" }));

            // Updating the OTHER hash leaves the EXAMPLE hash unchanged.
            store.StoreHash(new AuthLiteHash { Username = "alice", Domain = "OTHER", PasswordHash = "dd44" });
            Assert.That(store.RetrieveHash("alice", "OTHER").PasswordHash, Is.EqualTo("dd44"));
            Assert.That(store.RetrieveHash("alice", "EXAMPLE").PasswordHash, Is.EqualTo("aa11"));

            store.RemoveHash("alice", "EXAMPLE");
            store.RemoveHash("alice", "OTHER");
            store.RemoveHash("bob", "example");
            Assert.That(store.RetrieveHash("alice", "EXAMPLE"), Is.Null);
            Assert.That(store.RetrieveHash("alice", "OTHER"), Is.Null);
            // With all entries removed, a null domain also finds nothing.
            Assert.That(store.RetrieveHash("bob", null), Is.Null);
        }
    }
}
