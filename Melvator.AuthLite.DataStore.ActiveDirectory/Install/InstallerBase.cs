/*
 * Shared base for the child installers. It provides a Skip flag that the parent installer sets,
 * and helpers that build a DirectoryServer DirectoryContext from the install command-line
 * parameters. GetDirectoryContext targets the DomainController switch, while GetNamingContext and
 * GetSchemaContext target the forest's naming and schema role owners, found through this
 * computer's domain. All three pass the same optional credentials.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.DirectoryServices.ActiveDirectory;
using Melvator.AuthLite;
using Melvator.AuthLite.DataStore.ActiveDirectory.Configuration;

namespace Melvator.AuthLite.DataStore.ActiveDirectory.Install
{
	/// <summary>
	/// RunInstaller(false) keeps InstallUtil from running this type on its own.
	/// </summary>
	[RunInstaller(false)]
	public abstract class InstallerBase : Installer {
		public const string PARAM_DC_NAME = "DomainController";
		public const string PARAM_DC_USERNAME = "DomainControllerUsername";
		public const string PARAM_DC_PASSWORD = "DomainControllerPassword";
		public const string PARAM_DC_PARTITION = "DomainControllerPartition";

		private bool skip = false;
		/// <summary>
		/// The parent sets this before calling base Install, and subclasses check it after their
		/// own base.Install call.
		/// </summary>
		public bool Skip {
			get {
				return this.skip;
			}
			set {
				this.skip = value;
			}
		}

		protected DirectoryContext GetDirectoryContext() {
			string dcName = Context.Parameters[PARAM_DC_NAME];

			string username = Context.Parameters[PARAM_DC_USERNAME];
			string password = Context.Parameters[PARAM_DC_PASSWORD];

			return GetDirectoryContext(dcName, username, password);
		}

		protected DirectoryContext GetNamingContext() {
			// Ignores the DomainController switch and uses the IP address of the naming role owner
			// as the server name.
			string dcName = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain().Forest.NamingRoleOwner.IPAddress;

			string username = Context.Parameters[PARAM_DC_USERNAME];
			string password = Context.Parameters[PARAM_DC_PASSWORD];

			return GetDirectoryContext(dcName, username, password);
		}

		protected DirectoryContext GetSchemaContext() {
			// GetComputerDomain is called twice, once for this log line and once for the name, and
			// both calls need the computer to be joined to a domain.
			Context.LogMessage(string.Format("schema name: {0}", System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain().Forest.SchemaRoleOwner.Name));
			string dcName = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain().Forest.SchemaRoleOwner.Name;

			string username = Context.Parameters[PARAM_DC_USERNAME];
			string password = Context.Parameters[PARAM_DC_PASSWORD];

			return GetDirectoryContext(dcName, username, password);
		}

		/// <summary>
		/// A null or empty dcName falls back to ActiveDirectoryDataStoreConfiguration's
		/// DomainControllerName, which is the configured DC or else this host's DNS name.
		/// Credentials are used only when the username is non-empty, and the password is then
		/// passed as given, even if null.
		/// </summary>
		protected DirectoryContext GetDirectoryContext(string dcName, string dcUsername, string dcPassword) {
			if (dcName == null || dcName == "") {
				ActiveDirectoryDataStoreConfiguration config = new ActiveDirectoryDataStoreConfiguration();
				dcName = config.DomainControllerName;
			}

			if (dcUsername != null && dcUsername.Length > 0) {
				return new DirectoryContext(DirectoryContextType.DirectoryServer, dcName,
					dcUsername, dcPassword);
			} else {
				return new DirectoryContext(DirectoryContextType.DirectoryServer, dcName);
			}
		}
	}
}
