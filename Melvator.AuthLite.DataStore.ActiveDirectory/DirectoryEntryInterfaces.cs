/*
 * Declares internal interfaces over a directory entry, its child collection, its property
 * collection and each multi-valued property value list. Properties are reached by name from an
 * entry, children through Add or Find, and IDirectoryEntry is disposable, so whoever obtains an
 * entry owns it.
 */
using System;
using System.Collections;

namespace Melvator.AuthLite.DataStore.ActiveDirectory
{
    internal interface IDirectoryEntries
    {
        IDirectoryEntry Add(string name, string schemaClassName);
        IDirectoryEntry Find(string name);
    }

    internal interface IDirectoryEntry : IDisposable
    {
        IDirectoryEntries Children { get; }
        IPropertyCollection Properties { get; }
        void CommitChanges();
    }

    internal interface IPropertyCollection
    {
        IPropertyValueCollection this[string propertyName] { get; }
        bool Contains(string propertyName);
    }

    internal interface IPropertyValueCollection : IEnumerable
    {
        bool Contains(object value);
        int Add(object value);
        void Clear();
    }
}
