// Stands in for Tulpep.ActiveDirectoryObjectPicker: the kinds of objects a picker offers.
using System;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    [Flags]
    public enum ObjectTypes
    {
        None = 0,
        Users = 1,
        Groups = 2,
        Computers = 4
    }
}
