namespace Melvator.AuthLite.DataStore
{
    /// <summary>
    /// A named setting value kept in a data store.
    /// </summary>
    public class AuthLiteSetting
    {
        public AuthLiteSetting(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
