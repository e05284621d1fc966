using Melvator.AuthLite.Service.Connectors;
using Clutch.Radius;
using Clutch.Radius.Common;

namespace Melvator.AuthLite.Service.Connectors.Radius
{
	/// <summary>
	/// An authentication context for RADIUS.
	/// </summary>
	public class RadiusAuthenticationContext
	{
		/// <summary>
		/// All four fields stay null until code in this assembly assigns them through the internal
		/// setters, so readers should allow for null.
		/// </summary>
		private RadiusPacketBuffer requestPacket;
		private RadiusPacketBuffer responsePacket;
		private RadiusUser user;
		private byte[] sharedSecret;

		/// <summary>
		/// Gets information about the RADIUS user who is making the
		/// authentication request.
		/// </summary>
		public RadiusUser User
		{
			get { return user; }
			internal set { user = value; }
		}

		/// <summary>
		/// Gets a copy of the authentication request packet.
		/// </summary>
		public RadiusPacketBuffer RequestPacket
		{
			get { return requestPacket; }
			internal set { requestPacket = value; }
		}

		/// <summary>
		/// Gets a copy of the authentication response packet that
		/// AuthLite is sending to the client.
		/// </summary>
		public RadiusPacketBuffer ResponsePacket
		{
			get { return responsePacket; }
			internal set { responsePacket = value; }
		}

		/// <summary>
		/// Gets the shared secret of the NAS that sent this
		/// authentication request packet.
		/// </summary>
		public byte[] SharedSecret
		{
			// Returns the stored array itself, so a caller's changes are seen by every other
			// reader.
			get { return sharedSecret; }
			internal set { sharedSecret = value; }
		}
	}
}
