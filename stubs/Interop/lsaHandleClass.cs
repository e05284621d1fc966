// Stand-in for the native LSA handle coclass (lsaHandleClass of the LSA-side client's type
// library), which has no counterpart off Windows. The managed ClientClass beside it needs no
// LSA connection, so the handle holds nothing.
namespace Melvator.AuthLite.Interop
{
    public class lsaHandleClass : lsaHandle
    {
    }
}
