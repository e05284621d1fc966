/*
 * Shows one stored key as a row of a Windows Forms list, and lets those rows be sorted and
 * searched. The constructor fills the row's text and sub-items from the key and picks its icon, so
 * what a column shows depends on the kind of key. The static comparison factories and Matches read
 * the same sub-items back by column index. They therefore rely on the order in which the
 * constructor adds them.
 */
using System;
using Melvator.AuthLite.DataStore;
using System.Windows.Forms;
using Melvator.Util;
using Melvator.YubiAuth;
using Melvator.AuthLite.DataStore.Attributes;

namespace AuthLiteManagementUI
{
    public class AuthLiteKeyListViewItem : ListViewItem
    {
        #region Fields
        private AuthLiteKey key;
        /// <summary>
        /// Set only by the constructor; besides the key, it is the one input that changes the type
        /// column and icon for non-OATH keys.
        /// </summary>
        private bool isIntegrated;
        #endregion

        #region Public Properties
        public AuthLiteKey Data
        {
            get { return key; }
        }

        public bool IsIntegrated
        {
            get { return isIntegrated; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves the key null, so Data returns null and the row has no sub-items beyond the item
        /// text.
        /// </summary>
        public AuthLiteKeyListViewItem() : base() { ; }
        public AuthLiteKeyListViewItem(AuthLiteKey key, bool isIntegrated)
            : base()
        {
            this.key = key;
            this.isIntegrated = isIntegrated;
            // The public id becomes the item's Name, which is the key used to look the row up in
            // the list's item collection.
            this.Name = key.PublicId;
            this.Text = key.Username == null ? "<not set>" : key.Username;
            this.SubItems.Add(key.Domain == null ? "<not set>" : key.Domain);
            // A key counts as OATH when its secret is neither null nor empty, and such a key is
            // never labelled by serial number.
            bool isOATHKey = key.OathSecret != null && key.OathSecret != "";
            bool hasPublicName = false;
            if (isOATHKey)
            {
                if (key.DescriptiveID != null)
                {
                    this.SubItems.Add(key.DescriptiveID);
                   hasPublicName = true;
                }
                else
                {
                    // With no descriptive id, the hex public id is decoded and turned into text.
                    // Because hasPublicName stays false, no trailing public-id column is added.
                    this.SubItems.Add(ByteUtil.PublicIDToASCII(Hex.Decode(key.PublicId)));
               }
            }
            else if (key.SerialNumber != null && key.SerialNumber > 0)
            {
                // Serial numbers are shown only when positive; a null or zero serial falls through
                // to the raw public id.
                this.SubItems.Add(key.SerialNumber.ToString());
                hasPublicName = true;
            }
            else
            {
                // assumes this is a publicId
                this.SubItems.Add(key.PublicId);
            }
            // The column order is username (item text), domain, identifier, type, counter,
            // last-modified, and then the public id only when the identifier column held something
            // else. For example, an integrated key with serial 1234 gives …, "1234", "Integrated",
            // …, publicId.
            this.SubItems.Add(isOATHKey ? "OATH" : (isIntegrated ? "Integrated" : "Split"));
            this.SubItems.Add(Convert.ToString(key.OtpCounter));
            // The "s" format gives a local timestamp laid out as yyyy-MM-ddTHH:mm:ss, so a plain
            // text comparison of this column orders rows by time.
            this.SubItems.Add(key.LastModified.ToLocalTime().ToString("s"));
            if (hasPublicName)
            {
                this.SubItems.Add(key.PublicId);
            }
            this.ImageIndex = isOATHKey ? 9 : (isIntegrated ? 1 : 0);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a case-insensitive text comparison for one column. Username compares the item
        /// text. Any other value indexes SubItems by the enum's integer value, where index 0 is the
        /// item text itself. An index past a row's sub-items throws when that row is compared.
        /// </summary>
        public static Comparison<ListViewItem> GetComparison(AuthLiteColumns columnNumber)
        {
            Comparison<ListViewItem> comparison = null;
            switch (columnNumber)
            {
				case AuthLiteColumns.Username:
                    comparison = delegate(ListViewItem left, ListViewItem right)
                    {
                        return string.Compare(left.Text, right.Text,true);
                    };
                    break;
                default:
                    comparison = delegate(ListViewItem left, ListViewItem right)
                    {
                        return string.Compare(left.SubItems[(int)columnNumber].Text, right.SubItems[(int)columnNumber].Text,true);
                    };
                    break;
            }
            return comparison;
        }
        /// <summary>
        /// Wraps the base comparison so that a collection typed to this subclass can be sorted with
        /// the same column rule.
        /// </summary>
        public static Comparison<AuthLiteKeyListViewItem> GetSubclassComparison(AuthLiteColumns columnNumber)
        {
            Comparison<ListViewItem> comparison = GetComparison(columnNumber);
            return delegate(AuthLiteKeyListViewItem left, AuthLiteKeyListViewItem right)
            {
                return comparison(left,right);
            };
        }

        /// <summary>
        /// Lower-cases both the pattern and the cell text, then tests for equality when exact is
        /// set and for containment otherwise. A null pattern throws. An empty non-exact pattern
        /// matches every row, because any string contains the empty string.
        /// </summary>
        public bool Matches(string pattern, AuthLiteColumns columnNumber, bool exact)
        {
            pattern = pattern.ToLower();
            bool matches;
            switch (columnNumber)
            {
                case AuthLiteColumns.Username:
                    if (exact)
                    {
                        matches = this.Text.ToLower().Equals(pattern);
                    }
                    else
                    {
                        matches = this.Text.ToLower().Contains(pattern);
                    }
                    break;
                // None and All both search the item text first and then each sub-item, stopping at
                // the first hit; sub-item 0 repeats the item text, so that text is checked twice.
                case AuthLiteColumns.None:
                case AuthLiteColumns.All:
                    if (exact)
                    {
                        matches = this.Text.ToLower().Equals(pattern);
                    }
                    else
                    {
                        matches = this.Text.ToLower().Contains(pattern);
                    }
                    if (!matches)
                    {
                        foreach (ListViewItem.ListViewSubItem subItem in this.SubItems)
                        {
                            if (exact)
                            {
                                matches = subItem.Text.ToLower().Equals(pattern);
                            }
                            else
                            {
                                matches = subItem.Text.ToLower().Contains(pattern);
                            }
                            if (matches)
                            {
                                break;
                            }
                        }

                    }
                    break;
                default:
                    if (exact)
                    {
                        // Other columns index SubItems by the enum value, as GetComparison does.
                        matches = this.SubItems[(int)columnNumber].Text.ToLower().Equals(pattern);
                    }
                    else
                    {
                        matches = this.SubItems[(int)columnNumber].Text.ToLower().Contains(pattern);
                    }
                    break;

            }
            return matches;
        }
        #endregion
    }
}
