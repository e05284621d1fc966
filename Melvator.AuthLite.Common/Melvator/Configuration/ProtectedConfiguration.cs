using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Melvator.Configuration
{
    /// <summary>
    /// Reads another configuration and decrypts the values stored protected:
    /// <see cref="LOCAL_MACHINE_PROTECTED_MARKER"/> followed by the hex of the value's
    /// UTF-16 bytes protected with DPAPI for the local machine.
    /// </summary>
    public class ProtectedConfiguration : ConfigurationBase
    {
        /// <summary>
        /// Starts a value that is stored protected for the local machine.
        /// </summary>
        public const string LOCAL_MACHINE_PROTECTED_MARKER = "LMPROTECTED:";

        private readonly IConfiguration inner;

        public ProtectedConfiguration(IConfiguration inner)
        {
            this.inner = inner;
        }

        public override string Name
        {
            get { return inner.Name; }
        }

        public override string this[string name]
        {
            get { return Unprotect(inner[name]); }
        }

        public override IConfiguration GetChild(string name)
        {
            IConfiguration child = inner.GetChild(name);
            return child == null ? null : new ProtectedConfiguration(child);
        }

        public override IEnumerable<IConfiguration> Children
        {
            get
            {
                foreach (IConfiguration child in inner.Children)
                {
                    yield return new ProtectedConfiguration(child);
                }
            }
        }

        public override void Dispose()
        {
            inner.Dispose();
        }

        /// <summary>
        /// The plain text of a stored value; a value without the marker is returned as stored.
        /// </summary>
        public static string Unprotect(string value)
        {
            if (value == null || !value.StartsWith(LOCAL_MACHINE_PROTECTED_MARKER, StringComparison.Ordinal))
            {
                return value;
            }

            string hex = value.Substring(LOCAL_MACHINE_PROTECTED_MARKER.Length);
            byte[] cipher = new byte[hex.Length / 2];
            for (int i = 0; i < cipher.Length; i++)
            {
                cipher[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }

            byte[] plain = ProtectedData.Unprotect(cipher, null, DataProtectionScope.LocalMachine);
            return Encoding.Unicode.GetString(plain);
        }

        /// <summary>
        /// The stored form of a value: the marker and the hex of its protected bytes.
        /// </summary>
        public static string Protect(string value)
        {
            byte[] cipher = ProtectedData.Protect(Encoding.Unicode.GetBytes(value), null, DataProtectionScope.LocalMachine);
            return LOCAL_MACHINE_PROTECTED_MARKER + BitConverter.ToString(cipher).Replace("-", "").ToLowerInvariant();
        }
    }
}
