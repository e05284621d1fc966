using System.Drawing;
using System.Windows.Forms;

namespace AuthLiteManagementUI
{
	/// <summary>
	/// Read-only view of one key's list columns, with the large split or integrated key picture.
	/// </summary>
	public class KeyPropertyDialog : Form
	{
		/// <summary>
		/// Captions of the item's sub-items, in list column order. The seventh, the public ID, is
		/// there only when the Key ID column shows a serial number or a descriptive ID.
		/// </summary>
		private static readonly string[] CAPTIONS = new string[] {"Username:", "Domain:", "Key ID:", "Mode:", "OTP Counter:", "Last Modified:", "Public ID:"};

		private PictureBox keyPictureBox;
		private Button closeButton;

		public KeyPropertyDialog(AuthLiteKeyListViewItem item, Image splitKeyImage, Image integratedKeyImage)
		{
			InitializeComponent(item.SubItems.Count);
			keyPictureBox.Image = item.IsIntegrated ? integratedKeyImage : splitKeyImage;
			for (int i = 0; i < item.SubItems.Count && i < CAPTIONS.Length; i++)
			{
				Label caption = new Label();
				caption.AutoSize = true;
				caption.Location = new Point(90, 15 + i * 26);
				caption.Text = CAPTIONS[i];
				TextBox value = new TextBox();
				value.Location = new Point(180, 12 + i * 26);
				value.ReadOnly = true;
				value.Size = new Size(240, 20);
				value.Text = item.SubItems[i].Text;
				this.Controls.Add(caption);
				this.Controls.Add(value);
			}
			this.Text = string.Format("{0} Properties", item.SubItems[(int)AuthLiteColumns.PublicId].Text);
		}

		private void InitializeComponent(int rows)
		{
			this.keyPictureBox = new PictureBox();
			this.closeButton = new Button();
			this.SuspendLayout();
			this.keyPictureBox.Location = new Point(12, 12);
			this.keyPictureBox.Name = "keyPictureBox";
			this.keyPictureBox.Size = new Size(64, 64);
			this.closeButton.DialogResult = DialogResult.OK;
			this.closeButton.Location = new Point(345, 20 + rows * 26);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(75, 23);
			this.closeButton.Text = "&Close";
			this.AcceptButton = this.closeButton;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(432, 55 + rows * 26);
			this.Controls.Add(this.keyPictureBox);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "KeyPropertyDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
