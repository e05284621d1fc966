namespace Melvator.AuthLite.DataStore.Serialization
{
    /// <summary>
    /// The XML form of exported keys and password hashes.
    /// </summary>
    public class DataStoreBucketV1
    {
        public AuthLiteKey[] Keys { get; set; }

        public AuthLiteHash[] Hashes { get; set; }
    }
}
