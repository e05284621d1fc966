/*
 * Exercises the registry data store the way the programs use it, building a new store over the
 * local machine hive for each use. Each test starts after the vendor subkey tree is deleted.
 * Reopen disposes the current store and builds another, so a value asserted after it has to come
 * from what the new instance reads. The tests cover hardware and OATH keys, settings, password
 * hashes, per-user DPAPI keys and cached key mappings, including their error paths.
 */
using System;
using System.Collections.Generic;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.WindowsRegistry;
using Microsoft.Win32;
using NUnit.Framework;

namespace Security.Tests.DataStore
{
    /// <summary>
    /// The registry store as the programs use it: a new store over HKLM for each use.
    /// </summary>
    [TestFixture]
    public class RegistryDataStoreTests
    {
        /// <summary>
        /// The store under test. Reopen replaces it, so code after a Reopen call must read it
        /// through this field.
        /// </summary>
        private IDataStore store;

        [SetUp]
        public void OpenEmptyStore()
        {
            // The false argument makes the delete pass quietly when the subkey is absent, for
            // example on the first run.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Example Vendor", false);
            store = new RegistryDataStore();
        }

        /// <summary>
        /// Disposes whichever store is current, including one that Reopen created.
        /// </summary>
        [TearDown]
        public void CloseStore()
        {
            ((IDisposable)store).Dispose();
        }

        /// <summary>
        /// Disposes the old store before creating the new one, so only one instance is open at a
        /// time.
        /// </summary>
        private IDataStore Reopen()
        {
            ((IDisposable)store).Dispose();
            store = new RegistryDataStore();
            return store;
        }

        [Test]
        public void HardwareKeyRoundTripsAndUpdates()
        {
            // As the CSV import creates a key with an account.
            AuthLiteKey key = new AuthLiteKey();
            key.PublicId = "0123456789abcdef0123456789abcdef";
            key.AesKey = "00112233445566778899aabbccddeeff";
            key.OtpCounter = 0;
            key.Timestamp = 0;
            key.Domain = "CORP";
            key.Username = "alice";
            // The field flags choose which properties are written. This create writes the
            // identity, the OTP key, the domain and the user, but not CounterUpdateTimestamp.
            store.CreateAuthLiteKey(key.PublicId, key, AuthLiteKey.Fields.StandardHash | AuthLiteKey.Fields.Otp
                | AuthLiteKey.Fields.OtpKey | AuthLiteKey.Fields.Attributes | AuthLiteKey.Fields.Domain | AuthLiteKey.Fields.Username);

            // As validation stores the counters.
            key.OtpCounter = 7;
            key.Timestamp = 1234;
            key.CounterUpdateTimestamp = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            // Only the three counter fields are written here, so the AES key, domain and user read
            // back below must have survived from the create.
            store.StoreAuthLiteKey(key.PublicId, key, AuthLiteKey.Fields.OtpCounter | AuthLiteKey.Fields.Timestamp
                | AuthLiteKey.Fields.CounterUpdateTimeStamp);

            // Listing through a freshly opened store shows the create reached the registry, with
            // exactly one key present.
            CollectionAssert.AreEqual(new[] { key.PublicId }, Reopen().ListAuthLiteKeys());
            AuthLiteKey read = store.RetrieveAuthLiteKey(key.PublicId, AuthLiteKey.Fields.All);
            Assert.AreEqual(key.PublicId, read.PublicId);
            Assert.AreEqual(key.AesKey, read.AesKey);
            Assert.AreEqual(7, read.OtpCounter);
            Assert.AreEqual(1234, read.Timestamp);
            Assert.AreEqual("CORP", read.Domain);
            Assert.AreEqual("alice", read.Username);
            Assert.AreEqual(key.CounterUpdateTimestamp, read.CounterUpdateTimestamp);
            // The timestamp must come back equal and marked as UTC, not converted to local or
            // unspecified time.
            Assert.AreEqual(DateTimeKind.Utc, read.CounterUpdateTimestamp.Kind);

            // The management program removes a key by the PublicId it read back.
            store.RemoveAuthLiteKey(read.PublicId);
            // After removal, retrieving the key gives null instead of throwing.
            Assert.IsNull(store.RetrieveAuthLiteKey(key.PublicId, AuthLiteKey.Fields.All));
        }

        [Test]
        public void OathKeyIsFoundByUserInAnyDomain()
        {
            AuthLiteKey key = new AuthLiteKey();
            key.PublicId = "6f6174682d746f6b656e";
            key.Domain = "CORP";
            key.Username = "bob";
            key.OathSecret = "3132333435363738393031323334353637383930";
            key.OathInterval = 30;
            key.OathDrift = -1;
            key.DescriptiveID = "phone";
            store.CreateAuthLiteKey(key.PublicId, key, AuthLiteKey.AllButPassword);
            AuthLiteKey other = new AuthLiteKey();
            other.Domain = "CORP";
            other.Username = "carol";
            // A second key, for another user in the same domain, is written with only domain and
            // user. It must not appear in the lookup for "bob".
            store.CreateAuthLiteKey("ffff", other, AuthLiteKey.Fields.Domain | AuthLiteKey.Fields.Username);

            // Validation looks OATH tokens up by user with a null domain.
            IList<AuthLiteKey> found = store.RetrieveAuthLiteKeys("BOB", null, AuthLiteKey.Fields.PublicId
                | AuthLiteKey.Fields.OathSecret | AuthLiteKey.Fields.OathInterval | AuthLiteKey.Fields.OathDrift);
            // The lookup used "BOB" and a null domain, yet it found the key stored for "bob" in
            // CORP. So user matching ignores case, and a null domain does not restrict the search.
            Assert.AreEqual(1, found.Count);
            Assert.AreEqual(key.PublicId, found[0].PublicId);
            Assert.AreEqual(key.OathSecret, found[0].OathSecret);
            Assert.AreEqual(30, found[0].OathInterval);
            // A negative drift value round-trips unchanged.
            Assert.AreEqual(-1, found[0].OathDrift);
            // A named domain that differs from the stored one excludes the key.
            Assert.AreEqual(0, store.RetrieveAuthLiteKeys("bob", "OTHER", AuthLiteKey.Fields.PublicId).Count);
            // DescriptiveID was written under AllButPassword and can be read on its own.
            Assert.AreEqual("phone", store.RetrieveAuthLiteKey(key.PublicId, AuthLiteKey.Fields.DescriptiveID).DescriptiveID);
        }

