/*
 * Wraps an accepted Socket together with a random Guid made at construction, and exposes both
 * read-only. Dispose closes the socket, giving queued data up to 20 seconds to be sent. It then
 * drops the reference, so later Dispose calls do nothing.
 */
using System;
using System.Net.Sockets;
using System.Security.Principal;

using Melvator.AuthLite.Auth;
using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.Service.Connectors
{
	public class ClientConnection : IDisposable
	{
		private Socket socket = null;
		private Guid connectionId;

		public ClientConnection(Socket socket)
		{
            this.connectionId = Guid.NewGuid();
			this.socket = socket;
		}

        public Socket Socket
        {
            get
            {
                return this.socket;
            }
        }

        public Guid Id
        {
            get
            {
                return this.connectionId;
            }
        }

        public void Dispose()
        {
            if (socket != null)
            {
                socket.Close(20); /* required for the error messages to get out on the wire */
                socket = null;
            }
        }
    }
}
