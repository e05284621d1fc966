using System;
using System.Collections.Generic;

using log4net;
using System.Text;

using Melvator.Security;
using Melvator.YubiAuth;
using Melvator.Util;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Audit;

namespace Melvator.AuthLite.Service.MessageHandlers
{
    /// <summary>
    /// Handles <see cref="AuthLiteProvisionRequest"/> for all token types
    /// and all circumstances for provisioning.  This class may be derived
    /// from if customization of the provisioning process is required.
    /// <para>
    ///   It is important to note that this class makes a best-effort to
    ///   look at the data in a provisioning request to dispatch the request
    ///   to the appropriate handler.  In some cases the message could be
    ///   ambiguous.  If there is no request subtype it must make a guess about
    ///   what type of provisioning operation the request is intending.
    /// </para>
    /// <para>
    ///   Before dispatching the <see cref="AuthLiteProvisionRequest"/> this class
    ///   will attempt to retrieve any existing user data databased under the
    ///   derived public id from the request.  If present the <see cref="userData"/>
    ///   member is set to a non-null value.
    /// </para>
    /// <para>
    ///   The following are provisioning operations for which this class provides
    ///   handling support:
    /// </para>
    /// <list type="number">
    ///   <item>
    ///     <see cref="ResetAesKeyForExistingToken"/>
    ///   </item>
    ///   <item>
    ///     <see cref="SetUpNewToken"/>
    ///   </item>
    ///   <item>
    ///     <see cref="UpdatePasswordHash"/>
    ///   </item>
    /// </list>
    /// <para>
    ///   The above operations may not suffice for some deployment scenarios.  In
    ///   this case derived classes can override the methods declared <c>virtual</c>
    ///   as well as the <see cref="ProvisionRequest"/> method.
    /// </para>
    /// </summary>
    /// <remarks>
    /// This class does very limited checking about the provisioning request
    /// and whether a user can provision or not.  It is solely responsible for
    /// processing a provisioning request after the messaging framework has
    /// verified that the parties involved are who they say they are.
    /// </remarks>
    public class StandardProvisioningMessageHandler : ProvisioningMessageHandlerBase
    {
        /// <summary>
        /// Log instance for this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(StandardProvisioningMessageHandler));
        
        /// <summary>
        /// The audit subsystem category for this handler.
        /// </summary>
        protected const string AUDIT_SUBSYSTEM = "OtpProvisioning";

        /// <summary>
        /// The current <see cref="AuthLiteProvisionRequest"/>.
        /// </summary>
        protected AuthLiteProvisionRequest request;
        
        /// <summary>
        /// Hash of the public id from the <see cref="AuthLiteProvisionRequest"/>.
        /// </summary>
        protected string publicIdHash;

        /// <summary>
        /// Retrieved <see cref="AuthLiteKey"/> from the DataStore if it existed, null otherwise.
        /// </summary>
        protected AuthLiteKey userData = null;

        /// <summary>
        /// Retrieved <see cref="AuthLiteHash"/> from the DataStore if it existied, null otherwise.
        /// </summary>
        protected AuthLiteHash hashData = null;

        /// <summary>
        /// Safely dispose.
        /// </summary>
        public override void Dispose()
        {
            DisposeUtil.SafeDispose(userData);
            base.Dispose();
        }
        
