/*
 * Drives the key manager window against the registry data store, reaching its private fields and
 * handlers through reflection. SetUp removes every key from the store, adds two keys and a
 * password hash for one user in domain EXAMPLE, then opens the form on the registry. TearDown
 * disposes the form and removes whichever of those keys and that hash still exist. Loading and
 * searching run on background workers, so tests pump window messages with WaitWhile until the
 * worker or the status label shows they have finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AuthLiteManagementUI;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.WindowsRegistry;
using NUnit.Framework;

namespace Security.Tests.KeyManager.Forms
{
    /// <summary>
    /// The key manager's window jobs, driven through its own handlers on keys in the registry
    /// store: find by OTP, search, import progress, delete with the hash clean-up, tree actions,
    /// reassign.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class KeyManagerFormTests
    {
        // MD5 of the modhex public ids "cccccccccccb" and "cccccccccccd"
        private const string FIRST_ID = "69503798ddf28ee3fa2358a5ab9def30";
        private const string SECOND_ID = "3fd723e4cfdb39c30f6352495b3c023f";
        // hex of the OATH token name "oath-1"
        private const string OATH_ID = "6f6174682d31";

        private RegistryDataStore store;
        private AuthLiteManagementForm form;

        [SetUp]
        public void SetUp()
        {
            store = new RegistryDataStore();
            store.Connect();
            // the form lists every key of the store: start from none
            foreach (string id in store.ListAuthLiteKeys())
                store.RemoveAuthLiteKey(id);
            // Both keys belong to the same user and domain, which gives the delete test a user
            // with two keys.
            AddKey(FIRST_ID, null);
            AddKey(SECOND_ID, null);
            // The hash is stored under the same user and domain as the keys, so the delete test
            // can see it go with the last key.
            AuthLiteHash hash = new AuthLiteHash();
            hash.Username = "Alice";
            hash.Domain = "EXAMPLE";
            hash.PasswordHash = "0123456789abcdef";
            store.CreateHash(hash);
            form = new AuthLiteManagementForm();
            form.ConnectToRegistry();
        }

        [TearDown]
        public void TearDown()
        {
            form.Dispose();
            // A test may already have deleted some of these, so each one is checked before it is
            // removed.
            foreach (string id in new string[] { FIRST_ID, SECOND_ID, OATH_ID })
            {
                if (store.RetrieveAuthLiteKey(id, AuthLiteKey.Fields.PublicId) != null)
                {
                    store.RemoveAuthLiteKey(id);
                }
            }
            if (store.RetrieveHash("Alice", "EXAMPLE") != null)
            {
                store.RemoveHash("Alice", "EXAMPLE");
            }
            store.Dispose();
        }

        [Test]
        public void FindOtpSearchesForTheStoredIdOfTheTypedOtp()
        {
            Load();
            // The typed OTP starts with the modhex id behind FIRST_ID, so the search should look
            // for FIRST_ID.
            Field<ToolStripTextBox>("findOtpTextBox").Text = "cccccccccccbddddddddeeeeeeeeffffffffgggggggg";

            Call("FindOtp");
            // Results only arrive after the worker completes, so the wait also covers a status
            // that still starts with Searching.
            WaitWhile(delegate { return Field<BackgroundWorker>("searchWorker").IsBusy || Status.StartsWith("Searching"); });

            // The found id is put into the quick search box, and the list is then filtered down to
            // that one key.
            Assert.AreEqual(FIRST_ID, Field<ToolStripTextBox>("quickSearchTextBox").Text);
            ListView list = Field<ListView>("usersListView");
            Assert.AreEqual(1, list.Items.Count);
            Assert.AreEqual(FIRST_ID, ((AuthLiteKeyListViewItem)list.Items[0]).Data.PublicId);
        }

        [Test]
        public void SearchStartedWhileAnotherRunsListsTheNewerOne()
        {
            Load();
            ToolStripTextBox search = Field<ToolStripTextBox>("quickSearchTextBox");
            search.Text = FIRST_ID;
            Call("DoSearch");
            // the first search has filtered; its completion waits for the window's messages
            Thread.Sleep(200);
            // The text changes while the first search's completion is still waiting to be handled.
            search.Text = SECOND_ID;

            // The list must end up showing the second search's key, whichever completion is
            // handled last.
            Call("DoSearch");
            WaitWhile(delegate { return Field<BackgroundWorker>("searchWorker").IsBusy || Status.StartsWith("Searching"); });

            ListView list = Field<ListView>("usersListView");
            Assert.AreEqual(1, list.Items.Count);
            Assert.AreEqual(SECOND_ID, ((AuthLiteKeyListViewItem)list.Items[0]).Data.PublicId);
        }

        [Test]
        public void ImportProgressWithoutAPercentageShowsAMarquee()
        {
            ToolStripProgressBar bar = Field<ToolStripProgressBar>("statusProgressBar");

            // The handler is called directly, with no Load needed. A percentage of -1 gives a
            // marquee, and the message goes to the status label.
            Call("importExportWorker_ProgressChanged", null, new ProgressChangedEventArgs(-1, "Importing keys..."));
            Assert.AreEqual(ProgressBarStyle.Marquee, bar.Style);
            Assert.AreEqual("Importing keys...", Status);

            // A real percentage switches the bar back to blocks and sets its value.
            Call("importExportWorker_ProgressChanged", null, new ProgressChangedEventArgs(50, "Imported 1 of 2."));
            Assert.AreEqual(ProgressBarStyle.Blocks, bar.Style);
            Assert.AreEqual(50, bar.Value);
        }

        [Test]
        public void DeleteDropsTheKeyNodeAndTheHashWithTheUsersLastKey()
        {
            Load();

            // The array is cast to object so that it is passed as the one argument rather than
            // spread out as the params array.
            Call("DeleteSelectedKeys", (object)new AuthLiteKeyListViewItem[] { Item(FIRST_ID) });

            Assert.IsNull(store.RetrieveAuthLiteKey(FIRST_ID, AuthLiteKey.Fields.PublicId));
            Assert.IsNotNull(store.RetrieveHash("Alice", "EXAMPLE"), "a key is left, so the hash stays");
            // Tree node keys are the lowercase domain and user names, while the stored values are
            // EXAMPLE and Alice.
            TreeNode user = Domains.Nodes.Find("example", false)[0].Nodes.Find("alice", false)[0];
            Assert.AreEqual(1, user.Nodes.Count);
            Assert.AreEqual(SECOND_ID, user.Nodes[0].Tag);

            Call("DeleteSelectedKeys", (object)new AuthLiteKeyListViewItem[] { Item(SECOND_ID) });

            Assert.IsNull(store.RetrieveHash("Alice", "EXAMPLE"));
            // Once the user's last key is gone, the hash is removed and the empty domain node is
            // dropped from the tree.
            Assert.AreEqual(0, Domains.Nodes.Find("example", false).Length, "empty domain node pruned");
        }

        [Test]
        public void TreeActionsFindAnOathKeyWhoseNameHoldsThePathSeparator()
        {
            // The OATH key's name contains a backslash, which is the tree's path separator, yet
            // the key must still be found by its node key.
            AddKey(OATH_ID, "EXAMPLE\\alice online");
            Load();
            TreeNode user = Domains.Nodes.Find("example", false)[0].Nodes.Find("alice", false)[0];
            TreeNode oath = user.Nodes.Find(OATH_ID, false)[0];
            Assert.AreEqual("EXAMPLE\\alice online", oath.Text);

            // Both tree events are invoked directly on the form's handlers, with the tree as
            // sender: a double-click first, then a select.
            Call("usersTreeView_NodeMouseDoubleClick", Field<TreeView>("usersTreeView"), new TreeNodeMouseClickEventArgs(oath, MouseButtons.Left, 2, 0, 0));
            Call("usersTreeView_AfterSelect", Field<TreeView>("usersTreeView"), new TreeViewEventArgs(oath));

            Assert.IsTrue(Item(OATH_ID).Selected);
            // The three items are the two keys from SetUp and the OATH key.
            Assert.AreEqual(3, Field<ListView>("usersListView").Items.Count, "the user's keys");
        }

        [Test]
        public void ReassignStoresTheNewOwnerOnEachKey()
        {
            Load();
            List<AuthLiteKeyListViewItem> items = new List<AuthLiteKeyListViewItem>();
            items.Add(Item(FIRST_ID));
            items.Add(Item(SECOND_ID));

            // The dialog gets the same store and items, and Reassign is called without showing the
            // dialog.
            using (ReassignKeyDialog dialog = new ReassignKeyDialog(store, items))
            {
                dialog.Reassign("OTHER", "bob");
            }

            foreach (string id in new string[] { FIRST_ID, SECOND_ID })
            {
                AuthLiteKey key = store.RetrieveAuthLiteKey(id, AuthLiteKey.Fields.All);
                Assert.AreEqual("bob", key.Username);
                Assert.AreEqual("OTHER", key.Domain);
                // The AES key written by AddKey is still there after reassignment.
                Assert.AreEqual("fc787b764104fc273c4e2fb1c234083f", key.AesKey, "other fields kept");
            }
        }

        /// <summary>
        /// Every key added here belongs to the same user and shares one AES key. A key given an
        /// OATH name also gets an OATH secret and a descriptive id, and the tree shows that id as
        /// the node text.
        /// </summary>
        private void AddKey(string id, string oathName)
        {
            AuthLiteKey key = new AuthLiteKey();
            key.PublicId = id;
            key.Username = "Alice";
            key.Domain = "EXAMPLE";
            key.AesKey = "fc787b764104fc273c4e2fb1c234083f";
            key.OtpCounter = 0;
            if (oathName != null)
            {
                key.OathSecret = "3132333435363738393031323334353637383930";
                key.DescriptiveID = oathName;
            }
            store.CreateAuthLiteKey(id, key, AuthLiteKey.Fields.All);
        }

        /// <summary>
        /// Loads the store into the window as the Refresh job does, and waits for the loader.
        /// </summary>
        private void Load()
        {
            form.RefreshData();
            // The status "Loaded N keys." is the only finish signal checked, so a changed message
            // would make every Load time out.
            WaitWhile(delegate { return !(Status.StartsWith("Loaded ") && Status.EndsWith(" keys.")); });
        }

        private string Status
        {
            get { return Field<ToolStripStatusLabel>("toolStripStatusLabel").Text; }
        }

        private TreeNode Domains
        {
            // Under the AuthLite root, the Domains node holds domain nodes, these hold user nodes,
            // and user nodes hold key nodes tagged with the public id.
            get { return Field<TreeView>("usersTreeView").Nodes["AuthLite"].Nodes["Domains"]; }
        }

        private AuthLiteKeyListViewItem Item(string id)
        {
            // Searches the form's full item list, not the visible list view, so a key hidden by a
            // search filter is still found. It returns null when no item matches.
            return Field<List<AuthLiteKeyListViewItem>>("allItems").Find(delegate(AuthLiteKeyListViewItem item) { return item.Data.PublicId == id; });
        }

        private static void WaitWhile(Func<bool> busy)
        {
            // Polls the condition and runs Application.DoEvents, so worker completions posted to
            // this STA thread get handled. The test fails after 20 seconds.
            Stopwatch watch = Stopwatch.StartNew();
            while (busy())
            {
                Assert.Less(watch.ElapsedMilliseconds, 20000, "the window's worker did not finish");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private T Field<T>(string name)
        {
            // Looks only at private instance fields. A renamed field makes GetField return null,
            // and the test then fails with a NullReferenceException.
            return (T)typeof(AuthLiteManagementForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private void Call(string name, params object[] args)
        {
            // Invoke wraps any exception the called method throws in a TargetInvocationException.
            typeof(AuthLiteManagementForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }
    }
}
