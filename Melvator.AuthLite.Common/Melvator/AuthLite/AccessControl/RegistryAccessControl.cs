using System.Security.AccessControl;
using System.Security.Principal;

namespace Melvator.AuthLite.AccessControl
{
    /// <summary>
    /// Access rules for the registry keys that hold secrets.
    /// </summary>
    public static class RegistryAccessControl
    {
        /// <summary>
        /// Full control for the local system and administrators only, inherited by subkeys,
        /// with no rules inherited from the parent.
        /// </summary>
        public static RegistrySecurity GetSecureRegistrySecurity()
        {
            RegistrySecurity security = new RegistrySecurity();
            security.SetAccessRuleProtection(true, false);
            foreach (WellKnownSidType sidType in new[] { WellKnownSidType.LocalSystemSid, WellKnownSidType.BuiltinAdministratorsSid })
            {
                security.AddAccessRule(new RegistryAccessRule(
                    new SecurityIdentifier(sidType, null),
                    RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));
            }

            return security;
        }
    }
}
