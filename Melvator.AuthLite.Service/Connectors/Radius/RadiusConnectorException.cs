/*
 * Exception for RADIUS connector failures, a ConnectorException subtype with the same three
 * constructors.
 */
using System;

namespace Melvator.AuthLite.Service.Connectors.Radius
{
	public class RadiusConnectorException : ConnectorException
	{
		public RadiusConnectorException() { }
		public RadiusConnectorException(string message) : base(message) { }
		public RadiusConnectorException(string message, Exception inner) : base(message, inner) { }
	}
}
