using System;

using Melvator.Configuration;

namespace Melvator.AuthLite.Service
{
	/// <summary>
	/// A source of authentication requests (a socket, a RADIUS server ...) that hands each
	/// received message to <see cref="MessageReceived"/> and sends back the answer.
	/// </summary>
	public interface IConnector : IDisposable, IConfigurable
	{
		/// <summary>
		/// Whether the connector is running.
		/// </summary>
		bool IsRunning { get; }

		/// <summary>
		/// Starts the connector.
		/// </summary>
		void Start();

		/// <summary>
		/// Stops the connector.
		/// </summary>
		void Stop();

		/// <summary>
		/// Fired for each received message; the handler returns the response.
		/// </summary>
		event Connectors.AuthLiteMessageHandler MessageReceived;
	}
}
