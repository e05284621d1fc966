/*
 * Resolves an account in either direction, SID to name or name to SID. It asks the domain's LDAP
 * directory first, using the domain controller and credentials read from the registry Settings. If
 * the directory is not configured or has no match, it falls back to Windows' own SID and name
 * translation. All instances share one cached LDAP connection, guarded by a static lock. LDAP
 * errors clear that cache and come out as a COMException with the other code that callers such as
 * LoadGroupControl also accept as "not found".
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Melvator.Configuration;
using Melvator.Util;
using Microsoft.Win32;
using Novell.Directory.Ldap;

namespace AuthLiteConfiguration
{
    /// <summary>
    /// A user, group or computer of the domain, resolved between its SID and its "DOMAIN\name"
    /// through the domain controller named in the local Settings (DomainControllerName,
    /// DomainControllerUsername, DomainControllerPassword, DomainControllerPartition); well-known
    /// and builtin SIDs are resolved locally. An account that cannot be found throws a
    /// COMException with ERROR_NONE_MAPPED (0x80070534), as the callers expect.
    /// </summary>
    public class IdentityResolver
    {
        private const int ERROR_NONE_MAPPED = unchecked((int)0x80070534);

        public SecurityIdentifier Sid { get; private set; }
        public string Name { get; private set; }
        public AccountType AccountType { get; private set; }

        public IdentityResolver(SecurityIdentifier sid)
        {
            Sid = sid;
            // Only account SIDs are searched in the directory, while well-known SIDs go straight
            // to local translation. A false result from Lookup, meaning the settings are
            // incomplete or nothing matched, also falls through to ResolveLocally.
            if (sid.IsAccountSid() && Lookup("(objectSid=" + EscapeBytes(sid) + ")"))
                return;
            ResolveLocally(sid);
        }

        public IdentityResolver(NTAccount account)
        {
            string name = account.Value;
            // Only the part after the backslash goes into the filter: for EXAMPLE\alice the search
            // is (sAMAccountName=alice) below the configured domain DN. A name without a backslash
            // skips the directory.
            int slash = name.IndexOf('\\');
            if (slash >= 0 && Lookup("(sAMAccountName=" + EscapeValue(name.Substring(slash + 1)) + ")"))
                return;
            SecurityIdentifier sid;
            try
            {
                // Translate throws IdentityNotMappedException for an unknown name; it is rethrown
                // as the same COMException code that ResolveLocally uses, so callers catch one
                // exception type.
                sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
            }
            catch (IdentityNotMappedException)
            {
                throw new COMException("No mapping between account names and security IDs was done: " + name, ERROR_NONE_MAPPED);
            }
            Sid = sid;
            ResolveLocally(sid);
        }

        private void ResolveLocally(SecurityIdentifier sid)
        {
            try
            {
                Name = ((NTAccount)sid.Translate(typeof(NTAccount))).Value;
            }
            catch (IdentityNotMappedException)
            {
                throw new COMException("No mapping between account names and security IDs was done: " + sid.Value, ERROR_NONE_MAPPED);
            }
            // SIDs under S-1-5-32- belong to the builtin domain and are treated as Alias; every
            // other locally resolved SID is labelled WellknownGroup.
            AccountType = sid.Value.StartsWith("S-1-5-32-") ? AccountType.Alias : AccountType.WellknownGroup;
        }

        /// <summary>
        /// Searches the domain for one account and takes its SID, name and kind from it.
        /// </summary>
        private bool Lookup(string filter)
        {
            string dc, user, password, domainDN;
            // Returns false, not an error, when the settings are missing, so that the constructors
            // fall back to local translation.
            if (!ReadSettings(out dc, out user, out password, out domainDN))
                return false;
            try
            {
                // The connection is static and shared by all instances, so the lock keeps two
                // look-ups from using it at the same time.
                lock (connectionLock)
                {
                    // Searches the whole subtree below the domain DN and reads values, not just
                    // attribute types. Only the first entry returned is used.
                    var results = Connection(dc, user, password).Search(domainDN, LdapConnection.SCOPE_SUB, filter,
                        new[] { "objectSid", "sAMAccountName", "objectClass", "groupType" }, false);
                    if (!results.hasMore())
                        return false;
                    LdapEntry entry = results.next();
                    // The LDAP library returns the SID bytes as sbyte[]; casting through Array
                    // reinterprets them as byte[] without copying.
                    Sid = new SecurityIdentifier((byte[])(Array)entry.getAttribute("objectSid").ByteValue, 0);
                    Name = NetbiosName(domainDN) + "\\" + entry.getAttribute("sAMAccountName").StringValue;
                    // A computer account is a user account too: AD's computer class derives from user.
                    AccountType = AccountType.User;
                    // If any objectClass value is "group", the domain-local bit (4) of groupType
                    // is tested. For example, -2147483644 has it set and gives Alias, while
                    // -2147483646 does not and gives Group.
                    foreach (var c in entry.getAttribute("objectClass").StringValueArray)
                    {
                        if (c.Equals("group", StringComparison.OrdinalIgnoreCase))
                            AccountType = (int.Parse(entry.getAttribute("groupType").StringValue) & (int)ActiveDs.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0 ? AccountType.Alias : AccountType.Group;
                    }
                    return true;
                }
            }
            catch (LdapException x)
            {
                // Dropping the cached connection forces the next look-up to reconnect instead of
                // reusing a broken one.
                connection = null;
                throw new COMException(x.Message, unchecked((int)0x80072030));
            }
        }

        private static readonly object connectionLock = new object();
        private static LdapConnection connection;
        private static string connectionFor;

        /// <summary>
        /// One connection, kept for the next look-ups.
        /// </summary>
        private static LdapConnection Connection(string dc, string user, string password)
        {
            // The password is part of the key, so changed credentials open a new connection rather
            // than reuse the old bind.
            string key = dc + "|" + user + "|" + password;
            if (connection != null && connection.Connected && connectionFor == key)
                return connection;
            int port = LdapConnection.DEFAULT_PORT;
            string host = dc;
            // A port may follow the last colon: "dc1.example.com:636" gives host dc1.example.com
            // and port 636. Without a colon, the default LDAP port is used.
            int colon = dc.LastIndexOf(':');
            if (colon > 0)
            {
                port = int.Parse(dc.Substring(colon + 1));
                host = dc.Substring(0, colon);
            }
            var conn = new LdapConnection();
            conn.Connect(host, port);
            // An empty user name leaves the connection unbound, that is, anonymous.
            if (!string.IsNullOrEmpty(user))
                conn.Bind(user, password);
            // The previous connection is closed only after the new one has connected, so a failed
            // Connect leaves the old one cached.
            LdapConnectionUtil.Close(connection);
            connection = conn;
            connectionFor = key;
            return conn;
        }

        private static bool ReadSettings(out string dc, out string user, out string password, out string domainDN)
        {
            dc = user = password = domainDN = null;
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryUtilities.SETTINGS_PATH))
            {
                if (key == null)
                    return false;
                var config = new ProtectedConfiguration(new RegistryConfiguration(key));
                dc = config["DomainControllerName"];
                user = config["DomainControllerUsername"];
                password = config["DomainControllerPassword"];
                string partition = config["DomainControllerPartition"];
                if (string.IsNullOrEmpty(dc) || string.IsNullOrEmpty(partition) || partition.IndexOf(',') < 0)
                    return false;
                // The application partition sits right below the domain: DC=AuthLite,<domain>.
                domainDN = partition.Substring(partition.IndexOf(',') + 1);
                return true;
            }
        }

        private static string NetbiosName(string domainDN)
        {
            string nb = RegistryUtilities.GetRegistrySetting("RemoteDomainNetbiosName", "");
            if (!string.IsNullOrEmpty(nb))
                return nb;
            // Without a configured NetBIOS name, the first DN component loses its three-character
            // "DC=" prefix and is upper-cased: DC=example,DC=com gives EXAMPLE.
            return domainDN.Split(',')[0].Substring(3).ToUpperInvariant();
        }

        private static string EscapeBytes(SecurityIdentifier sid)
        {
            // Each byte of the binary SID becomes \xx so it can be matched in a filter. A domain
            // SID with five sub-authorities starts \01\05\00\00\00\00\00\05.
            var bytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(bytes, 0);
            var sb = new StringBuilder();
            foreach (var b in bytes)
                sb.AppendFormat("\\{0:x2}", b);
            return sb.ToString();
        }

        private static string EscapeValue(string value)
        {
            var sb = new StringBuilder();
            foreach (var ch in value)
            {
                // Escapes the five characters that are special in LDAP filters, so "a*b" becomes
                // "a\2ab" and cannot act as a wildcard.
                if (ch == '*' || ch == '(' || ch == ')' || ch == '\\' || ch == '\0')
                    sb.AppendFormat("\\{0:x2}", (int)ch);
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Equal to another resolver, or to a SID, of the same account.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Comparing against either a resolver or a bare SecurityIdentifier lets collections of
            // resolvers be checked with a SID. GetHashCode also uses only the SID, which keeps
            // dictionary look-ups consistent.
            var other = obj as IdentityResolver;
            if (other != null)
                return Sid.Equals(other.Sid);
            var sid = obj as SecurityIdentifier;
            return sid != null && Sid.Equals(sid);
        }

        public override int GetHashCode()
        {
            return Sid.GetHashCode();
        }

        public override string ToString()
        {
            // List and combo controls show this text, so items display as DOMAIN\name.
            return Name;
        }
    }
}
