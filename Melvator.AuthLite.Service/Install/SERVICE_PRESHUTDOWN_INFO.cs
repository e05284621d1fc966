/*
 * Holds a preshutdown timeout as one unsigned 32-bit integer field.
 */
namespace Melvator.AuthLite.Service.Install
{
    public struct SERVICE_PRESHUTDOWN_INFO
    {
        public uint dwPreshutdownTimeout;
    }
}
