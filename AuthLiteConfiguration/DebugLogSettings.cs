/*
 * Edits five text settings and two switches in a fixed-size dialog. The public properties read and
 * write the controls directly, so the caller sets them before ShowDialog and reads them back after
 * OK. Nothing is checked or converted here, so the two roll fields come back as raw text, possibly
 * empty or non-numeric. OK and Cancel just close the dialog with their result.
 */
using System.Windows.Forms;

namespace AuthLiteConfiguration
{
    /// <summary>
    /// The advanced Event Log settings; the caller reads them back after OK.
    /// </summary>
    public class DebugLogSettings : Form
    {
        /// <summary>
        /// The controls are built with the form, so the properties work as soon as the dialog is
        /// constructed, before the constructor lays them out or the dialog is shown.
        /// </summary>
        private TextBox traceOverride = new TextBox();
        private TextBox eventLogSquelch = new TextBox();
        private TextBox logPublicKey = new TextBox();
        private TextBox debugFileRollLines = new TextBox();
        private TextBox debugFileRollSeconds = new TextBox();
        private CheckBox enableCrashDump = new CheckBox { Text = "Write a crash dump when a process fails", Width = 300 };
        private CheckBox eventLogLogonProcess = new CheckBox { Text = "Log the logon process of each logon", Width = 300 };

        public string TraceOverride { get { return traceOverride.Text; } set { traceOverride.Text = value; } }
        public string EventLogSquelch { get { return eventLogSquelch.Text; } set { eventLogSquelch.Text = value; } }
        public string LogPublicKey { get { return logPublicKey.Text; } set { logPublicKey.Text = value; } }
        public string DebugFileRollLines { get { return debugFileRollLines.Text; } set { debugFileRollLines.Text = value; } }
        public string DebugFileRollSeconds { get { return debugFileRollSeconds.Text; } set { debugFileRollSeconds.Text = value; } }
        public bool EnableCrashDump { get { return enableCrashDump.Checked; } set { enableCrashDump.Checked = value; } }
        public bool EventLogLogonProcess { get { return eventLogLogonProcess.Checked; } set { eventLogLogonProcess.Checked = value; } }

        public DebugLogSettings()
        {
            Text = "Advanced Debug Log Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(460, 290);
            // Rows are placed 30 pixels apart from 12, so the five boxes sit at 12, 42, 72, 102
            // and 132, and top ends at 162 for the checkboxes.
            int top = 12;
            foreach (var row in new[] {
                new { Label = "Trace override (logger names):", Box = traceOverride },
                new { Label = "Squelch events matching (regex):", Box = eventLogSquelch },
                new { Label = "Public key for the debug log:", Box = logPublicKey },
                new { Label = "Debug file: lines before rolling:", Box = debugFileRollLines },
                new { Label = "Debug file: seconds before rolling:", Box = debugFileRollSeconds } })
            {
                // The label sits 3 pixels lower so its text lines up with the box beside it.
                Controls.Add(new Label { Text = row.Label, Left = 12, Top = top + 3, Width = 190 });
                row.Box.Left = 205;
                row.Box.Top = top;
                row.Box.Width = 240;
                Controls.Add(row.Box);
                top += 30;
            }
            enableCrashDump.Left = eventLogLogonProcess.Left = 12;
            // The checkboxes follow the last row at 162 and 188, above the buttons at 250.
            enableCrashDump.Top = top;
            eventLogLogonProcess.Top = top + 26;
            // OK carries DialogResult.OK itself, so it closes the dialog at once with no
            // validation.
            var ok = new Button { Text = "OK", Left = 289, Top = 250, Width = 75, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Left = 370, Top = 250, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { enableCrashDump, eventLogLogonProcess, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
