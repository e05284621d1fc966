namespace Melvator.AuthLite.DataStore
{
    /// <summary>
    /// The password hash of one account.
    /// </summary>
    public class AuthLiteHash
    {
        public string Username { get; set; }

        public string Domain { get; set; }

        /// <summary>The hash, hex.</summary>
        public string PasswordHash { get; set; }

        public override string ToString()
        {
            return Domain + "\\" + Username;
        }
    }
}
