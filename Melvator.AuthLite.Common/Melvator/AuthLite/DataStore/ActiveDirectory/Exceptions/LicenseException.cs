using System;

namespace Melvator.AuthLite.DataStore.ActiveDirectory.Exceptions
{
    /// <summary>
    /// The licence does not allow the operation.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException(string message)
            : base(message)
        {
        }
    }
}