        /// <summary>
        /// Handles the actual provisioning request with the basic behavior of this class.  It will
        /// setup some commonly used member variables such as <see cref="userData"/> and the
        /// <see cref="request"/> for subclasses as well as hash <c>PubicId</c> from the
        /// provisioning request.
        /// <para>
        /// Once setup it attempts to resolve what type of provisioning is being requested in
        /// a best-effort manner and the calls the "Process" member corresponding to the "Subtype"
        /// of the request.  In cases where there is no provisioning request type the method will
        /// attempt to resolve the provisioning request by best-effort as follows:
        /// </para>
        /// <list type="numbered">
        /// <item><description>If there is no <c>AesKey</c> data in the provisioning request call <see cref="UpdatePasswordHash"/>.</description></item>
        /// <item><description>If there is an <c>Otp</c> data in the provisioning request call <see cref="InitializeExistingToken"/>.</description></item>
        /// <item><description>If there is existing <c>AesKey</c> data call <see cref="ResetAesKeyForExistingToken"/>.</description></item>
        /// <item><description>Call <see cref="SetUpNewToken"/>.</description></item>
        /// </list>
        /// </summary>
        /// <param name="request">The provisioning request.</param>
        /// <returns>An appropriate provision response with a status code.</returns>
        protected override AuthLiteProvisionResponse ProvisionRequest(AuthLiteProvisionRequest request)
        {           
            this.request = request;
            HashPublicId();
            RetrieveUserData();

            AuthLiteProvisionResponse response;

            //
            // Otherwise go into our switch statement...
            //
            // Right now this is a best-effort to allow backwards compatibility between
            // certain toolsets and the server.  The AssociateExistingKey
            // subtype is a new value.
            //
            if (request.SubType == AuthLiteProvisionSubType.AssociateExistingKey
                || request.SubType == AuthLiteProvisionSubType.AssociateExistingKeyV2)
            {
                if (null != userData)
                {
                    log.Debug("Switch AssociateExistingKey");
                    response = AssociateExistingKey();
                }
                else
                {
                    response = new AuthLiteProvisionResponse();
                    response.Status = AuthLiteProvisionStatus.AccountNotFound;
                }
            }
            else if (request.AesKey == null && request.Otp != null)
            {
                log.Debug("Switch UpdatePasswordHash");
                response = UpdatePasswordHash();
            }
            else if (request.Otp != null)
            {
                log.Debug("Switch InitializeExistingToken");
                response = InitializeExistingToken();
            }
            else if (null != userData)
            {
                log.Debug("Switch ResetAesKeyForExistingToken");
                response = ResetAesKeyForExistingToken();
            }
            else
            {
                log.Debug("Switch SetUpNewToken");
                response = SetUpNewToken();
            }
            return response;
        }
        
        /// <summary>
        /// Allows for behavior to associate an existing key with username/domain.  This allows support
        /// for existing keys for debit and bootstrapping.
        /// </summary>
        /// <returns>A provisioning response.</returns>
        protected virtual AuthLiteProvisionResponse AssociateExistingKey()
        {
            userData.PublicId = publicIdHash;

            AuthLiteProvisionResponse response;
            
            try
            {
                //
                // If the user data is already associated then fail.
                //
                if (userData.Username != null || userData.Domain != null)
                {
                    AuditLog.Failure(Context, AUDIT_SUBSYSTEM, ModHex.Encode(request.PublicId), request.Domain,
                        "This key is already associated to a user");
                                    
                    log.DebugFormat("User {0}/{1} tried to associate to key {2} which is already associated to user {3}/{4}",
                        request.Domain,
                        request.Username,
                        ModHex.Encode(request.PublicId),
                        userData.Domain,
                        userData.Username);

                    // This is failure so throw AuthentcationException
                    // so we are consistent with other operations.

                    throw new AuthenticationException("Tried to associate to an already associated key");
                }
                
                //
                // Associate user
                //
                
                userData.Domain = request.Domain;
                userData.Username = request.Username;
                
                //
                // Setup response for store as hash
                //
                
                response = new AuthLiteProvisionResponse();
                response.Status = AuthLiteProvisionStatus.Success;
                
                //
                // The hash and OTP are optional.  Check for values of the hash and OTP
                // and if present then setup a fake password hash.  The only
                // reason to do this is to set the userid, private id, and AES key at
                // the same time to save one transaction.
                //
                
                if (request.SubType == AuthLiteProvisionSubType.AssociateExistingKeyV2)
                {
                    if (null != request.PasswordHash && request.PasswordHash.Length > 0
                        && null != request.Otp && request.Otp.Length > 0)
                    {
                        hashData = new AuthLiteHash();
                        hashData.Username = request.Username;
                        hashData.Domain = request.Domain;
                        hashData.PasswordHash = Hex.Encode(request.PasswordHash);
                        CreateHashData();
                        
                        //
                        // Decode the OTP and return the RID of the OTP.
                        //
                        
                        byte[] trash;
                        byte[] data;
                        YubiTokenDecoder.SplitYubiString(request.Otp, out trash, out data);
                                                
                        log.DebugFormat("Decrypting user AES key.");
                        
                        byte[] encryptedBytes = Hex.Decode(userData.AesKey);
                        AesKey userKey = CryptoUtil.DecryptAes(encryptedBytes, 16, GetAesProtectionKey());
                        
                        log.DebugFormat("Decrypting and decoding OTP.");

                        YubiTokenDecoder decoder = new YubiTokenDecoder(userKey);
                        using (YubiToken token = decoder.Decode(publicIdHash, ModHexClass.c_ModHex, data))
                        {
                            UnprotectedYubiToken unprotectedToken;
                            token.OtpData.GetWorkingData(out unprotectedToken);
                            byte[] uniqueIdBytes;
                            using (unprotectedToken)
                            {
                                uniqueIdBytes = ByteUtil.GetBytes(unprotectedToken.uniqueId);
                            }
                            
                            // This represents the private UID for - the OTP...
                            
                            response.PrivateId = new byte[6];
                            
                            System.Array.ConstrainedCopy(uniqueIdBytes, 2, response.PrivateId, 0,
                                response.PrivateId.Length);
                        }
                    }
                    else
                    {
                        throw new System.ArgumentException("This operation requires an OTP and plain password hash");
                    }
                }

                // Stored once the V2 hash and OTP have passed, so a failed request leaves the key free.
                StoreUserData(AuthLiteKey.Fields.Domain | AuthLiteKey.Fields.Username);
                
                if (response.Status == AuthLiteProvisionStatus.Success)
                {
                    AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain,
                        "Token associated.");
                    
    				Context.DataStore.AddUserToBootstrap(request.Username, request.Domain);
                }
            }
            catch (AuthenticationException)
            {
                response = new AuthLiteProvisionResponse();
                response.Status = AuthLiteProvisionStatus.KeyAlreadyAssociated;
            }
            
