using System;
using System.Text;

namespace Melvator.AuthLite.SSPI
{
	/// <summary>
	/// EAP packets (RFC 3748 section 4): code, identifier, 16-bit big-endian length, type, data.
	/// </summary>
	public static class EapMessage
	{
		const byte CODE_RESPONSE = 2;
		const byte TYPE_IDENTITY = 1;

		/// <summary>
		/// Reads the identity of an EAP-Response/Identity packet; false for any other packet or
		/// one whose length field disagrees with its size.
		/// </summary>
		public static bool TryParseIdentity(byte[] packet, out string identity)
		{
			if (packet == null)
			{
				throw new ArgumentNullException("packet");
			}

			identity = null;
			if (packet.Length < 5 || packet[0] != CODE_RESPONSE || packet[4] != TYPE_IDENTITY
				|| ((packet[2] << 8) | packet[3]) != packet.Length)
			{
				return false;
			}

			identity = Encoding.UTF8.GetString(packet, 5, packet.Length - 5);
			return true;
		}
	}
}
