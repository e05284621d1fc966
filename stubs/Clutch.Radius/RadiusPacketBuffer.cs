// Stand-in for Clutch.Radius (not served anywhere): one RADIUS packet (RFC 2865 §3: code, identifier, length,
// authenticator, attributes) with the datagram it is read from or written to and the peer it came from or goes to.
using System;
using System.Net;
using System.Security.Cryptography;
using Clutch.Radius.Common;

namespace Clutch.Radius
{
	public class RadiusPacketBuffer
	{
		public const int MaxPacketLength = 4096;
		const int HeaderLength = 20;

		public RadiusPacketBuffer()
		{
			Data = new byte[MaxPacketLength];
			Attributes = new RadiusAttributeList();
		}

		/// <summary>
		/// The datagram; its first <see cref="DataLength"/> bytes are the packet.
		/// </summary>
		public byte[] Data { get; private set; }

		public uint DataLength { get; set; }

		/// <summary>
		/// The peer the packet came from, or the one a reply goes to.
		/// </summary>
		public IPEndPoint RemoteEndPoint { get; set; }

		public RadiusCodeType CodeType { get; set; }

		public byte Identifier { get; set; }

		public ushort Length { get; private set; }

		/// <summary>
		/// The request authenticator; in a reply, set it to the request's before <see cref="Serialize"/>.
		/// </summary>
		public byte[] Authenticator { get; set; }

		public RadiusAttributeList Attributes { get; private set; }

		/// <summary>
		/// Reads the fields from the first <see cref="DataLength"/> bytes of <see cref="Data"/>. Returns false
		/// for a malformed packet, which RFC 2865 §3 says to discard silently. Bytes past the length field are padding.
		/// </summary>
		public bool Deserialize()
		{
			if (DataLength < HeaderLength)
				return false;
			var length = Data[2] << 8 | Data[3];
			if (length < HeaderLength || length > DataLength)
				return false;

			var attributes = new RadiusAttributeList();
			for (var offset = HeaderLength; offset < length; )
			{
				if (offset + 2 > length || Data[offset + 1] < 2 || offset + Data[offset + 1] > length)
					return false;
				var value = new byte[Data[offset + 1] - 2];
				Buffer.BlockCopy(Data, offset + 2, value, 0, value.Length);
				attributes.Add(new RadiusAttribute(Data[offset], value));
				offset += Data[offset + 1];
			}

			CodeType = (RadiusCodeType)Data[0];
			Identifier = Data[1];
			Length = (ushort)length;
			Authenticator = new byte[16];
			Buffer.BlockCopy(Data, 4, Authenticator, 0, 16);
			Attributes = attributes;
			return true;
		}

		/// <summary>
		/// Writes the fields into <see cref="Data"/>. A reply (Access-Accept, -Reject, -Challenge) gets its
		/// response authenticator (RFC 2865 §3): MD5 of the packet, holding the request authenticator, and the secret.
		/// </summary>
		public void Serialize(byte[] sharedSecret)
		{
			var length = HeaderLength;
			foreach (var attribute in Attributes)
				length += attribute.LengthField;
			if (length > MaxPacketLength)
				throw new InvalidOperationException("The attributes do not fit into a RADIUS packet.");
			if (Authenticator == null || Authenticator.Length != 16)
				throw new InvalidOperationException("The authenticator must be 16 bytes.");

			Data[0] = (byte)CodeType;
			Data[1] = Identifier;
			Data[2] = (byte)(length >> 8);
			Data[3] = (byte)length;
			Buffer.BlockCopy(Authenticator, 0, Data, 4, 16);
			var offset = HeaderLength;
			foreach (var attribute in Attributes)
			{
				Data[offset] = attribute.TypeField;
				Data[offset + 1] = attribute.LengthField;
				Buffer.BlockCopy(attribute.StringValue, 0, Data, offset + 2, attribute.StringValue.Length);
				offset += attribute.LengthField;
			}
			Length = (ushort)length;
			DataLength = (uint)length;

			if (CodeType != RadiusCodeType.AccessRequest)
			{
				using (var md5 = MD5.Create())
				{
					md5.TransformBlock(Data, 0, length, null, 0);
					md5.TransformFinalBlock(sharedSecret, 0, sharedSecret.Length);
					Authenticator = md5.Hash;
				}
				Buffer.BlockCopy(Authenticator, 0, Data, 4, 16);
			}
		}
	}
}
