/*
 * In-memory versions of the directory interfaces, which LdifBuilder fills during a first pass over
 * an LDIF file and then compares against the live directory to decide whether the real import must
 * run. Each DryRunDirectoryEntry holds a DryRunDirectoryEntries of children and a
 * DryRunPropertyCollection that maps attribute names to DryRunPropertyValueCollection lists. The
 * constructor hands one LdifBuilder down to each node, so all comparison logging goes to one
 * place. The EqualTo methods recurse from entry to children, properties and values. They check
 * only that everything recorded here also exists on the other side, so extra entries, attributes
 * or values in the directory never cause a mismatch.
 */
using System;
using System.Collections.Generic;

namespace Melvator.AuthLite.DataStore.ActiveDirectory {
	/// <summary>
	/// These classes implement a "dry run" of a LDIF import and are used
	/// to determine if an existing Active Directory has already been prepared.
	/// </summary>
	internal class DryRunPropertyValueCollection : IPropertyValueCollection {
		private List<Object> values;
		/// <summary>
		/// Public and set after construction; while it is null, EqualTo runs without logging.
		/// </summary>
		public LdifBuilder builder;

		public DryRunPropertyValueCollection() {
			this.values = new List<Object>();
		}
		#region IPropertyValueCollection Members

		public bool Contains(object value) {
			return values.Contains(value);
		}

		/// <summary>
		/// Always returns 0 rather than a position; the LdifBuilder callers ignore the result.
		/// </summary>
		public int Add(object value) {
			values.Add(value);
			return 0;
		}

		public void Clear() {
			values.Clear();
		}

		#endregion

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator() {
			return values.GetEnumerator();
		}

		#endregion

        public bool EqualTo(IPropertyValueCollection rhs)
        {
            foreach (Object lhsObj in this.values)
            {

                if (builder != null)
                    builder.LogInfoFormat("\t\tProperty value {0}", lhsObj.ToString());

                if (!rhs.Contains(lhsObj))
                {
                    // The parse retries let LDIF text match directory values that are held as bool
                    // or int rather than as strings.
                    try
                    {
                        if (!rhs.Contains(Boolean.Parse(lhsObj.ToString())))
                        {
                            if (builder != null)
                                builder.LogInfo("bool not found");
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        try
                        {
                            if (!rhs.Contains(Int32.Parse(lhsObj.ToString())))
                            {
                                if (builder != null)
                                    builder.LogInfo("numeric not found");
                                return false;
                            }
                        }
                        catch (Exception)
                        {
                            if (!rhs.Contains(lhsObj.ToString().ToLower()))
                            {
                                if (builder != null)
                                {
                                    builder.LogInfo("not found. rhs values were:");
                                    foreach (Object rhsObj in rhs)
                                        builder.LogInfoFormat("{0} of type {1}", rhsObj.ToString(), rhsObj.GetType().ToString());
                                }
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
	}

	internal class DryRunPropertyCollection : IPropertyCollection {
		private Dictionary<string, DryRunPropertyValueCollection> properties;
		public LdifBuilder builder;

		public DryRunPropertyCollection() {
			this.properties = new Dictionary<string, DryRunPropertyValueCollection>();
		}
		#region IPropertyCollection Members

		/// <summary>
		/// Reading an unknown name adds an empty collection under it, sharing this object's
		/// builder, so the indexer never throws and Contains returns true for that name afterwards.
		/// </summary>
		public IPropertyValueCollection this[string propertyName] {
			get {
				try {
					return properties[propertyName];
				} catch(KeyNotFoundException) {
					DryRunPropertyValueCollection coll = new DryRunPropertyValueCollection();
					coll.builder = this.builder;
					properties.Add(propertyName, coll);
					return properties[propertyName];
				}
			}
		}

		public bool Contains(string propertyName) {
			return properties.ContainsKey(propertyName);
		}

		#endregion

        /// <summary>
        /// Stops at the first name rhs lacks or whose values fail to match; names that exist only
        /// in rhs are ignored.
        /// </summary>
        public bool EqualTo(IPropertyCollection rhs)
        {
            foreach (String lhsPropertyName in this.properties.Keys)
            {
                if (builder != null)
                    this.builder.LogInfoFormat("\tProperty name {0}", lhsPropertyName);

                if (!rhs.Contains(lhsPropertyName))
                {
                    if (this.builder != null)
                        builder.LogInfo("not found");
                    return false;
                }

                if (!this.properties[lhsPropertyName].EqualTo(rhs[lhsPropertyName]))
                {
                    return false;
                }
            }
            return true;
        }
	}

	internal class DryRunDirectoryEntries : IDirectoryEntries {
		private Dictionary<string, DryRunDirectoryEntry> entries;
		public LdifBuilder builder;

		public DryRunDirectoryEntries() {
			this.entries = new Dictionary<string, DryRunDirectoryEntry>();
		}
		#region IDirectoryEntries Members

		/// <summary>
		/// Dictionary.Add throws ArgumentException if one name is added twice in the same tree;
		/// schemaClassName is not stored, so object classes play no part in the comparison.
		/// </summary>
		public IDirectoryEntry Add(string name, string schemaClassName) {
			DryRunDirectoryEntry entry = new DryRunDirectoryEntry(this.builder);
			entries.Add(name, entry);
			return entry;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a name never added, for example a modify in the dry tree
		/// that targets an object the same pass did not add.
		/// </summary>
		public IDirectoryEntry Find(string name) {
			return entries[name];
		}

		#endregion

        /// <summary>
        /// Any exception counts as a mismatch, whether rhs.Find finds no such name or a nested
        /// comparison throws.
        /// </summary>
        public bool EqualTo(IDirectoryEntries rhs)
        {
            foreach (String lhsEntryName in this.entries.Keys)
            {
                try
                {
                    if (builder != null)
                        builder.LogInfoFormat("object {0}", lhsEntryName);

                    IDirectoryEntry rhsEntry = rhs.Find(lhsEntryName);
                    if (!this.entries[lhsEntryName].EqualTo(rhsEntry))
                        return false;
                }
                catch (Exception)
                {
                    if (builder != null)
                        builder.LogInfo("not found");
                    return false;
                }
            }
            return true;
        }
	}

	internal class DryRunDirectoryEntry : IDirectoryEntry {
		DryRunDirectoryEntries children;
		DryRunPropertyCollection properties;
		public LdifBuilder builder;

		public DryRunDirectoryEntry(LdifBuilder builder) {
			this.builder = builder;
			this.children = new DryRunDirectoryEntries();
			this.children.builder = builder;
			this.properties = new DryRunPropertyCollection();
			this.properties.builder = builder;
		}

		#region IDirectoryEntry Members

		public IDirectoryEntries Children {
			get { return this.children; }
		}

		public IPropertyCollection Properties {
			get { return properties; }
		}

		/// <summary>
		/// Commit and Dispose do nothing, so the dry pass never writes, while LdifBuilder's using
		/// blocks and CommitChanges calls still run on this tree unchanged.
		/// </summary>
		public void CommitChanges() {
		}

		#endregion

		#region IDisposable Members

		public void Dispose() {
		}

		#endregion

        public bool EqualTo(IDirectoryEntry rhs)
        {
            // Children are compared before properties, and && skips the property check once the
            // children differ.
            return this.children.EqualTo(rhs.Children) && this.properties.EqualTo(rhs.Properties);
        }
	}
}
