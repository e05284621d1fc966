using System;
using System.Xml.Serialization;

namespace Melvator.AuthLite.DataStore
{
    /// <summary>
    /// One token (hardware key or OATH token) and the account it is assigned to.
    /// </summary>
    public class AuthLiteKey
    {
        /// <summary>
        /// The fields of a key, as flags. Stores name their values after these
        /// members, so each field has exactly one name; the combined names span
        /// more than one field.
        /// </summary>
        [Flags]
        public enum Fields
        {
            None = 0,
            PublicId = 1 << 0,
            SecretId = 1 << 1,
            PublicIdReadable = 1 << 2,
            Username = 1 << 3,
            Domain = 1 << 4,
            AesKey = 1 << 5,
            OtpCounter = 1 << 6,
            Timestamp = 1 << 7,
            ChallengeSecret = 1 << 8,
            SerialNumber = 1 << 9,
            OathSecret = 1 << 10,
            OathInterval = 1 << 11,
            OathDrift = 1 << 12,
            DescriptiveID = 1 << 13,
            CounterUpdateTimeStamp = 1 << 14,

            /// <summary>The identity of a key record: its id hash and key material.</summary>
            StandardHash = PublicId | AesKey,
            /// <summary>The one-time password state.</summary>
            Otp = OtpCounter | Timestamp,
            /// <summary>The key material with its one-time password state.</summary>
            OtpKey = AesKey | OtpCounter | Timestamp,
            /// <summary>The descriptive attributes of a token.</summary>
            Attributes = DescriptiveID | SerialNumber,

            All = (1 << 15) - 1,

            /// <summary>Not a field: marks the fields a store is asked for.</summary>
            RequestedFields = 1 << 30
        }

        /// <summary>
        /// Every field; a key holds no password.
        /// </summary>
        public const Fields AllButPassword = Fields.All;

        public string PublicId { get; set; }

        public string PublicIdReadable { get; set; }

        public string SecretId { get; set; }

        public string Username { get; set; }

        public string Domain { get; set; }

        /// <summary>The stored (wrapped) AES key, hex.</summary>
        public string AesKey { get; set; }

        public int? OtpCounter { get; set; }

        public int? Timestamp { get; set; }

        public string ChallengeSecret { get; set; }

        public int? SerialNumber { get; set; }

        /// <summary>The OATH secret, hex.</summary>
        public string OathSecret { get; set; }

        public int? OathInterval { get; set; }

        public int? OathDrift { get; set; }

        public string DescriptiveID { get; set; }

        public DateTime CounterUpdateTimestamp { get; set; }

        public DateTime LastModified { get; set; }

        /// <summary>
        /// The fields a store reads or writes for this key.
        /// </summary>
        [XmlIgnore]
        public Fields RequestedFields { get; set; }

        /// <summary>
        /// The value of one field (boxed), or null.
        /// </summary>
        public object this[Fields field]
        {
            get
            {
                switch (field)
                {
                    case Fields.PublicId: return PublicId;
                    case Fields.SecretId: return SecretId;
                    case Fields.PublicIdReadable: return PublicIdReadable;
                    case Fields.Username: return Username;
                    case Fields.Domain: return Domain;
                    case Fields.AesKey: return AesKey;
                    case Fields.OtpCounter: return OtpCounter;
                    case Fields.Timestamp: return Timestamp;
                    case Fields.ChallengeSecret: return ChallengeSecret;
                    case Fields.SerialNumber: return SerialNumber;
                    case Fields.OathSecret: return OathSecret;
                    case Fields.OathInterval: return OathInterval;
                    case Fields.OathDrift: return OathDrift;
                    case Fields.DescriptiveID: return DescriptiveID;
                    case Fields.CounterUpdateTimeStamp: return CounterUpdateTimestamp;
                    default: throw new ArgumentException("Not a single field: " + field, "field");
                }
            }
        }
    }
}
