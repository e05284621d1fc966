/*
 * Holds the report in a read-only multiline text box without word wrap. AddLines appends its lines
 * one by one through AddLine, and the single Close button both accepts and cancels the dialog.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AuthLiteManagementUI
{
	/// <summary>
	/// Lists the per-item lines of a finished import or export, for reading and copying.
	/// </summary>
	public class ImportExportReportDialog : Form
	{
		private TextBox reportTextBox;
		private Button closeButton;

		public ImportExportReportDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.reportTextBox = new TextBox();
			this.closeButton = new Button();
			this.SuspendLayout();
			this.reportTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.reportTextBox.Location = new Point(12, 12);
			this.reportTextBox.Multiline = true;
			this.reportTextBox.Name = "reportTextBox";
			this.reportTextBox.ReadOnly = true;
			this.reportTextBox.ScrollBars = ScrollBars.Both;
			this.reportTextBox.Size = new Size(560, 300);
			this.reportTextBox.TabIndex = 0;
			this.reportTextBox.WordWrap = false;
			this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.closeButton.DialogResult = DialogResult.OK;
			this.closeButton.Location = new Point(497, 322);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(75, 23);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "&Close";
			this.AcceptButton = this.closeButton;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(584, 357);
			this.Controls.Add(this.reportTextBox);
			this.Controls.Add(this.closeButton);
			this.MinimizeBox = false;
			this.Name = "ImportExportReportDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Import/Export Report";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public void AddLine(string line)
		{
			// Each line ends with CR LF, the break a text box needs to start a new line.
			reportTextBox.AppendText(line + "\r\n");
		}

		public void AddLines(IEnumerable<string> lines)
		{
			foreach (string line in lines)
			{
				AddLine(line);
			}
		}
	}
}
