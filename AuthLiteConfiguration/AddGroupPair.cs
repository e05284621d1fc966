/*
 * Collects two groups from the directory picker and shows their names in read-only boxes. Each
 * Choose button opens the picker through Utils.ChooseItem with the caller-set _locations and
 * _defaultLocations, so those should be set before a click. The chosen resolver lands in
 * oneFactorTag or twoFactorTag. OK closes the dialog only once both are set, so after OK the
 * caller can read both fields as non-null.
 */
using System;
using System.Windows.Forms;
using Tulpep.ActiveDirectoryObjectPicker;

namespace AuthLiteConfiguration
{
    /// <summary>
    /// Asks for the two groups of an AuthLite group pair: the 1-factor tag group and the
    /// 2-factor tag group.
    /// </summary>
    public class AddGroupPair : Form
    {
        public Locations _locations;
        public Locations _defaultLocations;
        public IdentityResolver oneFactorTag;
        public IdentityResolver twoFactorTag;

        private TextBox oneText = new TextBox { Left = 12, Top = 30, Width = 260, ReadOnly = true };
        private TextBox twoText = new TextBox { Left = 12, Top = 86, Width = 260, ReadOnly = true };

        public AddGroupPair()
        {
            Text = "Add AuthLite Group Pair";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(384, 160);
            var chooseOne = new Button { Text = "Choose...", Left = 284, Top = 28, Width = 88 };
            var chooseTwo = new Button { Text = "Choose...", Left = 284, Top = 84, Width = 88 };
            // The field is passed by ref, so one helper fills whichever tag this button belongs
            // to.
            chooseOne.Click += (s, e) => Choose(ref oneFactorTag, oneText);
            chooseTwo.Click += (s, e) => Choose(ref twoFactorTag, twoText);
            var ok = new Button { Text = "OK", Left = 216, Top = 124, Width = 75 };
            var cancel = new Button { Text = "Cancel", Left = 297, Top = 124, Width = 75, DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                // OK carries no DialogResult of its own, so the dialog stays open until this check
                // passes.
                if (oneFactorTag == null || twoFactorTag == null)
                    MessageBox.Show("Please choose both groups");
                else
                    DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] {
                new Label { Text = "1-Factor tag group:", Left = 12, Top = 10, Width = 260 }, oneText, chooseOne,
                new Label { Text = "2-Factor tag group:", Left = 12, Top = 66, Width = 260 }, twoText, chooseTwo,
                ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Choose(ref IdentityResolver ir, TextBox box)
        {
            var u = new Utils() { Owner = this };
            var chosen = u.ChooseItem(ObjectTypes.Groups, _locations, _defaultLocations);
            // A null result leaves the earlier choice and its text untouched.
            if (chosen != null)
            {
                ir = chosen;
                box.Text = chosen.Name;
            }
        }
    }
}
