/*
 * Shows a resizable dialog with a list box filling the window above a Close button. The caller
 * fills ProcessList before showing it. Enter and Escape both press that button, so the dialog
 * always returns OK.
 */
using System.Windows.Forms;

namespace AuthLiteConfiguration
{
    /// <summary>
    /// Lists the logon processes the caller fills in.
    /// </summary>
    public class ActiveLogonProcesses : Form
    {
        public ListBox ProcessList = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };

        public ActiveLogonProcesses()
        {
            Text = "Active Logon Processes";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(620, 360);
            var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(ProcessList);
            Controls.Add(close);
            AcceptButton = close;
            CancelButton = close;
        }
    }
}
