using System;
using Melvator.Configuration;
using Microsoft.Win32;

namespace Security.Tests.Sspi
{
    /// <summary>
    /// A handler factory's configuration as the service reads it, Settings\MessageHandlers\name,
    /// here in a key of the test's own.
    /// </summary>
    static class HandlerConfiguration
    {
        public static IConfiguration For(string name, string value, string data)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Security.Tests\Sspi\" + Guid.NewGuid().ToString("N") + @"\MessageHandlers\" + name);
            key.SetValue(value, data);
            return new RegistryConfiguration(key);
        }
    }
}
