using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using Microsoft.Win32;
using Melvator.AuthLite.AccessControl;
using Melvator.Util;

namespace Melvator.AuthLite.DataStore.WindowsRegistry
{
	/// <summary>
	/// Manages access to a Windows Registry API
	/// </summary>
	public class RegistryDataStore : IDataStore, IDisposable
	{
		/// <summary>
		/// Path to the key where all AuthLite keys are stored
		/// </summary>
		/// <remarks>
		/// The path is relative to by whatever base
		/// key is used to construct this object.
		/// </remarks>
		public const string KEY_PATH = @"Software\Example Vendor\AuthLite\LocalAuthenticationData";

		/// <summary>
		/// Path to the key where hashes are stored
		/// </summary>
		/// <remarks>
		/// Hashes are stored in a different path for read/write access to the
		/// registry to be controlled.
		/// </remarks>
		public const string HASH_PATH = @"Software\Example Vendor\AuthLite\LocalAuthenticationHashes";

		/// <summary>
		/// Path to the key where settings are stored
		/// </summary>
		public const string SETTINGS_PATH = @"Software\Example Vendor\AuthLite\Settings";

		/// <summary>
		/// Path to the key where encrypted keys are stored during the bootstrap process.
		/// </summary>
		public const string DPAPI_PATH = @"Software\Example Vendor\AuthLite\DpapiKeys";

		/// <summary>
		/// Path to the key where public id hashes map to domains and usernames
		/// </summary>
		public const string CACHE_KEY_MAPPING_PATH = @"Software\Example Vendor\AuthLite\CacheKeyMapping";

		/// <summary>
		/// Stores all <see cref="AuthLiteKey">keys</see>.
		/// </summary>
		private RegistryKey storeKey;

		/// <summary>
		/// Stores all <see cref="AuthLiteHash">hashes</see>.
		/// </summary>
		private RegistryKey hashKey;

		/// <summary>
		/// Stores all <see cref="AuthLiteSetting">settings</see>.
		/// </summary>
		private RegistryKey settingsKey;

		/// <summary>
		/// The key where encrypted keys are stored during the bootstrap process.
		/// </summary>
		private RegistryKey dpapiKey;

		/// <summary>
		/// The key where public id hashes map to domains and usernames
		/// </summary>
		private RegistryKey cacheKeyMapping;

		/// <summary>
		/// Default constructor.  Uses the <see cref="Registry.LocalMachine" />
		/// base key for storing data.
		/// </summary>
		public RegistryDataStore()
			: this(Registry.LocalMachine,
					KEY_PATH,
					HASH_PATH,
					SETTINGS_PATH,
					DPAPI_PATH,
			        CACHE_KEY_MAPPING_PATH)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="baseKey">
		/// Base key from which all operations will be performed.
		/// </param>
		/// <param name="keyPath">
		/// Path to the key where AuthLite data will be stored.
		/// </param>
		/// <param name="hashPath">
		/// Path to the key where password hashes will be stored.
		/// </param>
		/// <param name="settingsPath">
		/// Path to the key where settings will be stored.
		/// </param>
		/// <param name="dpapiPath">
		/// Path to the key where encrypted keys are stored during the bootstrap process.
		/// </param>
		/// <param name="cacheKeyMappingPath">
		/// Path to the key where public id hashes map to domains and usernames
		/// </param>
		public RegistryDataStore(RegistryKey baseKey, string keyPath, string hashPath, string settingsPath, string dpapiPath, string cacheKeyMappingPath)
		{
			RegistrySecurity systemRights = RegistryAccessControl.GetSecureRegistrySecurity();
			// CreateSubKey opens a key that already exists instead of failing, so a store that is
			// already populated can be constructed again.
			storeKey = baseKey.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, systemRights);
			hashKey = baseKey.CreateSubKey(hashPath, RegistryKeyPermissionCheck.ReadWriteSubTree, systemRights);
			settingsKey = baseKey.CreateSubKey(settingsPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
			dpapiKey = baseKey.CreateSubKey(dpapiPath, RegistryKeyPermissionCheck.ReadWriteSubTree, systemRights);
			cacheKeyMapping = baseKey.CreateSubKey(cacheKeyMappingPath, RegistryKeyPermissionCheck.ReadWriteSubTree, systemRights);

			// We need to do this because the RegistryKeyPermissionCheck.ReadWriteSubTree creates
			// keys that use the current process's security, not the supplied security on creation
			// and will continue to use the current process's security until explicitly set like we do.
			// Registry access control exists only on Windows (Mono's file registry throws here).
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				storeKey.SetAccessControl(systemRights);
				hashKey.SetAccessControl(systemRights);
				dpapiKey.SetAccessControl(systemRights);
				cacheKeyMapping.SetAccessControl(systemRights);
			}
		}