            return response;
        }
        
        /// <summary>
        /// Retrieve the user data for the hashed public id and store it in the
        /// appropriate local member.
        /// </summary>
        void RetrieveUserData()
        {
            log.DebugFormat("Retrieving user data for public ID: {0}", publicIdHash);
            userData = Context.DataStore.RetrieveAuthLiteKey(publicIdHash,
                AuthLiteKey.Fields.AesKey | AuthLiteKey.Fields.Username | AuthLiteKey.Fields.Domain);
        }

        /// <summary>
        /// Create a new database based on the user data for the hashed public id.
        /// </summary>
        private void CreateUserData()
        {
            log.DebugFormat("Creating new user data for public ID: {0}", userData.PublicId);
            Context.DataStore.CreateAuthLiteKey(userData.PublicId, userData,
                AuthLiteKey.AllButPassword);
        }
        
        /// <summary>
        /// Create password hash data.
        /// </summary>
        void CreateHashData()
        {
            AuthLiteHash existingHash = Context.DataStore.RetrieveHash(hashData.Username, hashData.Domain);
            if(null == existingHash)
            {
                log.DebugFormat("Creating new hash data for {0}\\{1}", hashData.Domain,
                    hashData.Username);
                Context.DataStore.CreateHash(hashData);
            }
            else
            {
                hashData = existingHash;
                UpdatePasswordHash();
            }
        }

        /// <summary>
        /// Store the user data for the hashed public id in the database.
        /// </summary>
        /// <param name="fieldsToStore">The fields of <see cref="userData"/> that
        ///     should be stored in the database.</param>
        protected void StoreUserData(AuthLiteKey.Fields fieldsToStore)
        {
            log.DebugFormat("Storing user data for public ID: {0}", userData.PublicId);
            Context.DataStore.StoreAuthLiteKey(userData.PublicId, userData,
                fieldsToStore);
        }

