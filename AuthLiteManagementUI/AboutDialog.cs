/*
 * A fixed "About" box that shows the product name and the running assembly's version, closed by
 * its OK button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AuthLiteManagementUI
{
	/// <summary>
	/// Names the program and its version.
	/// </summary>
	public class AboutDialog : Form
	{
		private Label productLabel;
		private Label versionLabel;
		private Button okButton;

		public AboutDialog()
		{
			InitializeComponent();
			// Reads the version from the assembly that contains this dialog, so it changes with
			// each build.
			versionLabel.Text = string.Format("Version {0}", typeof(AboutDialog).Assembly.GetName().Version);
		}

		private void InitializeComponent()
		{
			this.productLabel = new Label();
			this.versionLabel = new Label();
			this.okButton = new Button();
			this.SuspendLayout();
			this.productLabel.AutoSize = true;
			this.productLabel.Font = new Font(this.Font, FontStyle.Bold);
			this.productLabel.Location = new Point(12, 15);
			this.productLabel.Name = "productLabel";
			this.productLabel.Text = "AuthLite Data Manager";
			this.versionLabel.AutoSize = true;
			this.versionLabel.Location = new Point(12, 40);
			this.versionLabel.Name = "versionLabel";
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(197, 72);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new Size(284, 107);
			this.Controls.Add(this.productLabel);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About AuthLite Data Manager";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
