/*
 * Base exception for connector failures, with the standard message and inner-exception
 * constructors.
 */
using System;

namespace Melvator.AuthLite.Service.Connectors
{
	public class ConnectorException : Exception
	{
		public ConnectorException() { }
		public ConnectorException(string message) : base(message) { }
		public ConnectorException(string message, Exception inner) : base(message, inner) { }
	}
}
