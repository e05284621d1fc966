using System.Collections.Generic;

namespace Melvator.AuthLite.DataStore
{
    /// <summary>
    /// A store of AuthLite keys, settings, password hashes, computers, bootstrap
    /// (DPAPI) keys and cached key mappings. Implemented by the directory store and
    /// the registry store; the programs reach either one through this interface.
    /// </summary>
    public interface IDataStore
    {
        /// <summary>
        /// Connect to the data store.
        /// </summary>
        void Connect();

        #region keys

        void CreateAuthLiteKey(string publicId, AuthLiteKey dataToStore, AuthLiteKey.Fields fieldsToStore);

        /// <returns>The key with the requested fields, or null if there is none.</returns>
        AuthLiteKey RetrieveAuthLiteKey(string publicIdHash, AuthLiteKey.Fields requestedFields);

        /// <summary>
        /// All keys of a user. A null domain matches keys in any domain.
        /// </summary>
        IList<AuthLiteKey> RetrieveAuthLiteKeys(string username, string domain, AuthLiteKey.Fields requestedFields);

        void StoreAuthLiteKey(string publicIdHash, AuthLiteKey dataToStore, AuthLiteKey.Fields fieldsToStore);

        void RemoveAuthLiteKey(string publicIdHash);

        IList<string> ListAuthLiteKeys();

        #endregion

        #region settings

        void CreateSetting(AuthLiteSetting setting);

        /// <returns>The setting, or null if there is none.</returns>
        AuthLiteSetting RetrieveSetting(string name);

        void StoreSetting(AuthLiteSetting setting);

        IList<string> ListSettings();

        #endregion

        #region hashes

        void CreateHash(AuthLiteHash hash);

        /// <returns>The hash, or null if there is none.</returns>
        AuthLiteHash RetrieveHash(string username, string domain);

        void StoreHash(AuthLiteHash hash);

        void RemoveHash(string username, string domain);

        /// <returns>User names by domain.</returns>
        IDictionary<string, IList<string>> ListHashes();

        #endregion

        #region computers

        void CreateComputer(AuthLiteComputer computer);

        AuthLiteComputer RetrieveComputer(string computername);

        IList<AuthLiteComputer> RetrieveComputers(byte[] ipaddress);

        void StoreComputer(AuthLiteComputer computer);

        void RemoveComputer(string computername);

        IList<string> ListComputers();

        #endregion

        /// <summary>
        /// Add a user to the configured bootstrap group.
        /// </summary>
        void AddUserToBootstrap(string username, string domain);

        #region bootstrap keys and cached key mappings

        void SetDpapiKeysForUser(string domain, string username, string commonChallenge, IList<KeyValuePair<string, string>> serialNumbersAndKeys);

        AuthLiteDpapiKey RetrieveDpapiKey(string serialNumber);

        /// <summary>
        /// Serial numbers of a user's bootstrap keys. A null or empty domain matches any domain.
        /// </summary>
        IList<string> ListDpapiKeys(string domain, string username);

        void CacheKeyMapping(string publicIdHash, string domain, string username);

        /// <returns>A key holding only Domain and Username, or null if there is no mapping.</returns>
        AuthLiteKey RetrieveCachedKeyMapping(string publicIdHash);

        #endregion
    }
}
