/*
 * Abstract base for RADIUS authentication steps tied to a parent connector. Each subclass
 * implements Authenticate for one request context. Subclasses can call ValidateOtp, which wraps
 * the OTP in a validation request, passes it to the connector's FireMessageReceived and returns
 * the handlers' response.
 */
using System;

using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Service.Connectors.Radius
{
	internal abstract class Authenticator
	{
		#region Member variables

		private ClutchRadiusConnector parentConnector;
		#endregion

		#region Creation and destruction

		protected Authenticator(ClutchRadiusConnector parent)
		{
			parentConnector = parent;
		}
		#endregion

		#region Protected properties

		protected ClutchRadiusConnector ParentConnector
		{
			get { return parentConnector; }
		}
		#endregion

		public abstract AuthenticatorResult Authenticate(RadiusAuthenticationContext context);

		/// <summary>
		/// Validates an OTP through the connector's message handlers: the response naming its owner, or null
		/// unless the OTP is valid.
		/// </summary>
		protected AuthLiteValidationResponse ValidateOtp(RadiusAuthenticationContext context, string otpString)
		{
			// SourceIP is the raw address bytes of the remote endpoint that sent the RADIUS
			// request.
			var reply = parentConnector.FireMessageReceived(new AuthLiteMessage()
			{
				ValidationRequestMessage = new AuthLiteValidationRequest()
				{
					OtpString = otpString,
					Source = Environment.MachineName + "$",
					SourceIP = context.RequestPacket.RemoteEndPoint.Address.GetAddressBytes()
				}
			});

			// A null reply and a reply without a validation response both end as null, the same as
			// a non-OK status.
			var response = reply == null ? null : reply.ValidationResponseMessage;
			return response != null && response.Status == AuthLiteValidationStatus.OK ? response : null;
		}
	}
}
