using System;
using System.Security.Cryptography;
using System.Text;
using Mono.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace Melvator.AuthLite.SSPI
{
	/// <summary>
	/// The NTLM computations of MS-NLMP 3.3.1 and 3.3.2, and the DESL function they share with
	/// MS-CHAPv2 (RFC 2759).
	/// </summary>
	public static class Common
	{
		/// <summary>
		/// NTLMv1 response without extended session security: DESL(NTOWFv1, ServerChallenge).
		/// The user and domain are not part of the v1 computation.
		/// </summary>
		public static byte[] ComputeNTLMv1ResponseNoExtendedSessionSecurity(byte[] ntowf, string user, string domain, byte[] serverChallenge)
		{
			return DESL(ntowf, serverChallenge);
		}

		/// <summary>
		/// NTLMv1 response with extended session security:
		/// DESL(NTOWFv1, MD5(ServerChallenge + ClientChallenge)[0..7]); the session base key is MD4(NTOWFv1).
		/// </summary>
		public static byte[] ComputeNTLMv1Response(byte[] ntowf, string user, string domain, byte[] serverChallenge, byte[] clientChallenge, out byte[] sessionBaseKey)
		{
			byte[] challenge = new byte[8];
			using (MD5 md5 = MD5.Create())
			{
				md5.TransformBlock(serverChallenge, 0, serverChallenge.Length, null, 0);
				md5.TransformFinalBlock(clientChallenge, 0, clientChallenge.Length);
				Buffer.BlockCopy(md5.Hash, 0, challenge, 0, challenge.Length);
			}

			using (MD4 md4 = MD4.Create())
			{
				sessionBaseKey = md4.ComputeHash(ntowf);
			}

			return DESL(ntowf, challenge);
		}

		/// <summary>
		/// NTOWFv2 = HMAC-MD5(NTOWFv1, UTF-16LE(uppercase(user) + domain)).
		/// </summary>
		public static byte[] ComputeNTOWFv2(byte[] ntowfv1, string user, string domain)
		{
			byte[] identity = Encoding.Unicode.GetBytes(user.ToUpperInvariant() + domain);
			using (HMACMD5 hmac = new HMACMD5(ntowfv1))
			{
				return hmac.ComputeHash(identity);
			}
		}

		/// <summary>
		/// NTLMv2 response: temp = ResponseType, HiResponseType, Z(6), Time, ClientChallenge, Z(4),
		/// then the raw pairs as the client sent them; the response is NTProofStr + temp, where
		/// NTProofStr = HMAC-MD5(NTOWFv2, ServerChallenge + temp), and the session base key is
		/// HMAC-MD5(NTOWFv2, NTProofStr).
		/// </summary>
		public static void ComputeNTLMv2Response(byte responseType, byte hiResponseType, byte[] ntowfv2, byte[] serverChallenge,
			byte[] clientChallenge, byte[] timestamp, byte[] rawPairs, out byte[] response, out byte[] sessionBaseKey)
		{
			byte[] temp = new byte[28 + rawPairs.Length];
			temp[0] = responseType;
			temp[1] = hiResponseType;
			Buffer.BlockCopy(timestamp, 0, temp, 8, 8);
			Buffer.BlockCopy(clientChallenge, 0, temp, 16, 8);
			Buffer.BlockCopy(rawPairs, 0, temp, 28, rawPairs.Length);

			byte[] ntProofStr;
			using (HMACMD5 hmac = new HMACMD5(ntowfv2))
			{
				hmac.TransformBlock(serverChallenge, 0, serverChallenge.Length, null, 0);
				hmac.TransformFinalBlock(temp, 0, temp.Length);
				ntProofStr = hmac.Hash;
				sessionBaseKey = hmac.ComputeHash(ntProofStr);
			}

			response = new byte[ntProofStr.Length + temp.Length];
			Buffer.BlockCopy(ntProofStr, 0, response, 0, ntProofStr.Length);
			Buffer.BlockCopy(temp, 0, response, ntProofStr.Length, temp.Length);
		}

		/// <summary>
		/// DESL(K, D): D encrypted with DES under each 7-byte third of the 16-byte key K, the last
		/// third padded with zeros; 24 bytes. The DES here takes weak keys, which the last third can be.
		/// </summary>
		public static byte[] DESL(byte[] key, byte[] data)
		{
			byte[] keyMaterial = new byte[21];
			Buffer.BlockCopy(key, 0, keyMaterial, 0, 16);

			byte[] result = new byte[24];
			DesEngine des = new DesEngine();
			for (int i = 0; i < 3; i++)
			{
				des.Init(true, new KeyParameter(ExpandDesKey(keyMaterial, i * 7)));
				des.ProcessBlock(data, 0, result, i * 8);
			}
			return result;
		}

		/// <summary>
		/// Spreads 56 key bits over 8 bytes, 7 bits a byte; DES ignores the low (parity) bit.
		/// </summary>
		static byte[] ExpandDesKey(byte[] material, int offset)
		{
			byte[] desKey = new byte[8];
			for (int i = 0; i < 8; i++)
			{
				int bit = i * 7;
				int value = material[offset + bit / 8] << 8;
				if (bit / 8 + 1 < 7)
				{
					value |= material[offset + bit / 8 + 1];
				}
				desKey[i] = (byte)((value >> (9 - bit % 8)) << 1);
			}
			return desKey;
		}
	}
}
