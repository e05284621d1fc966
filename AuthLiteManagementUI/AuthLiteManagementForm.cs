/*
 * Main window of a manager for AuthLite keys kept in a data store picked at connect time, either
 * the local registry or Active Directory, shown both as a flat list and as a domain, user and key
 * tree. Connection state is simply whether dataStore is set. RefreshData loads every key on
 * dataStoreWorker into allItems and domainNodes, and RefreshView then copies them into the two
 * controls on the UI thread. allItems is the master list that searching, tree selection, sorting,
 * deletion and context-menu lookups read from, while the list view shows all of it or a filtered
 * or reordered part. Searches run on searchWorker and import or export tasks on
 * importExportWorker, and the context menu acts on an array of public IDs put in its Tag by
 * whichever view was right-clicked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.WindowsRegistry;
using Melvator.AuthLite.DataStore.ActiveDirectory;
using Melvator.AuthLite.DataStore.ActiveDirectory.Configuration;
using AuthLiteManagementUI.Task;
using Melvator.YubiAuth;
using Melvator.Util;
using System.Security.Cryptography;
using System.Windows.Forms.VisualStyles;

namespace AuthLiteManagementUI
{
	/// <summary>
	/// Column identifiers whose values 0 to 5 equal the list view's column indices in the
	/// designer's column order, so a ColumnClick index can be cast straight to this enum, and the
	/// quick-search dropdown's Tag strings parse into these names. None (-1) matches no column and
	/// means "not sorted"; All follows LastModified and so is 6.
	/// </summary>
	public enum AuthLiteColumns
	{
		None = -1,
		Username = 0,
		Domain = 1,
		PublicId = 2,
		KeyMode = 3,
		OtpCounter = 4,
		LastModified = 5,
		//AES Key is intentionally omitted because it's supposed to be secret
		All
	}

	public partial class AuthLiteManagementForm : Form
	{
		/// <summary>
		/// Connection state comes only from dataStore: each connect method sets it on success and
		/// Disconnect sets it back to null.
		/// </summary>
		private bool IsConnected { get { return dataStore != null; } }
		private IDataStore dataStore;
		/// <summary>
		/// Direction of the last sort; it means something only while columnSort names a column.
		/// </summary>
		private SortOrder currentSortOrder;
		/// <summary>
		/// Column the list was last sorted by; None makes the next header click sort ascending
		/// instead of reversing.
		/// </summary>
		private AuthLiteColumns columnSort = AuthLiteColumns.None;
		/// <summary>
		/// Field the quick search filters on, set from the dropdown's tags; it starts at All,
		/// matching the item checked in the designer.
		/// </summary>
		private AuthLiteColumns currentSearchField = AuthLiteColumns.All;
		/// <summary>
		/// Text of the latest requested search; null or empty means no search is active, which
		/// toolStripSearchButton_Click uses to choose between searching and clearing.
		/// </summary>
		private string currentSearch;
		/// <summary>
		/// Text the search worker actually filtered with, compared with currentSearch on completion
		/// to spot a stale result.
		/// </summary>
		private string searchedText;

		/// <summary>
		/// Master list of every loaded key item; the list view shows all or part of it.
		/// dataStoreWorker_DoWork rebuilds it and deletions trim it.
		/// </summary>
		private List<AuthLiteKeyListViewItem> allItems = new List<AuthLiteKeyListViewItem>();
		/// <summary>
		/// Domain subtrees built off the UI thread by dataStoreWorker_DoWork and attached under the
		/// Domains node by RefreshView.
		/// </summary>
		private List<TreeNode> domainNodes = new List<TreeNode>();


		public AuthLiteManagementForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Disposes and drops the store, empties both views and disables key operations; it does
		/// nothing when not connected, so a second call is harmless.
		/// </summary>
		public void Disconnect()
		{
			if (IsConnected)
			{
				DisposeUtil.SafeDispose(dataStore);
				dataStore = null;
				ClearViews();
				EnableKeyRequiredOperations(false);
				connectionStatusLabel.Text = "Disconnected.";
				connectionStatusLabel.ForeColor = Color.Yellow;
			}
		}

		/// <summary>
		/// Toggles only the File-menu key actions and Refresh; the toolbar delete button follows
		/// the list selection instead.
		/// </summary>
		public void EnableKeyRequiredOperations(bool enabled)
		{
			exportKeysToolStripMenuItem.Enabled = enabled;
			importKeysToolStripMenuItem.Enabled = enabled;
			reassignKeysToolStripMenuItem1.Enabled = enabled;
			deleteKeysToolStripMenuItem.Enabled = enabled;
			refreshToolStripMenuItem.Enabled = enabled;
		}

		/// <summary>
		/// Removes list items and domain subtrees but keeps the fixed AuthLite and Domains nodes
		/// created by the designer.
		/// </summary>
		public void ClearViews()
		{
			usersListView.Items.Clear();
			usersTreeView.Nodes["AuthLite"].Nodes["Domains"].Nodes.Clear();
		}

		/// <summary>
		/// Connects only when no store is open, choosing Active Directory when GuessDataStore
		/// reports a domain logon and the local registry otherwise. A failed Active Directory
		/// connect leaves dataStore null, so callers must still test IsConnected.
		/// </summary>
		public void LazyConnect()
		{
			if (!IsConnected)
			{
				if (GuessDataStore())
				{
					ConnectToActiveDirectoryWithDefaults();
				} else
				{
					ConnectToRegistry();
				}
			}
		}

		/// <summary>
		/// For a local account the user's domain name equals the machine name, so a difference
		/// means a domain logon; for example machine "WS1" with domain "CORP" returns true.
		/// </summary>
		public bool GuessDataStore()
		{
			return !Environment.MachineName.Equals(Environment.UserDomainName, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Toggles between the Details and Tile views, and any other current view goes to Details.
		/// Indexes 2 and 3 are the Details and Tiles entries in the dropdown's designer order, and
		/// every entry is unchecked first so only the new view ends up checked.
		/// </summary>
		private void changeViewToolStripSplitButton_ButtonClick(object sender, EventArgs e)
		{
			foreach (ToolStripMenuItem item in changeViewToolStripSplitButton.DropDownItems)
			{
				item.Checked = false;
			}

			switch (usersListView.View)
			{
				case View.Details:
					usersListView.View = View.Tile;
					((ToolStripMenuItem)changeViewToolStripSplitButton.DropDownItems[3]).Checked = true;
					break;
				case View.Tile:
					usersListView.View = View.Details;
					((ToolStripMenuItem)changeViewToolStripSplitButton.DropDownItems[2]).Checked = true;
					break;
				default:
					usersListView.View = View.Details;
					((ToolStripMenuItem)changeViewToolStripSplitButton.DropDownItems[2]).Checked = true;
					break;
			}
		}

		/// <summary>
		/// Each dropdown item's Tag holds a View member name ("LargeIcon", "SmallIcon", "Details"
		/// or "Tile"), so parsing it gives the view to show.
		/// </summary>
		private void changeViewToolStripSplitButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			foreach (ToolStripMenuItem item in changeViewToolStripSplitButton.DropDownItems)
			{
				item.Checked = item == e.ClickedItem;
			}

			usersListView.View = (View)Enum.Parse(typeof(View), e.ClickedItem.Tag.ToString());
		}

		/// <summary>
		/// Copies the loaded allItems and domainNodes into the controls inside BeginUpdate and
		/// EndUpdate so each redraws once. The finally block re-enables the UI even if adding
		/// throws, and this also undoes the disabling done by RefreshData.
		/// </summary>
		public void RefreshView()
		{
			EnableEverything(false);
			ClearViews();

			try
			{
				usersListView.BeginUpdate();
				usersTreeView.BeginUpdate();

				usersListView.Items.AddRange(allItems.ToArray()); //Faster to create array than to allocate a new list
				usersTreeView.Nodes["AuthLite"].Nodes["Domains"].Nodes.AddRange(domainNodes.ToArray());

				// Expanding both fixed nodes shows the domain level right after a load.
				usersTreeView.Nodes["AuthLite"].Expand();
				usersTreeView.Nodes["AuthLite"].Nodes["Domains"].Expand();

				EnableKeyRequiredOperations(true);
			} finally
			{
				usersListView.EndUpdate();
				usersTreeView.EndUpdate();
				EnableEverything(true);
			}
		}

		/// <summary>
		/// Single switch for the busy state: the wait cursor comes on and all main controls go off
		/// while work runs.
		/// </summary>
		private void EnableEverything(bool enabled)
		{
			UseWaitCursor = !enabled;
			usersTreeView.Enabled = enabled;
			usersListView.Enabled = enabled;
			mainMenuStrip.Enabled = enabled;
			mainToolStrip.Enabled = enabled;
		}

		private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			RefreshData();
		}

		/// <summary>
		/// Starts a full reload. It connects if needed, resets the sort and search state, shows a 0
		/// to 100 progress bar and hands the loading to dataStoreWorker, whose completion handler
		/// re-enables the UI through RefreshView. If no connection can be made it returns with the
		/// UI unchanged.
		/// </summary>
		public void RefreshData()
		{
			LazyConnect();

			if (!IsConnected)
			{
				return;
			}
			
			//Clear selected items so we don't have loaded associations
			usersListView.SelectedItems.Clear();

			//Clear potential state hangovers
			columnSort = AuthLiteColumns.None;
			currentSearch = null;
			quickSearchTextBox.Text = "";

			//Prepare "Loading" UI
			UseWaitCursor = true;
			// Same effect as EnableEverything(false); the UI stays disabled until
			// dataStoreWorker_RunWorkerCompleted calls RefreshView.
			usersTreeView.Enabled = false;
			usersListView.Enabled = false;
			mainMenuStrip.Enabled = false;
			mainToolStrip.Enabled = false;
			toolStripStatusLabel.Text = "Loading data...";
			statusProgressBar.Visible = true;
			statusProgressBar.Maximum = 100;
			statusProgressBar.Step = 1;
			statusProgressBar.Value = 0;

			//Do work
			dataStoreWorker.RunWorkerAsync();
		}


		/// <summary>
		/// Runs on the worker thread and only builds data, never touching the controls. It requests
		/// every field of every key except AesKey, checks whether the key's user has a hash, wraps
		/// each key in a list item, and groups the items by lowercased domain and then lowercased
		/// username. The groups are then turned into sorted TreeNode subtrees stored in domainNodes
		/// for RefreshView to attach.
		/// </summary>
		private void dataStoreWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			IList<string> publicIds = dataStore.ListAuthLiteKeys();
			IDictionary<string, IDictionary<string, List<AuthLiteKeyListViewItem>>> domains = new Dictionary<string, IDictionary<string, List<AuthLiteKeyListViewItem>>>();

			// Both shared lists are reset so that a reload does not append to the previous
			// results.
			allItems.Clear();
			domainNodes.Clear();

			for (int i = 0; i < publicIds.Count; i++)
			{
				string publicId = publicIds[i];

				AuthLiteKey key = dataStore.RetrieveAuthLiteKey(publicId, AuthLiteKey.Fields.All & ~AuthLiteKey.Fields.AesKey);
				AuthLiteHash hash = null;
				
				// A hash is looked up only for keys that have both a user and a domain, and the
				// item is told only whether one exists.
				if(key.Username != null && key.Domain != null)
				{
					hash = dataStore.RetrieveHash(key.Username, key.Domain);
				}
				
				// Percent done after each key: for example the 3rd of 8 keys gives 3/8*100 = 37.5,
				// truncated to 37, and the last key always gives 100.
				dataStoreWorker.ReportProgress((int)((i + 1)/(double)publicIds.Count * 100), string.Format("Loaded {0} of {1}.", i + 1, publicIds.Count));

				AuthLiteKeyListViewItem item = new AuthLiteKeyListViewItem(key, hash != null);

				allItems.Add(item);

				IDictionary<string, List<AuthLiteKeyListViewItem>> users;

				// Unassigned keys are grouped under "<not set>", and lowercasing merges names that
				// differ only in case, so "Corp" and "CORP" share one domain node.
				string ldapDomainName = (key.Domain == null) ? "<not set>" : key.Domain;
				string ldapUsername = (key.Username == null) ? "<not set>" : key.Username;

				ldapDomainName = ldapDomainName.ToLower();
				ldapUsername = ldapUsername.ToLower();

				if (!domains.ContainsKey(ldapDomainName))
				{
					users = new Dictionary<string, List<AuthLiteKeyListViewItem>>();
					domains[ldapDomainName] = users;
				} else
				{
					users = domains[ldapDomainName];
				}

				List<AuthLiteKeyListViewItem> keys;

				if (users.ContainsKey(ldapUsername))
				{
					keys = users[ldapUsername];
				} else
				{
					keys = new List<AuthLiteKeyListViewItem>();
					users[ldapUsername] = keys;
				}

				keys.Add(item);
			}

			//Sort subkeys within the tree view (ascending by PublicId)
			domainNodes = new List<TreeNode>(domains.Count);

			foreach (string domain in domains.Keys)
			{
				IDictionary<string, List<AuthLiteKeyListViewItem>> users = domains[domain];

				foreach (List<AuthLiteKeyListViewItem> keys in users.Values)
				{
					keys.Sort(delegate(AuthLiteKeyListViewItem left, AuthLiteKeyListViewItem right)
					          {
					          	return string.Compare(left.Data.PublicId, right.Data.PublicId, true);
					          });
				}

				// Usernames are copied out to be sorted, since dictionary key order is not
				// defined.
				string[] usernames = new string[users.Keys.Count];
				users.Keys.CopyTo(usernames, 0);
				Array.Sort(usernames);

				// Domain nodes are named and labelled with the lowercased domain and use image 3
				// of smallUserImages; the Find by name in RemoveNode depends on these names.
				TreeNode domainNode = new TreeNode(domain, 3, 3);
				domainNode.Name = domain;

				foreach (string username in usernames)
				{
					// The user node shows the username as stored on the first key of the group
					// rather than the lowercased grouping key, and its Name equals that text.
					string descUsername = (users[username][0].Data.Username == null) ? "<not set>" : users[username][0].Data.Username;
					TreeNode userNode = new TreeNode(descUsername, 6, 6);
					userNode.Name = userNode.Text;

					foreach (AuthLiteKeyListViewItem key in users[username])
					{
						// A null or empty OATH secret counts as a non-OATH key.
						bool isOath = key.Data.OathSecret != null && key.Data.OathSecret != "";
						int iconIndex;
						if (isOath)
						{
							iconIndex = 9; //OATH icon
						} else if(key.IsIntegrated)
						{
							iconIndex = 1; //integrated OTP icon
						} else
						{
							iconIndex = 0; //split OTP icon
						}

						string text;
						if (isOath)
						{
							// OATH keys show their descriptive ID, or else the public ID decoded
							// to ASCII; other keys show the public ID. Name and Tag hold the
							// public ID, which the tree's key actions and RemoveFromTreeView use.
							text = key.Data.DescriptiveID != null ? key.Data.DescriptiveID : (ByteUtil.PublicIDToASCII(Hex.Decode(key.Data.PublicId)));
						} else
						{
							text = key.Data.PublicId;
						}
						TreeNode keyNode = new TreeNode(text, iconIndex, iconIndex);
						keyNode.Name = key.Data.PublicId;
						keyNode.Tag = key.Data.PublicId;

						userNode.Nodes.Add(keyNode);
					}

					domainNode.Nodes.Add(userNode);
				}

				domainNodes.Add(domainNode);
			}

			// Domains are ordered case-insensitively by their text, which is already lowercased.
			domainNodes.Sort(delegate(TreeNode left, TreeNode right)
				{
					return string.Compare(left.Text, right.Text, true);
				});
		}

		/// <summary>
		/// Runs on the UI thread; UserState carries the "Loaded i of n." text passed in by DoWork.
		/// </summary>
		private void dataStoreWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			statusProgressBar.Value = e.ProgressPercentage;
			toolStripStatusLabel.Text = e.UserState.ToString();
		}

		/// <summary>
		/// Reports the outcome and then always calls RefreshView, which shows whatever allItems
		/// holds and re-enables the UI, even after an error.
		/// </summary>
		private void dataStoreWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				toolStripStatusLabel.Text = "Cancelled.";
			} else if(e.Error != null)
			{
				toolStripStatusLabel.Text = e.Error.Message;
			} else
			{
				toolStripStatusLabel.Text = string.Format("Loaded {0} keys.", allItems.Count);
			}
			statusProgressBar.Visible = false;
			RefreshView();
		}

		/// <summary>
		/// Clicking the sorted column again reverses the current order in place instead of sorting
		/// again; clicking another column sorts ascending by that column. allItems and the
		/// displayed items are sorted or reversed together, so a later search or tree selection
		/// keeps the chosen order. For example, the first click on Key ID sorts ascending and a
		/// second click flips both lists to descending.
		/// </summary>
		private void usersListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			toolStripStatusLabel.Text = string.Format("Sorting by {0}...", usersListView.Columns[e.Column].Text);
			
			// Copy of what is displayed, which may be a filtered part of allItems.
			ListViewItem[] items = new ListViewItem[usersListView.Items.Count];
			usersListView.Items.CopyTo(items, 0);

			// The column index equals the enum value; see AuthLiteColumns.
			if (e.Column == (int) columnSort)
			{
				switch (currentSortOrder)
				{
					case SortOrder.Ascending:
						currentSortOrder = SortOrder.Descending;
						break;
					case SortOrder.Descending:
						currentSortOrder = SortOrder.Ascending;
						break;
					default:
						currentSortOrder = SortOrder.Ascending;
						break;
				}

				Win32Interop.SetSortIcon(usersListView, e.Column, currentSortOrder);

				allItems.Reverse();
				Array.Reverse(items);
			} else
			{
				currentSortOrder = SortOrder.Ascending;
				columnSort = (AuthLiteColumns)e.Column;

				Win32Interop.SetSortIcon(usersListView, e.Column, currentSortOrder);

				// allItems is sorted with the subclass comparison and the displayed array with the
				// general one, because the two collections have different element types.
				allItems.Sort(AuthLiteKeyListViewItem.GetSubclassComparison(columnSort));
				Array.Sort(items, AuthLiteKeyListViewItem.GetComparison(columnSort));
			}

			usersListView.BeginUpdate();
			usersListView.Items.Clear();
			usersListView.Items.AddRange(items);
			usersListView.EndUpdate();

			toolStripStatusLabel.Text = string.Format("Sorted by {0}.", usersListView.Columns[e.Column].Text);
		}

		/// <summary>
		/// Checks only the clicked field, stores it as the search field by parsing its Tag into
		/// AuthLiteColumns, shows its label on the button, and puts focus back in the search box
		/// with the text selected. The new field applies from the next search.
		/// </summary>
		private void quickSearchField_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			foreach (ToolStripMenuItem item in quickSearchFieldDropdown.DropDownItems)
			{
				item.Checked = item == e.ClickedItem;
			}
			currentSearchField = (AuthLiteColumns)Enum.Parse(typeof(AuthLiteColumns), e.ClickedItem.Tag.ToString());
			quickSearchFieldDropdown.Text = e.ClickedItem.Text;
			quickSearchTextBox.Focus();
			quickSearchTextBox.SelectAll();
		}

		public override string ToString()
		{
			return "Disabled due to func-eval bug";
		}

		/// <summary>
		/// Returns the items of the given list that Matches accepts for the pattern in the given
		/// column, keeping their order; with no match the result is an empty list, not null. Tree
		/// selections pass exact = true and the quick search passes false.
		/// </summary>
		private List<AuthLiteKeyListViewItem> Filter(List<AuthLiteKeyListViewItem> items, string pattern, AuthLiteColumns column, bool exact)
		{
			AuthLiteKeyListViewItem fakeItem = new AuthLiteKeyListViewItem();
			fakeItem.Text = pattern;
			fakeItem.SubItems.AddRange (new string[]{pattern, pattern, pattern, pattern, pattern});

			List<AuthLiteKeyListViewItem> foundItems = new List<AuthLiteKeyListViewItem>();

			foreach (AuthLiteKeyListViewItem item in items)
			{
				if (item.Matches(pattern, column, exact))
				{
					foundItems.Add(item);
				}
			}

			return foundItems; 
		}

		/// <summary>
		/// Runs on the worker thread, reading allItems and the text stored in currentSearch by
		/// DoSearch, which it keeps in searchedText.
		/// </summary>
		private void searchWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Captured at the start so the completion handler can tell whether the search text
			// changed while filtering ran.
			searchedText = currentSearch;
			e.Result = Filter(allItems, searchedText, currentSearchField, false);
			// Cancellation is checked only after filtering finishes, so a cancelled run still
			// computes its result and the handler then discards it.
			e.Cancel = searchWorker.CancellationPending;
		}

		/// <summary>
		/// Shows the result only when the run was not cancelled and its text is still the current
		/// search. Otherwise, if search text is pending, the worker starts again with it; the
		/// worker is no longer busy inside this handler, so RunWorkerAsync is allowed here. An
		/// empty currentSearch means DoneWithSearch cleared the search in the meantime.
		/// </summary>
		private void searchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (!e.Cancelled && searchedText == currentSearch)
			{
				List<AuthLiteKeyListViewItem> foundItems = e.Result as List<AuthLiteKeyListViewItem>;
				usersListView.BeginUpdate();
				try
				{
					usersListView.Items.Clear();
					usersListView.Items.AddRange(foundItems.ToArray());
					toolStripStatusLabel.Text = string.Format("Found {0} items.", foundItems.Count);
				} finally
				{
					usersListView.EndUpdate();
				}
			} else if (currentSearch != null && currentSearch != "")
			{
				// DoSearch cancelled this run or replaced its text, also after it had filtered; the
				// newer search text runs now.
				searchWorker.RunWorkerAsync();
			} else
			{
				toolStripStatusLabel.Text = "Search cancelled.";
			}
		}

		/// <summary>
		/// Replaces allItems with the list view's current contents in display order, so items
		/// filtered out of the view are also dropped from the master list.
		/// </summary>
		private void UpdateAllItems()
		{
			allItems = new List<AuthLiteKeyListViewItem>(usersListView.Items.Count);
			foreach (ListViewItem item in usersListView.Items)
			{
				allItems.Add((AuthLiteKeyListViewItem)item);
			}
		}

		/// <summary>
		/// Stores the box text as currentSearch and switches the search button to its clear state.
		/// If a search is already running it is only cancelled, and searchWorker_RunWorkerCompleted
		/// restarts it with the new text, because a BackgroundWorker cannot be started while it is
		/// busy. Empty text does nothing.
		/// </summary>
		private void DoSearch()
		{
			if (quickSearchTextBox.Text.Length > 0)
			{
				toolStripStatusLabel.Text = string.Format("Searching: {0}...", quickSearchTextBox.Text);
				currentSearch = quickSearchTextBox.Text;
				toolStripSearchButton.ImageIndex = 8;
				toolStripSearchButton.Text = "Clear Search";
				// A running search is cancelled and starts again on completion with this text.
				if (searchWorker.IsBusy)
				{
					searchWorker.CancelAsync();
				} else
				{
					searchWorker.RunWorkerAsync();
				}
			}
		}

		/// <summary>
		/// Ends searching. currentSearch is set to empty rather than null so that pending reruns
		/// stop; the search button is restored, and the list is refilled with all items whatever
		/// the tree selection is.
		/// </summary>
		private void DoneWithSearch()
		{
			currentSearch = "";
			toolStripStatusLabel.Text = "Ready.";
			toolStripSearchButton.ImageIndex = 7;
			toolStripSearchButton.Text = "Search";
			quickSearchTextBox.SelectAll();
			usersListView.BeginUpdate();
			try
			{
				usersListView.Items.Clear();
				usersListView.Items.AddRange(allItems.ToArray());
			} finally
			{
				usersListView.EndUpdate();
			}
		}

		/// <summary>
		/// Enter runs the search, or clears it when the box is empty; SuppressKeyPress keeps the
		/// Enter key from reaching the text box.
		/// </summary>
		private void quickSearchTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:

					if (quickSearchTextBox.Text.Length > 0)
					{
						DoSearch();
					} else
					{
						DoneWithSearch();
					}
					
					e.Handled = true;
					e.SuppressKeyPress = true;

					break;
				default:
					e.Handled = false;
					break;
			}
		}

		/// <summary>
		/// Escape, on key release, clears the search and shows every item again.
		/// </summary>
		private void quickSearchTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Escape:
					DoneWithSearch();

					e.Handled = true;
					e.SuppressKeyPress = true;
					break;
			}
		}

		/// <summary>
		/// Delete asks for confirmation before removing the selected keys; Ctrl+A selects every
		/// item currently shown.
		/// </summary>
		private void usersListView_KeyUp(object sender, KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.Delete:
					ConfirmAndDelete();
					e.Handled = true;
					break;
				case Keys.A:
					if(e.Control)
					{
						foreach (ListViewItem item in usersListView.Items)
						{
							item.Selected = true;
						}
						e.Handled = true;
					}
					break;
			}
		}

		private void deleteKeysButton_Click(object sender, EventArgs e)
		{
			ConfirmAndDelete();
		}

		private void deleteKeysToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ConfirmAndDelete();
		}

		/// <summary>
		/// The selection is copied into an array before confirming, so that removing items from the
		/// list view cannot disturb the collection being iterated.
		/// </summary>
		private void ConfirmAndDelete()
		{
			AuthLiteKeyListViewItem[] items = new AuthLiteKeyListViewItem[usersListView.SelectedItems.Count];
			usersListView.SelectedItems.CopyTo(items, 0);
			ConfirmAndDelete (items);
		}
		
		/// <summary>
		/// Builds the warning for one key or for several. With zero items msg stays null and
		/// nothing is shown or deleted. Cancel is the default button, so pressing Enter does not
		/// delete.
		/// </summary>
		private void ConfirmAndDelete (ICollection<AuthLiteKeyListViewItem> items) {
			string msg = null;
			if (items.Count == 1)
			{
				msg = string.Format ("If you delete this key, the user in possession of it will no longer be able to log into their account.  Are you sure you wish to continue?");
			}
			else if (items.Count > 1)
			{
				msg = string.Format ("If you delete these keys, the users in possession of them will no longer be able to log into their accounts.  Are you sure you wish to continue?");
			}

			if (
				(msg != null) &&
				(MessageBox.Show (this, msg,
				                  "Confirm Key Deletion", MessageBoxButtons.OKCancel,
				                  MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) ==
				 DialogResult.OK)
				)
			{
				DeleteSelectedKeys(items);
			}
		}

		/// <summary>
		/// Deletes each key from the store, from allItems, from the tree and from the list, moving
		/// the progress bar one step per key. Then, for each distinct domain and user seen, it
		/// removes that user's hash only when no remaining item in allItems belongs to the same
		/// user, compared case-insensitively. For example, deleting one of a user's two keys keeps
		/// the hash, while deleting both removes it. The UI is re-enabled in finally even if the
		/// store throws.
		/// </summary>
		private void DeleteSelectedKeys(ICollection<AuthLiteKeyListViewItem> items)
		{
			int curAction = 0;
			int actionCount = items.Count;

			toolStripStatusLabel.Text = string.Format("Deleting {0} keys...", actionCount);
			statusProgressBar.Visible = true;
			statusProgressBar.Step = 1;
			statusProgressBar.Maximum = actionCount;
			statusProgressBar.Value = 0;

			IDictionary<string, string[]> alreadyCheckedHashes = new Dictionary<string, string[]>(items.Count);

			EnableEverything(false);
			try
			{
				foreach (AuthLiteKeyListViewItem item in items)
				{
					curAction++;
					toolStripStatusLabel.Text = string.Format("Deleting key {0} of {1}...", curAction, actionCount);
					
					dataStore.RemoveAuthLiteKey(item.Data.PublicId);
					allItems.Remove(item);
					RemoveFromTreeView(item);
					RemoveFromListView(item);

					if (item.Data.Domain != null && item.Data.Username != null)
					{
						string key = item.Data.Domain + '\\' + item.Data.Username;
						alreadyCheckedHashes[key] = new string[]{item.Data.Domain, item.Data.Username};
					}
					
					statusProgressBar.Value = curAction;
				}

				//clean up hashes of users without any keys
				foreach (KeyValuePair<string, string[]> pair in alreadyCheckedHashes)
				{
					string domain = pair.Value[0];
					string username = pair.Value[1];
					
					// TrueForAll on an empty allItems returns true, so deleting the last remaining
					// keys removes every affected hash.
					if(allItems.TrueForAll(delegate (AuthLiteKeyListViewItem item)
					          			{
					          				return String.Compare(domain, item.Data.Domain, true) != 0 ||
					          				       String.Compare(username, item.Data.Username, true) != 0;
					          			}))
					{
						dataStore.RemoveHash(username, domain);
					}
				}


				toolStripStatusLabel.Text = string.Format("Deleted {0} keys.", actionCount);
			} finally
			{
				statusProgressBar.Visible = false;
				EnableEverything(true);
			}
		}

		private void RemoveFromListView(AuthLiteKeyListViewItem item)
		{
			usersListView.Items.Remove(item);
		}

		/// <summary>
		/// Walks the tree path Domains, then domain, user and key, using the same "&lt;not set&gt;"
		/// placeholder that DoWork used when it built the tree.
		/// </summary>
		private void RemoveFromTreeView(AuthLiteKeyListViewItem item)
		{
			TreeNode root = usersTreeView.Nodes["AuthLite"].Nodes["Domains"];

			string ldapDomainName = item.Data.Domain == null ? "<not set>" : item.Data.Domain;
			string ldapUsername = item.Data.Username == null ? "<not set>" : item.Data.Username;
			RemoveNode(root, 0, ldapDomainName, ldapUsername, item.Data.PublicId);
		}

		/// <summary>
		/// Recursive helper: names[i] is lowercased and searched for among the direct children of
		/// node. At the last name the matching nodes are removed; otherwise the search goes one
		/// level down. On the way back up, a node left with no children is removed, except the
		/// starting Domains node (i == 0). For example, removing a user's only key removes the key
		/// node, then the empty user node, then the domain node if that user was its only one.
		/// </summary>
		private void RemoveNode(TreeNode node, int i, params string[] names)
		{
			string name = names[i].ToLower();

			TreeNode[] nodes = node.Nodes.Find(name, false);
			foreach(TreeNode child in nodes)
			{
				if(i + 1 == names.Length)
				{
					child.Remove();
				} else
				{
					RemoveNode(child, i+1, names);
				}
			}
			
			if(i != 0 && node.Nodes.Count == 0)
			{
				node.Remove();
			}
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (AboutDialog dlg = new AboutDialog())
			{
				dlg.ShowDialog();
			}
		}

		/// <summary>
		/// The connection is replaced only when the dialog is confirmed; a failed connect leaves
		/// the form disconnected with the error shown in the status bar.
		/// </summary>
		private void connectToToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (ActiveDirectoryConnectDialog dlg = new ActiveDirectoryConnectDialog())
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					Disconnect();
					ConnectToActiveDirectory(dlg.Config);
					RefreshData();
				}
			}
		}

		private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Disconnect();
		}

		/// <summary>
		/// Reconnects to the current partition with the default configuration and reloads.
		/// </summary>
		private void connectCurrentPartitionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Disconnect();
			ConnectToActiveDirectoryWithDefaults();
			RefreshData();
		}

		private void localRegistryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Disconnect();
			ConnectToRegistry();
			RefreshData();
		}

		private void add600HashesToolStripMenuItem_Click(object sender, EventArgs args)
		{
		}

		private void add2000HashesToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}


		/// <summary>
		/// The Conditional attribute removes calls to this method unless DEBUG is defined.
		/// </summary>
		[System.Diagnostics.Conditional ("DEBUG")]
		private void AddHashes(int count)
		{
			LazyConnect();

			if (IsConnected)
			{
				try
				{
					// The fixed seed makes each run generate the same sequence of IDs and keys.
					Random rnd = new Random(42);
					byte[] buf = new byte[16];
					for (int i = 0; i < count; i++)
					{
						AuthLiteKey key = new AuthLiteKey();

						rnd.NextBytes(buf);
						key.PublicId = Hex.Encode(buf);

						// Spreads keys over 100 users and 10 domains; for example i = 123 gives
						// TestUser24 in TestDomain4.
						key.Username = string.Format("TestUser{0}", (i%100) + 1);
						key.Domain = string.Format("TestDomain{0}", (i%10) + 1);


						rnd.NextBytes(buf);
						key.AesKey = Hex.Encode(buf);
						// Random.Next() is below 2^31, so the shift keeps the counter below 2^23.
						key.OtpCounter = rnd.Next() >> 8;
						key.Timestamp = 0;
						// The field mask passed here excludes AesKey.
						dataStore.CreateAuthLiteKey(key.PublicId, key, AuthLiteKey.Fields.All & ~AuthLiteKey.Fields.AesKey);
					}
				} catch (Exception ex)
				{
					MessageBox.Show(ex.StackTrace, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Exceptions from Connect reach the caller; dataStore is set only after Connect returns.
		/// </summary>
		public void ConnectToRegistry()
		{
			RegistryDataStore rs = new RegistryDataStore();
			rs.Connect();
			dataStore = rs;
			connectionStatusLabel.Text = string.Format("Connected to local registry.");
			connectionStatusLabel.ForeColor = Color.Green;
		}

		/// <summary>
		/// Any failure, including one in Connect, is caught and shown in red in the status bar, and
		/// dataStore is left as it was, which is null after Disconnect or when called from
		/// LazyConnect.
		/// </summary>
		public void ConnectToActiveDirectory(ActiveDirectoryDataStoreConfiguration config)
		{
			try
			{
				ActiveDirectoryDataStore ds = new ActiveDirectoryDataStore();
				ds.Config = config;
				ds.Connect();
				dataStore = ds;
				connectionStatusLabel.Text = string.Format("Connected to {0}.", ds.Config.DomainControllerName);
				connectionStatusLabel.ForeColor = Color.Green;
			} catch (Exception ex)
			{
				connectionStatusLabel.Text = ex.Message.Trim();
				connectionStatusLabel.ForeColor = Color.Red;
			}
		}

		public void ConnectToActiveDirectoryWithDefaults()
		{
			ConnectToActiveDirectory(new ActiveDirectoryDataStoreConfiguration());
		}

		/// <summary>
		/// Sets the toolbar images, sizes the tiles from text metrics, then starts the first load.
		/// </summary>
		private void AuthLiteManagementForm_Load(object sender, EventArgs e)
		{
			mainToolStrip.ImageList = smallUserImages;
			toolStripSearchButton.ImageIndex = 7;
			usersTreeView.Nodes["AuthLite"].Expand();

			using (Graphics g = this.CreateGraphics())
			{
				// Tile width fits a 32-character sample string in the list font plus the 64-pixel
				// large image and a 20-pixel margin; the height allows 6.5 lines of text.
				SizeF sz = g.MeasureString("5cf465d99a80c4aaa4c84b867df97bc4", usersListView.Font);
				int width = (int)sz.Width + largeUserImages.ImageSize.Width + 20;
				int height = (int)(sz.Height * 6.5);
				usersListView.TileSize = new Size(width, height);
			}

			RefreshData();
		}

		/// <summary>
		/// Delete and reassign need a selection. The "Selected n keys." status appears only for
		/// more than one item, and it is reset to "Ready." only when the label shows such a
		/// message, so other messages stay.
		/// </summary>
		private void usersListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			int selectedItems = usersListView.SelectedIndices.Count;

			deleteKeysButton.Enabled = selectedItems > 0;
			deleteKeysToolStripMenuItem.Enabled = selectedItems > 0;
			reassignKeysToolStripMenuItem1.Enabled = selectedItems > 0;

			if (selectedItems > 1)
			{
				toolStripStatusLabel.Text = string.Format("Selected {0} keys.", selectedItems);
			} else if (toolStripStatusLabel.Text.StartsWith("Selected "))
			{
				toolStripStatusLabel.Text = "Ready.";
			}
		}

		private void findOtpTextBox_KeyDown(object sender, KeyEventArgs e)
		{

		}

		/// <summary>
		/// Tab or Enter turns the typed OTP into a key search; Escape clears the box and shows
		/// every item.
		/// </summary>
		private void findOtpTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Tab:
				case Keys.Return:
					FindOtp();
					findOtpTextBox.SelectAll();

					e.Handled = true;
					e.SuppressKeyPress = true;
					break;
				case Keys.Escape:
					findOtpTextBox.Text = "";
					DoneWithSearch();

					e.Handled = true;
					e.SuppressKeyPress = true;
					break;
			}
		}

		/// <summary>
		/// Turns a typed OTP into the value to search for. It classifies the ModHex input, splits
		/// off the public ID, normalizes and decodes it, takes the MD5 of those bytes and searches
		/// for that hash in hex through the quick search, using whichever field is selected there.
		/// Any parsing failure only shows its message in the status bar.
		/// </summary>
		private void FindOtp()
		{
			try
			{
				ModHexClass cls = ModHex.Classify(findOtpTextBox.Text);

				string publicId, encryptedOtp;
				YubiTokenDecoder.SplitYubiString(findOtpTextBox.Text, out publicId, out encryptedOtp);

				byte[] buf = ModHex.Decode(YubiTokenDecoder.NormalizePublicId(publicId, cls), cls == ModHexClass.LongKey);
				string normalizedId = YubiTokenDecoder.NormalizePublicId(publicId, cls);
				using (MD5 md5 = new MD5CryptoServiceProvider())
				{
					buf = md5.ComputeHash(buf);
				}
				publicId = Hex.Encode(buf);
				
				quickSearchTextBox.Text = publicId;
				DoSearch();
			} catch (Exception e)
			{
				toolStripStatusLabel.Text = e.Message;
			}
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}


		/// <summary>
		/// Closing releases the store through Disconnect.
		/// </summary>
		private void AuthLiteManagementForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (IsConnected)
			{
				Disconnect();
			}
		}

		/// <summary>
		/// Only key nodes carry a string Tag, the public ID, so domain and user nodes do nothing.
		/// </summary>
		private void usersTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			//Did they double-click a key?
			string keyId = e.Node.Tag as string;
			if (keyId != null)
			{
				foreach (ListViewItem item in usersListView.Items)
				{
					// Items are compared by exact public ID; the first match is selected and
					// scrolled into view.
					if (((AuthLiteKeyListViewItem)item).Data.PublicId == keyId)
					{
						item.Selected = true;
						item.EnsureVisible();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Opens the property dialog for the first selected item, passing the split and integrated
		/// large icons (images 0 and 1).
		/// </summary>
		private void usersListView_ItemActivate(object sender, EventArgs e)
		{
			if (usersListView.SelectedItems.Count > 0)
			{
				AuthLiteKeyListViewItem item = usersListView.SelectedItems[0] as AuthLiteKeyListViewItem;

				if (item != null)
				{
					using (
						KeyPropertyDialog dialog = new KeyPropertyDialog(item, largeUserImages.Images[0], largeUserImages.Images[1])
						) dialog.ShowDialog(this);
				}
			}
		}

		/// <summary>
		/// Clicking a non-empty box selects its text so that typing replaces it.
		/// </summary>
		private void findOtpTextBox_Click(object sender, EventArgs e)
		{
			if (findOtpTextBox.Text.Length > 0)
			{
				findOtpTextBox.SelectAll();
			}
		}

		/// <summary>
		/// Same select-on-click behavior as the OTP box.
		/// </summary>
		private void quickSearchTextBox_Click(object sender, EventArgs e)
		{
			if (quickSearchTextBox.Text.Length > 0)
			{
				quickSearchTextBox.SelectAll();
			}
		}

		/// <summary>
		/// Acts as a toggle: with no active search it searches, otherwise it clears the search.
		/// </summary>
		private void toolStripSearchButton_Click(object sender, EventArgs e)
		{
			if (currentSearch == null || currentSearch == "")
			{
				DoSearch();
			} else
			{
				DoneWithSearch();
			}
		}

		private void toolStripRefreshButton_Click(object sender, EventArgs e)
		{
			RefreshData();
		}

		/// <summary>
		/// Filters the list to the selected tree branch. Levels are 0 AuthLite, 1 Domains, 2
		/// domain, 3 user and 4 key, and selecting level 0 or 1 shows all items. The loop runs from
		/// the deepest level down to 2, applying an exact Username filter at 3 and an exact Domain
		/// filter at 2, so a key node shows all keys of its user. For example, selecting user "bob"
		/// under "corp" gives [AuthLite, Domains, corp, bob], which filters by Username "bob" and
		/// then by Domain "corp".
		/// </summary>
		private void usersTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			e.Node.Expand();

			// The path is taken node by node, as a name may hold the path separator.
			string[] segments = new string[e.Node.Level + 1];
			for (TreeNode node = e.Node; node != null; node = node.Parent)
			{
				segments[node.Level] = node.Text;
			}
			int i = segments.Length;
			List<AuthLiteKeyListViewItem> items = allItems;

			if (i <= 2)
			{
				usersListView.BeginUpdate();
				usersListView.Items.Clear();
				usersListView.Items.AddRange(items.ToArray());
				usersListView.EndUpdate();
				return;
			}
			
			while(--i > 1)
			{
				switch(i)
				{
					case 2:
						items = Filter(items, segments[i], AuthLiteColumns.Domain, true);
						break;
					case 3:
						items = Filter(items, segments[i], AuthLiteColumns.Username, true);
						break;
				}
			}

			usersListView.BeginUpdate();
			usersListView.Items.Clear();
			usersListView.Items.AddRange(items.ToArray());
			usersListView.EndUpdate();
		}

		private void usersTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				//make sure the keycontextmenu has a key to act upon
				// Only key nodes have a Tag, their public ID. It goes in a one-element array, the
				// same shape the list view stores.
				string keyId = e.Node.Tag as string;
				if(keyId != null) //keys aren't acted upon until they're selected
				{
					keyContextMenu.Tag = new string[]{keyId}; //share between ListView and TreeView
					keyContextMenu.Show(usersTreeView, e.Location);
				}
				
				// Selecting the node also raises AfterSelect, which filters the list to that
				// branch.
				usersTreeView.SelectedNode = e.Node;
			}
		}

		/// <summary>
		/// A right-click over an item puts the public IDs of all selected items in the menu's Tag
		/// and then shows the menu; a click on empty space shows no menu.
		/// </summary>
		private void usersListView_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				ListViewItem selected = usersListView.GetItemAt(e.X, e.Y);

				if (selected != null)
				{
					//share between ListView and TreeView
					List<string> selectedIds = new List<string>();
					foreach (AuthLiteKeyListViewItem item in usersListView.SelectedItems)
					{
						selectedIds.Add(item.Data.PublicId);
					}

					keyContextMenu.Tag = selectedIds.ToArray();
					keyContextMenu.Show(usersListView, e.Location);
				}
			}
		}

		/// <summary>
		/// Opens properties for the first stored ID; the Opening handler enables this entry only
		/// when exactly one ID is stored.
		/// </summary>
		private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string[] keyIds = keyContextMenu.Tag as string[];

			if (keyIds != null && keyIds.Length > 0)
			{
				AuthLiteKeyListViewItem item = allItems.Find(
					delegate(AuthLiteKeyListViewItem o)
						{
							return o.Data.PublicId.Equals(keyIds[0]);
						});
				using (
					KeyPropertyDialog dialog = new KeyPropertyDialog(item, largeUserImages.Images[0], largeUserImages.Images[1])
					) dialog.ShowDialog();
			}
		}

		/// <summary>
		/// Resolves the stored IDs back to items in allItems and goes through the same confirmation
		/// as the other delete paths.
		/// </summary>
		private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string[] keys = keyContextMenu.Tag as string[];
			if (keys != null)
			{
				List<AuthLiteKeyListViewItem> items = FindRealListViewItemsForSparseItems(keys);
				ConfirmAndDelete(items);
			}
		}

		/// <summary>
		/// Returns the items of allItems whose public ID equals one of the given IDs, in allItems
		/// order. IDs with no matching item are skipped, and each item is added at most once.
		/// </summary>
		private List<AuthLiteKeyListViewItem> FindRealListViewItemsForSparseItems(string[] publicIds)
		{
			List<AuthLiteKeyListViewItem> ret = new List<AuthLiteKeyListViewItem>(publicIds.Length);

			foreach (AuthLiteKeyListViewItem item in allItems)
			{
				foreach (string id in publicIds)
				{
					if (id == item.Data.PublicId)
					{
						ret.Add(item);
						break;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Runs the reassignment dialog against the current store and reloads everything when it
		/// returns OK, so the views show its changes.
		/// </summary>
		internal DialogResult ShowReassignmentWizard(ICollection<AuthLiteKeyListViewItem> items)
		{
			DialogResult ret = DialogResult.None;
			using (ReassignKeyDialog wizard = new ReassignKeyDialog(dataStore, items))
			{
				ret = wizard.ShowDialog();
				if (ret == DialogResult.OK)
				{
					RefreshData();
				}
			}
			return ret;
		}

		/// <summary>
		/// With no stored IDs the menu entries keep their previous enabled state.
		/// </summary>
		private void keyContextMenu_Opening(object sender, CancelEventArgs e)
		{
			string[] keys = keyContextMenu.Tag as string[];
			if (keys != null && keys.Length > 0)
			{
				propertiesToolStripMenuItem.Enabled = (keys.Length == 1);
			}
		}

		/// <summary>
		/// Collects the allItems entries whose public ID exactly matches one of the stored IDs.
		/// </summary>
		private void reassignToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string[] keys = keyContextMenu.Tag as string[];
			if (keys != null && keys.Length > 0)
			{
				List<AuthLiteKeyListViewItem> items =
					allItems.FindAll(delegate(
					                 AuthLiteKeyListViewItem item)
					                 {
					                 	return Array.Exists(keys, delegate(
					                 	                      string publicId)
					                 	                    {
					                 	                    	return
					                 	                    		publicId.Equals(
					                 	                    			item.Data.PublicId,
					                 	                    			StringComparison.
					                 	                    				InvariantCulture);
					                 	                    });
					                 });
				ShowReassignmentWizard(items);
			}
		}


		/// <summary>
		/// Reassigns the items selected in the list view, from the File menu.
		/// </summary>
		private void reassignKeysToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			if (usersListView.SelectedItems.Count > 0)
			{
				List<AuthLiteKeyListViewItem> items =
					new List<AuthLiteKeyListViewItem>(usersListView.SelectedItems.Count);
				foreach (AuthLiteKeyListViewItem item in usersListView.SelectedItems)
				{
					items.Add(item);
				}
				ShowReassignmentWizard(items);
			}
		}

		/// <summary>
		/// Opens properties for a double-clicked key node, matching its Tag against allItems
		/// case-insensitively; domain and user nodes carry no string Tag and are ignored.
		/// </summary>
		private void usersTreeView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			TreeNode node = usersTreeView.GetNodeAt(e.Location);
			if (node != null)
			{
				string keyId = node.Tag as string;
				if (keyId != null)
				{
					AuthLiteKeyListViewItem item = allItems.Find(
						delegate(AuthLiteKeyListViewItem o)
							{
								return o.Data.PublicId.Equals(keyId, StringComparison.InvariantCultureIgnoreCase);
							});

					if (item != null)
					{
						using (
							KeyPropertyDialog dialog = new KeyPropertyDialog(item, largeUserImages.Images[0], largeUserImages.Images[1])
							) dialog.ShowDialog(this);
					}
				}
			}
		}

		/// <summary>
		/// Exports the selected items; nothing happens when nothing is selected.
		/// </summary>
		private void exportKeysToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (usersListView.SelectedItems.Count > 0)
			{
				AuthLiteKeyListViewItem[] items = new AuthLiteKeyListViewItem[usersListView.SelectedItems.Count];
				usersListView.SelectedItems.CopyTo(items, 0);

				PickFileAndExportKeys(items);
			}
		}

		/// <summary>
		/// Exports the items behind the IDs stored in the context menu's Tag.
		/// </summary>
		private void exportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string[] keys = keyContextMenu.Tag as string[];
			if (keys.Length > 0)
			{
				List<AuthLiteKeyListViewItem> items = FindRealListViewItemsForSparseItems(keys);
				PickFileAndExportKeys(items);
			}
		}

		private void PickFileAndExportKeys(ICollection<AuthLiteKeyListViewItem> items)
		{
			if (exportFileDialog.ShowDialog() == DialogResult.OK)
			{
				ExportKeys(exportFileDialog.FileName, items);
			}
		}


		/// <summary>
		/// Unwraps the list items to their AuthLiteKey data and then exports that.
		/// </summary>
		private void ExportKeys(string fileName, ICollection<AuthLiteKeyListViewItem> items)
		{
			List<AuthLiteKey> data = new List<AuthLiteKey>();
			foreach (AuthLiteKeyListViewItem item in items)
			{
				data.Add(item.Data);
			}

			ExportKeys(fileName, data);
		}

		/// <summary>
		/// Connects if needed, puts the UI in its busy state with a marquee bar, and runs the XML
		/// export on importExportWorker; importExportWorker_RunWorkerCompleted restores the UI.
		/// </summary>
		private void ExportKeys(string filename, ICollection<AuthLiteKey> items)
		{
			LazyConnect();

			EnableEverything(false);
			toolStripStatusLabel.Text = string.Format("Exporting {0} keys...", items.Count);
			statusProgressBar.Visible = true;
			statusProgressBar.Style = ProgressBarStyle.Marquee;
			statusProgressBar.Maximum = 100;
			statusProgressBar.Step = 1;
			statusProgressBar.Value = 0;

			XmlExportOperation task = new XmlExportOperation (filename, dataStore, items);
			importExportWorker.RunWorkerAsync(task);
		}

		private void importKeysToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (importFileDialog.ShowDialog() == DialogResult.OK)
			{
				ImportKeys(importFileDialog.FileName);
			}
		}

		/// <summary>
		/// Same busy setup as export, but runs an XML import into the store.
		/// </summary>
		private void ImportKeys(string filename)
		{
			LazyConnect();

			EnableEverything(false);
			toolStripStatusLabel.Text = "Importing keys...";
			statusProgressBar.Visible = true;
			statusProgressBar.Style = ProgressBarStyle.Marquee;
			statusProgressBar.Maximum = 100;
			statusProgressBar.Step = 1;
			statusProgressBar.Value = 0;

			XmlImportOperation task = new XmlImportOperation (filename, dataStore);
			importExportWorker.RunWorkerAsync(task);
		}

		/// <summary>
		/// CSV variant of the import; importSecrets comes from the dialog's ImportPrivateData
		/// choice.
		/// </summary>
		private void ImportCSVKeys(string filename, bool importSecrets)
		{
			LazyConnect();

			EnableEverything(false);
			toolStripStatusLabel.Text = "Importing keys...";
			statusProgressBar.Visible = true;
			statusProgressBar.Style = ProgressBarStyle.Marquee;
			statusProgressBar.Maximum = 100;
			statusProgressBar.Step = 1;
			statusProgressBar.Value = 0;

			CsvImportOperation task = new CsvImportOperation (filename, importSecrets, dataStore);
			importExportWorker.RunWorkerAsync(task);
		}

		/// <summary>
		/// Result is set before the operation runs, so a successful run hands the operation and its
		/// Summary to the completion handler; if RunOperation throws, e.Error is set instead.
		/// </summary>
		private void importExportWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			ImportExportOperation op = (ImportExportOperation) e.Argument;
			e.Result = op;
			op.RunOperation();
		}

		/// <summary>
		/// A negative percentage switches the bar to marquee for work of unknown length; otherwise
		/// it shows blocks at the given value.
		/// </summary>
		private void importExportWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if(e.ProgressPercentage < 0)
			{
				statusProgressBar.Style = ProgressBarStyle.Marquee;
			} else
			{
				statusProgressBar.Style = ProgressBarStyle.Blocks;
				statusProgressBar.Value = e.ProgressPercentage;
			}
			toolStripStatusLabel.Text = e.UserState.ToString();
		}

		private void importExportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// e.Result is read only when there is no error, because BackgroundWorker throws when
			// Result is read after a failure.
			ImportExportOperation op = e.Error == null ? (ImportExportOperation) e.Result : null;

			if (e.Error != null)
			{
				toolStripStatusLabel.Text = e.Error.Message;
			} else
			{
				toolStripStatusLabel.Text = op.Summary.Message;
			}
			statusProgressBar.Style = ProgressBarStyle.Blocks;
			statusProgressBar.Visible = false;

			//If there's anything to show (like errors), show an error dialog
			if (op != null && op.Summary.Details.Count > 0)
			{
				using (ImportExportReportDialog dlg = new ImportExportReportDialog())
				{
					dlg.AddLine(string.Format("{0}: {1}", op.OperationType, op.FilePath));
					dlg.AddLines(op.Summary.Details);
					dlg.AddLine(op.Summary.Message);
					dlg.ShowDialog();
				}
			}
		
			// After an import the data is reloaded, and that load re-enables the UI; every other
			// case, including an error where op is null, re-enables the UI here.
			if (op != null && op.OperationType == ImportExportOperation.OperationTypes.Import)
			{
				RefreshData();
			} else
			{
				EnableEverything(true);
			}
		}

		/// <summary>
		/// The dialog supplies the file name and whether private data is imported.
		/// </summary>
		private void importCSVToolStripMenuItem_Click(object sender, EventArgs e)
		{
			 using (ImportCsvDialog dlg =new ImportCsvDialog())
			 {
				 if(dlg.ShowDialog() == DialogResult.OK)
				 {
					 ImportCSVKeys(dlg.FileName, dlg.ImportPrivateData);
				 }
			 }
		}
	}
}
