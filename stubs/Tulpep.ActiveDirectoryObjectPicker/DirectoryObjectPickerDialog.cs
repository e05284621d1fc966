// Stands in for Tulpep.ActiveDirectoryObjectPicker: the Windows object picker dialog. This one
// lists the users, groups and computers of the domain of the domain controller named in the
// local AuthLite Settings (DomainControllerName, DomainControllerUsername,
// DomainControllerPassword, DomainControllerPartition), read over LDAP, with a name filter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Melvator.Configuration;
using Melvator.Util;
using Microsoft.Win32;
using Novell.Directory.Ldap;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    public class DirectoryObjectPickerDialog
    {
        /// <summary>
        /// DefaultObjectTypes, AllowedLocations, DefaultLocations and ShowAdvancedView are stored
        /// but never read in this stub, unlike the library, which passes them to the Windows object
        /// picker; here only AllowedObjectTypes and MultiSelect change what the dialog lists and
        /// how many items can be chosen.
        /// </summary>
        public ObjectTypes AllowedObjectTypes { get; set; }
        public ObjectTypes DefaultObjectTypes { get; set; }
        public Locations AllowedLocations { get; set; }
        public Locations DefaultLocations { get; set; }
        public bool ShowAdvancedView { get; set; }
        public bool MultiSelect { get; set; }

        public DirectoryObject[] SelectedObjects { get; private set; } = new DirectoryObject[0];

        public DirectoryObject SelectedObject
        {
            get { return SelectedObjects.Length > 0 ? SelectedObjects[0] : null; }
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            List<DirectoryObject> all = Search();
            using (var form = new Form())
            {
                var filter = new TextBox { Dock = DockStyle.Top };
                var list = new ListBox
                {
                    Dock = DockStyle.Fill,
                    SelectionMode = MultiSelect ? SelectionMode.MultiExtended : SelectionMode.One
                };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                filter.TextChanged += (s, e) => Fill(list, all, filter.Text);
                list.DoubleClick += (s, e) => { if (list.SelectedItem != null) form.DialogResult = DialogResult.OK; };
                form.Controls.Add(list);
                form.Controls.Add(filter);
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Text = "Select " + AllowedObjectTypes;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Width = 360;
                form.Height = 420;
                Fill(list, all, "");
                var result = owner == null ? form.ShowDialog() : form.ShowDialog(owner);
                SelectedObjects = result == DialogResult.OK ? list.SelectedItems.Cast<DirectoryObject>().ToArray() : new DirectoryObject[0];
                return result;
            }
        }

        private static void Fill(ListBox list, List<DirectoryObject> all, string filter)
        {
            list.BeginUpdate();
            list.Items.Clear();
            list.Items.AddRange(all.Where(o => o.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToArray<object>());
            list.EndUpdate();
        }

        private List<DirectoryObject> Search()
        {
            var found = new List<DirectoryObject>();
            var filters = new List<string>();
            if ((AllowedObjectTypes & ObjectTypes.Users) != 0)
                filters.Add("(&(objectClass=user)(!(objectClass=computer)))");
            if ((AllowedObjectTypes & ObjectTypes.Groups) != 0)
                filters.Add("(objectClass=group)");
            if ((AllowedObjectTypes & ObjectTypes.Computers) != 0)
                filters.Add("(objectClass=computer)");
            if (filters.Count == 0)
                return found;

            string dc, user, password, partition;
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryUtilities.SETTINGS_PATH))
            {
                if (key == null)
                    return found;
                var config = new ProtectedConfiguration(new RegistryConfiguration(key));
                dc = config["DomainControllerName"];
                user = config["DomainControllerUsername"];
                password = config["DomainControllerPassword"];
                partition = config["DomainControllerPartition"];
            }
            if (string.IsNullOrEmpty(dc) || string.IsNullOrEmpty(partition) || partition.IndexOf(',') < 0)
                return found;
            // The application partition sits right below the domain: DC=AuthLite,<domain>.
            string domainDN = partition.Substring(partition.IndexOf(',') + 1);
            string host = dc;
            int port = LdapConnection.DEFAULT_PORT;
            int colon = dc.LastIndexOf(':');
            if (colon > 0)
            {
                host = dc.Substring(0, colon);
                port = int.Parse(dc.Substring(colon + 1));
            }
            var conn = new LdapConnection();
            try
            {
                conn.Connect(host, port);
                if (!string.IsNullOrEmpty(user))
                    conn.Bind(user, password);
                var results = conn.Search(domainDN, LdapConnection.SCOPE_SUB,
                    "(&(sAMAccountName=*)(|" + string.Concat(filters) + "))", new[] { "cn" }, false);
                while (results.hasMore())
                {
                    LdapEntry entry = results.next();
                    found.Add(new DirectoryObject(entry.getAttribute("cn").StringValue, "LDAP://" + dc + "/" + entry.DN));
                }
            }
            finally
            {
                if (conn.Connected)
                    conn.Disconnect();
            }
            return found.OrderBy(o => o.Name).ToList();
        }
    }
}
