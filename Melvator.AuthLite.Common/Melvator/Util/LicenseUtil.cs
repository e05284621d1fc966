using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Text;
using Melvator.Configuration;
using Novell.Directory.Ldap;

namespace Melvator.Util
{
    /// <summary>
    /// Licence parsing, and the group look-up the settings program stores beside group pairs.
    /// </summary>
    public static class LicenseUtil
    {
        public enum LicenseMode
        {
            Blank,
            Invalid,
            Expired,
            SeatBased,
            Limited,
            Unlimited
        }

        /// <summary>
        /// A licence as far as it could be read.
        /// </summary>
        public class ParsedLicense
        {
            public LicenseMode Mode { get; set; }

            public int Seats { get; set; }
        }

        /// <summary>
        /// Reads a licence. No licence format that could be verified is known, so an empty
        /// licence is Blank and every other licence is Invalid.
        /// </summary>
        public static ParsedLicense ParseLicense(string license)
        {
            ParsedLicense parsed = new ParsedLicense();
            parsed.Mode = string.IsNullOrWhiteSpace(license) ? LicenseMode.Blank : LicenseMode.Invalid;
            return parsed;
        }

        /// <summary>
        /// The SIDs of every group the account or group with the given SID belongs to, directly
        /// or through other groups, joined by commas. It asks the domain controller named in the
        /// local settings (DomainControllerName as host or host:port, DomainControllerUsername,
        /// DomainControllerPassword), in the domain above DomainControllerPartition. The search
        /// goes through Mono's LDAP client, because System.DirectoryServices on Mono returns
        /// binary values such as objectSid as text and loses them.
        /// </summary>
        public static string GetTransitiveMembershipsForSidString(string sid)
        {
            string dc = RegistryUtilities.GetRegistrySetting("DomainControllerName");
            string partition = RegistryUtilities.GetRegistrySetting("DomainControllerPartition");
            string domainDn = partition.Substring(partition.IndexOf(',') + 1);
            int colon = dc.LastIndexOf(':');
            LdapConnection connection = new LdapConnection();
            try
            {
                connection.Connect(colon < 0 ? dc : dc.Substring(0, colon),
                    colon < 0 ? LdapConnection.DEFAULT_PORT : int.Parse(dc.Substring(colon + 1)));
                connection.Bind(RegistryUtilities.GetRegistrySetting("DomainControllerUsername"),
                    ProtectedConfiguration.Unprotect(RegistryUtilities.GetRegistrySetting("DomainControllerPassword")));

                SecurityIdentifier account = new SecurityIdentifier(sid);
                byte[] accountSid = new byte[account.BinaryLength];
                account.GetBinaryForm(accountSid, 0);
                List<string> sids = new List<string>();
                List<string> seen = new List<string>();
                Queue<string> pending = new Queue<string>();
                FindEntries(connection, domainDn, "(objectSid=" + LdapEscape(accountSid) + ")", seen, pending, null);
                while (pending.Count > 0)
                {
                    string member = pending.Dequeue();
                    FindEntries(connection, domainDn, "(member=" + LdapEscape(Encoding.UTF8.GetBytes(member)) + ")", seen, pending, sids);
                }

                return string.Join(",", sids);
            }
            finally
            {
                LdapConnectionUtil.Close(connection);
            }
        }

        /// <summary>
        /// Queues the entries the filter finds that were not seen before; their SIDs are added
        /// to <paramref name="sids"/> when it is given.
        /// </summary>
        private static void FindEntries(LdapConnection connection, string baseDn, string filter,
            List<string> seen, Queue<string> pending, List<string> sids)
        {
            LdapSearchResults results = connection.Search(baseDn, LdapConnection.SCOPE_SUB, filter, new[] { "objectSid" }, false);
            while (results.hasMore())
            {
                LdapEntry entry = results.next();
                if (seen.Contains(entry.DN))
                {
                    continue;
                }

                seen.Add(entry.DN);
                pending.Enqueue(entry.DN);
                LdapAttribute objectSid = entry.getAttribute("objectSid");
                if (sids != null && objectSid != null)
                {
                    sids.Add(new SecurityIdentifier((byte[])(Array)objectSid.ByteValue, 0).ToString());
                }
            }
        }

        /// <summary>
        /// Every byte as a \xx escape, which an LDAP filter value accepts for any attribute.
        /// </summary>
        private static string LdapEscape(byte[] value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in value)
            {
                sb.Append('\\').Append(b.ToString("x2"));
            }

            return sb.ToString();
        }
    }
}
