/*
 * Reads one line of text and parses it with IPAddressRange.Parse. On success the result is left in
 * the public range field and the dialog closes with OK. Otherwise the parse error is shown and the
 * dialog stays open for another try.
 */
using System;
using System.Windows.Forms;
using Melvator.Util;

namespace AuthLiteConfiguration
{
    /// <summary>
    /// Asks for a network (address/prefix length), an address range (first-last) or one address.
    /// </summary>
    public class EditIPSubnet : Form
    {
        public IPAddressRange range;

        private TextBox rangeText = new TextBox { Left = 12, Top = 32, Width = 300 };

        public EditIPSubnet()
        {
            Text = "IP Net/Range";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(324, 100);
            var label = new Label { Left = 12, Top = 10, Width = 300, Text = "Network (10.0.0.0/8), range (10.0.0.1-10.0.0.9) or address:" };
            var ok = new Button { Text = "OK", Left = 156, Top = 64, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 237, Top = 64, Width = 75, DialogResult = DialogResult.Cancel };
            ok.Click += ok_Click;
            Controls.AddRange(new Control[] { label, rangeText, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            try
            {
                // range is assigned only when Parse returns, so a failed attempt leaves the
                // earlier value. The caller should read it only after OK.
                range = IPAddressRange.Parse(rangeText.Text);
                DialogResult = DialogResult.OK;
            }
            catch (Exception x)
            {
                MessageBox.Show(string.Format("Not a network, range or address: {0}", x.Message));
            }
        }
    }
}
