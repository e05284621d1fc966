namespace Melvator.AuthLite.DataStore
{
    /// <summary>
    /// A key kept for one device serial number while a user is bootstrapped.
    /// </summary>
    public class AuthLiteDpapiKey
    {
        public string Domain { get; set; }

        public string Username { get; set; }

        /// <summary>The challenge, hex.</summary>
        public string Challenge { get; set; }

        /// <summary>The encrypted key, hex.</summary>
        public string EncryptedKey { get; set; }
    }
}
