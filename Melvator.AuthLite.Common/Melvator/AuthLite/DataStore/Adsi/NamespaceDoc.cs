namespace Melvator.AuthLite.DataStore.Adsi
{
    /// <summary>
    /// Holds no types of its own; the namespace is imported by the programs.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
