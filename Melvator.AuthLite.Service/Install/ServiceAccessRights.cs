using System;

namespace Melvator.AuthLite.Service.Install
{
    /// <summary>
    /// Access rights to a service (winsvc.h).
    /// </summary>
    [Flags]
    public enum ServiceAccessRights : uint
    {
        SERVICE_CHANGE_CONFIG = 0x0002,
        SERVICE_START = 0x0010
    }
}
