/*
 * Keeps an IP address and prefix length exactly as passed, without validation, and formats them as
 * "address / bits", which Name also returns.
 */
namespace AuthLiteConfiguration {
    /// <summary>
    /// Holds the address and prefix as unparsed strings.
    /// </summary>
    public class Subnet 
    {
        private string _IPAddress;
        private string _SubnetBits;

        /// <summary>
        /// No parsing or null check happens here; a null argument shows up as empty text in the
        /// formatted result.
        /// </summary>
        public Subnet(string IPAddress, string SubnetBits)
        {
            _IPAddress = IPAddress;
            _SubnetBits = SubnetBits;
        }
        public string IPAddress {
            get { return _IPAddress; }
        }
        public string SubnetBits {
            get { return _SubnetBits; }
        }
        public string Name {
            get { return ToString(); }
        }
        public override string ToString()
        {
            return string.Format("{0} / {1}", _IPAddress, _SubnetBits);
        }
    }
}
