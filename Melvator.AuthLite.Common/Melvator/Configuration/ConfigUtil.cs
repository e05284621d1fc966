using System;

namespace Melvator.Configuration
{
    /// <summary>
    /// Typed reads of configuration values.
    /// </summary>
    public static class ConfigUtil
    {
        /// <summary>"true" or "false"; the default when the value is absent or empty.</summary>
        public static bool GetBool(IConfiguration config, string name, bool defaultValue)
        {
            string value = config[name];
            return string.IsNullOrEmpty(value) ? defaultValue : bool.Parse(value);
        }

        public static long GetLong(IConfiguration config, string name, long defaultValue)
        {
            string value = config[name];
            return string.IsNullOrEmpty(value) ? defaultValue : long.Parse(value);
        }

        /// <summary>An enum member by name, ignoring case.</summary>
        public static T GetEnum<T>(IConfiguration config, string name, T defaultValue) where T : struct
        {
            string value = config[name];
            return string.IsNullOrEmpty(value) ? defaultValue : (T)Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        /// Creates the type named by the value <paramref name="name"/> (a T when it is absent),
        /// and configures it from the child of that name, or from this configuration when there
        /// is no such child.
        /// </summary>
        public static T CreateAndConfigure<T>(IConfiguration config, string name) where T : new()
        {
            string typeName = config[name];
            T target;
            try
            {
                target = string.IsNullOrEmpty(typeName) ? new T() : (T)Activator.CreateInstance(Type.GetType(typeName, true));
            }
            catch (Exception e)
            {
                throw new ConfigurationException(string.Format("Could not create {0}: {1}", name, typeName), e);
            }

            using (IConfiguration child = config.GetChild(name))
            {
                (child ?? config).Configure(target);
            }

            return target;
        }
    }
}
