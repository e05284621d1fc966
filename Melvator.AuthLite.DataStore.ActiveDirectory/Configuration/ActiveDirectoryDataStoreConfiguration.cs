using System;
using System.Text;
using System.DirectoryServices;
using Melvator.Util;
using Melvator.Configuration;
using Melvator.AuthLite;
using log4net;
using System.Net;
using System.DirectoryServices.ActiveDirectory;
using Microsoft.Win32;

namespace Melvator.AuthLite.DataStore.ActiveDirectory.Configuration {
	/// <summary>
	/// All of the information necessary to connect with the Active Directory
	/// data store for AuthLite.
	/// </summary>
	public class ActiveDirectoryDataStoreConfiguration {
		private static readonly ILog log = LogManager.GetLogger(typeof(ActiveDirectoryDataStoreConfiguration));

		internal const uint DSROLE_PRIMARY_DS_READONLY = 8u;

        private string dcName;
		private string writeableDCName;
		private bool writeableDCNameSet;
		private string username;
		private string password;
		private string partition;

        public ActiveDirectoryDataStoreConfiguration(IConfiguration config) {
			dcName = config["DomainControllerName"];
			username = config["DomainControllerUsername"];
			password = config["DomainControllerPassword"];
			partition = config["DomainControllerPartition"];

            SetDefaults();
        }

        /// <summary>
        /// This machine's domain: the DC, account and partition the local Settings name, where set
        /// (off Windows the domain can't be located); otherwise the defaults.
        /// </summary>
        public ActiveDirectoryDataStoreConfiguration()
            : this(new ProtectedConfiguration(new RegistryConfiguration(Registry.LocalMachine.CreateSubKey(
                RegistryUtilities.SETTINGS_PATH, RegistryKeyPermissionCheck.ReadSubTree)))) {
        }
        
		public string DomainControllerName {
			get {
				return dcName;
			}

			set {
				this.dcName = value;
				SetDefaults();
			}
		}

        /// <summary>
        /// The name of the a-priori writeable DC known to us.  This is necessary to
        /// get around a security bug in Win2008R2 -where Samaccount names (often
        /// called GC\ or FQDN\) do not work against a Read-Only DC.
        /// </summary>
        /// <remarks>
        /// Once the Win2003 forests are more uncommon, we could potentially remove
        /// this code.
        /// </remarks>
        public string WriteableDomainControllerName {
			get {
				LazySetWriteableDC();
				return writeableDCName;
			}

			set {
				this.writeableDCName = value;
				this.writeableDCNameSet = !string.IsNullOrEmpty(value);
			}
		}

		public string DomainControllerUsername {
			get {
				return username;
			}

			set {
				this.username = value;
				SetDefaults();
			}
		}

		public string DomainControllerPassword {
			get {
				return password;
			}

			set {
				this.password = value;
				SetDefaults();
			}
		}

		public string PartitionName {
			get {
				LazySetDefaultPartitionName();
				if (partition == null) {
					throw new DataStoreException("Unable to determine AuthLite Active Directory partition name.  Are we connected to a domain?");
				}
				return partition;
			}

			set {
				this.partition = value;
				SetDefaults();
			}
		}

        public override string ToString() {
            StringBuilder sb = new StringBuilder();

            sb.Append(GetType().Name).Append("[")
                .Append("DomainControllerName=").Append(this.dcName)
                .Append("; PartitionName=").Append(this.partition)
                .Append("; Username=").Append(this.username)
                .Append("; Password=");

            sb.Append("*secret*");

            sb.Append("]");
            return sb.ToString();
        }

		private void LazySetDefaultPartitionName() {
			if (this.partition == null || this.partition.Length <= 0) {
				lock (this) {
					if (this.partition == null || this.partition.Length <= 0) {
						log.DebugFormat("No application partition set.  Setting default...");

						string baseDN = GetDomainDN();
						if (baseDN != null) {
							this.partition = "DC=AuthLite," + baseDN;
						} else {
							log.WarnFormat("No default domain found.  No default has been set.");
							// leave null;
							this.partition = null;
						}
					}
				}
			}
		}

        private void LazySetWriteableDC() {
            if (writeableDCName == null || writeableDCName.Length <= 0) {
                log.DebugFormat("Checking local DC writeability...");

                DomainConfigUtil.DomainInfo domainInfo = DomainConfigUtil.GetDomainInfo();

                // if domain is set as a RODC,
                if((domainInfo.Flags & DSROLE_PRIMARY_DS_READONLY) == DSROLE_PRIMARY_DS_READONLY) {

                    log.DebugFormat("Machine role reports DSROLE_PRIMARY_DS_READONLY {0}", domainInfo.Flags);
                    using (System.DirectoryServices.ActiveDirectory.Domain domain = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain())
                    using (DomainController writeableDC = domain.FindDomainController(LocatorOptions.WriteableRequired)) {
                        this.writeableDCName = writeableDC.Name;
                    }
                    log.DebugFormat("Writeable DC name defaulted to: {0}", this.writeableDCName);

                } else {
                    log.DebugFormat("Machine role flags {0}", domainInfo.Flags);

                    // By default, we assume DC is writeable.
                    this.writeableDCName = this.dcName;
                }
            }
        }

		private void SetDefaults() {
			log.DebugFormat("Setting configuration defaults.");

			if (dcName == null || dcName.Length <= 0) {
				log.DebugFormat("No DC name set.  Setting default...");

				// We default to looking up our own name.  Initially, we tried just using
				// "LDAP://rootDSE" but then we could never actually get the value.
				dcName = Dns.GetHostName();
				log.DebugFormat("DC name defaulted to: {0}", this.dcName);
			} else if (!writeableDCNameSet) {
				log.DebugFormat("DC is specified in the configuration; setting writeable DC to same");
				writeableDCName = dcName;
			}

			LazySetDefaultPartitionName();
        }

		protected internal virtual string GetDomainDN() {
			string baseDN = null;
			System.DirectoryServices.ActiveDirectory.Domain d = null;
			try {
				log.Debug("Looking up this machine's domain...");
				d = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain();
			} catch(Exception ex) {
				log.Warn("Unable to determine this machine's domain.", ex);
				// leave d null;
				d = null;
			}
            if (d != null) {
                log.Debug("Computer domain found.  Getting domain entry for domain.");
                // Avoid FxCop RenewOrDispose
                using (d)
                using (DirectoryEntry de = d.GetDirectoryEntry()) {

                    log.Debug("Extract distinguishedName from computer domain entry.");
                    baseDN = de.Properties["distinguishedName"].Value.ToString();
                }
                log.DebugFormat("Application partition defaulted to: {0}", this.partition);
            }

			return baseDN;
		}
	}
}
