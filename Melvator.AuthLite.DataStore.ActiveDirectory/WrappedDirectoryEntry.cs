/*
 * Thin adapters that expose System.DirectoryServices entries, child lists and property collections
 * through the same interfaces as the dry-run classes. This lets LdifBuilder run one import routine
 * against either the live directory or the in-memory tree. Each accessor wraps a new adapter
 * around the underlying object on every call and forwards the call directly, and no adapter holds
 * state beyond its wrapped reference.
 */
using System;
using System.DirectoryServices;

namespace Melvator.AuthLite.DataStore.ActiveDirectory {
	internal class WrappedPropertyValueCollection : IPropertyValueCollection {
		private PropertyValueCollection wrapped;

		public WrappedPropertyValueCollection(PropertyValueCollection wrapped) {
			this.wrapped = wrapped;
		}

		#region IPropertyValueCollection Members

		/// <summary>
		/// Contains compares by object equality, so a typed directory value matches only a value of
		/// the same type; DryRunPropertyValueCollection.EqualTo retries parsed forms for this
		/// reason.
		/// </summary>
		public bool Contains(object value) {
			return wrapped.Contains(value);
		}

		public int Add(object value) {
			return wrapped.Add(value);
		}

		public void Clear() {
			wrapped.Clear();
		}

		#endregion

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator() {
			return wrapped.GetEnumerator();
		}

		#endregion
	}

	internal class WrappedPropertyCollection : IPropertyCollection {
		private PropertyCollection wrapped;

		public WrappedPropertyCollection(PropertyCollection wrapped) {
			this.wrapped = wrapped;
		}
		#region IPropertyCollection Members

		public IPropertyValueCollection this[string propertyName] {
			get {
				return new WrappedPropertyValueCollection(wrapped[propertyName]);
			}
		}

		public bool Contains(string propertyName) {
			return wrapped.Contains(propertyName);
		}

		#endregion
	}

	internal class WrappedDirectoryEntry : IDirectoryEntry {
		private DirectoryEntry wrapped;

		public WrappedDirectoryEntry(DirectoryEntry wrapped) {
			this.wrapped = wrapped;
		}

		#region IDirectoryEntry Members

		public IDirectoryEntries Children {
			get { return new WrappedDirectoryEntries(wrapped.Children); }
		}

		public IPropertyCollection Properties {
			get { return new WrappedPropertyCollection(wrapped.Properties); }
		}

		public void CommitChanges() {
			wrapped.CommitChanges();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the underlying DirectoryEntry and drops the reference, so any later call on
		/// this adapter throws NullReferenceException; LdifBuilder's using blocks release each
		/// child they add or find this way.
		/// </summary>
		public void Dispose() {
			wrapped.Dispose();
			wrapped = null;
		}

		#endregion
	}

	internal class WrappedDirectoryEntries : IDirectoryEntries {
		private DirectoryEntries wrapped;

		public WrappedDirectoryEntries(DirectoryEntries wrapped) {
			this.wrapped = wrapped;
		}

		#region IDirectoryEntries Members

		public IDirectoryEntry Add(string name, string schemaClassName) {
			return new WrappedDirectoryEntry(wrapped.Add(name, schemaClassName));
		}

		public IDirectoryEntry Find(string name) {
			// DirectoryEntries.Find throws when no child has that name, and
			// DryRunDirectoryEntries.EqualTo catches that as "not found".
			return new WrappedDirectoryEntry(wrapped.Find(name));
		}

		#endregion
	}
}