        [Test]
        public void KeyErrorPaths()
        {
            // Storing to or removing an unknown id throws, whereas retrieving an unknown key gives
            // null.
            Assert.Throws<DataStoreException>(() => store.StoreAuthLiteKey("missing", new AuthLiteKey(), AuthLiteKey.Fields.OtpCounter));
            Assert.Throws<DataStoreException>(() => store.RemoveAuthLiteKey("missing"));
        }

        [Test]
        public void SettingsRoundTrip()
        {
            store.CreateSetting(new AuthLiteSetting("OtpReplayWindow", "10"));
            // The update made through a newly opened store must replace the value created through
            // the previous one.
            Reopen().StoreSetting(new AuthLiteSetting("OtpReplayWindow", "20"));

            // Exactly one setting exists, so the update replaced the entry instead of adding a
            // second one.
            CollectionAssert.AreEqual(new[] { "OtpReplayWindow" }, store.ListSettings());
            Assert.AreEqual("20", store.RetrieveSetting("OtpReplayWindow").Value);
            Assert.IsNull(store.RetrieveSetting("Missing"));
            // Create refuses an existing name and Store refuses a missing one, so neither call
            // acts as an upsert.
            Assert.Throws<DataStoreException>(() => store.CreateSetting(new AuthLiteSetting("OtpReplayWindow", "30")));
            Assert.Throws<DataStoreException>(() => store.StoreSetting(new AuthLiteSetting("Missing", "1")));
        }

        [Test]
        public void HashesRoundTrip()
        {
            AuthLiteHash hash = new AuthLiteHash();
            hash.Domain = "CORP";
            hash.Username = "alice";
            hash.PasswordHash = "88323d4fbf6258dd0f1e22eb939a2da0";
            store.CreateHash(hash);
            // StoreHash finds the existing entry by user and domain and replaces only its hash
            // value.
            hash.PasswordHash = "3125188c8daba47d39b6c5ee641c39e7";
            store.StoreHash(hash);

            AuthLiteHash read = Reopen().RetrieveHash("alice", "CORP");
            Assert.AreEqual("3125188c8daba47d39b6c5ee641c39e7", read.PasswordHash);
            // A null domain does not match CORP for hashes, unlike the OATH key lookup.
            Assert.IsNull(store.RetrieveHash("alice", null));

            store.RemoveHash("alice", "CORP");
            Assert.IsNull(store.RetrieveHash("alice", "CORP"));
            // Removing a hash that is already gone is tolerated, unlike RemoveAuthLiteKey.
            Assert.DoesNotThrow(() => store.RemoveHash("alice", "CORP"));
        }

        [Test]
        public void DpapiKeysAreReplacedPerUser()
        {
            store.SetDpapiKeysForUser("CORP", "alice", "c0ffee", new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("1001", "aa"),
                new KeyValuePair<string, string>("1002", "bb")
            });
            // A request without a domain stands for this computer's domain.
            store.SetDpapiKeysForUser(null, "bob", "beef", new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("2001", "cc")
            });
            // A second call for the same user, in different case, replaces the whole earlier set:
            // entries 1001 and 1002 are dropped and only 1003 is kept.
            Reopen().SetDpapiKeysForUser("CORP", "ALICE", "f00d", new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("1003", "dd")
            });

            // Listing with a null domain finds the entries set under CORP, while a named domain
            // must match the stored one. Bob's keys were set without a domain; they are found with
            // an empty domain but not under CORP.
            CollectionAssert.AreEqual(new[] { "1003" }, store.ListDpapiKeys(null, "alice"));
            CollectionAssert.AreEqual(new[] { "2001" }, store.ListDpapiKeys("", "bob"));
            CollectionAssert.IsEmpty(store.ListDpapiKeys("CORP", "bob"));
            CollectionAssert.IsEmpty(store.ListDpapiKeys("OTHER", "alice"));
            // Retrieving by id returns the challenge, encrypted key and user spelling of the
            // latest call.
            AuthLiteDpapiKey read = store.RetrieveDpapiKey("1003");
            Assert.AreEqual("f00d", read.Challenge);
            Assert.AreEqual("dd", read.EncryptedKey);
            Assert.AreEqual("ALICE", read.Username);
            // The dropped entry no longer resolves.
            Assert.IsNull(store.RetrieveDpapiKey("1001"));
        }

        [Test]
        public void CachedKeyMappingRoundTrips()
        {
            store.CacheKeyMapping("abcdef", "CORP", "alice");
            // A second mapping for the same id overwrites the first one, so the reopened store
            // reports the latest user.
            store.CacheKeyMapping("abcdef", "CORP", "bob");

            AuthLiteKey mapped = Reopen().RetrieveCachedKeyMapping("abcdef");
            Assert.AreEqual("CORP", mapped.Domain);
            Assert.AreEqual("bob", mapped.Username);
            // An unknown id gives null.
            Assert.IsNull(store.RetrieveCachedKeyMapping("012345"));
        }
    }
}
