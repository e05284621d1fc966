/*
 * Top-level installer that InstallUtil picks up through RunInstaller(true). It owns three child
 * installers, and before the base Install runs them it sets each one's Skip flag unless that
 * child's command-line switch is true, so nothing is installed without explicit switches. The
 * children run in the order they are added: schema, then partition, then replication.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;

namespace Melvator.AuthLite.DataStore.ActiveDirectory.Install {
	[RunInstaller(true)]
	public class ActiveDirectoryDataStoreInstaller : Installer {
		public const string PARM_RUN_PARTITION_INSTALLER = "RunPartitionInstaller";
		public const string PARM_RUN_SCHEMA_INSTALLER = "RunSchemaInstaller";
		public const string PARM_RUN_REPLICATION_INSTALLER = "RunReplicationInstaller";

		private PartitionInstaller partitionInstaller = null;
		private SchemaInstaller schemaInstaller = null;
		private PartitionReplicationInstaller replicationInstaller = null;

		public override string HelpText {
			get {
				string helpText =
@"AuthLite Installer Options:
By default, this installer does nothing at all.  You need to explicity set
one of the following options to make it do something.

See the individual installer help sections for information on their own
particular parameters.  To save typing, any parameters that are duplicated
may be specified only once at the beginning of the command line, instead of
specifying over and over.

/{0}=<true|false>
 Whether or not to install the AuthLite application partition.
 Defaults to false.

/{1}=<true|false>
 Whether or not to install the AuthLite schema.
 Defaults to false.

/{2}=<true|false>
 Whether or not to set up replication.
 Defaults to false.

";
				// base.HelpText is appended before formatting, so it becomes part of the format
				// string; {0} to {2} become the three switch names.
				return String.Format(helpText + base.HelpText, PARM_RUN_PARTITION_INSTALLER, PARM_RUN_SCHEMA_INSTALLER, PARM_RUN_REPLICATION_INSTALLER);
			}
		}

		public ActiveDirectoryDataStoreInstaller() : base() {
			this.partitionInstaller = new PartitionInstaller();
			this.schemaInstaller = new SchemaInstaller();
			this.replicationInstaller = new PartitionReplicationInstaller();

			// Installer.Install runs the Installers collection in order, so this order puts the
			// schema in before the partition and replication.
			this.Installers.Add(this.schemaInstaller);
			this.Installers.Add(this.partitionInstaller);
			this.Installers.Add(this.replicationInstaller);
		}

		public override void Install(IDictionary stateSaver) {
			// A missing switch makes IsParameterTrue false, so that child is skipped; Skip has to
			// be set here, before base.Install calls each child's Install.
			partitionInstaller.Skip = !Context.IsParameterTrue(PARM_RUN_PARTITION_INSTALLER);
			schemaInstaller.Skip = !Context.IsParameterTrue(PARM_RUN_SCHEMA_INSTALLER);
			replicationInstaller.Skip = !Context.IsParameterTrue(PARM_RUN_REPLICATION_INSTALLER);

			base.Install(stateSaver);
		}
	}
}
