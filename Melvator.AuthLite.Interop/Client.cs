namespace Melvator.AuthLite.Interop {

    /// <summary>
    /// The coclass interface of ClientClass: IClient under the name the type library gives it.
    /// </summary>
    public interface Client : IClient {
    }
}
