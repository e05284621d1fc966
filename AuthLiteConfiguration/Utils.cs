/*
 * Converts between WinForms list boxes and stored settings, and wraps the Active Directory object
 * picker. Lists of IdentityResolver items become an SDDL DACL and back, and lists of Subnet items
 * become a pipe-separated "address/bits" string and back. The ListBox helpers pass their Items
 * collections to ICollection or IList versions, wrapping changes in BeginUpdate/EndUpdate. In the
 * instance half, ChooseItem, AddToList and DialogAddToIList first store the picker settings in
 * fields, then DoAddObjects shows the dialog and records its result. AddToIList reads the
 * selection from that same dialog instance, so a dialog must have been shown before it is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Tulpep.ActiveDirectoryObjectPicker;
using ActiveDs;
using System.Windows.Forms;
using System.Text;

namespace AuthLiteConfiguration
{
    public class Utils
    {
        /// <summary>
        /// Build from list of items in the allow list
        /// </summary>
        public static string BuildSDDLFromLists(ListBox allow, ListBox deny = null)
        {
            // A missing deny box becomes a null collection, which BuildSDDLFromICollections treats
            // as having no deny entries.
            return BuildSDDLFromICollections(allow.Items, deny == null ? null : deny.Items);
        }

        /// <summary>
        /// Build SDDL from ICollections of items in the allow and deny lists
        /// </summary>
        public static string BuildSDDLFromICollections(ICollection allow, ICollection deny)
        {
            // The two false arguments make an ACL that is not for a container or directory object.
            // The 50 only sets the initial capacity, not a limit on entries.
            DiscretionaryAcl acl = new DiscretionaryAcl(false, false, 50);
            foreach (Object o in allow)
            {
                // Only items whose exact runtime type is IdentityResolver give an entry.
                // Subclasses and other objects are skipped, and a null item would throw.
                if (o.GetType() == typeof(IdentityResolver))
                {
                    IdentityResolver ir = o as IdentityResolver;
                    // Each allowed identity gets an allow entry with this fixed access mask and no
                    // inheritance.
                    acl.AddAccess(AccessControlType.Allow, ir.Sid, 1179785, InheritanceFlags.None, PropagationFlags.None);
                }
            }
            if (deny != null)
            {
                foreach (Object o in deny)
                {
                    if (o.GetType() == typeof(IdentityResolver))
                    {
                        IdentityResolver ir = o as IdentityResolver;
                        // Denied identities get the same mask as allowed ones, differing only in
                        // the access type.
                        acl.AddAccess(AccessControlType.Deny, ir.Sid, 1179785, InheritanceFlags.None, PropagationFlags.None);
                    }
                }
            }
            // The descriptor is made with the flags "D:AI" gives (Mono cannot parse that string)
            // and holds the DACL built above.
            CommonSecurityDescriptor descriptor = new CommonSecurityDescriptor(false, false,
                ControlFlags.DiscretionaryAclPresent | ControlFlags.DiscretionaryAclAutoInherited, null, null, null, acl)
            {
                DiscretionaryAcl = acl
            };
            // Only the DACL section is written, so the result holds no owner, group or SACL parts.
            return descriptor.GetSddlForm(AccessControlSections.Access);
        }

        /// <summary>
        /// Builds a strongly-typed list from a ListBox control
        /// </summary>
        public static List<T> BuildListFromListBox<T>(ListBox allow)
        {
            return BuildListFromICollection<T>(allow.Items);
        }

        /// <summary>
        /// Build a strongly-types list from an ICollection
        /// </summary>
        public static List<T> BuildListFromICollection<T>(ICollection allow)
        {
            List<T> ret = new List<T>();
            foreach (Object o in allow)
            {
                // The exact-type test drops items of other types, including subclasses of T,
                // instead of failing the cast.
                if (o.GetType() == typeof(T))
                {
                    ret.Add((T)o);
                }
            }
            return ret;
        }

        /// <summary>
        /// Add a set of items into a strongly-typed ListBox
        /// </summary>
        public static void AddToListBoxFromList<T>(ListBox allow, List<T> items)
        {
            // Items are appended to what the box already holds, with no clearing or duplicate
            // check. BeginUpdate holds back repainting until EndUpdate.
            allow.BeginUpdate();
            foreach (T t in items)
            {
                allow.Items.Add(t);
            }
            allow.EndUpdate();
        }

        /// <summary>
        /// Populate two list boxes from an SDDL string
        /// </summary>
        public static void PopulateListFromSDDL(string sddl, ListBox allow, ListBox deny = null)
        {
            allow.BeginUpdate();
            // Both boxes are cleared first, so the SDDL replaces their contents instead of adding
            // to them.
            allow.Items.Clear();
            // Items are shown by their Name property.
            allow.DisplayMember = "Name";
            if (deny != null)
            {
                deny.BeginUpdate();
                deny.Items.Clear();
                deny.DisplayMember = "Name";
            }
            PopulateIListsFromSDDL(sddl, allow.Items, deny == null ? null : deny.Items);
            allow.EndUpdate();
            if (deny != null)
            {
                deny.EndUpdate();
            }
        }

        /// <summary>
        /// Populate two IList things in the same fashion as a ListBox above
        /// </summary>
        public static void PopulateIListsFromSDDL(string sddl, IList allow, IList deny)
        {
            // A DACL without entries ("D:AI") has nothing to load; Mono cannot parse it.
            if (!sddl.Contains("("))
            {
                return;
            }
            // A malformed SDDL string throws from this constructor, which is outside the try
            // below, so the exception goes to the caller.
            CommonSecurityDescriptor sd = new CommonSecurityDescriptor(false, false, sddl);
            AceEnumerator ae = sd.DiscretionaryAcl.GetEnumerator();
            while (ae.MoveNext())
            {
                // The cast sits outside the try, so an entry that is not a CommonAce ends the
                // whole load with an InvalidCastException.
                CommonAce ace = (CommonAce)ae.Current;
                try
                {
                    // Resolving the SID can raise a COMException, which is handled per entry so
                    // that the remaining entries still load.
                    IdentityResolver p = new IdentityResolver(ace.SecurityIdentifier);
                    // Only groups, well-known groups, aliases, users and computers are loaded back;
                    // any other account type is dropped without a message.
                    if (p.AccountType == AccountType.Group || p.AccountType == AccountType.WellknownGroup ||
                        p.AccountType == AccountType.Alias || p.AccountType == AccountType.User || p.AccountType == AccountType.Computer)
                    {
                        if (ace.AceType == AceType.AccessAllowed)
                        {
                            allow.Add(p);
                        }
                        else if (ace.AceType == AceType.AccessDenied && deny != null)
                        {
                            deny.Add(p);
                        }
                    }
                }
                catch (COMException ce)
                {
                    // This one error code is reported as the SID's object no longer being in the
                    // domain. Any other COMException is skipped without a message.
                    if (ce.ErrorCode == -2147023564)
                    {
                        MessageBox.Show("The domain object with SID " + ace.SecurityIdentifier.ToString() + " can no longer be found in the domain. "
                            + "There will be a missing user/group/computer in one or more of your configuration pages!");
                    }
                }
                catch (Exception ex)
                {
                    // Other failures are shown in full, and the loop moves on to the next entry.
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Build from list of items in the subnet list
        /// </summary>
        public static string BuildSubnetSettingFromList(ListBox subnets)
        {
            return BuildSubnetSettingFromICollection(subnets.Items);
        }

        /// <summary>
        /// Builds a setting from an ICollection as above.
        /// </summary>
        private static string BuildSubnetSettingFromICollection(ICollection subnets)
        {
            StringBuilder buf = new StringBuilder();
            bool first = true;
            // The foreach casts every item to Subnet, so any other item type throws
            // InvalidCastException.
            foreach (Subnet s in subnets)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    buf.Append("|");
                }

                buf.Append(s.IPAddress).Append("/").Append(s.SubnetBits);
            }

            return buf.ToString();
        }

        /// <summary>
        /// Populate the subnets list from the string in LDAP-compatible format
        /// </summary>
        public static void PopulateListFromSubnetSetting(string setting, ListBox subnets)
        {
            subnets.BeginUpdate();
            subnets.Items.Clear();
            subnets.DisplayMember = "Name";
            PopulateIListFromSubnetSetting(setting, subnets.Items);
            subnets.EndUpdate();
        }

        /// <summary>
        /// Populate the subnets list from the string in LDAP-compatible format
        /// </summary>
        private static void PopulateIListFromSubnetSetting(string setting, IList subnets)
        {
            // An empty setting splits into one empty string, which has a single part and is
            // skipped, so the list stays empty. A null setting throws.
            foreach (string s in setting.Split('|'))
            {
                string[] parts = s.Split('/');
                if (parts.Length == 2)
                {
                    subnets.Add(new Subnet(parts[0], parts[1]));
                }
            }
        }

        public static void RemoveFromList(ListBox lb)
        {
            lb.BeginUpdate();
            RemoveFromIList(lb.Items, lb.SelectedItems);
            lb.EndUpdate();
        }

        private static void RemoveFromIList(IList items, IList toRemove)
        {
            // The selection is copied first, because removing from Items changes SelectedItems,
            // which would otherwise be enumerated while it changes.
            List<object> buffer = new List<object>();
            foreach (object o in toRemove)
            {
                buffer.Add(o);
            }

            foreach (object o in buffer)
            {
                items.Remove(o);
            }

            buffer.Clear();
        }

        /// <summary>
        /// One picker instance is reused by every call on this object, and its SelectedObjects
        /// stays readable after the dialog closes.
        /// </summary>
        private DirectoryObjectPickerDialog _dopd = new DirectoryObjectPickerDialog();

        /// <summary>
        /// The owner can only be set, and is used as the parent window when the picker is shown.
        /// Until it is set, it stays null.
        /// </summary>
        public IWin32Window Owner
        {
            set
            {
                _owner = value;
            }
        }

        private ObjectTypes _types;
        private Locations _locations;
        private Locations _defaultLocations;
        private bool _multi;
        private IWin32Window _owner;
        /// <summary>
        /// Set by DoAddObjects and read by its callers to decide whether to use the selection.
        /// </summary>
        private DialogResult _dopdResult;

        /// <summary>
        /// Choose a single target via the AD Object Picker
        /// </summary>
        public IdentityResolver ChooseItem(ObjectTypes types, Locations locations)
        {
            // The search locations also serve as the default locations.
            return ChooseItem(types, locations, locations);
        }

        /// <summary>
        /// Choose a single target via the AD Object Picker
        /// </summary>
        public IdentityResolver ChooseItem(ObjectTypes types, Locations locations, Locations defaultLocations)
        {
            _types = types;
            _locations = locations;
            _defaultLocations = defaultLocations;
            _multi = false;
            DoAddObjects();

            NameTranslateClass translator = new NameTranslateClass();
            bool translate = true;
            try
            {
                // Initializing against the global catalog can fail, for example off-domain. The
                // picker's display name is then used instead of a translated name.
                translator.Init((int)ADS_NAME_INITTYPE_ENUM.ADS_NAME_INITTYPE_GC, "");
            }
            catch (Exception)
            {
                translate = false;
            }

            // A cancelled dialog, or any count of selected objects other than one, returns null.
            if (_dopdResult == DialogResult.OK && _dopd.SelectedObjects.Length == 1)
            {
                DirectoryObject sel = _dopd.SelectedObject;
                if (translate)
                {
                    string[] segs = sel.Path.Split('/');
                    translator.Set((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_1779, segs[segs.Length - 1]);
                }

                string userName = sel.Name;
                if (translate)
                {
                    // The NT4 form (DOMAIN\name) is the name NTAccount is built from below.
                    userName = translator.Get((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4);
                }

                return new IdentityResolver(new NTAccount(userName));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Shorthand method to do the whole DOPD dance using MultiSelect on a ListBox object.
        /// </summary>
        public void AddToList(ListBox lb, ObjectTypes types, Locations locations)
        {
            _types = types;
            _locations = locations;
            _defaultLocations = locations;
            _multi = true;
            DoAddObjects();
            // The list box is left unchanged unless the dialog returns OK.
            if (_dopdResult == DialogResult.OK)
            {
                lb.BeginUpdate();
                AddToIList(lb.Items, types, locations);
                lb.EndUpdate();
            }
        }

        /// <summary>
        /// Shorthand method to do the whole DOPD dance using MultiSelect on an IList object.
        /// </summary>
        public void DialogAddToIList(IList items, ObjectTypes types, Locations locations)
        {
            _types = types;
            _locations = locations;
            _defaultLocations = locations;
            _multi = true;
            DoAddObjects();
            if (_dopdResult == DialogResult.OK)
            {
                AddToIList(items, types, locations);
            }
        }

        /// <summary>
        /// Add the picker's selected objects to an IList, skipping duplicates, and return the added items.
        /// </summary>
        public IList<IdentityResolver> AddToIList(IList items, ObjectTypes types, Locations locations)
        {
            // Collects only the items actually added, so objects that were already present are not
            // included in the returned list.
            List<IdentityResolver> ret = new List<IdentityResolver>();
            NameTranslateClass translator = new NameTranslateClass();
            bool translate = true;
            try
            {
                translator.Init((int)ADS_NAME_INITTYPE_ENUM.ADS_NAME_INITTYPE_GC, "");
            }
            catch (Exception)
            {
                translate = false;
            }
            foreach (DirectoryObject sel in _dopd.SelectedObjects)
            {
                if (translate)
                {
                    string[] segs = sel.Path.Split('/');
                    translator.Set((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_1779, segs[segs.Length - 1]);
                }

                string userName = sel.Name;
                if (translate)
                {
                    userName = translator.Get((int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4);
                }

                // The account name is resolved into an identity, whose account type decides
                // whether it is kept.
                IdentityResolver newItem = new IdentityResolver(new NTAccount(userName));
                // The same types as are loaded from SDDL.
                if (newItem.AccountType == AccountType.Group || newItem.AccountType == AccountType.WellknownGroup ||
                    newItem.AccountType == AccountType.Alias || newItem.AccountType == AccountType.User || newItem.AccountType == AccountType.Computer)
                {
                    bool found = false;
                    foreach (Object o in items)
                    {
                        // Duplicates are found by SID, not by name, so one account reached under
                        // different names is added once.
                        if (o.GetType() == typeof(IdentityResolver) && (o as IdentityResolver).Sid == newItem.Sid)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // New items are added both to the caller's list and to the returned list.
                        items.Add(newItem);
                        ret.Add(newItem);
                    }
                }
                else
                {
                    // An unsupported account type is reported for each skipped object, and the
                    // loop continues with the rest.
                    MessageBox.Show(string.Format("Skipping item '{0}' of unsupported type '{1}'", newItem.Name, newItem.AccountType.ToString()));
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies the settings stored by the calling method onto the shared dialog and shows it
        /// modally, so the fields must be set before this runs.
        /// </summary>
        private void DoAddObjects()
        {
            _dopd.AllowedObjectTypes = _types;
            _dopd.AllowedLocations = _locations;
            _dopd.DefaultLocations = _defaultLocations;
            // The default object types are the same as the allowed ones, so every allowed type
            // starts selected.
            _dopd.DefaultObjectTypes = _types;
            _dopd.ShowAdvancedView = true;
            _dopd.MultiSelect = _multi;
            _dopdResult = _dopd.ShowDialog(_owner);
        }
    }
}
