namespace Melvator.AuthLite.Interop {

    /// <summary>
    /// The handle to the LSA connection that every IClient call takes first. The caller holds it
    /// only to pass it on; it has no members of its own.
    /// </summary>
    public interface lsaHandle {
    }
}
