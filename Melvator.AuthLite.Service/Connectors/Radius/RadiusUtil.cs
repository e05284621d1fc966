/*
 * Helpers for RADIUS packets that read, require and replace attributes, hide and recover passwords
 * and MPPE keys with the shared secret, pick salts, compute the response authenticator and dump
 * packets as text. Password and MPPE hiding both go through Encipher. Encipher XORs 16-byte chunks
 * with an MD5 keystream seeded by the secret and chained over the ciphertext, the User-Password
 * scheme of RFC 2865. The MPPE pair seeds it with the authenticator plus a two-byte salt and adds
 * a leading length byte. The class has no fields, and every MD5 or random generator is created and
 * disposed within its call.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using Clutch.Radius;
using Clutch.Radius.Common;

using Melvator.Util;
using Melvator.YubiAuth;

namespace Melvator.AuthLite.Service.Connectors.Radius
	{
	public static class RadiusUtil
		{

		/// <summary>
		/// Removes every attribute of the replacement's type and then appends the replacement, so
		/// one attribute of that type remains, at the end of the list.
		/// </summary>
		public static void ReplaceAttribute(RadiusPacketBuffer packet, RadiusAttribute replacement)
			{
			packet.Attributes.RemoveAll(a => a.AttributeType == replacement.AttributeType);
			packet.Attributes.Add(replacement);
			}

		/// <summary>
		/// Returns the raw value bytes of the attribute Find returns, or null when none is found.
		/// </summary>
		public static byte[] GetDataAttribute(RadiusPacketBuffer packet, RadiusAttributeType type)
			{
            var attribute = packet.Attributes.Find(type);

            return attribute == null ? null : attribute.StringValue;
			}

		/// <summary>
		/// The default applies both when the attribute is missing and when its TextValue is null.
		/// </summary>
		public static string GetTextAttribute(RadiusPacketBuffer packet, RadiusAttributeType type, string defaultValue)
			{
            return GetTextAttribute(packet, type) ?? defaultValue;
			}

		public static string GetTextAttribute(RadiusPacketBuffer packet, RadiusAttributeType type)
			{
            var attribute = packet.Attributes.Find(type);

			return attribute == null ? null : attribute.TextValue;
			}

		/// <summary>
		/// Unlike the getters above, a missing attribute raises a RadiusRejectionException naming
		/// the type instead of returning null.
		/// </summary>
		public static RadiusAttribute GetRequredAttribute(RadiusPacketBuffer packet, RadiusAttributeType type)
			{
            var attribute = packet.Attributes.Find(type);

			if (attribute == null)
            	throw new RadiusRejectionException($"Missing required attribute: {type}");

            return attribute;
			}

		public static string GetRequiredTextAttribute(RadiusPacketBuffer packet, RadiusAttributeType type)
			{
			return GetRequredAttribute(packet, type).TextValue;
			}

		public static byte[] EncryptPassword(string password, byte[] authenticator, byte[] sharedSecret)
			{
			// The check counts characters. Encoding.ASCII writes one byte per character and turns
			// non-ASCII characters into '?', so 128 characters also means 128 bytes.
			if (password.Length > 128)
        		throw new ArgumentException("Password length cannot exceed 128 bytes.", nameof(password));

			if (authenticator.Length != 16)
				throw new ArgumentException("Authenticator length must be 16 bytes.", nameof(authenticator));

			var passwordBytes = Encoding.ASCII.GetBytes(password);
            // Encipher reads whole 16-byte chunks, so its input length must be a multiple of 16.
            passwordBytes = ByteUtil.PadToMultiple(passwordBytes, 16);
            return Encipher(passwordBytes, authenticator, sharedSecret, true);
			}

		public static string DecryptPassword(byte[] encryptedPassword, byte[] authenticator, byte[] sharedSecret)
			{
			if (encryptedPassword.Length % 16 != 0)
        		throw new ArgumentException("Encrypted password length must be a multiple of 16 bytes.", nameof(encryptedPassword));

			if (authenticator.Length != 16)
        		throw new ArgumentException("Authenticator length must be 16 bytes.", nameof(authenticator));

			var passwordBytes = Encipher(encryptedPassword, authenticator, sharedSecret, false);
			// The plaintext ends at the first zero byte, so padding is dropped. When no zero byte
			// exists the whole buffer is the password, as with a 16-character password that fills
			// its chunk exactly.
			var nullTerminator = Array.FindIndex(passwordBytes, b => b == 0);
			if (nullTerminator < 0)
				nullTerminator = passwordBytes.Length;

            return Encoding.ASCII.GetString(passwordBytes, 0, nullTerminator);
			}

		public static byte[] EncryptMppeKey(byte[] data, byte[] authenticator, byte[] sharedSecret, short salt)
			{
            //Prepend data value length and pad to multiple of 16.
			var paddedData = new byte[data.Length + 1];
			// The length prefix is one byte. A 32-byte key becomes 33 bytes before padding, and
			// DecryptMppeKey reads this byte to know how much to return.
			paddedData[0] = (byte)data.Length;
			System.Buffer.BlockCopy(data, 0, paddedData, 1, data.Length);
            paddedData = ByteUtil.PadToMultiple(paddedData, 16);

            //First 2 octets of second encryption chunk actually combine salt and rest of request authenticator.
			//First 16-octet chunk starts with just request authenticator, so it's simpler to do that on encryption.
			var buffer = new byte[authenticator.Length + 2];
			System.Buffer.BlockCopy(authenticator, 0, buffer, 0, authenticator.Length);
			// Salt bytes follow the authenticator as sent, most significant octet first, so the first
			// key is MD5 of secret, authenticator and salt.
			System.Buffer.BlockCopy(new byte[] { (byte)(salt >> 8), (byte)salt }, 0, buffer, authenticator.Length, 2);

			// The 18-byte authenticator-plus-salt buffer seeds only the first key; later chunks
			// chain on ciphertext inside Encipher.
			return Encipher(paddedData, buffer, sharedSecret, true);
			}

		public static byte[] DecryptMppeKey(byte[] encryptedData, byte[] authenticator, byte[] sharedSecret, short salt)
			{
            // First 2 octets of second encryption chunk actually combine salt and rest of request authenticator.
			// First 16-octet chunk starts with just request authenticator, so it's simpler to do that on encryption.

            var buffer = new byte[authenticator.Length + 2];
            Buffer.BlockCopy(authenticator, 0, buffer, 0, authenticator.Length);
            Buffer.BlockCopy(new byte[] { (byte)(salt >> 8), (byte)salt }, 0, buffer, authenticator.Length, 2);

			var decryptedData = Encipher(encryptedData, buffer, sharedSecret, false);

			// The first decrypted byte gives the key length, and that many bytes after it are
			// returned while the padding is discarded. A leading 32 returns bytes 1 through 32.
			var valueLength = decryptedData[0];
			var value = new byte[valueLength];
			Buffer.BlockCopy(decryptedData, 1, value, 0, valueLength);

			return value;
			}

		public static short GetSalt(short lastSalt)
			{
            short newSalt = 0;

            var saltBytes = new byte[2];
            var generator = RandomNumberGenerator.Create();

            // After the OR a salt can never be zero, so the zero test only forces the first pass;
            // afterwards, only a repeat of lastSalt loops again.
            while (newSalt == 0 || newSalt == lastSalt)
                {
                // Fill with random data, but force high bit on so we always get a negative
                // salt and to make sure the shared key is a non-zero value.
                generator.GetNonZeroBytes(saltBytes);
                newSalt = BitConverter.ToInt16(saltBytes, 0);
                newSalt = (short)(0x8000 | (ushort)newSalt);
            }
            generator.Dispose();

            return newSalt;
			}

		/// <summary>
		/// Key 1 is MD5(secret + seed), and key n+1 is MD5(secret + ciphertext chunk n). When
		/// encrypting, the ciphertext is the output just written; when decrypting, it is the input
		/// chunk, which is why the flag picks the buffer. Choosing the wrong one would garble every
		/// chunk after the first. Example: a 32-byte input takes two passes, and the second is
		/// XORed with MD5 of the secret and the first ciphertext chunk.
		/// </summary>
		private static byte[] Encipher(byte[] passwordBytes, byte[] authenticator, byte[] sharedSecret, bool encrypting)
			{
			var enciphered = new byte[passwordBytes.Length];

			using (var md5 = MD5.Create())
				{
				md5.TransformBlock(sharedSecret, 0, sharedSecret.Length, null, 0);
				md5.TransformFinalBlock(authenticator, 0, authenticator.Length);

				var key = md5.Hash;
				for (var offset = 0; offset < passwordBytes.Length; offset += 16)
					{
					// XOR each byte in 16 octet chunk.
					for (var i = 0; i < 16; ++i)
						enciphered[offset + i] = (byte)(passwordBytes[offset + i] ^ key[i]);

					// Seed subsequent chunks with this chunk's results (Base on encrypting or decrypting, important!)
					md5.Initialize();
					md5.TransformBlock(sharedSecret, 0, sharedSecret.Length, null, 0);
					md5.TransformFinalBlock(encrypting ? enciphered : passwordBytes, offset, 16);
					key = md5.Hash;
					}
				}

			return enciphered;
			}

		/// <summary>
		/// Hashes the first DataLength bytes of the packet buffer and then the shared secret. MD5's
		/// TransformBlock consumes the whole span it is given and returns its length, so the loop
		/// finishes in one pass from offset 0.
		/// </summary>
		public static byte[] ComputeResponseAuthenticator(RadiusPacketBuffer requestPacket, byte[] sharedSecret)
			{
			using (var hashAlgorithm = MD5.Create())
				{
				var offset = 0;
				while (offset < requestPacket.DataLength)
					offset = hashAlgorithm.TransformBlock(requestPacket.Data, offset, (int)requestPacket.DataLength - offset, requestPacket.Data, offset);

				hashAlgorithm.TransformFinalBlock(sharedSecret, 0, sharedSecret.Length);

				return hashAlgorithm.Hash;
				}
			}

		/// <summary>
		/// Builds a multi-line diagnostic dump with the header fields first, then type, length,
		/// hex, text and integer views for each attribute.
		/// </summary>
		public static string PacketToString(RadiusPacketBuffer packet)
			{
			var builder = new StringBuilder();
			builder.AppendFormat("Code: {0}", packet.CodeType).AppendLine();
			builder.AppendFormat("ID: {0}", packet.Identifier).AppendLine();
			builder.AppendFormat("Length: {0}", packet.Length).AppendLine();
			builder.AppendFormat("Authenticator: {0}", Hex.Encode(packet.Authenticator)).AppendLine();
			foreach (var attribute in packet.Attributes)
				{
                var data = attribute.StringValue;
                // Text is shown only when every byte lies between space and tilde; any control or
                // non-ASCII byte prints the placeholder instead.
                var hasNonPrintable = Array.FindIndex(data, b => b < (byte)' ' || b > (byte)'~') >= 0;

				// An attribute whose type is not recognised prints its raw type field.
				builder.AppendFormat("Attribute: {0}", attribute.AttributeType.HasValue ? attribute.AttributeType.ToString() : attribute.TypeField.ToString()).AppendLine();
				builder.AppendFormat("\tLength:   {0}", attribute.LengthField).AppendLine();
				builder.AppendFormat("\tAs bytes: {0}", Hex.Encode(data)).AppendLine();
				builder.AppendFormat("\tAs text:  {0}", hasNonPrintable ? "<non-printable>" : attribute.TextValue).AppendLine();
				builder.AppendFormat("\tAs int:   {0}", attribute.IntegerValue).AppendLine();
				}

			return builder.ToString();
			}
		}
	}
