/*
 * Answers GetHash requests by looking up a user's stored password hash by username and domain and
 * returning it with a status. HandleMessage runs base handling, takes the request out of the
 * message and wraps GetHashRequested's response in a new message. The factory adds nothing to its
 * generic base beyond naming the handler type.
 */
using log4net;

using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Service.MessageHandlers;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Audit;

using Melvator.YubiAuth;
using Melvator.AuthLite.Service.DataStore;

namespace Melvator.AuthLite.Service.MessageHandlers
	{
	public class GetHashMessageHandlerFactory : CsaLibraryMessageHandlerFactoryBase<GetHashMessageHandler>
		{
		}
		
	/// <summary>
	/// Handles calls to the GetHash API.
	/// </summary>
	public class GetHashMessageHandler : CsaLibraryMessageHandlerBase
		{
		private static readonly ILog log = LogManager.GetLogger(typeof(GetHashMessageHandler));
        private const string AUDIT_SUBSYSTEM = "GetHash";

		public override void Dispose()
			{
			base.Dispose();
			}
		
		/// <summary>
		/// Handles an <see cref="AuthLiteMessage"/>.
		/// </summary>
		/// <param name="message">Incoming message.</param>
		/// <param name="context">Authentication context.</param>
		/// <returns>Response message</returns>
		public override AuthLiteMessage HandleMessage(AuthLiteMessage message, IAuthContext context)
			{
			// Base handling runs before the request is read and before Context is used in
			// GetHashRequested.
			base.HandleMessage(message, context);

			// Only the GetHash request part of the incoming message is read here.
			var request = message.GetHashRequestMessage;
            var response = GetHashRequested(request);
			return new AuthLiteMessage()
                {
                GetHashResponseMessage = response
                };
			}

		protected AuthLiteGetHashResponse GetHashRequested(AuthLiteGetHashRequest request)
			{
			// Logged at Info for every request, before the lookup and whatever its outcome.
			log.InfoFormat("Returning password hash for {0}\\{1}.", request.Domain, request.Username);

			var hashObj = Context.DataStore.RetrieveHash(request.Username, request.Domain);

            AuthLiteGetHashStatus status;
            // The hash starts empty, so both failure statuses return an empty array rather than
            // null.
            var hash = new byte[0];
			
			// A missing record and an empty hash get separate statuses, INVALID_USERNAME_DOMAIN and
			// HASH_NOT_FOUND. Only failures are written to the audit log.
			if (hashObj == null)
				{
				log.Debug("Password hash not found in data store.");
                AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "Record not found for user.");

                status = AuthLiteGetHashStatus.INVALID_USERNAME_DOMAIN;
				}
			else
				{
				log.Debug("Password hash found in data store.");

				if(hashObj.PasswordHash == null || hashObj.PasswordHash.Length <= 0)
					{
					log.DebugFormat("Password hash from data store was empty.  Returning Failure.");
                    AuditLog.Failure(Context, AUDIT_SUBSYSTEM, request.Username, request.Domain, "No hash in record for user.");
					
					status = AuthLiteGetHashStatus.HASH_NOT_FOUND;
					}
				else
					{
					log.DebugFormat("Decoding stored password hash.");
					// The stored value passes through Hex.Decode, and the response carries the
					// decoded bytes rather than the stored text.
					hash = Hex.Decode(hashObj.PasswordHash);

					log.DebugFormat("Returning Success.");
					status = AuthLiteGetHashStatus.SUCCESS;
					}
				}

			return new AuthLiteGetHashResponse()
				{
				Status = status,
                Hash = hash
				};
			}
		}
	}
