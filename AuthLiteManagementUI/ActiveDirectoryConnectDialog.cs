/*
 * A modal form that collects the connection settings for an Active Directory partition and turns
 * them into a configuration through Config. Its four text fields are laid out row by row by
 * AddField. Connect and Cancel set the dialog result.
 */
using System.Drawing;
using System.Windows.Forms;
using Melvator.AuthLite.DataStore.ActiveDirectory.Configuration;

namespace AuthLiteManagementUI
{
	/// <summary>
	/// Asks for the domain controller, the account to bind with and the AuthLite partition of
	/// another directory. A field left empty keeps the configuration's default (this host, the
	/// current account, the partition of this machine's domain).
	/// </summary>
	public class ActiveDirectoryConnectDialog : Form
	{
		private TextBox serverTextBox;
		private TextBox usernameTextBox;
		private TextBox passwordTextBox;
		private TextBox partitionTextBox;
		private Button connectButton;
		private Button cancelButton;

		public ActiveDirectoryConnectDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The configuration for the values entered; each read makes a new one.
		/// </summary>
		public ActiveDirectoryDataStoreConfiguration Config
		{
			get
			{
				ActiveDirectoryDataStoreConfiguration config = new ActiveDirectoryDataStoreConfiguration();
				if (serverTextBox.Text.Trim().Length > 0)
				{
					config.DomainControllerName = serverTextBox.Text.Trim();
				}
				// The user name is not trimmed. The password is used only together with a user
				// name, so a password typed alone is ignored.
				if (usernameTextBox.Text.Length > 0)
				{
					config.DomainControllerUsername = usernameTextBox.Text;
					config.DomainControllerPassword = passwordTextBox.Text;
				}
				if (partitionTextBox.Text.Trim().Length > 0)
				{
					config.PartitionName = partitionTextBox.Text.Trim();
				}
				return config;
			}
		}

		private TextBox AddField(string label, int row)
		{
			Label fieldLabel = new Label();
			fieldLabel.AutoSize = true;
			// Rows are 28 pixels apart, and each label sits 3 pixels below its box so the texts
			// line up.
			fieldLabel.Location = new Point(12, 15 + row * 28);
			fieldLabel.Text = label;
			TextBox field = new TextBox();
			field.Location = new Point(130, 12 + row * 28);
			field.Size = new Size(260, 20);
			// The tab order follows the rows 0 to 3, followed by Connect (4) and Cancel (5).
			field.TabIndex = row;
			this.Controls.Add(fieldLabel);
			this.Controls.Add(field);
			return field;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.serverTextBox = AddField("&Domain controller:", 0);
			this.usernameTextBox = AddField("&User name:", 1);
			this.passwordTextBox = AddField("&Password:", 2);
			this.passwordTextBox.UseSystemPasswordChar = true;
			this.partitionTextBox = AddField("P&artition:", 3);
			this.connectButton = new Button();
			this.cancelButton = new Button();
			this.connectButton.DialogResult = DialogResult.OK;
			this.connectButton.Location = new Point(234, 128);
			this.connectButton.Name = "connectButton";
			this.connectButton.Size = new Size(75, 23);
			this.connectButton.TabIndex = 4;
			this.connectButton.Text = "&Connect";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(315, 128);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.AcceptButton = this.connectButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(402, 163);
			this.Controls.Add(this.connectButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActiveDirectoryConnectDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Connect to Active Directory Partition";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