        /// <summary>
        /// Take the public id in the request, dispatch it through a normalizer and
        /// then hash it....This will be the key for most write data operations.
        /// </summary>
        private void HashPublicId()
        {
            string unnormalizedPublicId = Hex.Encode(request.PublicId);
            
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("Hashing public ID: {0}", unnormalizedPublicId);
            }
            
            publicIdHash = CryptoUtil.ComputeMd5HashString(
                Hex.Decode(YubiTokenDecoder.NormalizePublicId(unnormalizedPublicId,
                    ModHexClass.c_ModHex)));
            
            log.DebugFormat("Computed public ID hash: {0}", publicIdHash);
        }

        /// <summary>
        /// Gets the AES protection key from the request in the form of an
        /// <see cref="ProtectedAesKey"/> bearing in mind if it's null or zero
        /// length it should default to the public id per the spec.
        /// </summary>
        /// <returns>An AES key protected in memory.</returns>
        protected AesKey GetAesProtectionKey()
        {
            byte[] protectionKeyBytes;
            
            if (null != request.AesProtectionKey && request.AesProtectionKey.Length > 0)
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("Using supplied AES protection key.");
                }

                protectionKeyBytes = request.AesProtectionKey;
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("No AES protection key supplied  Using public ID: {0}",
                        Hex.Encode(request.PublicId));
                }
                
                protectionKeyBytes = request.PublicId;
            }
            
            return new ProtectedAesKey(protectionKeyBytes, false);
        }
        
        /// <summary>
        /// Setup the data structures for a new token based on the provisioning
        /// request.
        /// </summary>		
		/// <returns>The appropriate response.</returns>
		protected virtual AuthLiteProvisionResponse SetUpNewToken()
		{
		    log.Info("Setting up new token.");
		    
	        using (AesKey aesProtectionKey = GetAesProtectionKey())
	        {
			    userData = new AuthLiteKey();
			    userData.PublicId = publicIdHash;
			    userData.AesKey = Hex.Encode(CryptoUtil.EncryptAes(request.AesKey, aesProtectionKey));
			    userData.Username = request.Username;
			    userData.Domain = request.Domain;
			    userData.OtpCounter = 0;
			    userData.Timestamp = 0;
			    
    			if (null != request.ChallengeResponseSecret && request.ChallengeResponseSecret.Length > 0)
    			{
    			    userData.ChallengeSecret = Hex.Encode(request.ChallengeResponseSecret);
    			}
    			
    			if (request.SerialNumber != 0)
    			{
    			    userData.SerialNumber = (int) request.SerialNumber;
    			}

    			if (null != request.OathSecret && request.OathSecret.Length > 0)
    			{
    			    userData.OathSecret = Hex.Encode(request.OathSecret);
    			    userData.OathInterval = (int) request.OathInterval;
    			    userData.OathDrift = request.OathDrift;
    			    userData.DescriptiveID = request.DescriptiveID;
    			}
	        }
			
			CreateUserData();

			if (null != request.PasswordHash)
			{
				hashData = new AuthLiteHash();
				hashData.Username = request.Username;
				hashData.Domain = request.Domain;
				hashData.PasswordHash = Hex.Encode(request.PasswordHash);
				CreateHashData();
			}

			AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain,
				"New token provisioned.");
            
   			Context.DataStore.AddUserToBootstrap(request.Username, request.Domain);
            
			return new AuthLiteProvisionResponse { Status = AuthLiteProvisionStatus.Success };
		}
		
		/// <summary>
		/// Setup for resetting a token that already exists in the database.
		/// </summary>		
		/// <returns>The appropriate response.</returns>
		protected virtual AuthLiteProvisionResponse ResetAesKeyForExistingToken()
		{
		    log.Info("Resetting AES key for existing token.");
		    
		    AuthLiteProvisionResponse response;
		    
		    try
		    {
			    if (0 != string.Compare(request.Username, userData.Username, StringComparison.CurrentCultureIgnoreCase)
				    || 0 != string.Compare(request.Domain, userData.Domain, StringComparison.CurrentCultureIgnoreCase))
			    {
				    AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain,
					    "Login did not match token public ID.");

    				log.DebugFormat("Login did not match public ID.");

				    throw new AuthenticationException("Login did not match public ID.");
			    }
			    
			    userData.PublicId = publicIdHash;
			    
			    //
			    // AES key will be null just for a password reset - don't
			    // change the AES key in that case.
			    //
			    
			    if ((null != request.AesKey) && (0 < request.AesKey.Length))
			    {
			        log.DebugFormat("Resetting to brand new AES key.");

    	            using (AesKey aesProtectionKey = GetAesProtectionKey())
        	        {
    			        userData.AesKey = Hex.Encode(CryptoUtil.EncryptAes(request.AesKey,
    				        aesProtectionKey));
			            userData.OtpCounter = 0;
			            userData.Timestamp = 0;
			        }
			
			        StoreUserData(AuthLiteKey.Fields.AesKey | AuthLiteKey.Fields.OtpCounter | AuthLiteKey.Fields.Timestamp);
    			    AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain,
    					"Token reset to new AES key.");

			        
			    }
			    else
			    {
			        //
			        // Resetting to an old AES key...have to take the individual AES
			        // keys and decrypt RE-encrypt for the user.  Speculatively
			        // store as soon as encrypted.
			        //
			        
			        log.DebugFormat("Re-encrypting old AES key with AES protection key.");
			        
			        IList<AuthLiteKey> keys = Context.DataStore.RetrieveAuthLiteKeys(userData.Username, userData.Domain,
			            AuthLiteKey.Fields.AesKey | AuthLiteKey.Fields.PublicId);
			        
			        log.DebugFormat("Re-encrypting {0} AES keys for user {1}\\{2} with new AES protection keys.",
			            keys.Count, userData.Domain, userData.Username);
			        
			        using (AesKey updateAesProtectionKey = new ProtectedAesKey(request.UpdateAesProtectionKey, false))
			        using (AesKey oldAesProtectionKey = new ProtectedAesKey(request.AesProtectionKey, false))
			        {			        
                        foreach (AuthLiteKey key in keys)
                        {
                            log.DebugFormat("Re-encrypting for public ID: {0}", key.PublicId);
                            
                            byte[] decodedKeyBytes = Hex.Decode(key.AesKey);
                            using (AesKey decryptedKey = CryptoUtil.DecryptAes(decodedKeyBytes,
                                16, oldAesProtectionKey))
                            {
                                decryptedKey.Unprotect();
                                key.AesKey = Hex.Encode(CryptoUtil.EncryptAes(decryptedKey.KeyBytes,
                                    updateAesProtectionKey));
                                decryptedKey.Protect();
                            }
                            
                            log.DebugFormat("Storing re-encrypted AES key for public ID: {0}", key.PublicId);
                            Context.DataStore.StoreAuthLiteKey(key.PublicId, key,
                                AuthLiteKey.Fields.AesKey);
                        }
			        }
			        
        			AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain,
        				"Existing AES keys protected with new key.");
			    }

			    response = new AuthLiteProvisionResponse();
			    response.Status = AuthLiteProvisionStatus.Success;
		    }
		    catch (AuthenticationException)
		    {
			    response = new AuthLiteProvisionResponse();
			    response.Status = AuthLiteProvisionStatus.AuthenticationFailed;
		    }

		    return response;
		}

		/// <summary>
		/// Setup for initializing an existing token into AuthLite.
		/// </summary>
		/// <returns>The appropriate response.</returns>
		protected virtual AuthLiteProvisionResponse InitializeExistingToken()
		{
		    log.Info("Initializing existing token.");
		    
			AuthLiteProvisionResponse response;

			try
			{
				if (null != userData)
				{
					log.Info("Key already associated.");

					AuditLog.Failure(Context, AUDIT_SUBSYSTEM, userData.Username, userData.Domain, "Key already associated.");
					response = new AuthLiteProvisionResponse();
					response.Status = AuthLiteProvisionStatus.KeyAlreadyAssociated;
				}
				else
				{
				    userData = new AuthLiteKey();
				    
					byte[] trash;
					byte[] data;
					YubiTokenDecoder.SplitYubiString(request.Otp, out trash, out data);
				
					YubiTokenDecoder decoder = new YubiTokenDecoder(new ProtectedAesKey(
					    request.AesKey, false));
                    
					using (YubiToken token = decoder.Decode(publicIdHash, ModHexClass.c_ModHex, data))
					{
					    UnprotectedYubiToken unprotectedToken;
					    token.OtpData.GetWorkingData(out unprotectedToken);
						using (unprotectedToken)
						{
						    userData.OtpCounter = (unprotectedToken.sessionCounter << 8)
						        | unprotectedToken.useCounter;
						    
						    userData.Timestamp = Convert.ToInt32(unprotectedToken.timestamp);
						}
					}

					userData.PublicId = publicIdHash;
					userData.AesKey = Hex.Encode(CryptoUtil.EncryptAes(request.AesKey, GetAesProtectionKey()));
					userData.Username = request.Username;
					userData.Domain = request.Domain;
					CreateUserData();

					if (null != request.PasswordHash)
					{
						hashData = new AuthLiteHash();
						hashData.Username = request.Username;
						hashData.Domain = request.Domain;
						hashData.PasswordHash = Hex.Encode(request.PasswordHash);
						CreateHashData();
					}

					AuditLog.Success(Context, AUDIT_SUBSYSTEM, userData.Username, userData.Domain,
						"Token initialized into AuthLite.");
						
					Context.DataStore.AddUserToBootstrap(userData.Username, userData.Domain);

					response = new AuthLiteProvisionResponse();
					response.Status = AuthLiteProvisionStatus.Success;
				}
			}
			catch (YubiDecodeException)
			{
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "Invalid OTP.");

				response = new AuthLiteProvisionResponse();
				response.Status = AuthLiteProvisionStatus.InvalidOtp;
			}

			return response;
		}

		/// <summary>
		/// Update the password hash and remove the password hash if the request request
		/// doesn't contain it.
		/// </summary>
		/// <returns>The appropriate response.</returns>
		protected virtual AuthLiteProvisionResponse UpdatePasswordHash()
		{
		    log.Info("Preparing to update password hash.");
		    
		    AuthLiteProvisionResponse response;
		    
		    try
		    {
			    if (null == userData)
			    {
				    throw new AuthenticationException("No token with this public ID.");
			    }

			    if (0 != string.Compare(request.Username, userData.Username, StringComparison.CurrentCultureIgnoreCase)
				    || 0 != string.Compare(request.Domain, userData.Domain, StringComparison.CurrentCultureIgnoreCase))
			    {
				    AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain,
					    "Login did not match token public ID.");

    				log.DebugFormat("Login did not match public ID {0}\\{1} {2}\\{3}",
    				    request.Domain, request.Username, userData.Domain, userData.Username);

				    throw new AuthenticationException("Login did not match public ID.");
			    }
			    					
			    if ((null == request.PasswordHash) || (request.PasswordHash.Length == 0))
			    {
			        log.Info("Removing password hash record.");
			        
			        Context.DataStore.RemoveHash(request.Username, request.Domain);
	   				AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain,
						"Removed password hash record.");
			    }
			    else
			    {
			        log.Info("Updating password hash on existing record.");
			        
			        string hashedPassword = Hex.Encode(request.PasswordHash);
				
				    AuthLiteHash hashData = Context.DataStore.RetrieveHash(userData.Username, userData.Domain);
				    if (null == hashData)
				    {
					    Context.DataStore.CreateHash(new AuthLiteHash { Username = userData.Username, Domain = userData.Domain, PasswordHash = hashedPassword });
				    }
				    else
				    {
					    hashData.PasswordHash = hashedPassword;
					    Context.DataStore.StoreHash(hashData);
				    }
	   				AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain,
						"Updated password hash record.");
			    }

			    response = new AuthLiteProvisionResponse();
			    response.Status = AuthLiteProvisionStatus.Success;
		    }
		    catch (AuthenticationException)
		    {
			    response = new AuthLiteProvisionResponse();
			    response.Status = AuthLiteProvisionStatus.AuthenticationFailed;
		    }	
		    return response;
		}
    }
}
