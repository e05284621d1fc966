// Stand-in for the ADSI NameTranslate COM object of ActiveDs (activeds.tlb). It translates an
// NT4 name (DOMAIN\user) to a distinguished name by an LDAP search of the domain controller
// named in the local settings (DomainControllerName, DomainControllerUsername,
// DomainControllerPassword, DomainControllerPartition); the domain is the partition's parent.
using System;
using System.DirectoryServices;
using Melvator.Configuration;
using Melvator.Util;

namespace ActiveDs
{
    public class NameTranslateClass
    {
        private string nt4Name;

        /// <summary>
        /// Starts a translation; the init type and server are not used, the configured
        /// domain controller always answers.
        /// </summary>
        public void Init(int lnSetType, string bstrADsPath)
        {
            nt4Name = null;
        }

        /// <summary>
        /// Sets the name to translate; only NT4 names are supported.
        /// </summary>
        public void Set(int lnSetType, string bstrADsPath)
        {
            if (lnSetType != (int)ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4)
            {
                throw new ArgumentException("Only NT4 names are supported", "lnSetType");
            }

            nt4Name = bstrADsPath;
        }

        /// <summary>
        /// The set name in the given form; only distinguished names are supported.
        /// </summary>
        public string Get(int lnFormatType)
        {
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
