using System;
using System.Text;

using log4net;
using Clutch.Radius;
using Clutch.Radius.Common;

using Melvator.Configuration;

namespace Melvator.AuthLite.Service.Connectors.Radius
{
	/// <summary>
	/// The RADIUS server of a <see cref="ClutchRadiusConnector"/>: answers each Access-Request with the verdict of
	/// the connector's authenticator chain, signed with the shared secret.
	/// </summary>
	public class AuthLiteRadiusServer : ProxyGuardingRadiusServer, IConfigurable
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(AuthLiteRadiusServer));

		private const int BUFFER_COUNT = 64;
		private const string SERVICE_NAME = "AuthLite RADIUS";

		private readonly ClutchRadiusConnector connector;
		private byte[] sharedSecret = new byte[0];

		public AuthLiteRadiusServer(ClutchRadiusConnector connector, int port)
			: base(port, BUFFER_COUNT, SERVICE_NAME)
		{
			this.connector = connector;
		}

		/// <summary>
		/// IConfigurable implementation.  The following properties are recognized:
		///
		///		RadiusServerPort: the UDP port; default 1812.
		///		RadiusGlobalPresharedKey: the secret shared with every RADIUS client, stored protected.
		/// </summary>
		public void Configure(IConfiguration config)
		{
			var port = config["RadiusServerPort"];
			if (!string.IsNullOrEmpty(port))
				Port = int.Parse(port);

			sharedSecret = Encoding.UTF8.GetBytes(ProtectedConfiguration.Unprotect(config.GetRequiredValue("RadiusGlobalPresharedKey")));
		}

		protected override void ProcessGuardedRadiusPacketBuffer(RadiusPacketBuffer request)
		{
			if (log.IsDebugEnabled)
				log.DebugFormat("Received from {0}:\n{1}", request.RemoteEndPoint, RadiusUtil.PacketToString(request));

			if (request.CodeType != RadiusCodeType.AccessRequest)
			{
				log.DebugFormat("Ignoring RADIUS packet of type {0}.", request.CodeType);
				return;
			}

			// The reply carries the request authenticator until serializing turns it into the response authenticator.
			var response = new RadiusPacketBuffer()
			{
				CodeType = RadiusCodeType.AccessReject,
				Identifier = request.Identifier,
				Authenticator = request.Authenticator,
				RemoteEndPoint = request.RemoteEndPoint
			};
			var context = new RadiusAuthenticationContext()
			{
				RequestPacket = request,
				ResponsePacket = response,
				SharedSecret = sharedSecret
			};

			try
			{
				if (connector.Authenticate(context))
					response.CodeType = RadiusCodeType.AccessAccept;
			}
			catch (RadiusRejectionException ex)
			{
				log.InfoFormat("Rejecting RADIUS request from {0}: {1}", request.RemoteEndPoint, ex.Message);
				response.CodeType = ex.CodeType;
			}
			catch (Exception ex)
			{
				// Unanswered, the client retries or turns to another server.
				log.Error(string.Format("Dropping RADIUS request from {0}.", request.RemoteEndPoint), ex);
				return;
			}

			// A rejection carries nothing an authenticator gave before a later one said no.
			if (response.CodeType == RadiusCodeType.AccessReject)
				response.Attributes.Clear();

			log.InfoFormat("Answering RADIUS request {0} from {1}: {2}", request.Identifier, request.RemoteEndPoint, response.CodeType);
			AsyncBeginSerializeAndSend(response, sharedSecret);
		}
	}
}
