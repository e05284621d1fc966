// Stand-in for Clutch.Radius (not served anywhere): a UDP RADIUS server base. It receives datagrams on its port,
// hands each well-formed packet to the subclass, one at a time, and sends replies to the packet's sender.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Clutch.Radius
{
	public abstract class RadiusServer
	{
		readonly int bufferCount;
		readonly string serviceName;
		Socket socket;
		Thread receiver;

		/// <summary>
		/// Binds nothing yet: <see cref="StartService"/> does.
		/// </summary>
		/// <param name="bufferCount">How many packets of the largest size the socket queues while one is handled.</param>
		protected RadiusServer(int port, int bufferCount, string serviceName)
		{
			Port = port;
			this.bufferCount = bufferCount;
			this.serviceName = serviceName;
		}

		/// <summary>
		/// The UDP port; a change takes effect at the next <see cref="StartService"/>.
		/// </summary>
		public int Port { get; set; }

		public bool IsRunning
		{
			get { return socket != null; }
		}

		public virtual void StartService()
		{
			lock (this)
			{
				if (socket != null)
					return;
				var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				s.ReceiveBufferSize = Math.Max(1, bufferCount) * RadiusPacketBuffer.MaxPacketLength;
				s.Bind(new IPEndPoint(IPAddress.Any, Port));
				socket = s;
				receiver = new Thread(() => Receive(s)) { IsBackground = true, Name = serviceName };
				receiver.Start();
			}
		}

		public virtual void StopService()
		{
			Thread stopped;
			lock (this)
			{
				if (socket == null)
					return;
				socket.Close();
				socket = null;
				stopped = receiver;
			}
			if (stopped != Thread.CurrentThread)
				stopped.Join();
		}

		/// <summary>
		/// Called on the receiving thread for each well-formed packet.
		/// </summary>
		protected abstract void ProcessRadiusPacketBuffer(RadiusPacketBuffer buffer);

		/// <summary>
		/// Sends the serialized packet to its <see cref="RadiusPacketBuffer.RemoteEndPoint"/> without waiting.
		/// </summary>
		public void AsyncBeginSend(RadiusPacketBuffer buffer)
		{
			var s = socket;
			if (s == null)
				return;
			try
			{
				s.BeginSendTo(buffer.Data, 0, (int)buffer.DataLength, SocketFlags.None, buffer.RemoteEndPoint, EndSend, s);
			}
			catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
			{
				Trace.TraceWarning("{0}: could not send to {1}: {2}", serviceName, buffer.RemoteEndPoint, ex.Message);
			}
		}

		void EndSend(IAsyncResult result)
		{
			try
			{
				((Socket)result.AsyncState).EndSendTo(result);
			}
			catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
			{
				Trace.TraceWarning("{0}: send failed: {1}", serviceName, ex.Message);
			}
		}

		void Receive(Socket s)
		{
			while (true)
			{
				var buffer = new RadiusPacketBuffer();
				EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
				try
				{
					buffer.DataLength = (uint)s.ReceiveFrom(buffer.Data, ref remote);
				}
				catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
				{
					if (socket != s)
						return;
					continue;
				}

				buffer.RemoteEndPoint = (IPEndPoint)remote;
				if (!buffer.Deserialize())
					continue;

				try
				{
					ProcessRadiusPacketBuffer(buffer);
				}
				catch (Exception ex)
				{
					Trace.TraceError("{0}: packet from {1} not handled: {2}", serviceName, remote, ex);
				}
			}
		}
	}
}