		/// <summary>
		/// Cleans up all registry keys
		/// </summary>
		~RegistryDataStore()
		{
			Dispose();
		}

		/// <summary>
		/// Connect to the data store.
		/// </summary>
		public void Connect()
		{
		}

		/// <summary>
		/// Release all data store resources.
		/// </summary>
		public void Dispose()
		{
			// Mono's file registry shares one handle among the open keys of a path, so closing these
			// would close them for every other store in the process; there they stay open.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;
			DisposeUtil.SafeDispose(storeKey);
			storeKey = null;
			DisposeUtil.SafeDispose(hashKey);
			hashKey = null;
			DisposeUtil.SafeDispose(settingsKey);
			settingsKey = null;
			DisposeUtil.SafeDispose(dpapiKey);
			dpapiKey = null;
			DisposeUtil.SafeDispose(cacheKeyMapping);
		}

		/// <summary>
		/// Create a new registry sub-key for the given public ID and
		/// populate it with the data
		/// </summary>
		/// <param name="publicId">
		/// The new key name to store data under.
		/// </param>
		/// <param name="dataToStore">
		/// All fields in this object will be stored as a value under the new
		/// registry key.
		/// </param>
		/// <param name="fieldsToStore">
		/// The flags indicating each field to store.
		/// </param>
		public void CreateAuthLiteKey(string publicId, AuthLiteKey dataToStore,
			AuthLiteKey.Fields fieldsToStore)
		{
			// The subkey must exist before StoreAuthLiteKey runs, because that method opens it by
			// name and throws when it is missing. Creating an ID that already exists keeps its
			// current values and overwrites only the flagged fields.
			storeKey.CreateSubKey(publicId).Close();
			StoreAuthLiteKey(publicId, dataToStore, fieldsToStore);
		}

		/// <summary>
		/// Retrieve a specified key from the local data store.
		/// </summary>
		/// <param name="publicId">
		/// The public ID of the key to retrieve.
		/// </param>
		/// <param name="requestedFields">
		/// Flags specifying which fields to retrieve.
		/// </param>
		/// <returns>
		/// An AuthLiteKey object populated with the specified fields,
		/// or null if the data for the given public ID does not
		/// exist.
		/// </returns>
		public AuthLiteKey RetrieveAuthLiteKey(string publicId, AuthLiteKey.Fields requestedFields)
		{
			AuthLiteKey data;

			// The key is opened read-only. A public ID with no subkey gives null here, and the
			// method then returns null instead of throwing.
			using (RegistryKey regKeyForPublicId = storeKey.OpenSubKey(publicId, false))
			{
				if (regKeyForPublicId == null)
				{
					// The key does not exist so return null
					data = null;
				}
				else
				{
					data = new AuthLiteKey();
					// Make sure 'RequestedFields' is set before we call 'ForEachSetFlag'
					// since the data store uses the 'RequestedFields' property of the AuthLiteKey
					data.RequestedFields = requestedFields;
					// Only the flags in requestedFields are read. Fields that are not requested
					// keep their defaults on the returned object.
					ForEachSetFlag(data, regKeyForPublicId, true);
				}
			}

			return data;
		}

