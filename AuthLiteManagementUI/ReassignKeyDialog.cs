/*
 * Collects one domain and user name, pre-filled from the first key. On OK it writes just those two
 * fields to each selected key in the data store. Input that is empty after trimming is refused
 * with a warning. A store error is shown and leaves the dialog open, so any keys stored before the
 * error keep the new owner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Melvator.AuthLite.DataStore;

namespace AuthLiteManagementUI
{
	/// <summary>
	/// Gives the chosen keys a new owner: asks for the domain and user name, then stores both on
	/// every key. Ends with OK only when all keys were stored.
	/// </summary>
	public class ReassignKeyDialog : Form
	{
		private IDataStore dataStore;
		private ICollection<AuthLiteKeyListViewItem> items;

		private Label introLabel;
		private Label domainLabel;
		private TextBox domainTextBox;
		private Label usernameLabel;
		private TextBox usernameTextBox;
		private Button okButton;
		private Button cancelButton;

		public ReassignKeyDialog(IDataStore dataStore, ICollection<AuthLiteKeyListViewItem> items)
		{
			this.dataStore = dataStore;
			this.items = items;
			InitializeComponent();
			introLabel.Text = string.Format("Assign {0} key(s) to this account:", items.Count);
			// Starts from the first key's owner, the usual case being a change of one name part.
			foreach (AuthLiteKeyListViewItem item in items)
			{
				domainTextBox.Text = item.Data.Domain;
				usernameTextBox.Text = item.Data.Username;
				break;
			}
		}

		/// <summary>
		/// Stores the owner on each key; a store error stops at that key and reaches the caller.
		/// </summary>
		public void Reassign(string domain, string username)
		{
			foreach (AuthLiteKeyListViewItem item in items)
			{
				AuthLiteKey key = new AuthLiteKey();
				key.PublicId = item.Data.PublicId;
				key.Domain = domain;
				key.Username = username;
				// The new key object carries only the public ID and the new owner, and the field
				// mask names only Domain and Username, so none of the unset fields is part of the
				// request.
				dataStore.StoreAuthLiteKey(key.PublicId, key, AuthLiteKey.Fields.Domain | AuthLiteKey.Fields.Username);
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			string domain = domainTextBox.Text.Trim();
			string username = usernameTextBox.Text.Trim();
			if (domain.Length == 0 || username.Length == 0)
			{
				MessageBox.Show(this, "Enter both the domain and the user name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			try
			{
				Reassign(domain, username);
				// Setting DialogResult closes the modal dialog with OK. This line is reached only
				// when every key was stored without throwing.
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void InitializeComponent()
		{
			this.introLabel = new Label();
			this.domainLabel = new Label();
			this.domainTextBox = new TextBox();
			this.usernameLabel = new Label();
			this.usernameTextBox = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.introLabel.AutoSize = true;
			this.introLabel.Location = new Point(12, 12);
			this.introLabel.Name = "introLabel";
			this.domainLabel.AutoSize = true;
			this.domainLabel.Location = new Point(12, 43);
			this.domainLabel.Name = "domainLabel";
			this.domainLabel.Text = "&Domain:";
			this.domainTextBox.Location = new Point(100, 40);
			this.domainTextBox.Name = "domainTextBox";
			this.domainTextBox.Size = new Size(230, 20);
			this.domainTextBox.TabIndex = 0;
			this.usernameLabel.AutoSize = true;
			this.usernameLabel.Location = new Point(12, 71);
			this.usernameLabel.Name = "usernameLabel";
			this.usernameLabel.Text = "&User name:";
			this.usernameTextBox.Location = new Point(100, 68);
			this.usernameTextBox.Name = "usernameTextBox";
			this.usernameTextBox.Size = new Size(230, 20);
			this.usernameTextBox.TabIndex = 1;
			this.okButton.Location = new Point(174, 104);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "&Reassign";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(255, 104);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(342, 139);
			this.Controls.Add(this.introLabel);
			this.Controls.Add(this.domainLabel);
			this.Controls.Add(this.domainTextBox);
			this.Controls.Add(this.usernameLabel);
			this.Controls.Add(this.usernameTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReassignKeyDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Reassign Keys";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
