using System;
using System.Collections.Generic;

using log4net;

using Melvator.YubiAuth;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Service.MessageHandlers
{
    /// <summary>
    /// Factory for <see cref="RetrieveDpapiKeyMessageHandler"/> instances.
    /// </summary>
    public class RetrieveDpapiKeyMessageHandlerFactory
        : SimpleMessageHandlerFactory<RetrieveDpapiKeyMessageHandler>
    {}

    /// <summary>
    /// A simple no-frills handler that retrieves stored DPAPI key information.
    /// </summary>
    public class RetrieveDpapiKeyMessageHandler : MessageHandlerBase, IMessageHandler
    {
        /// <summary>
        /// Log instance for this type.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(RetrieveDpapiKeyMessageHandler));

        /// <summary>
        /// Security context settings during handling.
        /// </summary>
        IAuthContext context;
        
        /// <summary>
        /// Safely dispose.
        /// </summary>
        public virtual void Dispose()
        {}

        /// <summary>
        /// Processes the message.
        /// </summary>
        /// <param name="message">Request message.</param>
        /// <param name="context">Auth context for operation.</param>
        /// <returns>The response message.</returns>
        public virtual AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
        {
            // Kept in a field that every call overwrites.
            this.context = context;
            
            //
            // Request handed on from parent calling method.
            //
            
            AuthLiteRetrieveDpapiKeyRequest request = message.RetrieveDpapiKeyRequestMessage;
            
            //
            // Response starts here.
            //
            
            AuthLiteMessage responseMessage = new AuthLiteMessage();
            AuthLiteRetrieveDpapiKeyResponse response = new AuthLiteRetrieveDpapiKeyResponse();
            responseMessage.RetrieveDpapiKeyResponseMessage = response;
            
            // A non-empty username selects list mode, and SerialNumber is then ignored. This mode
            // only reports whether keys exist; it returns no key material.
            if(!String.IsNullOrEmpty(request.Username))
            {
                // Request for a list of keys for the user.
                
                IList<string> keys = this.context.DataStore.ListDpapiKeys(request.Domain, request.Username);
                
                // For an empty list the status is NotPresent and Domain and Username stay unset.
                if(0 < keys.Count)
                {
                    response.Domain = request.Domain;
                    response.Username = request.Username;
                    response.Status = AuthLiteRetrieveDpapiKeyStatus.Success;
                }
                else
                {
                    response.Status = AuthLiteRetrieveDpapiKeyStatus.NotPresent;
                }
            }
            else
            {
                // Retrieving the user, challenge, serial number, and encrypted DPAPI key.
    
                AuthLiteDpapiKey dpapiKey = this.context.DataStore.RetrieveDpapiKey(request.SerialNumber.ToString());
                
                // Null means no key is stored under that serial number's string form.
                if(null != dpapiKey)
                {
                    response.Domain = dpapiKey.Domain;
                    response.Username = dpapiKey.Username;
                    // The store keeps the challenge and key as hex strings, written by
                    // SetDpapiKeysMessageHandler through Hex.Encode, so they are decoded back to
                    // bytes here.
                    response.Challenge = Hex.Decode(dpapiKey.Challenge);
                    response.EncryptedKey = Hex.Decode(dpapiKey.EncryptedKey);
                    response.Status = AuthLiteRetrieveDpapiKeyStatus.Success;
                }
                else
                {
                    response.Status = AuthLiteRetrieveDpapiKeyStatus.NotPresent;
                }
            }
            
            return responseMessage;
        }
    }

    /// <summary>
    /// Factory for SetDpapiKeysMessageHandler instances.
    /// </summary>
    public class SetDpapiKeysMessageHandlerFactory
        : SimpleMessageHandlerFactory<SetDpapiKeysMessageHandler>
    {}
    
    /// <summary>
    /// Stores one encrypted DPAPI key per serial number for a user, with all of them sharing a
    /// single challenge.
    /// </summary>
    public class SetDpapiKeysMessageHandler : MessageHandlerBase, IMessageHandler
    {
        /// <summary>
        /// Log instance for this type.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(SetDpapiKeysMessageHandler));

        /// <summary>
        /// Security context settings during handling.
        /// </summary>
        IAuthContext context;

        /// <summary>
        /// Safely dispose.
        /// </summary>
        public virtual void Dispose()
        {}
        
        public virtual AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
        {
            this.context = context;
            
            //
            // Request handed on from parent calling method.
            //
            
            AuthLiteSetDpapiKeysRequest request = message.SetDpapiKeysRequestMessage;
            
            //
            // Response starts here.
            //
            
            AuthLiteMessage responseMessage = new AuthLiteMessage();
            
            // Convert message to key value pairs for storage.
            
            IList<KeyValuePair<string, string>> serialNumbersToKeys = new List<KeyValuePair<string, string>>();
            
            // A null key list is treated as empty, and the store is still called with an empty
            // list.
            if(null != request.SerialNumbersAndKeys)
            {
                foreach (AuthLiteDpapiKeyPair keyPair in request.SerialNumbersAndKeys)
                {
                    // Serial numbers go in as ToString output and keys as hex, the same forms
                    // RetrieveDpapiKeyMessageHandler looks up and decodes.
                    serialNumbersToKeys.Add(new KeyValuePair<string, string>(
                        keyPair.SerialNumber.ToString(),
                        Hex.Encode(keyPair.EncryptedKey)));
                }
            }
            
            this.context.DataStore.SetDpapiKeysForUser(request.Domain, request.Username,
                Hex.Encode(request.CommonChallenge), serialNumbersToKeys);
            
            // The response carries no payload or status. Failures show up only as exceptions
            // thrown by the store.
            return responseMessage;
        }
    }
}
