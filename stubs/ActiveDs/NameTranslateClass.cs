// Stand-in for the ADSI NameTranslate COM object of ActiveDs (activeds.tlb). It translates an
// NT4 name (DOMAIN\user) to a distinguished name and back by LDAP searches of the domain controller
// named in the local settings (DomainControllerName, DomainControllerUsername,
// DomainControllerPassword, DomainControllerPartition); the domain is the partition's parent.
using System;
using System.DirectoryServices;
using Melvator.Configuration;
using Melvator.Util;

namespace ActiveDs
{
    public class NameTranslateClass : NameTranslate
    {
        private string nt4Name;
        private string distinguishedName;

        /// <summary>
        /// Starts a translation; the init type and server are not used, the configured
        /// domain controller always answers.
        /// </summary>
        public void Init(int lnSetType, string bstrADsPath)
        {
            nt4Name = null;
            distinguishedName = null;
        }

        /// <summary>
        /// Sets the name to translate; NT4 names and distinguished names are supported.
        /// </summary>
        public void Set(int lnSetType, string bstrADsPath)
        {
            if (lnSetType == (int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_1779)
            {
                distinguishedName = bstrADsPath;
                return;
            }
            if (lnSetType != (int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4)
            {
                throw new ArgumentException("Only NT4 names are supported", "lnSetType");
            }

            nt4Name = bstrADsPath;
            distinguishedName = null;
        }

        /// <summary>
        /// The set name in the given form: the distinguished name of an NT4 name, or the NT4
        /// name (the NetBIOS domain, RemoteDomainNetbiosName or the domain's first label, and
        /// the sAMAccountName) of a distinguished name.
        /// </summary>
        public string Get(int lnFormatType)
        {
            if (distinguishedName != null && lnFormatType == (int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4)
            {
                string partitionName = RegistryUtilities.GetRegistrySetting("DomainControllerPartition");
                string netbios = RegistryUtilities.GetRegistrySetting("RemoteDomainNetbiosName", "");
                if (netbios == "")
                {
                    string domainLabel = partitionName.Split(',')[1];
                    netbios = domainLabel.Substring(domainLabel.IndexOf('=') + 1).ToUpperInvariant();
                }
                using (DirectoryEntry entry = new DirectoryEntry(
                    string.Format("LDAP://{0}/{1}", RegistryUtilities.GetRegistrySetting("DomainControllerName"), distinguishedName),
                    RegistryUtilities.GetRegistrySetting("DomainControllerUsername"),
                    ProtectedConfiguration.Unprotect(RegistryUtilities.GetRegistrySetting("DomainControllerPassword"))))
                {
                    string name = Convert.ToString(entry.Properties["sAMAccountName"].Value);
                    LdapConnectionUtil.Close(entry);
                    return netbios + "\\" + name;
                }
            }

            // "DOMAIN\" (no account) in canonical form: the domain's DNS name.
            if (lnFormatType == (int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_CANONICAL_EX && nt4Name.EndsWith("\\"))
            {
                return DomainConfigUtil.GetDomainInfo().DomainNameDns;
            }

            if (lnFormatType != (int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_1779)
            {
                throw new ArgumentException("Only distinguished names are supported", "lnFormatType");
            }

            string account = nt4Name.Substring(nt4Name.IndexOf('\\') + 1);
            string partition = RegistryUtilities.GetRegistrySetting("DomainControllerPartition");
            string domainDn = partition.Substring(partition.IndexOf(',') + 1);
            string path = string.Format("LDAP://{0}/{1}", RegistryUtilities.GetRegistrySetting("DomainControllerName"), domainDn);
            using (DirectoryEntry root = new DirectoryEntry(path,
                RegistryUtilities.GetRegistrySetting("DomainControllerUsername"),
                ProtectedConfiguration.Unprotect(RegistryUtilities.GetRegistrySetting("DomainControllerPassword"))))
            using (DirectorySearcher searcher = new DirectorySearcher(root,
                string.Format("(sAMAccountName={0})", Escape(account)), new[] { "distinguishedName" }))
            {
                SearchResult result = searcher.FindOne();
                LdapConnectionUtil.Close(searcher);
                if (result == null)
                {
                    throw new ArgumentException("Name not found: " + nt4Name);
                }

                return result.Properties.Contains("distinguishedName")
                    ? Convert.ToString(result.Properties["distinguishedName"][0])
                    : result.Path.Substring(result.Path.LastIndexOf('/') + 1);
            }
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29");
        }
    }
}
