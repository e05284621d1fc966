using System;
using System.IO;
using ProtoBuf;

namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Reads and writes one <see cref="AuthLiteMessage"/> as protocol buffers; the connector
	/// frames it.
	/// </summary>
	public class AuthLiteProtocol
	{
		public AuthLiteProtocol()
		{ }

		/// <summary>
		/// Prepares the protocol; the plain protocol needs nothing.
		/// </summary>
		public virtual void Initialize()
		{ }

		/// <exception cref="AuthLiteProtocolException">The bytes are no message.</exception>
		public virtual AuthLiteMessage ReadMessage(Stream stream)
		{
			try
			{
				return Serializer.Deserialize<AuthLiteMessage>(stream);
			}
			catch (Exception ex)
			{
				throw new AuthLiteProtocolException("Unable to read message.", ex);
			}
		}

		/// <summary>
		/// Writes the message; a null message writes nothing.
		/// </summary>
		public virtual void WriteMessage(Stream stream, AuthLiteMessage message)
		{
			if (message != null)
				Serializer.Serialize(stream, message);
		}
	}
}
