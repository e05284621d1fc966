/*
 * Adds the AuthLite attribute and class definitions to the forest schema. It reads two LDIF files
 * embedded in the assembly and runs them through LdifBuilder against the schema container on the
 * schema role owner. Attributes are imported and the schema cache is refreshed before classes are
 * imported. The state saver records success only after both passes finish, and when Skip is set,
 * Install only stores the false flag and runs base.Install.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Configuration.Install;
using System.DirectoryServices.ActiveDirectory;

namespace Melvator.AuthLite.DataStore.ActiveDirectory.Install {
	[RunInstaller(false)]
	public class SchemaInstaller : InstallerBase {
		public const string PARAM_IGNORE_EXISTING_SCHEMA_OBJECTS = "IgnoreExistingSchemaObjects";
		private const string STATE_SCHEMA_SUCCESSFULLY_CREATED = "SchemaSuccessfullyCreated";

		public override string HelpText {
			get {
				string helpText = 
@"AuthLite Schema Installer Options:
/{0}=<dcname>
 The name or IP address of the domain controller on which to install the
 AuthLite schema.

/{1}=<dcusername>
 The username used to log into the domain controller.  The user must have the
 permissions necessary to administrate the domain controller.

/{2}=<dcpassword>
 The password of the user logging into the domain controller.

/{3}=<true|false>
 If true, existing schema entries will be silently ignored.
 If false, existing schema entries will cause the installation to fail.
 Defaults to false.

";
				return String.Format(helpText, PARAM_DC_NAME, PARAM_DC_USERNAME, PARAM_DC_PASSWORD, PARAM_IGNORE_EXISTING_SCHEMA_OBJECTS);
			}
		}

		public override void Install(IDictionary stateSaver) {
			try {
				// Stored as false first, so the saved state reads false for a skipped or failed
				// run unless the end of the import block is reached.
				stateSaver[STATE_SCHEMA_SUCCESSFULLY_CREATED] = false;

				base.Install(stateSaver);

				if (!this.Skip) {
					DirectoryContext schemaContext = GetSchemaContext();
					// GetManifestResourceStream returns null for a missing resource name, which
					// makes StreamReader throw ArgumentNullException; the handler below logs and
					// rethrows it.
					using (StreamReader attributesReader = new StreamReader(this.GetType().Assembly.GetManifestResourceStream(
						"Melvator.AuthLite.DataStore.ActiveDirectory.Ldif.AuthLiteSchemaTemplate-Attributes.ldif"))) {
						using (StreamReader classesReader = new StreamReader(this.GetType().Assembly.GetManifestResourceStream(
							"Melvator.AuthLite.DataStore.ActiveDirectory.Ldif.AuthLiteSchemaTemplate.ldif"))) {
							using (ActiveDirectorySchema schema = ActiveDirectorySchema.GetSchema(schemaContext)) {
								using (System.DirectoryServices.DirectoryEntry entry = schema.GetDirectoryEntry()) {
									LdifBuilder builder = new LdifBuilder();
									builder.Context = this.Context;
									// The schema container's DN replaces every {BaseDN} in the
									// LDIF lines.
									builder.BaseDn = entry.Properties["distinguishedName"].Value.ToString();
									// Convert.ToBoolean(null) is false, so without the switch an
									// existing object fails the install; any value other than true
									// or false throws FormatException.
									builder.IgnoreObjectAlreadyExists = Convert.ToBoolean(Context.Parameters[PARAM_IGNORE_EXISTING_SCHEMA_OBJECTS]);

									Context.LogMessage(string.Format("Building attributes schema under: {0}", builder.BaseDn));
									builder.ImportLdif(attributesReader, entry);
									// Refreshing between the passes updates the cached schema, so
									// the class pass runs against a schema that already contains
									// the new attributes.
									schema.RefreshSchema();

									Context.LogMessage(string.Format("Building class schema under: {0}", builder.BaseDn));
									builder.ImportLdif(classesReader, entry);
									schema.RefreshSchema();

									stateSaver[STATE_SCHEMA_SUCCESSFULLY_CREATED] = true;
								}
							}
						}
					}
				}
			} catch (Exception ex) {
				// Logs the message and stack trace to the install log, then throw; rethrows with
				// the original stack so the failure reaches the installer framework.
				Context.LogMessage(ex.Message);
				Context.LogMessage(ex.StackTrace.ToString());
				throw;
			}
		}
	}
}
