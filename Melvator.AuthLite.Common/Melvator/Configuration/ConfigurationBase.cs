/*
 * Leaves naming, value lookup and child access to subclasses and builds the shared helpers on
 * them. The helpers read required values, read booleans through ConfigUtil and hand this node to
 * an IConfigurable target. Dispose does nothing unless a subclass overrides it.
 */
using System.Collections.Generic;

namespace Melvator.Configuration
{
    /// <summary>
    /// The members every configuration shares.
    /// </summary>
    public abstract class ConfigurationBase : IConfiguration
    {
        public abstract string Name { get; }

        public abstract string this[string name] { get; }

        public abstract IConfiguration GetChild(string name);

        public abstract IEnumerable<IConfiguration> Children { get; }

        public string GetRequiredValue(string name)
        {
            string value = this[name];
            // Only null counts as missing, so an empty string is returned as is.
            if (value == null)
            {
                throw new ConfigurationException(string.Format("Required configuration value is missing: {0}\\{1}", Name, name));
            }

            return value;
        }

        public bool GetBool(string name, bool defaultValue)
        {
            return ConfigUtil.GetBool(this, name, defaultValue);
        }

        public void Configure(object target)
        {
            // A target that is not IConfigurable is left untouched, without error.
            IConfigurable configurable = target as IConfigurable;
            if (configurable != null)
            {
                configurable.Configure(this);
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
