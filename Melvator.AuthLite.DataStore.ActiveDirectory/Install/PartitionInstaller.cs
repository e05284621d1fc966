/*
 * Installs the AuthLite application partition on a domain controller. Install takes the partition
 * name from the command line, or from the configured default when it is not given, then creates
 * the partition or accepts that it already exists, opens the partition root and builds five
 * containers under it. It then rewrites the root's access rules. Enterprise domain controllers and
 * Network Service get full control, and the enterprise read-only DC group gets read access unless
 * NoRODCPermissions is set. Everyone, Pre-Windows 2000 and Authenticated Users rules are stripped
 * from the root and, recursively, from the keys and hashes containers, and a root-only read rule
 * is put back for Authenticated Users. Read-only DCs also get write access to four attributes on
 * key objects, and the run fails if the hashes container still holds hash objects; missing
 * containers caused by unfinished replication are logged as warnings in several of these steps.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Remoting;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.ComponentModel;
using System.Configuration.Install;

using Melvator.AuthLite.DataStore.ActiveDirectory;
using System.Text.RegularExpressions;

namespace Melvator.AuthLite.DataStore.ActiveDirectory.Install
{
    /// <summary>
    /// Not run by InstallUtil on its own; the caller adds it to the install chain. Installs the
    /// application partition, its five containers and their access rules, and fails if old
    /// Integrated-user hash records remain.
    /// </summary>
    [RunInstaller(false)]
    public class PartitionInstaller : InstallerBase
    {
        
        /// <summary>
        /// Key in the installer state dictionary. Install sets it to false before doing anything
        /// else, and to true only after this run has saved a new partition, so a partition that
        /// already existed leaves it false.
        /// </summary>
        private const string STATE_PARTITION_SUCCESSFULLY_CREATED = "PartitionSuccessfullyCreated";

        /// <summary>
        /// This is the HRESULT value of an Active Directory object that already exists.
        /// 
        /// I found it myself by adding the object then trying to add it again, catching
        /// the DirectoryServicesCOMException and looking at the ErrorCode
        /// </summary>
        private const int HRESULT_OBJECT_ALREADY_EXISTS = -2147019886;

        /// <summary>
        /// This is the HRESULT value of a nonexistant AD object, most commonly from 
        /// a replication issue.
        /// If the partition has not finished replicating, sometimes the container
        /// object isn't found.
        /// </summary>
        private const int HRESULT_DS_NO_SUCH_OBJECT = -2147016656;

        /// <summary>
        /// Command-line switch read with Context.IsParameterTrue. When it is true, both the
        /// enterprise RODC read rule and the RODC attribute-write rules on the keys container are
        /// left out.
        /// </summary>
        public const string PARAM_PARTITION_NORODC = "NoRODCPermissions";

        public override string HelpText
        {
            get
            {
                // The four placeholders are filled in order with the DC name, DC user, DC password
                // and partition parameter names, so each option prints as /name=value.
                string HelpTextFormat =
                    "AuthLite Partition Installer Options:\r\n" +
                    "/{0}=<dcname>\r\n The name or IP address of the domain controller on which to install the\r\n AuthLite application partition.\r\n\r\n" +
                    "/{1}=<dcusername>\r\n The username used to log into the domain controller.  The user must have the\r\n permissions necessary to administrate the domain controller.\r\n\r\n" +
                    "/{2}=<dcpassword>\r\n The password of the user logging into the domain controller.\r\n\r\n" +
                    "/{3}=<partition dn>\r\n The full distinguished name of the application to be created.\r\n Example: DC=AuthLite,DC=example,DC=com\r\n\r\n" +
                    "";

                return string.Format(HelpTextFormat, PARAM_DC_NAME, PARAM_DC_USERNAME, PARAM_DC_PASSWORD, PARAM_DC_PARTITION);
            }
        }


        #region Installer Methods

        public override void Install(IDictionary stateSaver)
        {
            
            try
            {
                // Written before base.Install so the key is present, as false, even if any later
                // step throws.
                stateSaver[STATE_PARTITION_SUCCESSFULLY_CREATED] = false;

                // Skip is read only after base.Install has run.
                base.Install(stateSaver);

                if (!Skip)
                {

                    string pName = Context.Parameters[PARAM_DC_PARTITION];

                    if (string.IsNullOrEmpty(pName))
                    {
                        // if no partition name is given on the command line, use the default one
                        var conf = new Configuration.ActiveDirectoryDataStoreConfiguration();
                        pName = conf.PartitionName;
                    }

                    // The same context is used both to create the partition and, below, to find it
                    // again by name.
                    DirectoryContext dirc = GetDirectoryContext();

                    // The same flag gates both RODC steps below, the read rule on the root and the
                    // write rules on key attributes.
                    bool skipRODC = Context.IsParameterTrue(PARAM_PARTITION_NORODC);
                    if (skipRODC)
                    {
                        Context.LogMessage("Will skip RODC permission setting due to NORODC=1");
                    }

                    // Do everything in a try block in case of AD exceptions from trying to create
                    // containers whose partitons haven't replicated yet.

                    bool partitionExists = false;

                    // Create the app partition
                    try
                    {
                        Context.LogMessage("Creating application partition: " + pName);
                        // Constructing an ApplicationPartition from the context and DN and then
                        // calling Save creates the partition. If it already exists, the exists
                        // exception is caught below and the run continues against the existing
                        // partition.
                        using (ApplicationPartition partition = new ApplicationPartition(dirc, pName))
                        {
                            partition.Save();
                        }
                        // Reached only when Save succeeded, so only a partition created by this
                        // run is recorded as created.
                        stateSaver[STATE_PARTITION_SUCCESSFULLY_CREATED] = true;
                    }
                    catch (ActiveDirectoryObjectExistsException)
                    {
                        // All good.
                        partitionExists = true;
                        // An existing partition is not an error; partitionExists later decides
                        // whether a not-found error from the container work is tolerated or
                        // rethrown.
                        Context.LogMessage("Application partition already exists.");
                    }

                    // Create the sub-containers and ACLs

                    try
                    {
                        // The partition is looked up again by name, whether it was just created or
                        // already present. Every following container and access-rule change is
                        // made on its root entry.
                        using (ApplicationPartition partition = ApplicationPartition.FindByName(dirc, pName))
                        {
                            using (DirectoryEntry dirEnt = partition.GetDirectoryEntry())
                            {
                                
                                // Container creation
                                
                                Context.LogMessage("Creating containers");
                                // Each container is added and committed on its own. One that
                                // already exists is logged and skipped, so rerunning the installer
                                // on the same partition does not fail here.
                                CreateContainerFailSafe(dirEnt, "AuthLiteKeys");
                                CreateContainerFailSafe(dirEnt, "AuthLiteSettings");
                                CreateContainerFailSafe(dirEnt, "AuthLiteSecureSettings");
                                CreateContainerFailSafe(dirEnt, "AuthLiteHashes");
                                CreateContainerFailSafe(dirEnt, "AuthLiteComputers");
                                // Commits the partition root after the five container adds.
                                dirEnt.CommitChanges();


                                // Enterprise domain controllers S-1-5-9
                                Context.LogMessage("Setting WDC access rules on partition.");
                                SecurityIdentifier enterpriseControllersSid = new SecurityIdentifier(WellKnownSidType.EnterpriseControllersSid, null);
                                // GenericAll with inheritance All applies to the partition root
                                // and to every object below it.
                                ActiveDirectoryAccessRule r = new ActiveDirectoryAccessRule(enterpriseControllersSid, ActiveDirectoryRights.GenericAll, System.Security.AccessControl.AccessControlType.Allow, ActiveDirectorySecurityInheritance.All);
                                dirEnt.ObjectSecurity.AddAccessRule(r);

                                // Enterprise RODC read access, unless NoRODCPermissions was given.
                                SecurityIdentifier enterpriseRodcSid = null;
                                // With NoRODCPermissions, enterpriseRodcSid stays null, and the
                                // counter-write block below is skipped too.
                                if( !skipRODC ) 
                                {
                                    Context.LogMessage("Setting RODC permissions on partition.");
                                    // The domain SID comes from the domain of the machine running
                                    // the installer, not from the directory context used for the
                                    // partition.
                                    using (Domain computerDomain = Domain.GetComputerDomain())
                                    {
                                        using (DirectoryEntry domainRoot = computerDomain.GetDirectoryEntry())
                                        {

                                            // Get domain SID
                                            byte[] domainSid = (byte[])domainRoot.Properties["objectSid"].Value;

                                            // objectSid is read as the domain's binary SID and
                                            // parsed from offset 0. Combining it with
                                            // AccountGuestSid gives the domain's guest account
                                            // SID, which is used only as text to rewrite into the
                                            // RODC group SID.
                                            string guestSidText = new SecurityIdentifier(WellKnownSidType.AccountGuestSid, new SecurityIdentifier(domainSid,0)).ToString();

                                            // The RODC SID is derived from a well-known account SID of the domain.
                                            // From http://support.microsoft.com/kb/243330,
                                            // RID-498 is the Enterprise RODC group. 
                                            // RID-501 is the guest account in every domain, we use that as a named reference
                                            // and convert it to new text with the proper RID
                                            Regex trailingSubstitute = new Regex("-501\\}?$");
                                            // Swaps the trailing relative ID, so
                                            // S-1-5-21-1-2-3-501 becomes S-1-5-21-1-2-3-498; an
                                            // optional closing brace after 501 is removed with it.
                                            // Text that does not end in -501 is left unchanged.
                                            string rodcSidText = trailingSubstitute.Replace(guestSidText, "-498");

                                            Context.LogMessage("Created E-RODC SID " + rodcSidText + " from group sid " + guestSidText);

                                            // enterpriseRodcSid becomes non-null here, which is
                                            // what later enables the attribute-write rules on key
                                            // objects.
                                            enterpriseRodcSid = new SecurityIdentifier(rodcSidText);
                                            // Read-only DCs get GenericRead on the partition root,
                                            // inherited by all of its descendants.
                                            r = new ActiveDirectoryAccessRule(enterpriseRodcSid, ActiveDirectoryRights.GenericRead, System.Security.AccessControl.AccessControlType.Allow, ActiveDirectorySecurityInheritance.All);
                                            dirEnt.ObjectSecurity.AddAccessRule(r);
                                        }
                                    }
                                } 
                                // Network service SID S-1-5-20

                                // Allow local management.
                                Context.LogMessage("Setting local access rules on partition.");
                                SecurityIdentifier networkServiceSid = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
                                // Network Service gets full control over the partition root and
                                // everything below it, the same scope as the enterprise domain
                                // controllers rule.
                                r = new ActiveDirectoryAccessRule(networkServiceSid, ActiveDirectoryRights.GenericAll, System.Security.AccessControl.AccessControlType.Allow, ActiveDirectorySecurityInheritance.All);
                                dirEnt.ObjectSecurity.AddAccessRule(r);

                                // Writes the added rules (three, or two with NoRODCPermissions)
                                // before any default rules are removed.
                                dirEnt.CommitChanges();

                                Context.LogMessage("Removing default permissions on partition root");

                                // RemoveAccess strips every Allow rule for each SID in this list:
                                // Everyone, Pre-Windows 2000 Compatible Access and Authenticated
                                // Users.
                                List<SecurityIdentifier> removeList = new List<SecurityIdentifier>();

                                removeList.Add(new SecurityIdentifier(WellKnownSidType.WorldSid, null));
                                removeList.Add(new SecurityIdentifier(WellKnownSidType.BuiltinPreWindows2000CompatibleAccessSid, null));
                                removeList.Add(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null));
                                // Non-recursive, so only the partition root's own rules are
                                // changed here; RemoveAccess commits the root itself.
                                RemoveAccess(dirEnt, removeList, false);

                                Context.LogMessage("Removing default permission recursively on keys and hashes");

                                try
                                {
                                    // The recursive walk covers the keys container and every
                                    // object under it, depth first, committing each entry before
                                    // moving on to its children.
                                    using (DirectoryEntry keyContainer = GetContainer(dirEnt, "AuthLiteKeys"))
                                    {
                                        RemoveAccess(keyContainer, removeList, true);
                                    }
                                }
                                catch (ActiveDirectoryObjectNotFoundException)
                                {
                                    Context.LogMessage("Warning, AuthLiteKeys container does not exist (partition not fully replicated yet?)");
                                }
                                catch (DirectoryServicesCOMException ex)
                                {
                                    // Any other COM error code fails the step.
                                    if (ex.ErrorCode == HRESULT_DS_NO_SUCH_OBJECT)
                                    {
                                        Context.LogMessage("Warning, AuthLiteKeys container does not exist (partition not fully replicated yet?)");
                                    }
                                    else
                                        throw;
                                }

                                try
                                {
                                    // The same recursive walk on the hashes container, with the
                                    // same replication warnings when it cannot be found.
                                    using (DirectoryEntry hashContainer = GetContainer(dirEnt, "AuthLiteHashes"))
                                    {
                                        RemoveAccess(hashContainer, removeList, true);
                                    }
                                }
                                catch (ActiveDirectoryObjectNotFoundException)
                                {
                                    Context.LogMessage("Warning, AuthLiteHashes container does not exist (partition not fully replicated yet?)");
                                }
                                catch (DirectoryServicesCOMException ex)
                                {
                                    if (ex.ErrorCode == HRESULT_DS_NO_SUCH_OBJECT)
                                    {
                                        Context.LogMessage("Warning, AuthLiteHashes container does not exist (partition not fully replicated yet?)");
                                    }
                                    else
                                        throw;
                                }                                

                                // Add back listing permission for authenticated users, they fall off
                                // from recursive removal above
                                Context.LogMessage("Setting traverse permission for Authenticated Users");
                                // ActiveDirectorySecurityInheritance.None makes this read rule
                                // apply to the partition root only, so it does not flow back into
                                // the keys and hashes containers stripped above.
                                dirEnt.ObjectSecurity.AddAccessRule(
                                    new ActiveDirectoryAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid,null),
                                        ActiveDirectoryRights.GenericRead, 
                                        System.Security.AccessControl.AccessControlType.Allow, 
                                        ActiveDirectorySecurityInheritance.None
                                        ));

                                // enterpriseRodcSid is only set when the domain lookup above ran, so
                                // this is true exactly when RODC permissions were added.
                                if (!skipRODC && (enterpriseRodcSid != null))
                                {
                                    // RODC needs WP so it can increment the OTP counter
                                    // This isn't so we can authenitcate them locally, but so the DC is the
                                    // most up to date at all times to assure our OTP codes don't get reused
                                    // if we do get different values. It's also a nice hedge in case someone
                                    // changes the writeable DC status
                                    Context.LogMessage("Adding write permission for RODC on counter attributes");
                                    try
                                    {
                                        // The keys container is fetched again because the handle
                                        // from the recursive removal was disposed.
                                        using (DirectoryEntry keyContainer = GetContainer(dirEnt, "AuthLiteKeys"))
                                        {
                                            DirectoryContext SchemaDirC = GetSchemaContext();
                                            
                                            Guid keyClassGuid;
                                            Guid tsGuid;
                                            Guid ctrGuid;
                                            Guid driftGuid;
                                            Guid updateGuid;
  
                                            // FindClass and FindProperty look up by LDAP display
                                            // name through a separate schema context. Their
                                            // SchemaGuid values identify the key class and the
                                            // four attributes used in the rules below.
                                            using (ActiveDirectorySchema schema = ActiveDirectorySchema.GetSchema(SchemaDirC))
                                            {
                                                // Stash guids to add constraint that we should only be able to inherit on keys 
                                                keyClassGuid = schema.FindClass("melvatorAuthLiteKey").SchemaGuid;
                                                tsGuid = schema.FindProperty("melvatorAuthLiteTimestamp").SchemaGuid;
                                                ctrGuid = schema.FindProperty("melvatorAuthLiteOtpCounter").SchemaGuid;
                                                driftGuid = schema.FindProperty("melvatorAuthLiteOathDrift").SchemaGuid;
                                                updateGuid = schema.FindProperty("melvatorAuthLiteCounterUpdateTimeStamp").SchemaGuid;
                                            }

                                            // Each rule grants the RODC group WriteProperty on one
                                            // attribute only. It is inherited by descendants of
                                            // the keys container whose class is the key class, not
                                            // by the container itself and not by other objects.
                                            r = new ActiveDirectoryAccessRule(enterpriseRodcSid, ActiveDirectoryRights.WriteProperty, System.Security.AccessControl.AccessControlType.Allow, tsGuid, ActiveDirectorySecurityInheritance.Descendents, keyClassGuid);
                                            keyContainer.ObjectSecurity.AddAccessRule(r);

                                            r = new ActiveDirectoryAccessRule(enterpriseRodcSid, ActiveDirectoryRights.WriteProperty, System.Security.AccessControl.AccessControlType.Allow, ctrGuid, ActiveDirectorySecurityInheritance.Descendents, keyClassGuid);
                                            keyContainer.ObjectSecurity.AddAccessRule(r);

                                            r = new ActiveDirectoryAccessRule(enterpriseRodcSid, ActiveDirectoryRights.WriteProperty, System.Security.AccessControl.AccessControlType.Allow, driftGuid, ActiveDirectorySecurityInheritance.Descendents, keyClassGuid);
                                            keyContainer.ObjectSecurity.AddAccessRule(r);

                                            r = new ActiveDirectoryAccessRule(enterpriseRodcSid, ActiveDirectoryRights.WriteProperty, System.Security.AccessControl.AccessControlType.Allow, updateGuid, ActiveDirectorySecurityInheritance.Descendents, keyClassGuid);
                                            keyContainer.ObjectSecurity.AddAccessRule(r);

                                            // Commits the four attribute rules on the keys
                                            // container; the partition root is committed
                                            // separately.
                                            keyContainer.CommitChanges();
                                        }
                                    }
                                    catch (ActiveDirectoryObjectNotFoundException)
                                    {
                                        Context.LogMessage("Warning, AuthLiteKeys container does not exist (partition not fully replicated yet?)");
                                    }
                                    catch (DirectoryServicesCOMException ex)
                                    {
                                        if (ex.ErrorCode == HRESULT_DS_NO_SUCH_OBJECT)
                                        {
                                            Context.LogMessage("Warning, AuthLiteKeys container does not exist (partition not fully replicated yet?)");
                                        }
                                    }
                                }

                                // Check for preexisting data
                                
                                Context.LogMessage("Performing Integrated users check");
                                
                               // Runs after every access-rule change. The Authenticated Users root
                               // rule added above is written only by the CommitChanges after this
                               // check, so when the check fails that rule is not saved and
                               // partition.Save is skipped.
                               try
                               {
                                   // hashes container should be empty, as is is volatile
                                   AssertContainerIsEmpty(dirEnt, "AuthLiteHashes", "melvatorAuthLiteHash");
                               }
                               catch (ActiveDirectoryObjectNotFoundException)
                               {
                                   Context.LogMessage("Warning, AuthLiteHashes container does not exist (partition not fully replicated yet?)");
                               }
                               catch (DirectoryServicesCOMException ex)
                               {
                                   if (ex.ErrorCode == HRESULT_DS_NO_SUCH_OBJECT)
                                   {
                                       Context.LogMessage("Warning, AuthLiteHashes container does not exist (partition not fully replicated yet?)");
                                   }
                                   else
                                       throw;
                               }
                               catch (Win32Exception ex)
                               {
                                   // Only code 145, as thrown by AssertContainerIsEmpty, is
                                   // replaced with a message telling the operator to migrate or
                                   // remove the old Integrated user records; other Win32 errors
                                   // pass through unchanged.
                                   if (ex.NativeErrorCode == 145)
                                        throw new System.ComponentModel.Win32Exception(
                                            145,
                                            "You have data records indicating the use of AuthLite (version 1) Integrated user accounts. You must migrate or remove them before installing version 2. Please see http://kb.example/article/52 for details."
                                        );
                                   else
                                       throw;
                               }

                                // commit the permission changes
                                dirEnt.CommitChanges();
                            }
                            // Runs after the root entry has been committed and disposed.
                            partition.Save();
                        }
                    }
                    catch (ActiveDirectoryObjectNotFoundException)
                    {
                        // A not-found error from FindByName or from a later step in this block is
                        // tolerated only when the partition existed before this run. If the
                        // partition was just created, the error is rethrown.
                        if (partitionExists)
                        {
                            Context.LogMessage("Can't add partition containers (or subsequent operation) due to ActiveDirectoryObjectNotFoundException.  This is OK if there is not (yet) a replica on this DC");
                        }
                        else
                        {
                            throw;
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
                // throw; rethrows the original exception with its stack trace intact once both
                // lines are in the log.
                Context.LogMessage(ex.StackTrace.ToString());
                throw;
            }
        }

        /// <summary>
        /// Removes every Allow rule for each SID in sidlist from the entry, commits, and then, when
        /// recursive is true, repeats this on each child, depth first. A failure on any entry logs
        /// that entry's name and rethrows, which stops the walk; entries already committed keep
        /// their changes. An empty list commits with no change.
        /// </summary>
        private void RemoveAccess(DirectoryEntry e, List<SecurityIdentifier> sidlist, bool recursive)
        {

            try
            {
                foreach (SecurityIdentifier sid in sidlist)
                {
                    e.ObjectSecurity.RemoveAccess(sid, System.Security.AccessControl.AccessControlType.Allow);
                }

                e.CommitChanges();
            }
            catch (Exception)
            {
                Context.LogMessage("Exception during entry " + e.Name);
                throw;
            }

            if (recursive)
            {
                foreach (DirectoryEntry child in e.Children)
                {
                    // Each child from the enumeration is disposed as soon as its own subtree is
                    // done.
                    using (child)
                        RemoveAccess(child,sidlist, recursive);
                }
            }
        }

        /// <summary>
        /// Finds the named container under parentEntry and searches it for objects of objectClass,
        /// loading only cn. The searcher's default subtree scope also covers the container itself.
        /// Any match throws Win32Exception(145), which Install turns into the migration message; a
        /// container that is missing surfaces as the lookup's own exception to the caller.
        /// </summary>
        private void AssertContainerIsEmpty(DirectoryEntry parentEntry, string containerName, string objectClass)
        {
            using (DirectoryEntry container = parentEntry.Children.Find("CN=" + containerName))
            {
                using (DirectorySearcher searcher = new DirectorySearcher(
                    container,
                    "(objectClass=" + objectClass + ")",
                    new string[] {"cn"}))
                {
                    using (SearchResultCollection results = searcher.FindAll())
                    {

                        if (results.Count > 0)
                        {
                            Context.LogMessage("Cannot continue; there are items in the " + containerName + " container");
                            throw new Win32Exception(145);
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Looks up a direct child by the relative name CN=containerName. The returned entry
        /// belongs to the caller, which disposes it, and Install treats the lookup's not-found
        /// errors as replication lag.
        /// </summary>
        private DirectoryEntry GetContainer(DirectoryEntry parentEntry, string containerName)
        {
            return parentEntry.Children.Find("CN=" + containerName);
        }

        /// <summary>
        /// Adds a child of class container named CN=containerName and commits it at once. Only a
        /// COM error carrying the already-exists HRESULT is swallowed and logged, so reruns pass;
        /// any other COM error, and any exception that is not a COM error, propagates.
        /// </summary>
        private void CreateContainerFailSafe(DirectoryEntry parentEntry, string containerName)
        {
            try
            {
                Context.LogMessage("Creating container: " + containerName);
                using (DirectoryEntry container = parentEntry.Children.Add("CN=" + containerName, "container"))
                {
                    container.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException ex)
            {
                if (ex.ErrorCode != HRESULT_OBJECT_ALREADY_EXISTS)
                {
                    throw;
                }

                Context.LogMessage("Container already exists: " + containerName);
            }
        }

        #endregion
    }
}
