/*
 * Lays out a self-sizing picture box above a Close button docked at the bottom. PicEncoded is
 * public so its image can be set from outside, and the form then grows or shrinks to fit the
 * picture.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Melvator.AuthLite.Common.UI
{
    /// <summary>
    /// Shows a QR code too large for the page that made it.
    /// </summary>
    public class QRCode : Form
    {
        public PictureBox PicEncoded;

        public QRCode()
        {
            PicEncoded = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.AutoSize };
            var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(PicEncoded);
            Controls.Add(close);
            AcceptButton = close;
            AutoSize = true;
            // GrowAndShrink lets the form match the image exactly, since the fixed border gives
            // the user no way to resize it.
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Scan this QR code";
        }
    }
}
