using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Melvator.Util
{
    /// <summary>
    /// Reads and writes string settings under HKEY_LOCAL_MACHINE. The short forms work in
    /// <see cref="SETTINGS_PATH"/>; the long forms take a base key path and a subkey under it
    /// (empty or null for the base key itself).
    /// </summary>
    public static class RegistryUtilities
    {
        public const string SETTINGS_PATH = @"Software\Melvator Software\AuthLite\Settings";

        /// <returns>The value, or null if it is absent.</returns>
        public static string GetRegistrySetting(string name)
        {
            return GetRegistrySetting(SETTINGS_PATH, null, name, null);
        }

        public static string GetRegistrySetting(string name, string defaultValue)
        {
            return GetRegistrySetting(SETTINGS_PATH, null, name, defaultValue);
        }

        public static string GetRegistrySetting(string subKey, string name, string defaultValue)
        {
            return GetRegistrySetting(SETTINGS_PATH, subKey, name, defaultValue);
        }

        public static string GetRegistrySettingOrDefault(string subKey, string name, string defaultValue)
        {
            return GetRegistrySetting(SETTINGS_PATH, subKey, name, defaultValue);
        }

        /// <returns>The value, or <paramref name="defaultValue"/> if the key or value is absent.</returns>
        public static string GetRegistrySetting(string baseKeyPath, string subKey, string name, string defaultValue)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Combine(baseKeyPath, subKey), false))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? defaultValue : Convert.ToString(value);
            }
        }

        public static void SetRegistrySetting(string name, string value)
        {
            SetRegistrySetting(SETTINGS_PATH, null, name, value);
        }

        public static void SetRegistrySetting(string subKey, string name, string value)
        {
            SetRegistrySetting(SETTINGS_PATH, subKey, name, value);
        }

        /// <summary>
        /// Writes a string value, creating the key if needed.
        /// </summary>
        public static void SetRegistrySetting(string baseKeyPath, string subKey, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Combine(baseKeyPath, subKey)))
            {
                key.SetValue(name, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Deletes a value of the settings key; throws if it is absent.
        /// </summary>
        public static void DeleteRegistrySetting(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SETTINGS_PATH, true))
            {
                if (key == null)
                {
                    throw new ArgumentException("No settings key: " + SETTINGS_PATH);
                }

                key.DeleteValue(name);
            }
        }

        /// <summary>
        /// Copies the values and subkeys of one subkey of the settings key into another;
        /// throws if the source is absent.
        /// </summary>
        public static void CopyRegistrySettings(string fromSubKey, string toSubKey)
        {
            using (RegistryKey from = Registry.LocalMachine.OpenSubKey(Combine(SETTINGS_PATH, fromSubKey), false))
            {
                if (from == null)
                {
                    throw new ArgumentException("No such settings key: " + fromSubKey);
                }

                using (RegistryKey to = Registry.LocalMachine.CreateSubKey(Combine(SETTINGS_PATH, toSubKey)))
                {
                    CopyKey(from, to);
                }
            }
        }

        /// <summary>
        /// Deletes a subkey and everything under it, and creates it again empty.
        /// </summary>
        public static void ClearSubKey(string baseKeyPath, string subKey)
        {
            string path = Combine(baseKeyPath, subKey);
            Registry.LocalMachine.DeleteSubKeyTree(path, false);
            Registry.LocalMachine.CreateSubKey(path).Close();
        }

        /// <returns>The multi-string value, or <paramref name="defaultValue"/> if it is absent.</returns>
        public static string[] GetRegistrySettingMultiString(string baseKeyPath, string subKey, string name, string[] defaultValue)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Combine(baseKeyPath, subKey), false))
            {
                string[] value = key == null ? null : key.GetValue(name) as string[];
                return value ?? defaultValue;
            }
        }

        /// <summary>
        /// Adds a string to a multi-string value unless it is there already (ignoring case).
        /// </summary>
        public static void AddToRegistrySettingMultiString(string baseKeyPath, string subKey, string name, string value)
        {
            List<string> values = new List<string>(GetRegistrySettingMultiString(baseKeyPath, subKey, name, new string[0]));
            if (!values.Exists(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase)))
            {
                values.Add(value);
                SetMultiString(baseKeyPath, subKey, name, values);
            }
        }

        /// <summary>
        /// Removes a string (ignoring case) from a multi-string value.
        /// </summary>
        public static void DeleteFromRegistrySettingMultiString(string baseKeyPath, string subKey, string name, string value)
        {
            List<string> values = new List<string>(GetRegistrySettingMultiString(baseKeyPath, subKey, name, new string[0]));
            if (values.RemoveAll(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase)) > 0)
            {
                SetMultiString(baseKeyPath, subKey, name, values);
            }
        }

        private static void SetMultiString(string baseKeyPath, string subKey, string name, List<string> values)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Combine(baseKeyPath, subKey)))
            {
                key.SetValue(name, values.ToArray(), RegistryValueKind.MultiString);
            }
        }

        private static void CopyKey(RegistryKey from, RegistryKey to)
        {
            foreach (string name in from.GetValueNames())
            {
                to.SetValue(name, from.GetValue(name), from.GetValueKind(name));
            }

            foreach (string name in from.GetSubKeyNames())
            {
                using (RegistryKey fromChild = from.OpenSubKey(name, false))
                using (RegistryKey toChild = to.CreateSubKey(name))
                {
                    CopyKey(fromChild, toChild);
                }
            }
        }

        private static string Combine(string baseKeyPath, string subKey)
        {
            return string.IsNullOrEmpty(subKey) ? baseKeyPath : baseKeyPath + "\\" + subKey;
        }
    }
}
