using System;
using System.Runtime.InteropServices;

namespace Melvator.AuthLite.Service.Install
{
    /// <summary>
    /// The advapi32 service control manager calls the installer uses. Windows only.
    /// </summary>
    public static class ServiceNative
    {
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenSCManager(string machineName, string databaseName, ServiceControlAccessRights desiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr scManager, string serviceName, ServiceAccessRights desiredAccess);

        /// <summary>
        /// Returns 0 on failure; the error is then in the last Win32 error.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int ChangeServiceConfig2(IntPtr service, ServiceConfig2InfoLevel infoLevel, IntPtr info);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CloseServiceHandle(IntPtr handle);
    }
}
