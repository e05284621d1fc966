// Stand-in for the Windows domain role query (netapi32 DsRoleGetPrimaryDomainInformation)
// behind Melvator.Util.DomainConfigUtil. The role comes from the environment setting
// AUTHLITE_MACHINE_ROLE (a DSROLE_MACHINE_ROLE name or number; default: primary domain
// controller); the domain names come from the local settings DomainControllerPartition and
// RemoteDomainNetbiosName. Compiled into Melvator.AuthLite.Common.
using System;
using System.Text;

namespace Melvator.Util
{
    public static class DomainConfigUtil
    {
        public const string ROLE_VARIABLE = "AUTHLITE_MACHINE_ROLE";

        public enum DSROLE_MACHINE_ROLE
        {
            DsRole_RoleStandaloneWorkstation = 0,
            DsRole_RoleMemberWorkstation = 1,
            DsRole_RoleMember = DsRole_RoleMemberWorkstation,
            DsRole_RoleStandaloneServer = 2,
            DsRole_RoleMemberServer = 3,
            DsRole_RoleBackupDomainController = 4,
            BACKUP_DOMAIN_CTRL = DsRole_RoleBackupDomainController,
            DsRole_RolePrimaryDomainController = 5,
            DOMAIN_CTRL = DsRole_RolePrimaryDomainController
        }

        /// <summary>
        /// The machine's role in its domain and the domain's names.
        /// </summary>
        public struct DomainInfo
        {
            public DSROLE_MACHINE_ROLE MachineRole;

            /// <summary>DSROLE_PRIMARY_* flags; 8 marks a read-only domain controller.</summary>
            public uint Flags;

            public string DomainNameFlat;

            public string DomainNameDns;

            public string DomainForestName;
        }

        public static DomainInfo GetDomainInfo()
        {
            DomainInfo info = new DomainInfo();
            string role = Environment.GetEnvironmentVariable(ROLE_VARIABLE);
            info.MachineRole = string.IsNullOrEmpty(role)
                ? DSROLE_MACHINE_ROLE.DsRole_RolePrimaryDomainController
                : (DSROLE_MACHINE_ROLE)Enum.Parse(typeof(DSROLE_MACHINE_ROLE), role, true);
            info.DomainNameFlat = RegistryUtilities.GetRegistrySetting("RemoteDomainNetbiosName");
            info.DomainNameDns = DnsNameOf(RegistryUtilities.GetRegistrySetting("DomainControllerPartition"));
            info.DomainForestName = info.DomainNameDns;
            return info;
        }

        /// <summary>
        /// "DC=AuthLite,DC=example,DC=com" gives "example.com": the DC parts after the first.
        /// </summary>
        private static string DnsNameOf(string partition)
        {
            if (string.IsNullOrEmpty(partition))
            {
                return null;
            }

            StringBuilder dns = new StringBuilder();
            string[] parts = partition.Split(',');
            for (int i = 1; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                if (part.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                {
                    dns.Append(dns.Length > 0 ? "." : "").Append(part.Substring(3));
                }
            }

            return dns.ToString();
        }
    }
}
