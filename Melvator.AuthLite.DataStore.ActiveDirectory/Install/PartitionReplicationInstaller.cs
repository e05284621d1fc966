/*
 * Registers a domain controller as a replica of the AuthLite application partition. Install works
 * out the partition name, checks the local machine's domain role flags for the read-only bit, and
 * finds the NTDS Settings DN of the DC in the directory context. It then climbs to the
 * Configuration container and adds that DN to the read-only or writable replica list of the
 * matching cross-reference. Errors are logged with their stack trace and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using Melvator.AuthLite.DataStore.ActiveDirectory;
using Melvator.AuthLite.DataStore.ActiveDirectory.Configuration;

namespace Melvator.AuthLite.DataStore.ActiveDirectory.Install
{
    public class PartitionReplicationInstaller : InstallerBase
    {

        public override string HelpText
        {
            get
            {
                // The three placeholders are filled with the DC name, user and password parameter
                // names, in that order.
                string HelpTextFormat =
                   "AuthLite Partition Replication Options:\r\n" +
                   "/{0}=<target dcname>\r\n The name or IP address of the domain controller which will be the target of\r\n the replication.\r\n\r\n" +
                   "/{1}=<target dcusername>\r\n The username used to log into the domain controller.  The user must have the\r\n permissions necessary to administrate the domain controller.\r\n\r\n" +
                   "/{2}=<target dcpassword>\r\n The password of the user logging into the domain controller.\r\n\r\n";

                return string.Format(HelpTextFormat, PARAM_DC_NAME, PARAM_DC_USERNAME, PARAM_DC_PASSWORD);
            }
        }


        #region Installation Methods

        public override void Install(IDictionary stateSaver)
        {

            try
            {
                base.Install(stateSaver);
                if (!Skip)
                {

                        string pName = Context.Parameters[PARAM_DC_PARTITION];

                    if (string.IsNullOrEmpty(pName))
                    {
                        // if no partition name is given on the command line, use the default one
                        ActiveDirectoryDataStoreConfiguration conf = new ActiveDirectoryDataStoreConfiguration();
                        pName = conf.PartitionName;
                    }

                    // Is this local DC writeable or not?
                    bool isRODC = false;
                    Context.LogMessage("Checking local DC writeability...");
                    // The writability check uses the role of the machine running the installer,
                    // not the DC named in the directory context.
                    Melvator.Util.DomainConfigUtil.DomainInfo di = Melvator.Util.DomainConfigUtil.GetDomainInfo();

                    // DSROLE_PRIMARY_DS_READONLY
                    if ((di.Flags & ActiveDirectoryDataStoreConfiguration.DSROLE_PRIMARY_DS_READONLY) == ActiveDirectoryDataStoreConfiguration.DSROLE_PRIMARY_DS_READONLY)
                    {
                        // Reached only when every bit of the read-only flag is set in Flags,
                        // whatever other role bits are present.
                        Context.LogMessage("Machine role reports DSROLE_PRIMARY_DS_READONLY " + di.Flags.ToString());
                        isRODC = true;
                    }

                    DirectoryContext directoryContext = GetDirectoryContext();
                    DomainController dc = DomainController.GetDomainController(directoryContext);
                    // The DN of this NTDS Settings object is the value written into the
                    // partition's replica list.
                    string ntdsDN = dc.GetDirectoryEntry().Children.Find("CN=NTDS Settings").Properties["distinguishedName"].Value.ToString();
                    Context.LogMessage("NTDS: " + ntdsDN);

                    // Walks up the parents of the DC's server object until it reaches an entry
                    // whose name equals CN=Configuration exactly, case included.
                    DirectoryEntry configContainer = dc.GetDirectoryEntry();
                    while (configContainer.Name != "CN=Configuration")
                    {
                        configContainer = configContainer.Parent;
                    }
                    Context.LogMessage("Config: " + configContainer.Properties["distinguishedName"].Value.ToString());
                    // Each child of CN=Partitions is a cross-reference object, and its nCName
                    // holds the DN of the naming context it describes.
                    DirectoryEntry partitionsContainer = configContainer.Children.Find("CN=Partitions");
                    foreach (DirectoryEntry partition in partitionsContainer.Children)
                    {
                        // Matched ignoring case, as directory names are, so the partition DN must
                        // be given with the same spelling as nCName.
                        if (string.Equals(partition.Properties["nCName"].Value.ToString(), pName, StringComparison.OrdinalIgnoreCase))
                        {
                            // A read-only machine goes into msDS-NC-RO-Replica-Locations and a
                            // writable one into msDS-NC-Replica-Locations. Both are multi-valued
                            // DN lists, and Add appends the NTDS Settings DN to the list.
                            if (isRODC)
                            {
                                // Try to write to the read-only replicas value
                                partition.Properties["msDS-NC-RO-Replica-Locations"].Add(ntdsDN);
                            }
                            else
                            {
                                // Try to write to the writeable value
                                partition.Properties["msDS-NC-Replica-Locations"].Add(ntdsDN);
                            }
                            // Commits the change and stops at the first match. If no
                            // cross-reference matches, nothing is written and nothing is logged.
                            partition.CommitChanges();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions during installation are swallowed and reduced to an
                // InstallerException.  This means we need to log them before
                // that happens.
                Context.LogMessage(ex.Message);
                // Message and stack trace are logged before rethrowing, so they appear in the
                // install log.
                Context.LogMessage(ex.StackTrace.ToString());
                throw;
            }
        }
        #endregion
    }

}
