using System;
using System.Runtime.InteropServices;

namespace Melvator.AuthLite.Service.Install
{
    /// <summary>
    /// Mirrors the native SERVICE_FAILURE_ACTIONS structure; lpsaActions points at cActions SC_ACTIONs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SERVICE_FAILURE_ACTIONS
    {
        public uint dwResetPeriod;
        public IntPtr lpRebootMsg;
        public IntPtr lpCommand;
        public uint cActions;
        public IntPtr lpsaActions;
    }
}
