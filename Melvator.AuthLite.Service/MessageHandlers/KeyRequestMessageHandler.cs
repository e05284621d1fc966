using System;
using log4net;

using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.DataStore.Sql;
using Melvator.AuthLite.Auth;
using Melvator.YubiAuth;
using Melvator.Security;
using Melvator.AuthLite.DataStore;
using Melvator.Util;

namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// Handles AES key request messages.
	/// </summary>
	/// <remarks>
	/// This class contains state and should not be shared between message handler invocations.
	/// </remarks>
	public class KeyRequestMessageHandler : KeyMessageHandlerBase
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(KeyRequestMessageHandler));

		private const AuthLiteKey.Fields RETRIEVE_FIELDS = AuthLiteKey.Fields.AesKey |
			AuthLiteKey.Fields.Username | AuthLiteKey.Fields.Domain;

		/// <summary>
		/// A hash of the public ID of the key, which is stored within plaintext OTP
		/// messages as a prefix before the token data.  The hash is performed with
		/// MD5, which is fast enough and secure enough for this purpose.  The MD5 hash
		/// is stored in the auth lite database to identify unique keys belonging
		/// to a user.
		/// </summary>
		private string publicIdHash;

		/// <summary>
		/// The retrieved key data.
		/// </summary>
		private AuthLiteKey userData;

		/// <summary>
		/// The key data is released before base disposal.
		/// </summary>
		public override void Dispose()
		{
			DisposeUtil.SafeDispose(userData);
			base.Dispose();
		}

		/// <summary>
		/// <see cref="KeyMessageHandlerBase.KeyRequested"/>.
		/// </summary>
		protected override AuthLiteKeyResponse KeyRequested(AuthLiteKeyRequest request)
		{
			AuthLiteKeyResponse response;
			try
			{
				// The order matters. The hash selects the stored key, and the key's identity must
				// match the requester before anything is decrypted.
				HashPublicId(request.PublicId);
				RetrieveUserData();
				ValidateIdentity(request.Username, request.Domain);

				response = new AuthLiteKeyResponse();
				response.Status = AuthLiteKeyStatus.SUCCESS;

				// Decrypt the AES key using the public ID of the key as the initialization vector.
				// This scheme is known as AES-CBC-ESSIV.
				AesKey decryptedKey = CryptoUtil.DecryptAes(Hex.Decode(userData.AesKey), 16, new AesKey(request.PublicId));
				// The key bytes are readable only between Unprotect and Protect. The finally block
				// re-protects and disposes them even if copying fails.
				decryptedKey.Unprotect();
				try
				{
					// A clone is taken so the response keeps its bytes after decryptedKey is
					// disposed.
					response.AesKey = (byte[]) decryptedKey.KeyBytes.Clone();
				}
				finally
				{
					decryptedKey.Protect(); 
					decryptedKey.Dispose();
				}
			}
			catch (UnknownPublicIdException)
			{
				response = new AuthLiteKeyResponse();
				response.Status = AuthLiteKeyStatus.FAIL_BAD_OTP;
				log.InfoFormat("Unknown public ID for request: {0}", request);
			}
			catch (AuthenticationException)
			{
				response = new AuthLiteKeyResponse();
				response.Status = AuthLiteKeyStatus.FAIL_BAD_CREDENTIALS;
				log.InfoFormat("Authentication exception for request: {0}", request);
			}

			return response;
		}

		/// <summary>
		/// Computes the MD5 hash of the public ID of a key.
		/// </summary>
		/// <param name="publicId">The full public ID.</param>
		private void HashPublicId(byte[] publicId)
		{
			if (log.IsDebugEnabled)
				log.DebugFormat("Hashing public ID: {0}", Hex.Encode(publicId));

			publicIdHash = CryptoUtil.ComputeMd5HashString(publicId);
			log.DebugFormat("Computed public ID hash: {0}", publicIdHash);
		}

		/// <summary>
		/// Retrieves the user data for the key.
		/// </summary>
		/// <exception cref="UnknownPublicIdException">Thrown when no matching key can be found.</exception>
		private void RetrieveUserData()
		{
			log.DebugFormat("Retrieving user data for public ID: {0}", publicIdHash);
			userData = Context.DataStore.RetrieveAuthLiteKey(publicIdHash, RETRIEVE_FIELDS);
			if (userData == null)
				throw new UnknownPublicIdException("Unknown public ID: " + publicIdHash);
		}

		/// <summary>
		/// Validates that the specified identity matches that associated with the retrieved user data.
		/// </summary>
		/// <exception cref="AuthenticationException">Thrown when the identity is incorrect.</exception>
		private void ValidateIdentity(string username, string domain)
		{
			log.DebugFormat("Checking identity of request against retrieved user data: {0}/{1} vs. {2}/{3}",
				domain, username, userData.Domain, userData.Username);

			// Username and domain must both match, ignoring case under the current culture.
			if (string.Compare(username, userData.Username, StringComparison.CurrentCultureIgnoreCase) != 0
				|| string.Compare(domain, userData.Domain, StringComparison.CurrentCultureIgnoreCase) != 0)
			{
				throw new AuthenticationException("Identity does not match that associated with key.");
			}
		}
	}
}
