// Stands in for Tulpep.ActiveDirectoryObjectPicker: where a picker looks for objects. The
// stand-in always searches the one domain of the configured domain controller.
using System;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    [Flags]
    public enum Locations
    {
        None = 0,
        JoinedDomain = 1,
        EnterpriseDomain = 2,
        ExternalDomain = 4
    }
}
