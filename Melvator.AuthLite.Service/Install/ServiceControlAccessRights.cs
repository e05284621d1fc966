using System;

namespace Melvator.AuthLite.Service.Install
{
    /// <summary>
    /// Access rights to the service control manager (winsvc.h).
    /// </summary>
    [Flags]
    public enum ServiceControlAccessRights : uint
    {
        SC_MANAGER_CONNECT = 0x0001
    }
}
