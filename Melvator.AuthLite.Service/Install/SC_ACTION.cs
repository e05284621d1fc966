using System.Runtime.InteropServices;

namespace Melvator.AuthLite.Service.Install
{
    /// <summary>
    /// Mirrors the native SC_ACTION structure; the delay is in milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SC_ACTION
    {
        public SC_ACTION_TYPE Type;
        public uint Delay;
    }
}
