using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;

using log4net;
using Novell.Directory.Ldap;

using Melvator.Util;
using Melvator.AuthLite.AccessControl;
using Melvator.AuthLite.DataStore.ActiveDirectory.Configuration;
using Melvator.AuthLite.Settings;

namespace Melvator.AuthLite.Service.AccessControl
{
    /// <summary>
    /// Checks a user against the SDDL kept in a setting. The user's SID and the SIDs of the groups
    /// it belongs to are read from the directory; the DACL entries for them decide whether the
    /// read access (FR) that the settings program grants in its entries is given.
    /// </summary>
    public class SddlSecurity : ISecurity
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SddlSecurity));

        /// <summary>
        /// FILE_GENERIC_READ, "FR" in SDDL.
        /// </summary>
        private const int READ_ACCESS = 0x120089;

        /// <summary>
        /// Domain-relative SDDL aliases and their RIDs; they are written out as SIDs before
        /// parsing, since Mono's SDDL parser knows none of them.
        /// </summary>
        private static readonly Dictionary<string, int> domainAliases = new Dictionary<string, int>
        {
            { "RO", 498 }, { "DA", 512 }, { "DU", 513 }, { "DG", 514 }, { "DC", 515 }, { "DD", 516 },
            { "CA", 517 }, { "SA", 518 }, { "EA", 519 }, { "PA", 520 }, { "CN", 522 }
        };

        private ISettings settings;
        private ActiveDirectoryDataStoreConfiguration directory;

        /// <param name="settings">Where the SDDL of each setting is read.</param>
        /// <param name="directory">The domain controller that knows the users and groups.</param>
        public SddlSecurity(ISettings settings, ActiveDirectoryDataStoreConfiguration directory)
        {
            this.settings = settings;
            this.directory = directory;
        }

        public AccessCheckStatus CheckAccessGranted(string setting, string username, string domain, string defaultSddl)
        {
            string sddl = defaultSddl == null ? settings.GetString(setting) : settings.GetString(setting, defaultSddl);

            List<SecurityIdentifier> sids = ReadSids(username, domain);
            if (sids == null)
            {
                return AccessCheckStatus.UnknownUser;
            }
            SecurityIdentifier user = sids[0];
            sids.Add(new SecurityIdentifier("S-1-1-0"));
            sids.Add(new SecurityIdentifier("S-1-5-11"));

            // A DACL without entries grants nothing (and Mono's parser fails on it).
            if (sddl.IndexOf('(') < 0)
            {
                return AccessCheckStatus.AccessDenied;
            }
            sddl = Regex.Replace(sddl, @";([A-Z]{2})\)", m => domainAliases.ContainsKey(m.Groups[1].Value)
                ? string.Format(";{0}-{1})", user.AccountDomainSid, domainAliases[m.Groups[1].Value])
                : m.Value);

            // Entries are read in order: a matching deny ends the check, matching allows add up.
            int granted = 0;
            foreach (GenericAce ace in new RawSecurityDescriptor(sddl).DiscretionaryAcl)
            {
                KnownAce known = ace as KnownAce;
                if (known == null || (ace.AceFlags & AceFlags.InheritOnly) != 0 || !sids.Contains(known.SecurityIdentifier))
                {
                    continue;
                }
                if (ace.AceType == AceType.AccessDenied && (known.AccessMask & READ_ACCESS) != 0)
                {
                    break;
                }
                if (ace.AceType == AceType.AccessAllowed)
                {
                    granted |= known.AccessMask & READ_ACCESS;
                }
                if (granted == READ_ACCESS)
                {
                    return AccessCheckStatus.AccessGranted;
                }
            }

            log.DebugFormat("{0}\\{1} has no read access by {2}", domain, username, setting);
            return AccessCheckStatus.AccessDenied;
        }

        /// <summary>
        /// The SID of the account, then the SIDs of the groups it belongs to directly or through
        /// other groups; null when the directory of this domain does not hold the account. Read
        /// with Novell's LDAP client, since Mono's DirectorySearcher turns binary SIDs into text.
        /// </summary>
        private List<SecurityIdentifier> ReadSids(string username, string domain)
        {
            DomainConfigUtil.DomainInfo info = DomainConfigUtil.GetDomainInfo();
            if (domain != null && !domain.Equals(info.DomainNameFlat, StringComparison.OrdinalIgnoreCase)
                && !domain.Equals(info.DomainNameDns, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string partition = directory.PartitionName;
            string domainDn = partition.Substring(partition.IndexOf(',') + 1);
            string[] server = directory.DomainControllerName.Split(':');
            LdapConnection connection = new LdapConnection();
            try
            {
                connection.Connect(server[0], server.Length > 1 ? int.Parse(server[1]) : LdapConnection.DEFAULT_PORT);
                connection.Bind(LdapConnection.Ldap_V3, directory.DomainControllerUsername, directory.DomainControllerPassword);

                List<SecurityIdentifier> sids = new List<SecurityIdentifier>();
                Queue<string> pending = new Queue<string>();
                Search(connection, domainDn, "(sAMAccountName=" + Escape(username) + ")", sids, pending);
                if (sids.Count == 0)
                {
                    return null;
                }
                while (pending.Count > 0)
                {
                    Search(connection, domainDn, "(member=" + Escape(pending.Dequeue()) + ")", sids, pending);
                }
                return sids;
            }
            finally
            {
                LdapConnectionUtil.Close(connection);
            }
        }

        /// <summary>
        /// Adds the SID of each entry found that is not yet known, and queues its name.
        /// </summary>
        private static void Search(LdapConnection connection, string baseDn, string filter, List<SecurityIdentifier> sids, Queue<string> pending)
        {
            LdapSearchResults results = connection.Search(baseDn, LdapConnection.SCOPE_SUB, filter, new[] { "objectSid" }, false);
            while (results.hasMore())
            {
                LdapEntry entry = results.next();
                LdapAttribute sid = entry.getAttribute("objectSid");
                if (sid == null)
                {
                    continue;
                }
                SecurityIdentifier found = new SecurityIdentifier((byte[])(Array)sid.ByteValue, 0);
                if (!sids.Contains(found))
                {
                    sids.Add(found);
                    pending.Enqueue(entry.DN);
                }
            }
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29");
        }
    }
}
