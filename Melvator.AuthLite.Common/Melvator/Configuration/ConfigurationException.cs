using System;

namespace Melvator.Configuration
{
    /// <summary>
    /// A configuration is missing a value or holds a wrong one.
    /// </summary>
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message)
            : base(message)
        {
        }

        public ConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
