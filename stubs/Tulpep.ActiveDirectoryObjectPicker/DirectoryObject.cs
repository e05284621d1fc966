// Stands in for Tulpep.ActiveDirectoryObjectPicker: one object chosen in the picker.
namespace Tulpep.ActiveDirectoryObjectPicker
{
    public class DirectoryObject
    {
        public DirectoryObject(string name, string path)
        {
            Name = name;
            Path = path;
        }

        /// <summary>Display name (the cn).</summary>
        public string Name { get; private set; }

        /// <summary>ADsPath: LDAP://server/distinguished name.</summary>
        public string Path { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
