using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Principal;
using System.Text;
using Melvator.Configuration;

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
        /// local settings (DomainControllerName, DomainControllerUsername,
        /// DomainControllerPassword), in the domain above DomainControllerPartition.
        /// </summary>
        public static string GetTransitiveMembershipsForSidString(string sid)
        {
            string partition = RegistryUtilities.GetRegistrySetting("DomainControllerPartition");
            string path = string.Format("LDAP://{0}/{1}", RegistryUtilities.GetRegistrySetting("DomainControllerName"),
                partition.Substring(partition.IndexOf(',') + 1));
            List<string> sids = new List<string>();
            using (DirectoryEntry root = new DirectoryEntry(path,
                RegistryUtilities.GetRegistrySetting("DomainControllerUsername"),
                ProtectedConfiguration.Unprotect(RegistryUtilities.GetRegistrySetting("DomainControllerPassword"))))
            {
                byte[] sidBytes = new byte[new SecurityIdentifier(sid).BinaryLength];
                new SecurityIdentifier(sid).GetBinaryForm(sidBytes, 0);
                Queue<string> pending = new Queue<string>(FindNames(root, "(objectSid=" + LdapEscape(sidBytes) + ")", null));
                List<string> seen = new List<string>(pending);
                while (pending.Count > 0)
                {
                    string dn = pending.Dequeue();
                    foreach (string group in FindNames(root, "(member=" + LdapEscape(Encoding.UTF8.GetBytes(dn)) + ")", sids))
                    {
                        if (!seen.Contains(group))
                        {
                            seen.Add(group);
                            pending.Enqueue(group);
                        }
                    }
                }
            }

            return string.Join(",", sids);
        }

        /// <summary>
        /// The distinguished names of the entries the filter finds; their SIDs are added to
        /// <paramref name="sids"/> when it is given.
        /// </summary>
        private static List<string> FindNames(DirectoryEntry root, string filter, List<string> sids)
        {
            List<string> names = new List<string>();
            using (DirectorySearcher searcher = new DirectorySearcher(root, filter, new[] { "distinguishedName", "objectSid" }))
            using (SearchResultCollection results = searcher.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    names.Add(result.Properties.Contains("distinguishedName")
                        ? Convert.ToString(result.Properties["distinguishedName"][0])
                        : result.Path.Substring(result.Path.IndexOf('/', "LDAP://".Length) + 1));
                    if (sids != null && result.Properties.Contains("objectSid"))
                    {
                        object value = result.Properties["objectSid"][0];
                        byte[] bytes = value as byte[];
                        string groupSid = bytes != null ? new SecurityIdentifier(bytes, 0).ToString() : Convert.ToString(value);
                        if (!sids.Contains(groupSid))
                        {
                            sids.Add(groupSid);
                        }
                    }
                }
            }

            return names;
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
