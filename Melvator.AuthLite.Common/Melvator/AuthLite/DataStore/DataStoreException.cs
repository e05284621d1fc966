/*
 * Exception for failed data store operations; the second constructor keeps the underlying error as
 * InnerException, so its cause and stack trace survive.
 */
using System;

namespace Melvator.AuthLite.DataStore
{
    /// <summary>
    /// A data store operation failed.
    /// </summary>
    public class DataStoreException : Exception
    {
        public DataStoreException(string message)
            : base(message)
        {
        }

        public DataStoreException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
