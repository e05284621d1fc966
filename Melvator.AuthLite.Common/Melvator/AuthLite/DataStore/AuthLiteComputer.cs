using System;

namespace Melvator.AuthLite.DataStore
{
    /// <summary>
    /// A computer and its address.
    /// </summary>
    public class AuthLiteComputer
    {
        public string ComputerName { get; set; }

        public byte[] IPAddress { get; set; }

        public DateTime LastModified { get; set; }
    }
}
