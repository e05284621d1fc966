using System;
using System.Data;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

using log4net;

using Melvator.Configuration;
using Melvator.AuthLite.Logging;
using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Service.Connectors {
#region Delegate Definition
	/// <summary>
	/// AuthLiteMessageHandler is the delegate fired when a message is received.
	/// </summary>	
	public delegate AuthLiteMessage AuthLiteMessageHandler(AuthLiteMessage message);
#endregion

	/// <summary>
	/// LogConnector implements a Tcp Server that listens for log4net log messages
	/// </summary>
	public class LogConnector : IConnector {
		/// <summary>
		/// Logger instance
		/// </summary>
		public readonly static ILog log = LogManager.GetLogger(typeof(LogConnector));

		/// <summary>
		/// Port the connector listens on
		/// </summary>
		public const int AUTH_LITE_PORT = 7455;
	
		/// <summary>
		/// Blindly try to prevent denial-of-service
		/// </summary>
		private const int MAX_SANE_MESSAGE_SIZE = 81920;

		/// <summary>
		/// Event for received messages
		/// </summary>
		public event AuthLiteMessageHandler MessageReceived;

		/// <summary>
		/// Listening socket
		/// </summary>
		private Socket listenSocket = null;

		/// <summary>
		/// Are we running
		/// </summary>
		private bool isRunning = false;

		/// <summary>
		/// Lock guarding start and stop
		/// </summary>
		private object syncRoot = new object();

		public bool IsRunning {
			get {return isRunning;}
		}

		public virtual void Configure(IConfiguration config) {
			//Empty
		}

		/// <summary>
		/// Create a socket and start listening for client connections
		/// </summary>
		public void Start() {
			log.InfoFormat("Starting connector.");

			// Start and Stop share this lock, so a second Start call while running returns without
			// binding the port again.
			lock(syncRoot) {
				if (isRunning) {
					return;
				}
				CreateSocket();
				isRunning = true;
				
				BeginAcceptingConnections();
			}
		}

		public void Stop() {
			log.InfoFormat("Stopping connector.");

			lock(syncRoot) {
				if (!isRunning) {
					return;
				}
				isRunning = false;
				listenSocket.Close();
			}
		}

		void IDisposable.Dispose() {
			Stop();
		}

		/// <summary>
		/// Create a socket that will receive client connections
		/// </summary>
		private void CreateSocket() {
			// Binding to a loopback address means only local processes can connect.
			IPEndPoint point = new IPEndPoint(IPAddress.Parse("127.0.0.2"), AUTH_LITE_PORT);
         log.InfoFormat("Creating socket and binding to address: {0}", point);
		
			listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		
			listenSocket.Bind(point);
		}
	
		/// <summary>
		/// Begin the async accept operation
		/// </summary>
		private void BeginAcceptingConnections() {
			listenSocket.Listen(100);
			listenSocket.BeginAccept(new AsyncCallback(AsyncAccept), null);
		}
	
		/// <summary>
		/// Handle accepting new clients
		/// </summary>
		/// <param name="async"></param>
		private void AsyncAccept(IAsyncResult async) {
			// The accept callback also fires when Stop closes the socket; skipping EndAccept while
			// stopped avoids working on a disposed socket.
			if (isRunning) {
				try {
					Socket client = listenSocket.EndAccept(async);
					// Create connection context.
					ClientConnection context = new ClientConnection(client);
					LogContext.EnterConnection(context.Id);
					log.InfoFormat("Accepted connection from {0}", client.RemoteEndPoint);
					// Each connection is read on a pool thread so the accept loop is not blocked
					// by a slow sender; the context is disposed there.
					ThreadPool.QueueUserWorkItem(new WaitCallback(HandleConnection), context);
				} catch (Exception ex) {
					log.Error("Caught exception while accepting a connection.", ex);
				} finally {
					LogContext.ExitConnection();

					// The next accept is queued in the finally block so that a failed EndAccept
					// for one client does not stop the server taking further connections; under
					// the lock, so that Stop cannot close the socket in between.
					lock(syncRoot) {
						if (isRunning) {
							listenSocket.BeginAccept(new AsyncCallback(AsyncAccept), null);
						}
					}
				}
			}
		}
	
		/// <summary>
		/// Handle connection in a dedicated thread
		/// </summary>
		/// <param name="data"></param>
		private void HandleConnection(object data) {
			using(ClientConnection context = (ClientConnection)data) {
				LogContext.EnterConnection(context.Id);
				try {
					try {
						log.DebugFormat("Handling connection from {0}", context.Socket.RemoteEndPoint);
						NetworkStream networkStream = new NetworkStream(context.Socket, FileAccess.ReadWrite, false);
                        BinaryReader reader = new BinaryReader(networkStream);
                        BinaryWriter writer = new BinaryWriter(networkStream);
						//We loop here to recyle client connections if the client does support it
						uint msgSize = reader.ReadUInt32();
						// The name header is capped at 1000 bytes, well below the message limit; a
						// zero length ends the connection before any logger name is read.
						if (msgSize > 1000 || msgSize <= 0) {
							throw new ConnectorException(string.Format("Received header size that was not sane: {0}", msgSize));
						}
						
					    // The header bytes are decoded as UTF-16, so a valid header has an even
					    // length; the decoded text becomes the logger name for every later message
					    // on this connection.
					    string logName = Encoding.Unicode.GetString(reader.ReadBytes(Convert.ToInt32(msgSize)));
                        log.Debug("Header is header");
                        msgSize = 0;
                        //LOOP
                        do {
                            try {
                                //Read in the message size, this should always be four bytes signifying an unsigned 32bit integer
                                msgSize = reader.ReadUInt32();

                                // A zero length is rejected rather than treated as a keep-alive,
                                // so a sender cannot use an empty frame to hold the connection
                                // open.
                                if (msgSize > MAX_SANE_MESSAGE_SIZE || msgSize <= 0) {
                                    throw new ConnectorException(string.Format("Received message size that was not sane: {0}", msgSize));
                                }
                                // ReadBytes can return fewer bytes than requested if the stream
                                // ends early, so the last message may be decoded from a partial
                                // frame.
                                string message = Encoding.Unicode.GetString(reader.ReadBytes(Convert.ToInt32(msgSize)));
                            
                                // Each message is written at Debug level under the sender's logger
                                // name, so it appears only where that name's configured level
                                // allows Debug.
                                LogManager.GetLogger(logName).Debug(message);
                            

                            }
                            catch (EndOfStreamException ex) {
                                log.DebugFormat(string.Format("End of stream on connection from {0}", context.Socket.RemoteEndPoint), ex);
                                msgSize = 0;
                            }
                            catch (Exception ex) {
                                //swallow any exception while handling the message
                                log.Error(string.Format("Caught exception while handling connection from {0}.", context.Socket.RemoteEndPoint), ex);
                                msgSize = 0;
                            }
						} while (msgSize > 0);
                        //ENDLOOP
					} catch (EndOfStreamException ex) {
						log.DebugFormat(string.Format("End of stream on connection from {0}", context.Socket.RemoteEndPoint), ex);
					} catch (Exception ex) {
						log.Error(string.Format("Caught exception while handling connection from {0}.", context.Socket.RemoteEndPoint), ex);
					}
				} finally {
					LogContext.ExitConnection();
				}
			}
		}
	}
}
