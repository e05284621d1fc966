using System;
using Melvator.AuthLite;
using Melvator.AuthLite.AccessControl;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.WindowsRegistry;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Settings;
using Melvator.Configuration;
using Microsoft.Win32;

namespace Security.Tests.Sspi
{
    /// <summary>
    /// The context the handlers get: the registry data store of the test registry.
    /// </summary>
    class SspiContext : IAuthContext
    {
        public IDataStore DataStore { get; } = new RegistryDataStore();
        public ISettings Settings { get; set; }
        public ISecurity Security { get; set; }
        public string PrimaryDomainName { get { return "CORP"; } }

        public Func<AuthLiteMessage, AuthLiteMessage> Dispatcher { get; set; }

        public AuthLiteMessage ProcessMessage(AuthLiteMessage message)
        {
            return Dispatcher(message);
        }

        /// <summary>
        /// A handler configuration as the service reads it: Settings\MessageHandlers\name.
        /// </summary>
        public static IConfiguration HandlerConfiguration(string name, string value, string data)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Melvator Software\AuthLite\Settings\MessageHandlers\" + name);
            if (value != null)
                key.SetValue(value, data);
            return new RegistryConfiguration(key);
        }

        public static byte[] Bytes(string hex)
        {
            hex = hex.Replace(" ", "");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }
    }
}
