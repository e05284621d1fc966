namespace Melvator.AuthLite.DataStore.Sql
{
    /// <summary>
    /// Holds no types of its own; the namespace is imported by the programs.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
