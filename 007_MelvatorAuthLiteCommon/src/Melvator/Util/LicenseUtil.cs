using System;

namespace Melvator.Util
{
    /// <summary>
    /// Licence parsing, and the group look-up the settings program stores beside group pairs.
    /// </summary>
    public static class LicenseUtil
    {
        public enum LicenseMode
        {
            Blank,
            Invalid,
            Expired,
            SeatBased,
            Limited,
            Unlimited
        }

        /// <summary>
        /// A licence as far as it could be read.
        /// </summary>
        public class ParsedLicense
        {
            public LicenseMode Mode { get; set; }

            public int Seats { get; set; }
        }

        /// <summary>
        /// Reads a licence. No licence format that could be verified is known, so an empty
        /// licence is Blank and every other licence is Invalid.
        /// </summary>
        public static ParsedLicense ParseLicense(string license)
        {
            ParsedLicense parsed = new ParsedLicense();
            parsed.Mode = string.IsNullOrWhiteSpace(license) ? LicenseMode.Blank : LicenseMode.Invalid;
            return parsed;
        }

        /// <summary>
        /// The SIDs of every group the given group belongs to, directly or through other groups,
        /// joined by commas.
        /// </summary>
        public static string GetTransitiveMembershipsForSidString(string sid)
        {
            throw new NotImplementedException();
        }
    }
}
