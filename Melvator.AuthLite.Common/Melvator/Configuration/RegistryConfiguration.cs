/*
 * Exposes an open registry key as a configuration node. Values come from the key's values, and
 * children from subkeys opened read-only, each wrapped in its own instance. Each instance closes
 * its key on Dispose, so callers dispose every child they get.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Melvator.Configuration
{
    /// <summary>
    /// A configuration over a registry key: values are the key's values, children its subkeys.
    /// </summary>
    public class RegistryConfiguration : ConfigurationBase
    {
        private RegistryKey key;

        public RegistryConfiguration(RegistryKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            this.key = key;
        }

        public override string Name
        {
            get
            {
                string name = key.Name;
                // Keeps the text after the last backslash of the full path, so SOFTWARE\App gives
                // App. A path without a backslash is returned whole.
                return name.Substring(name.LastIndexOf('\\') + 1);
            }
        }

        public override string this[string name]
        {
            get
            {
                object value = key.GetValue(name);
                string[] multi = value as string[];
                if (multi != null)
                {
                    // A multi-string value is joined with newlines; values of other kinds go
                    // through Convert.ToString.
                    return string.Join(Environment.NewLine, multi);
                }

                return value == null ? null : Convert.ToString(value);
            }
        }

        public override IConfiguration GetChild(string name)
        {
            RegistryKey child = key.OpenSubKey(name, false);
            return child == null ? null : new RegistryConfiguration(child);
        }

        public override IEnumerable<IConfiguration> Children
        {
            get
            {
                foreach (string name in key.GetSubKeyNames())
                {
                    IConfiguration child = GetChild(name);
                    // A subkey that cannot be opened after listing is skipped.
                    if (child != null)
                    {
                        yield return child;
                    }
                }
            }
        }

        public override void Dispose()
        {
            key.Close();
        }
    }
}
