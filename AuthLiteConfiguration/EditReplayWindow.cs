/*
 * Edits one ReplayWindow in a fixed dialog. The caller sets _hasDomain, _locations and optionally
 * _window, then calls Init before showing; Init copies the window into the controls. Two lists mix
 * directory accounts and IP ranges. On OK, Utils turns each list into an SDDL string for its
 * accounts and a list of IPAddressRange for its ranges. A fresh ReplayWindow then replaces
 * _window, and the caller reads it after OK.
 */
using System;
using System.Windows.Forms;
using Melvator.Util;
using Tulpep.ActiveDirectoryObjectPicker;

namespace AuthLiteConfiguration
{
    /// <summary>
    /// Edits one replay window: its name, how long a used OTP may be replayed, by whom (users,
    /// groups, computers, network ranges) and from which initiators.
    /// </summary>
    public class EditReplayWindow : Form
    {
        public bool _hasDomain;
        public Locations _locations;
        /// <summary>The window edited; null for a new one, which Init makes.</summary>
        public ReplayWindow _window;

        private TextBox name = new TextBox { Left = 150, Top = 10, Width = 250 };
        /// <summary>
        /// Durations are whole seconds from the default minimum of 0 up to 4,000,000 (about 46
        /// days), so the uint casts on OK stay in range.
        /// </summary>
        private NumericUpDown duration = new NumericUpDown { Left = 150, Top = 38, Width = 100, Maximum = 4000000 };
        private CheckBox hasInitiatorDuration = new CheckBox { Text = "Initiators (seconds):", Left = 12, Top = 64, Width = 138 };
        private NumericUpDown initiatorDuration = new NumericUpDown { Left = 150, Top = 66, Width = 100, Maximum = 4000000 };
        /// <summary>
        /// Extended selection lets several entries be selected at once for Remove.
        /// </summary>
        private ListBox permissions = new ListBox { Left = 12, Top = 116, Width = 250, Height = 95, SelectionMode = SelectionMode.MultiExtended };
        private ListBox initiators = new ListBox { Left = 12, Top = 236, Width = 250, Height = 95, SelectionMode = SelectionMode.MultiExtended };
        private CheckBox overlapped = new CheckBox { Text = "Allow overlapped sessions", Left = 12, Top = 340, Width = 250 };
        private CheckBox sameSession = new CheckBox { Text = "Only within the same session", Left = 12, Top = 364, Width = 250 };

        public EditReplayWindow()
        {
            Text = "Replay Window";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(412, 430);
            Controls.AddRange(new Control[] {
                new Label { Text = "Name:", Left = 12, Top = 13, Width = 130 }, name,
                new Label { Text = "Duration (seconds):", Left = 12, Top = 41, Width = 130 }, duration,
                hasInitiatorDuration, initiatorDuration,
                new Label { Text = "Who may replay (users, groups, computers, ranges):", Left = 12, Top = 96, Width = 390 }, permissions,
                new Label { Text = "From which initiators:", Left = 12, Top = 216, Width = 390 }, initiators,
                overlapped, sameSession });
            AddListButtons(permissions, 116);
            AddListButtons(initiators, 236);
            // CheckedChanged fires only on a real change, so Init sets both the checkbox and the
            // Enabled state itself.
            hasInitiatorDuration.CheckedChanged += (s, e) => initiatorDuration.Enabled = hasInitiatorDuration.Checked;
            var ok = new Button { Text = "OK", Left = 244, Top = 396, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 325, Top = 396, Width = 75, DialogResult = DialogResult.Cancel };
            ok.Click += ok_Click;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Puts Add..., Add IP Net/Range... and Remove beside a list, 30 pixels apart starting at
        /// its top. Both lists use the same handlers; they differ only in the list each lambda
        /// captures.
        /// </summary>
        private void AddListButtons(ListBox list, int top)
        {
            var add = new Button { Text = "Add...", Left = 270, Top = top, Width = 130 };
            var addRange = new Button { Text = "Add IP Net/Range...", Left = 270, Top = top + 30, Width = 130 };
            var remove = new Button { Text = "Remove", Left = 270, Top = top + 60, Width = 130 };
            add.Click += (s, e) =>
            {
                var u = new Utils() { Owner = this };
                // The picker offers users, groups and computers; Utils.AddToList adds the choice
                // to this list.
                u.AddToList(list, ObjectTypes.Users | ObjectTypes.Groups | ObjectTypes.Computers, _locations);
            };
            addRange.Click += (s, e) =>
            {
                var dialog = new EditIPSubnet();
                if (dialog.ShowDialog() == DialogResult.OK)
                    list.Items.Add(dialog.range);
            };
            remove.Click += (s, e) => Utils.RemoveFromList(list);
            Controls.AddRange(new Control[] { add, addRange, remove });
        }

        /// <summary>
        /// Fills the dialog from the window, making a new one when there is none.
        /// </summary>
        public void Init()
        {
            if (_window == null)
            {
                _window = new ReplayWindow() { name = "", duration = 0 };
            }
            foreach (Control c in Controls)
            {
                // The Add... buttons are found by their text and enabled only when a domain is
                // present; the range and Remove buttons are left enabled.
                if (c is Button && c.Text == "Add...")
                    c.Enabled = _hasDomain;
            }
            name.Text = _window.name;
            duration.Value = _window.duration;
            hasInitiatorDuration.Checked = _window.initiatorDuration.HasValue;
            initiatorDuration.Value = _window.initiatorDuration ?? 0;
            initiatorDuration.Enabled = _window.initiatorDuration.HasValue;
            // A missing or empty SDDL string becomes "D:AI", a DACL with no entries, so the list
            // starts with no accounts.
            Utils.PopulateListFromSDDL(string.IsNullOrEmpty(_window.sddlPermissions) ? "D:AI" : _window.sddlPermissions, permissions);
            // Ranges are added after the accounts, so each list shows accounts first.
            Utils.AddToListBoxFromList(permissions, _window.ipRangesPermission);
            Utils.PopulateListFromSDDL(string.IsNullOrEmpty(_window.sddlInitiators) ? "D:AI" : _window.sddlInitiators, initiators);
            Utils.AddToListBoxFromList(initiators, _window.ipRangesInitiator);
            overlapped.Checked = _window.overlapped;
            sameSession.Checked = _window.sameSession;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // Only a blank or whitespace name is refused; a zero duration is accepted.
            if (name.Text.Trim() == "")
            {
                MessageBox.Show("Please name the window");
                return;
            }
            // A new object replaces _window instead of editing the one passed in, so the caller
            // must take the result from _window after OK.
            _window = new ReplayWindow()
            {
                name = name.Text.Trim(),
                duration = (uint)duration.Value,
                initiatorDuration = hasInitiatorDuration.Checked ? (uint?)initiatorDuration.Value : null,
                sddlPermissions = Utils.BuildSDDLFromLists(permissions),
                sddlInitiators = Utils.BuildSDDLFromLists(initiators),
                ipRangesPermission = Utils.BuildListFromListBox<IPAddressRange>(permissions),
                ipRangesInitiator = Utils.BuildListFromListBox<IPAddressRange>(initiators),
                overlapped = overlapped.Checked,
                sameSession = sameSession.Checked
            };
            DialogResult = DialogResult.OK;
        }
    }
}