		/// <summary>
		/// Retrieve all public IDs matching the given username and
		/// domain from the local data store.
		/// </summary>
		/// <param name="requestedFields">
		/// Flags specifying which fields to retrieve.
		/// </param>
		/// <returns>
		/// A list of AuthLiteKey objects populated with the specified fields.
		/// </returns>
		public IList<AuthLiteKey> RetrieveAuthLiteKeys(string username, string domain, AuthLiteKey.Fields requestedFields)
		{
			List<AuthLiteKey> retVal = new List<AuthLiteKey>();
			// Every stored public ID is opened and read, so the cost of this lookup grows with the
			// number of keys in the store.
			IList<string> publicIds = ListAuthLiteKeys();

			// Add the fields really need to look up the keys for the user we want to match
			requestedFields |= AuthLiteKey.Fields.Domain
							| AuthLiteKey.Fields.Username;
			AuthLiteKey key;

			foreach (string id in publicIds)
			{
				key = RetrieveAuthLiteKey(id, requestedFields);
				// Both comparisons use the current culture and ignore case, so "ALICE" matches
				// "alice". string.Compare treats two nulls as equal, so a null username matches
				// only a key with no Username value. A null domain matches any domain.
				if (string.Compare(username, key.Username, StringComparison.CurrentCultureIgnoreCase) == 0 &&
					(domain == null || string.Compare(domain, key.Domain, StringComparison.CurrentCultureIgnoreCase) == 0))
				{
					retVal.Add(key);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Store data to the local data store.
		/// </summary>
		/// <param name="publicId">
		/// The public ID of the data to store data to.
		/// </param>
		/// <param name="dataToStore">
		/// The data to store.
		/// </param>
		/// <param name="fieldsToStore">
		/// Flags specifying which fields to store.
		/// </param>
		public void StoreAuthLiteKey(string publicId, AuthLiteKey dataToStore,
			AuthLiteKey.Fields fieldsToStore)
		{
			using (RegistryKey regKeyForPublicId = storeKey.OpenSubKey(publicId, true))
			{
				if (regKeyForPublicId == null)
				{
					// The 'publicId' key does not exist
					throw new DataStoreException("Public ID does not exist in data store: " + publicId);
				}

				// Set the fields we want to store
				dataToStore.RequestedFields = fieldsToStore;
				// Fields whose value is null are skipped, so a store never removes a value already
				// in the registry. This call also leaves fieldsToStore in the caller's
				// RequestedFields.
				ForEachSetFlag(dataToStore, regKeyForPublicId, false);
			}
		}

		/// <summary>
		/// Remove the given entry from the registry.
		/// </summary>
		/// <param name="publicId">
		/// The publicId of the entry to remove.
		/// </param>
		public void RemoveAuthLiteKey(string publicId)
		{
			try
			{
				// With throwOnMissingSubKey set, a missing ID raises ArgumentException, which is
				// rethrown as DataStoreException. InvalidOperationException, raised when the
				// subkey has child subkeys, is not caught here.
				storeKey.DeleteSubKey(publicId, true);
			}
			catch (ArgumentException e)
			{
				throw new DataStoreException(string.Format("Could not remove data for ID: {0}:", publicId), e);
			}
		}

		/// <summary>
		/// Return a list of all identifiers in the data store.
		/// </summary>
		/// <returns>
		/// All identifiers current in the store.
		/// </returns>
		public IList<string> ListAuthLiteKeys()
		{
			// Each stored public ID is one subkey name, returned in registry enumeration order.
			return new List<string>(storeKey.GetSubKeyNames());
		}

		/// <summary>
		/// Create a setting in the setting datastore.
		/// </summary>
		/// <param name="setting">
		/// The <see cref="AuthLiteSetting" /> to create.
		/// </param>
		/// <exception cref="DataStoreException">
		/// If the setting already exists.
		/// </exception>
		public void CreateSetting(AuthLiteSetting setting)
		{
			// Any value under this name counts as existing, whatever its registry kind.
			if (settingsKey.GetValue(setting.Name) != null)
			{
				throw new DataStoreException(string.Format(
					"Could not create setting because it already exists: {0}",
					setting.Name));
			}

			// Settings are written as REG_SZ, so RetrieveSetting can read them back.
			settingsKey.SetValue(setting.Name, setting.Value, RegistryValueKind.String);
		}

		/// <summary>
		/// Retrieves a setting from the setting datastore.
		/// </summary>
		/// <param name="name">
		/// The name of the setting to retrieve.
		/// </param>
		/// <returns>
		/// <see cref="AuthLiteSetting" /> object containing all information associated
		/// with the requested setting, or null if the setting does
		/// not exist.
		/// </returns>
		public AuthLiteSetting RetrieveSetting(string name)
		{
			AuthLiteSetting          retVal;
			// "as string" makes a value of another kind, such as a DWORD, read as missing here.
			// CreateSetting still sees that name as taken, because it tests for any non-null
			// value.
			string               value = settingsKey.GetValue(name) as string;

			if (value == null)
			{
				retVal = null;
			}
			else
			{
				retVal = new AuthLiteSetting(name, value);
			}

			return retVal;
		}

		/// <summary>
		/// Store changes to an existing setting.
		/// </summary>
		/// <param name="setting">
		/// The new settings & value to store.
		/// </param>
		/// <exception cref="DataStoreException">
		/// If the setting does not exist.
		/// </exception>
		public void StoreSetting(AuthLiteSetting setting)
		{
			if (settingsKey.GetValue(setting.Name) == null)
			{
				throw new DataStoreException(string.Format(
					"Could not store setting because it does not exist: {0}",
					setting.Name));
			}

			settingsKey.SetValue(setting.Name, setting.Value, RegistryValueKind.String);
		}

		/// <summary>
		/// Get a list of all identifiers in the setting datastore.
		/// </summary>
		/// <returns>
		/// All identifiers in the store.
		/// </returns>
		public IList<string> ListSettings()
		{
			// Each setting is a named value on one key, not a subkey, so the value names are
			// listed.
			return new List<string>(settingsKey.GetValueNames());
		}

		/// <summary>
		/// Store a hash
		/// </summary>
		/// <param name="hash">
		/// The <see cref="AuthLiteHash" /> to create.
		/// </param>
		public void CreateHash(AuthLiteHash hash)
		{
			using (RegistryKey userHashKey = CreateHashKey(hash.Username, hash.Domain))
			{
				// SetValue chooses the kind from the runtime type of PasswordHash. RetrieveHash
				// reads it back with "as string", so only string hashes come back intact.
				userHashKey.SetValue("Hash", hash.PasswordHash);
			}
		}

		/// <summary>
		/// Retrieve a password hash for the given user name and domain.
		/// </summary>
		/// <param name="username">
		/// The user name associated with the password.
		/// </param>
		/// <param name="domain">
		/// The domain associated with the password.
		/// </param>
		/// <returns>
		/// An <see cref="AuthLiteHash" /> containing all information associated
		/// with the requested password hash.
		/// </returns>
		public AuthLiteHash RetrieveHash(string username, string domain)
		{
			// Null names return null before any path is built, so a path such as "CORP\" is never
			// formed.
			if (username == null ||
				domain == null)
			{
				return null;
			}

			AuthLiteHash retVal = null;

			using (RegistryKey hashForUserKey = OpenHashKey(username, domain))
			{
				if (hashForUserKey != null)
				{
					retVal = new AuthLiteHash();
					retVal.Username = username;
					retVal.Domain = domain;
					// PasswordHash is null when "Hash" is absent or not a string. A non-null
					// result is still returned whenever the user's key exists.
					retVal.PasswordHash = hashForUserKey.GetValue("Hash") as string;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Store a password hash.  Stores or overwrites hash data associated
		/// with the user name and domain in the data store.
		/// </summary>
		/// <param name="hash">
		/// The password hash to store.
		/// </param>
		public void StoreHash(AuthLiteHash hash)
		{
			CreateHash(hash);
		}

		/// <summary>
		/// Remove data associated with the given user name and
		/// domain from the data store.  If no entry exists in the
		/// data store for the given user name and domain, the method
		/// returns normally.
		/// </summary>
		/// <param name="username">
		/// The user name to remove from the data store.
		/// </param>
		/// <param name="domain">
		/// The domain name to remove from the data store.
		/// </param>
		public void RemoveHash(string username, string domain)
		{
			string keyPath = ConstructHashKeyPath(username, domain);
			bool hashOwnerExists;
			// The existence check makes removing an absent user a no-op. DeleteSubKeyTree throws
			// ArgumentException for a path that does not exist.
			using (RegistryKey hashOwnerKey = hashKey.OpenSubKey(keyPath, false))
			{
				hashOwnerExists = hashOwnerKey != null;
			}

			if (hashOwnerExists)
			{
				// Only the username level is deleted. The domain key stays even when it becomes
				// empty, so ListHashes can report a domain with an empty list.
				hashKey.DeleteSubKeyTree(keyPath);
			}
		}

		/// <summary>
		/// List all hashes.
		/// </summary>
		/// <returns>
		/// A map to the hashes stored.
		/// </returns>
		public IDictionary<string, IList<string>> ListHashes()
		{
			Dictionary<string, IList<string>> retVal = new Dictionary<string, IList<string>>();
			foreach (string domain in hashKey.GetSubKeyNames())
			{
				using (RegistryKey domainKey = hashKey.OpenSubKey(domain))
				{
					List<string> usernamesForDomain = new List<string>();
					retVal[domain] = usernamesForDomain;
					foreach (string username in domainKey.GetSubKeyNames())
					{
						usernamesForDomain.Add(username);
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Utility function to iterate through every <see cref="AuthLiteKey.Fields" />,
		/// check if it is set, or get/set it in the registry as appropriate.
		/// </summary>
		/// <param name="data">
		/// The data object to base set/get changes from/to.
		/// </param>
		/// <param name="key">
		/// The <see cref="RegistryKey" /> to GET or SET the flags from.
		/// </param>
		/// <param name="isReading">
		/// If true, we're reading from the registry.  If not,
		/// we're writing to it.
		/// </param>
		private void ForEachSetFlag(AuthLiteKey data, RegistryKey key, bool isReading)
		{
			// Enum.GetValues returns every defined member, including combined ones. The
			// (RequestedFields & flag) == flag test needs all of a member's bits, so a combined
			// member passes only when each of its bits is requested.
			AuthLiteKey.Fields[] allFlags = (AuthLiteKey.Fields[])
					Enum.GetValues(typeof(AuthLiteKey.Fields));
			foreach (AuthLiteKey.Fields flag in allFlags)
			{
				// We don't iterate these flags - they're either used in the other
				// utility functions or are not direct flags
				if (flag != AuthLiteKey.Fields.None &&
					flag != AuthLiteKey.Fields.RequestedFields &&
					flag != AuthLiteKey.Fields.All)
				{
					if ((data.RequestedFields & flag) == flag)
					{
						if (isReading)
						{
							SetDataValueFromRegistry(data, flag, key);
						}
						else
						{
							StoreDataValueToRegistry(data, flag, key);
						}
					}
				}
			}
		}

		/// <summary>
		/// Given a <see cref="AuthLiteKey" /> object and a <see cref="RegistryKey" />,
		/// read in the corresponding value and populate the AuthLiteKey with the value.
		/// </summary>
		/// <param name="data">
		/// The <see cref="AuthLiteKey" /> object to populate with the data.
		/// </param>
		/// <param name="field">
		/// The <see cref="AuthLiteKey.Fields" /> denoting which field we're retrieving.
		/// </param>
		/// <param name="key">
		/// The <see cref="RegistryKey" /> to read the values from.
		/// </param>
		private void SetDataValueFromRegistry(AuthLiteKey data, AuthLiteKey.Fields field, RegistryKey key)
		{
			// Get the value for the flag name in the Registry
			object value = GetValue(field, key);

			switch (field)
			{
				case AuthLiteKey.Fields.Username:
					data.Username = ConvertToStringOrNull(value);
					break;
				case AuthLiteKey.Fields.Domain:
					data.Domain = ConvertToStringOrNull(value);
					break;
				case AuthLiteKey.Fields.OtpCounter:
					// Convert.ToInt32 accepts a DWORD or a numeric string. It throws
					// FormatException for non-numeric text and OverflowException for a QWORD
					// outside the int range.
					data.OtpCounter = ConvertToInt32OrNull(value);
					break;
				case AuthLiteKey.Fields.Timestamp:
					data.Timestamp = ConvertToInt32OrNull(value);
					break;
				case AuthLiteKey.Fields.AesKey:
					data.AesKey = ConvertToStringOrNull(value);
					break;
				case AuthLiteKey.Fields.PublicId:
					// PublicId has no stored value. It comes from the last segment of the subkey's
					// full name, so "...\LocalAuthenticationData\ab12" gives "ab12".
					data.PublicId = key.Name.Substring(key.Name.LastIndexOf('\\') + 1);
					break;
				case AuthLiteKey.Fields.SecretId:
					data.SecretId = ConvertToStringOrNull(value);
					break;
				case AuthLiteKey.Fields.PublicIdReadable:
					data.PublicIdReadable = ConvertToStringOrNull(value);
					break;
				case AuthLiteKey.Fields.ChallengeSecret:
					data.ChallengeSecret = ConvertToStringOrNull(value);
					break;
				case AuthLiteKey.Fields.SerialNumber:
					data.SerialNumber = ConvertToInt32OrNull(value);
					break;
				case AuthLiteKey.Fields.OathSecret:
					data.OathSecret = ConvertToStringOrNull(value);
					break;
				case AuthLiteKey.Fields.OathInterval:
					data.OathInterval = ConvertToInt32OrNull(value);
					break;
				case AuthLiteKey.Fields.OathDrift:
					data.OathDrift = ConvertToInt32OrNull(value);
					break;
				case AuthLiteKey.Fields.DescriptiveID:
					data.DescriptiveID = ConvertToStringOrNull(value);
					break;
				case AuthLiteKey.Fields.CounterUpdateTimeStamp:
					// Kept as DateTime.ToBinary, so the kind (UTC or local) comes back too.
					if (value != null)
					{
						data.CounterUpdateTimestamp = DateTime.FromBinary(Convert.ToInt64(value));
					}
					break;
			}
		}

		/// <summary>
		/// Stringifies <paramref name="value" /> if it is not null,
		/// returning its string representation.  Otherwise, returns
		/// null.
		/// </summary>
		/// <param name="value">
		/// The value to verify and stringify.
		/// </param>
		/// <returns>
		/// The string representation of <paramref name="value" />
		/// if it is not null, otherwise null.
		/// </returns>
		private string ConvertToStringOrNull(object value)
		{
			if (value != null)
			{
				return Convert.ToString(value);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Converts <paramref name="value" /> to <see cref="Int32" /> if it is not null,
		/// returning its integer representation.  Otherwise, returns
		/// null.
		/// </summary>
		/// <param name="value">
		/// The value to verify and convert to an integer.
		/// </param>
		/// <returns>
		/// The integer representation of <paramref name="value" />
		/// if it is not null, otherwise null.
		/// </returns>
		private int? ConvertToInt32OrNull(object value)
		{
			if (value != null)
			{
				return Convert.ToInt32(value);
			}
			else
			{
				return null;
			}
		}

		private uint? ConvertToUInt32OrNull(object value)
		{
			if (value != null)
			{
				return Convert.ToUInt32(value);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Given a <see cref="AuthLiteKey.Fields" /> and a <see cref="RegistryKey" />,
		/// gets the <see cref="RegistryKey" /> value with the name represented
		/// by <paramref name="field" />.
		/// </summary>
		/// <param name="field">
		/// The <see cref="AuthLiteKey.Fields" /> flag specifying which field to read.
		/// </param>
		/// <param name="key">
		/// The <see cref="RegistryKey" /> to read the value from.
		/// </param>
		private object GetValue(AuthLiteKey.Fields field, RegistryKey key)
		{
			// The value name is the enum member's name, so Fields.OtpCounter is stored under
			// "OtpCounter". Renaming a member changes the name looked up, and values already
			// stored under the old name are no longer read. DoNotExpandEnvironmentNames returns
			// REG_EXPAND_SZ text such as "%TEMP%" as written instead of substituting it.
			return key.GetValue(field.ToString(), null, RegistryValueOptions.DoNotExpandEnvironmentNames);
		}

		/// <summary>
		/// Based on <see cref="AuthLiteKey.Fields" />, store a value in the Registry under the
		/// given <see cref="RegistryKey" />.
		/// </summary>
		/// <param name="data">
		/// The <see cref="AuthLiteKey" /> object to read values from.
		/// </param>
		/// <param name="field">
		/// The <see cref="AuthLiteKey.Fields" /> flag to store the value of.
		/// </param>
		/// <param name="key">
		/// The <see cref="RegistryKey" /> to SET the value under.
		/// </param>
		private void StoreDataValueToRegistry(AuthLiteKey data, AuthLiteKey.Fields field, RegistryKey key)
		{
			object value;

			switch (field)
			{
				case AuthLiteKey.Fields.Username:
					value = data.Username;
					break;
				case AuthLiteKey.Fields.Domain:
					value = data.Domain;
					break;
				case AuthLiteKey.Fields.OtpCounter:
					value = data.OtpCounter;
					break;
				case AuthLiteKey.Fields.Timestamp:
					value = data.Timestamp;
					break;
				case AuthLiteKey.Fields.AesKey:
					value = data.AesKey;
					break;
				case AuthLiteKey.Fields.PublicId:
					value = null;
					break;
				case AuthLiteKey.Fields.SecretId:
					value = data.SecretId;
					break;
				case AuthLiteKey.Fields.PublicIdReadable:
					value = data.PublicIdReadable;
					break;
				case AuthLiteKey.Fields.ChallengeSecret:
					value = data.ChallengeSecret;
					break;
				case AuthLiteKey.Fields.SerialNumber:
					value = data.SerialNumber;
					break;
				case AuthLiteKey.Fields.OathSecret:
					value = data.OathSecret;
					break;
				case AuthLiteKey.Fields.OathInterval:
					value = data.OathInterval;
					break;
				case AuthLiteKey.Fields.OathDrift:
					value = data.OathDrift;
					break;
				case AuthLiteKey.Fields.DescriptiveID:
					value = data.DescriptiveID;
					break;
				case AuthLiteKey.Fields.CounterUpdateTimeStamp:
					value = data.CounterUpdateTimestamp.ToBinary().ToString(System.Globalization.CultureInfo.InvariantCulture);
					break;
				default:
					value = null;
					break;
			}

			// Null values are not written. A null int? boxes to null, so an unset OtpCounter,
			// Timestamp or SerialNumber leaves the stored value unchanged.
			if (value != null)
			{
				// SetValue picks the registry kind from the runtime type: strings become REG_SZ
				// and boxed ints become REG_DWORD.
				key.SetValue(field.ToString(), value);
			}
		}

		/// <summary>
		/// Constructs a path relative to <see cref="hashKey" />
		/// specifying where to store/retrieve password hashes for the
		/// given user name and domain.
		/// </summary>
		/// <param name="username">
		/// The user name.
		/// </param>
		/// <param name="domain">
		/// The domain.
		/// </param>
		/// <returns>
		/// A path relative to <see cref="hashKey" /> specifying where
		/// to store/retrieve password hashes.
		/// </returns>
		private string ConstructHashKeyPath(string username, string domain)
		{
			// Domain "CORP" and user "alice" give "CORP\alice". A backslash inside either part
			// adds another key level.
			return domain + @"\" + username;
		}

		/// <summary>
		/// Constructs a <see cref="RegistryKey" /> that will contain a stored
		/// password hash for the given user name and domain.  If the key already
		/// exits, it will be opened for writing.  If it doesn't exist, it will
		/// be created.
		/// </summary>
		/// <param name="username">
		/// The user name.
		/// </param>
		/// <param name="domain">
		/// The domain.
		/// </param>
		/// <returns>
		/// An open, writable <see cref="RegistryKey" /> that must be
		/// dispoed by the caller to the user name & domain for which
		/// to set the password hash.
		/// </returns>
		private RegistryKey CreateHashKey(string username, string domain)
		{
			return hashKey.CreateSubKey(ConstructHashKeyPath(username, domain));
		}

		/// <summary>
		/// Constructs a <see cref="RegistryKey" /> for retrieving password hash
		/// data for the given user name and domain.
		/// </summary>
		/// <param name="username">
		/// The user name.
		/// </param>
		/// <param name="domain">
		/// The domain.
		/// </param>
		/// <returns>
		/// An open, readonly <see cref="RegistryKey" /> that must be
		/// disposed by the caller, containing the passsword hash for
		/// the given user name and domain.
		/// </returns>
		private RegistryKey OpenHashKey(string username, string domain)
		{
			// The key is opened read-only. The result is null when the user has no stored hash.
			return hashKey.OpenSubKey(ConstructHashKeyPath(username, domain));
		}

		/// <summary>
		/// Constructs a <see cref="RegistryKey" /> for storing encrypted keys during the bootstrap process.
		/// If the key already exits, it will be opened for writing.  If it doesn't exist, it will
		/// be created.
		/// </summary>
		/// <param name="serialNumber">
		/// The device serial number to associate the public ID mapping to.
		/// </param>
		/// <returns>
		/// An open, writable <see cref="RegistryKey" /> that must be disposed by the caller to store the
		/// encrypted key.
		/// </returns>
		private RegistryKey CreateDpapiKey(string serialNumber)
		{
			return dpapiKey.CreateSubKey(serialNumber);
		}

		/// <summary>
		/// Constructs a <see cref="RegistryKey" /> for retrieving a specific
		/// serial number.
		/// </summary>
		/// <param name="serialNumber">
		/// The serial number to retrieve.
		/// </param>
		/// <returns>
		/// An open, readonly <see cref="RegistryKey" /> that must be
		/// disposed by the caller, containing the serial number for
		/// the given serial number.
		/// </returns>
		private RegistryKey OpenDpapiKey(string serialNumber)
		{
			// The key is opened read-only. The result is null when the serial number has no entry.
			return dpapiKey.OpenSubKey(serialNumber);
		}

		/// <summary>
		/// Constructs a <see cref="RegistryKey" /> for storing cache key mappings.
		/// If the key already exits, it will be opened for writing.  If it doesn't exist, it will
		/// be created.
		/// </summary>
		/// <param name="publicIdHash">
		/// The public ID hash to associate the domain and username mapping to.
		/// </param>
		/// <returns>
		/// An open, writable <see cref="RegistryKey" /> that must be disposed by the caller to store the
		/// cache key mapping.
		/// </returns>
		private RegistryKey CreateCacheKey(string publicIdHash)
		{
			return cacheKeyMapping.CreateSubKey(publicIdHash);
		}

		/// <summary>
		/// Constructs a <see cref="RegistryKey" /> for retrieving a cached key mapping.
		/// </summary>
		/// <param name="publicIdHash">
		/// The public ID hash to retrieve the mapping for.
		/// </param>
		/// <returns>
		/// An open, readonly <see cref="RegistryKey" /> that must be
		/// disposed by the caller, containing the mapping for
		/// the given public ID hash.
		/// </returns>
		private RegistryKey OpenCacheKey(string publicIdHash)
		{
			// The key is opened read-only. The result is null when no mapping exists for the hash.
			return cacheKeyMapping.OpenSubKey(publicIdHash);
		}

		#region Adapter

		/// <summary>
		/// Entries already held by this domain and user are deleted first. Serial numbers missing
		/// from serialNumbersAndKeys are therefore dropped, not kept.
		/// </summary>
		public void SetDpapiKeysForUser(string domain, string username, string commonChallenge, IList<KeyValuePair<string, string>> serialNumbersAndKeys)
		{
			// Remove existing keys for this domain & username
			foreach (string sn in ListDpapiKeys())
			{
				AuthLiteDpapiKey           dpapiKey = RetrieveDpapiKey(sn);
				// The match ignores case in the current culture. A request without a domain (a
				// user of this computer's domain) is kept with an empty domain.
				if (string.Compare(dpapiKey.Domain, domain ?? "", true) == 0
						&& string.Compare(dpapiKey.Username, username, true) == 0)
				{
					// "this." is required because the local variable dpapiKey hides the field of
					// the same name.
					this.dpapiKey.DeleteSubKeyTree(sn);
				}
			}

			foreach (KeyValuePair<string, string> snAndKey in serialNumbersAndKeys)
			{
				// CreateSubKey opens an existing serial-number key as well, so a serial number
				// stored under another user is rewritten with this user's values.
				using (RegistryKey regKeyForSerialNumber = CreateDpapiKey(snAndKey.Key))
				{
					if (regKeyForSerialNumber != null)
					{
						regKeyForSerialNumber.SetValue("Domain", domain ?? "");
						regKeyForSerialNumber.SetValue("Username", username);
						// Every serial number in one call is stored with the same commonChallenge.
						regKeyForSerialNumber.SetValue("Challenge", commonChallenge);
						regKeyForSerialNumber.SetValue("EncryptedKey", snAndKey.Value);
					}
				}
			}
		}

		public AuthLiteDpapiKey RetrieveDpapiKey(string serialNumber)
		{
			AuthLiteDpapiKey retVal = null;

			using (RegistryKey regKeyForSN = OpenDpapiKey(serialNumber))
			{
				if (regKeyForSN != null)
				{
					retVal = new AuthLiteDpapiKey();
					retVal.Domain = regKeyForSN.GetValue("Domain") as string;
					retVal.Username = regKeyForSN.GetValue("Username") as string;
					retVal.Challenge = regKeyForSN.GetValue("Challenge") as string;
					retVal.EncryptedKey = regKeyForSN.GetValue("EncryptedKey") as string;
				}
			}

			return retVal;
		}

		public IList<string> ListDpapiKeys()
		{
			return new List<string>(dpapiKey.GetSubKeyNames());
		}

		public IList<string> ListDpapiKeys(string domain, string username)
		{
			// A null or empty domain matches keys in any domain. The username is required, because
			// ToLower is called on it directly.
			bool isDomainSet = !string.IsNullOrEmpty(domain);
			string domainLower = null;
			if (isDomainSet)
			{
				domainLower = domain.ToLower();
			}
			string        usernameLower = username.ToLower();
			IList<string>        allDpapiKeys = ListDpapiKeys();
			IList<string>        retVal = new List<string>();

			foreach (string sn in allDpapiKeys)
			{
				AuthLiteDpapiKey           dpapiKey = RetrieveDpapiKey(sn);

				// Username is always specified
				if (usernameLower == dpapiKey.Username.ToLower())
				{
					// If domain is not set, we're using the computer's domain
					// so these keys will automatically be in that domain
					// If domain is set, it must match
					if (!isDomainSet ||
							(domainLower == dpapiKey.Domain.ToLower()))
					{
						retVal.Add(sn);
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// A repeated call for the same publicIdHash replaces Domain and Username.
		/// </summary>
		public void CacheKeyMapping(string publicIdHash, string domain, string username)
		{
			using (RegistryKey regKey = CreateCacheKey(publicIdHash))
			{
				if (regKey != null)
				{
					regKey.SetValue("Domain", domain);
					regKey.SetValue("Username", username);
				}
			}
		}

		/// <summary>
		/// Only Domain and Username are filled in. Every other field of the returned key keeps its
		/// default.
		/// </summary>
		public AuthLiteKey RetrieveCachedKeyMapping(string publicIdHash)
		{
			AuthLiteKey retVal = null;

			using (RegistryKey regKeyForIdHash = OpenCacheKey(publicIdHash))
			{
				if (regKeyForIdHash != null)
				{
					retVal = new AuthLiteKey();
					retVal.Domain = regKeyForIdHash.GetValue("Domain") as string;
					retVal.Username = regKeyForIdHash.GetValue("Username") as string;
				}
			}

			return retVal;
		}

		#endregion

		#region IDataStore Members	
		/// <summary>
		/// This store keeps no computer records, so every computer operation throws
		/// NotSupportedException.
		/// </summary>
		public void CreateComputer(AuthLiteComputer computer)
		{
			throw new NotSupportedException();
		}

		public AuthLiteComputer RetrieveComputer(string computername)
		{
			throw new NotSupportedException();
		}

		public IList<AuthLiteComputer> RetrieveComputers(byte[] ipaddress)
		{
			throw new NotSupportedException();
		}

		public void StoreComputer(AuthLiteComputer computer)
		{
			throw new NotSupportedException();
		}

		public void RemoveComputer(string computername)
		{
			throw new NotSupportedException();
		}

		public IList<string> ListComputers()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The local store has no new-users (bootstrap) group, so there is nothing to add the
		/// user to.
		/// </summary>
		public void AddUserToBootstrap(string username, string domain)
		{
		}

		#endregion
	}
}
