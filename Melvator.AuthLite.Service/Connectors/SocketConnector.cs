using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;

using log4net;
using log4net.Config;

using Melvator.Configuration;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Auth;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.DataStore.Sql;
using Melvator.AuthLite.Logging;

namespace Melvator.AuthLite.Service.Connectors
{
	/// <summary>
	/// An authentication connector based on Windows sockets.
	/// Open format.
	/// </summary>
	public class SocketConnector : IConnector
	{
		public static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SocketConnector));

		/// <summary>
		/// The default listen port for AUTH/Lite, <c>7455</c>.
		/// </summary>
		public const int AUTH_LITE_PORT = 7455;

		/// <summary>
		/// The maximum sane message size, <c>8192</c>.
		/// </summary>
		private const int MAX_SANE_MESSAGE_SIZE = 8192;

		/// <summary>
		/// The socket on which we are listening.
		/// </summary>
		private Socket listenSocket;

		/// <summary>
		/// The protocol handler.
		/// </summary>
		private AuthLiteProtocol protocol = new AuthLiteProtocol();

		/// <summary>
		/// The synchronization root.
		/// </summary>
		private object syncRoot = new object();

		/// <summary>
		/// Whether the connector is running.
		/// </summary>
		private bool isRunning = false;

		/// <summary>
		/// <see cref="Melvator.AuthLite.Service.IConnector.IsRunning"/>
		/// </summary>
		public bool IsRunning
		{
			get { return isRunning; }
		}

		/// <summary>
		/// <see cref="Melvator.Configuration.IConfigurable.Configure"/>
		/// </summary>
		public virtual void Configure(IConfiguration config)
		{
			log.DebugFormat("Creating protocol: {0}", config["Protocol"]);
			protocol = ConfigUtil.CreateAndConfigure<AuthLiteProtocol>(config, "Protocol");
		}

		/// <summary>
		/// Starts the authentication connector.
		/// </summary>
		public void Start()
		{
			log.InfoFormat("Starting connector.");

			lock (syncRoot)
			{
				// The protocol is initialized on every Start, even when the connector is already
				// running.
				InitializeProtocol();

				if (!isRunning)
				{
					CreateSocket();
					isRunning = true;
					BeginAcceptingConnections();
				}
			}
		}

		/// <summary>
		/// Stops the authentication connector.
		/// </summary>
		public void Stop()
		{
			log.InfoFormat("Stopping connector.");
			
			lock (syncRoot)
			{
				if (isRunning)
				{
					isRunning = false;
					listenSocket.Close();
				}
			}
		}

		/// <summary>
		/// <see cref="System.IDisposable.Dispose"/>
		/// </summary>
		void IDisposable.Dispose()
		{
			Stop();
		}

		/// <summary>
		/// <see cref="Melvator.AuthLite.Service.IConnector.MessageReceived"/>
		/// </summary>
		public event AuthLiteMessageHandler MessageReceived;

		/// <summary>
		/// Initializes the protocol.
		/// </summary>
		private void InitializeProtocol()
		{
			protocol.Initialize();
		}

		/// <summary>
		/// Creates and initializes the listener socket.
		/// </summary>
		private void CreateSocket()
		{
			// Binds to loopback only, so only clients on this machine can connect.
			IPEndPoint endpoint = new IPEndPoint(IPAddress.Loopback, AUTH_LITE_PORT);
			log.InfoFormat("Creating socket and binding to address: {0}", endpoint);
			
			listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			listenSocket.Bind(endpoint);
		}
		
		/// <summary>
		/// Begins the process of accepting connections.
		/// </summary>
		private void BeginAcceptingConnections()
		{
			listenSocket.Listen(100);
			listenSocket.BeginAccept(new AsyncCallback(AsyncAccept), null);
		}

		/// <summary>
		/// Asynchronous accept method.
		/// </summary>
		/// <param name="async">The async result handle.</param>
		private void AsyncAccept(IAsyncResult async)
		{
			// Once Stop clears isRunning, the pending accept does nothing and no new accept is
			// started.
			if (isRunning)
			{
				try
				{
					Socket clientSocket = listenSocket.EndAccept(async);
					ClientConnection clientConnection = new ClientConnection(clientSocket);

					// Set the log context for the connection.
					LogContext.EnterConnection(clientConnection.Id);

					log.InfoFormat("Accepted connection from {0}", clientSocket.RemoteEndPoint);
					ThreadPool.QueueUserWorkItem(new WaitCallback(HandleConnection), clientConnection);
				}
				catch (Exception ex)
				{
					log.Error("Caught exception while accepting a connection.", ex);
				}
				finally
				{
					LogContext.ExitConnection();
					
					// Accepting is started again after each connection, including when handing it
					// off fails; under the lock, so that Stop cannot close the socket in between.
					lock (syncRoot)
					{
						if (isRunning)
							listenSocket.BeginAccept(new AsyncCallback(AsyncAccept), null);
					}
				}
			}
		}

		private void HandleConnection(object data)
		{
			using (ClientConnection connection = (ClientConnection)data)
			{
				LogContext.EnterConnection(connection.Id);
				try
				{
					// Establish connection streams
					log.DebugFormat("Handling connection from {0}", connection.Socket.RemoteEndPoint);
					// ownsSocket is false here. The socket is released when the using block
					// disposes the connection.
					NetworkStream clientStream = new NetworkStream(connection.Socket, FileAccess.ReadWrite, false);

					// Construct binary readers/writers
					BinaryReader reader = new BinaryReader(clientStream);
					BinaryWriter writer = new BinaryWriter(clientStream);

					// Read incoming messages until we reach the end of the stream.
					uint messageSize = 0;
					do
					{
						AuthLiteMessage response;
						try
						{
							// Read the incoming request message size and attempt to construct a suitably-sized buffer.
							log.Debug("Reading message size.");
							// Each message is a 4-byte unsigned length, written by BinaryReader in
							// little-endian order, followed by that many bytes.
							messageSize = reader.ReadUInt32();
							// Only sizes from 1 to 8192 are accepted. Anything else gets a
							// general-failure reply, and the connection then ends.
							if (messageSize > MAX_SANE_MESSAGE_SIZE || messageSize <= 0)
								throw new ConnectorException(string.Format("Received message size that was not sane: {0}", messageSize));

							// Read the message into a memory stream.
							MemoryStream messageBuffer = new MemoryStream(Convert.ToInt32(messageSize));
							log.DebugFormat("Reading {0} bytes.", messageSize);
							messageBuffer = new MemoryStream(reader.ReadBytes(Convert.ToInt32(messageSize)), 0, Convert.ToInt32(messageSize), false, true);

							// Convert the message back into a message instance
							log.Debug("Converting bytes into message.");
							AuthLiteMessage requestMessage = protocol.ReadMessage(messageBuffer);

							// Handle the message
							response = ProcessMessage(requestMessage);
						}
						catch (AuthLiteSecureProtocolException ex)
						{
							// After a bad HMAC, messageSize keeps the value that was read, so the
							// connection stays open for further messages.
							log.Error(string.Format("Bad HMAC in message from {0}", connection.Socket.RemoteEndPoint), ex);
							response = CreateErrorMessage(AuthLiteProtocolCodes.UNKNOWN_ERROR,
								string.Format("Bad HMAC. (Connection ID: {0})", connection.Id));
						}
						catch (AuthLiteProtocolException ex)
						{
							log.Error(string.Format("Caught protocol exception while handling connection from {0}", connection.Socket.RemoteEndPoint), ex);
							response = CreateErrorMessage(AuthLiteProtocolCodes.PARSE_ERROR,
								string.Format("Could not parse message. (Connection ID: {0}", connection.Id));
							// Setting messageSize to zero ends the loop once the error reply has
							// been sent.
							messageSize = 0;
						}
						catch (EndOfStreamException ex)
						{
							log.DebugFormat(string.Format("End of stream on connection from {0}", connection.Socket.RemoteEndPoint), ex);
							messageSize = 0;
							// continue jumps to the while test, where a zero messageSize exits
							// without sending a reply.
							continue; // exit the loop
						}
						catch (Exception ex)
						{
							log.Error(string.Format("Caught exception while handling connection from {0}.", connection.Socket.RemoteEndPoint), ex);
							response = CreateErrorMessage(AuthLiteProtocolCodes.UNKNOWN_ERROR,
								string.Format("General failure. (Connection ID: {0}", connection.Id));
							messageSize = 0;
						}

						// Generate the response
						try
						{
							MemoryStream responseBuffer = new MemoryStream();
							protocol.WriteMessage(responseBuffer, response);
							byte[] preppedResponse = responseBuffer.ToArray();
							
							log.DebugFormat("Writing {0} bytes", preppedResponse.Length);
							// Replies use the same length-prefixed framing as requests.
							writer.Write(Convert.ToUInt32(preppedResponse.Length));
							writer.Write(preppedResponse);
						}
						catch (Exception ex)
						{
							log.Error(string.Format("Caught exception while writing response to {0}.  Giving up on this client.",
								connection.Socket.RemoteEndPoint), ex);
							messageSize = 0;
						}
					} while (messageSize > 0);
				}
				finally
				{
					LogContext.ExitConnection();
				}
			}
		}

		/// <summary>
		/// Creates an error message.
		/// </summary>
		/// <param name="errorCode">The error code.</param>
		/// <param name="message">The message.</param>
		/// <returns>The error message.</returns>
		private AuthLiteMessage CreateErrorMessage(AuthLiteProtocolCodes errorCode, string message)
		{
			AuthLiteMessage response = new AuthLiteMessage();
			response.ErrorMessage = new AuthLiteErrorMessage();
			response.ErrorMessage.Code = (long)errorCode;
			response.ErrorMessage.Message = message;
			return response;
		}

		/// <summary>
		/// Processes a message.
		/// </summary>
		/// <param name="request">The request message.</param>
		/// <returns>The response message.</returns>
		private AuthLiteMessage ProcessMessage(AuthLiteMessage request)
		{
			AuthLiteMessage response;
			try
			{
				// With no subscriber, the response is null and that null is passed on to
				// WriteMessage.
				if (MessageReceived != null)
				{
					log.DebugFormat("Processing message: {0}", request);
					response = MessageReceived(request);
					log.DebugFormat("Message response: {0}", response);
				}
				else
				{
					response = null;
				}
			}
			catch (Exception ex)
			{
				// The client only gets the connection ID. Details are kept in the server log under
				// that ID.
				string message = string.Format("An unexpected error occurred.  " +
					"See the server logs for more information. (Error instance ID: {0})",
					LogContext.ConnectionId);

				response = new AuthLiteMessage();
				response.ErrorMessage = new AuthLiteErrorMessage();
				response.ErrorMessage.Code = (long)AuthLiteProtocolCodes.UNKNOWN_ERROR;
				response.ErrorMessage.Message = message;

				log.Error("An unhandled exception occurred while processing the request: " + LogContext.ConnectionId, ex);
			}
			return response;
		}
	}
}
