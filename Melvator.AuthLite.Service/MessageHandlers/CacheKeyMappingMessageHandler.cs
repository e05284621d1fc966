/*
 * Handles a request to cache which user owns a key. It gets a public ID hash either from the
 * request or as the hex MD5 of the ModHex-decoded public ID prefix of the OTP. It stores the
 * hash-to-domain/username mapping in the data store and writes an audit entry. The decoded bytes
 * and the hash live in instance fields, so SplitOtp must run before HashPublicId. Only
 * YubiDecodeException is caught and audited as a failure; the reply is an empty AuthLiteMessage.
 */
namespace Melvator.AuthLite.Service.MessageHandlers
{
	using Melvator.AuthLite.Audit;
	using Melvator.AuthLite.Auth;
	using Melvator.AuthLite.DataStore;
	using Melvator.AuthLite.Protocol;
	using Melvator.Util;
	using Melvator.YubiAuth;
	using log4net;
	using System.Security.Cryptography;

	public class CacheKeyMappingMessageHandler : MessageHandlerBase, IMessageHandler
	{
		#region Constants and member variables

		private static readonly ILog log = LogManager.GetLogger(typeof(CacheKeyMappingMessageHandler));
		private const string AUDIT_SUBSYSTEM = "CacheKeyMapping";
		private byte[] publicIdBytes;
		private string publicIdHash;

		#endregion

		#region Creation and destruction

		public override void Dispose()
		{
			base.Dispose();

			DisposeUtil.SafeDispose(publicIdBytes);
		}
		#endregion

		#region IMessageHandler Members

		public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
		{
			// The base call stores the context that Context returns below, so it must come first.
			base.HandleMessage(message, context);

			AuthLiteCacheKeyMappingRequest req = message.CacheKeyMappingRequestMessage;
			CacheKeyMappingRequest(req);

			return new AuthLiteMessage();
		}
		#endregion

		#region Private methods

		private void CacheKeyMappingRequest(AuthLiteCacheKeyMappingRequest request)
		{
			log.InfoFormat("Cache key mapping request: {0}", request);

			try
			{
				int publicIdLength = int.Parse(Context.Settings.GetString("PublicIDLength", 32.ToString()));

				// See if we should use pre-computed hash or just split the OTP
				if (request.PublicIdHashString == null || request.PublicIdHashString.Length != 32)
				{
					// A supplied hash is used only at exactly 32 characters, the length of a hex
					// MD5; null or any other length falls back to decoding the OTP.
					SplitOtp(request.OtpString);
					HashPublicId();
				}
				else
				{
					publicIdHash = request.PublicIdHashString;
				}

				Context.DataStore.CacheKeyMapping(publicIdHash, request.Domain, request.Username);
				AuditLog.Success(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "key cached successfully.");
			}
			catch (YubiDecodeException)
			{
				AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.OtpString, null, "Invalid OTP string.");
			}
		}

		private void SplitOtp(string otp)
		{
			log.DebugFormat("Splitting OTP string.");

			int publicIdLength = int.Parse(Context.Settings.GetString("PublicIDLength", 32.ToString()));
			// An OTP shorter than the public ID length, for example a 20-character OTP with the
			// default 32, is an invalid OTP.
			if (otp.Length < publicIdLength)
				throw new YubiDecodeException("OTP shorter than the public ID length.");
			// Only the first publicIdLength characters are decoded, while the decoding flag comes
			// from classifying the whole OTP.
			publicIdBytes = ModHex.Decode(otp.Substring(0, publicIdLength), ModHex.Classify(otp) == ModHexClass.Yubikey);
		}

		private void HashPublicId()
		{
			byte[] hash;
			// MD5 of the decoded public ID bytes, which gives a 16-byte digest.
			using (MD5 md5 = new MD5CryptoServiceProvider())
			{
				hash = md5.ComputeHash(publicIdBytes);
			}

			publicIdHash = Hex.Encode(hash);
			log.DebugFormat("Computed public ID hash: {0}", publicIdHash);
		}
		#endregion
	}
}
