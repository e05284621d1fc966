/*
 * A small modal dialog, built in code, that asks for a program file name. The caller reads
 * ProcessName after an OK result.
 */
using System;
using System.Windows.Forms;

namespace AuthLiteConfiguration
{
    /// <summary>
    /// Asks for the file name of a program to protect (for example mstsc.exe).
    /// </summary>
    public class NewProcess : Form
    {
        private TextBox processName = new TextBox { Left = 12, Top = 32, Width = 300 };

        public string ProcessName
        {
            // Trimmed, so input made only of spaces counts as empty.
            get { return processName.Text.Trim(); }
        }

        public NewProcess()
        {
            Text = "Add Process";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(324, 100);
            var label = new Label { Left = 12, Top = 10, Width = 300, Text = "Program file name (for example mstsc.exe):" };
            var ok = new Button { Text = "OK", Left = 156, Top = 64, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 237, Top = 64, Width = 75, DialogResult = DialogResult.Cancel };
            // With an empty name, OK does nothing and the dialog stays open; only a non-empty name
            // closes it with OK.
            ok.Click += (s, e) => { if (ProcessName != "") DialogResult = DialogResult.OK; };
            Controls.AddRange(new Control[] { label, processName, ok, cancel });
            // Enter triggers the same check as clicking OK, and Esc triggers Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
