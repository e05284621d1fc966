using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using log4net;
using System.Configuration.Install;

namespace Melvator.AuthLite.DataStore.ActiveDirectory {
	public class LdifBuilder {
		private static readonly ILog log = LogManager.GetLogger(typeof(LdifBuilder));
		private static readonly char[] LDIF_PART_SEPERATOR = new char[] { ':' };
		private const string VAR_BASE_DN = "{BaseDN}";
		internal const int ADS_ALREADY_EXISTS = -2147019886;

		private string baseDn = null;
		private bool ignoreAlreadyExists = false;
		private InstallContext context = null;

		public string BaseDn {
			get { return baseDn; }
			set { baseDn = value; }
		}

		public bool IgnoreObjectAlreadyExists {
			get { return ignoreAlreadyExists; }
			set { ignoreAlreadyExists = value; }
		}
		public InstallContext Context {
			get { return context; }
			set { context = value; }
		}

		public void LogInfo(string info) {
			log.Info(info);

			if (Context != null) {
				Context.LogMessage(info);
			}
		}

		public void LogInfoFormat(string format, object arg0) {
			log.InfoFormat(format, arg0);

			if (Context != null) {
				Context.LogMessage(String.Format(format, arg0));
			}
		}

		public void LogInfoFormat(string format, object arg0, object arg1) {
			log.InfoFormat(format, arg0, arg1);

			if (Context != null) {
				Context.LogMessage(String.Format(format, arg0, arg1));
			}
		}

		public void LogInfoFormat(string format, object arg0, object arg1, object arg2) {
			log.InfoFormat(format, arg0, arg1, arg2);

			if (Context != null) {
				Context.LogMessage(String.Format(format, arg0, arg1, arg2));
			}
		}

		public void ImportLdif(StreamReader reader, DirectoryEntry parentEntry) {
			DryRunDirectoryEntry drEntry = new DryRunDirectoryEntry(this);
			WrappedDirectoryEntry wrapEntry = new WrappedDirectoryEntry(parentEntry);

			// Build a mock tree with the same attributes
			ImportLdifHelper(reader, drEntry);

			// commit it, if it doesn't already exist
			LogInfo("Checking dry run against existing schema");
			if (drEntry.EqualTo(wrapEntry)) {
				LogInfo("Existing schema appears to be current, skipping real import");
				return;
			}

			LogInfo("Existing schema is not current, running real import");
			reader.BaseStream.Seek(0, SeekOrigin.Begin);
			ImportLdifHelper(reader, wrapEntry);
		}

		private void ImportLdifHelper(TextReader reader, IDirectoryEntry parentEntry) {
			string line = reader.ReadLine();
			Dictionary<string, IList<string>> entryAttributes = new Dictionary<string, IList<string>>();

			while (line != null) {
				line = line.Trim();

				if (line.Length != 0 && !line.StartsWith("#") && !line.StartsWith("-")) {
					line = line.Replace(VAR_BASE_DN, this.baseDn);

					string[] lineParts = line.Split(LDIF_PART_SEPERATOR, 2);

					string attrName = lineParts[0].Trim();
					string attrValue = lineParts.Length == 1 ? null : lineParts[1].Trim();

					// if we're already reading this object,
					// and we see another 'dn:' line, we
					// are done reading that object, so
					// commit it.
					if (attrName == "dn" && entryAttributes.ContainsKey("dn")) {
						CommitObject(parentEntry, entryAttributes);
						entryAttributes.Clear();
					}

					if (!entryAttributes.ContainsKey(attrName)) {
						entryAttributes[attrName] = new List<string>();
					}

					entryAttributes[attrName].Add(attrValue);
				}

				line = reader.ReadLine();
			}

			if (entryAttributes.Count > 0) {
				CommitObject(parentEntry, entryAttributes);
			}
		}

		private void CommitObject(IDirectoryEntry parent, Dictionary<string, IList<string>> attributes) {
			string changeType = attributes["changetype"][0];

			if (changeType == "add") {
				string schemaClass = attributes["objectClass"][0];
				string cn = "CN=" + attributes["cn"][0];

				CommitNewObject(parent, attributes, cn, schemaClass);
			} else if (changeType == "modify") {
				string dn = attributes["dn"][0];
				string cn = dn.Split(',')[0];

				CommitModification(parent, cn, attributes);
			} else {
				throw new Exception("Unsupported changeType: " + changeType);
			}
		}

		private void CommitNewObject(IDirectoryEntry parent, Dictionary<string, IList<string>> attributes, string cn, string schemaClass) {
			try {
				LogInfoFormat("Building object: {0}", cn);

				using (IDirectoryEntry child = parent.Children.Add(cn, schemaClass)) {
					foreach (string attrName in attributes.Keys) {

						// skip internal pseudo-attributes
						if (attrName == "cn" || attrName == "dn" || attrName == "objectClass" || attrName == "changetype")
							continue;

						// For each value entry of this attribute,
						foreach (string attrValue in attributes[attrName]) {
							child.Properties[attrName].Add(attrValue);
						}
					}
					child.CommitChanges();
				}
				parent.CommitChanges();
			} catch (System.DirectoryServices.DirectoryServicesCOMException x) {
				// If its an ALREADY EXISTS error, ignore it, unless we're supposed to halt on that error.
				if (x.ErrorCode != ADS_ALREADY_EXISTS || !ignoreAlreadyExists)
					throw;

				LogInfo("Object already existed.  The error is being ignored, according to the configuration.");
			}
		}
		
		private void CommitModification(IDirectoryEntry parent, string cn, Dictionary<string, IList<string>> attributes) {
			LogInfoFormat("Modifying object: {0}", cn);

			// This is not a nice way to implement this, but it does seem to work pretty good.

			using (IDirectoryEntry child = parent.Children.Find(cn)) {
				// Handle 'add' operations, which is a list of attribtues that MUST NOT
				// have a value set on the object yet... some modifications do this.
				if (attributes.ContainsKey("add")) {
					foreach (string attrName in attributes["add"]) {
						// For each value entry of this attribute
						foreach (string attrValue in attributes[attrName]) {
							LogInfoFormat("Adding {0}: {1}", attrName, attrValue);
							child.Properties[attrName].Add(attrValue);
						}
					}
				}

				// Handle 'replace' modifications, which is a list of attribtues that MUST
				// exist on the object yet already... erase them and start over.
				if (attributes.ContainsKey("replace")) {
					foreach (string attrName in attributes["replace"]) {
						IPropertyValueCollection val = child.Properties[attrName];
						val.Clear();

						// For each value entry of this attribute
						foreach (string attrValue in attributes[attrName]) {
							LogInfoFormat("Replacing {0}: {1}", attrName, attrValue);
							val.Add(attrValue);
						}
					}
				}

				child.CommitChanges();
			}
		}
	}
}
