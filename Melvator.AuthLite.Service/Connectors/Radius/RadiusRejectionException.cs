/*
 * Rejection exception that carries the RADIUS code to answer with. Without a message it uses
 * "Authentication failed.", and without a code it uses AccessReject.
 */
namespace Melvator.AuthLite.Service.Connectors.Radius
{
	using Clutch.Radius.Common;

	public class RadiusRejectionException : RadiusConnectorException
	{
		#region Private member variables

		private RadiusCodeType codeType;
		#endregion

		#region Constructors

		public RadiusRejectionException()
			: this("Authentication failed.")
		{ }

		public RadiusRejectionException(string message)
			: this(message, RadiusCodeType.AccessReject)
		{ }

		public RadiusRejectionException(string message, RadiusCodeType codeType)
			: base(message)
		{
			this.codeType = codeType;
		}
		#endregion

		#region Public properties

		public RadiusCodeType CodeType
		{
			get
			{
				return codeType;
			}
		}
		#endregion
	}
}
