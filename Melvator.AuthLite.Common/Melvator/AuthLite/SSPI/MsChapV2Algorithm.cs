using System;
using System.Security.Cryptography;
using System.Text;

namespace Melvator.AuthLite.SSPI
{
	/// <summary>
	/// The authenticator side of MS-CHAPv2: the authenticator response of RFC 2759 section 8.7 and
	/// the 128-bit MPPE keys of RFC 3079 section 3.
	/// </summary>
	public class MsChapV2Algorithm
	{
		static readonly byte[] AUTH_MAGIC1 = Encoding.ASCII.GetBytes("Magic server to client signing constant");
		static readonly byte[] AUTH_MAGIC2 = Encoding.ASCII.GetBytes("Pad to make it do more than one iteration");

		static readonly byte[] MPPE_MAGIC1 = Encoding.ASCII.GetBytes("This is the MPPE Master Key");
		static readonly byte[] MPPE_MAGIC2 = Encoding.ASCII.GetBytes("On the client side, this is the send key; on the server side, it is the receive key.");
		static readonly byte[] MPPE_MAGIC3 = Encoding.ASCII.GetBytes("On the client side, this is the receive key; on the server side, it is the send key.");

		const int MPPE_KEY_LENGTH = 16;

		/// <summary>
		/// The 42-character "S=" string of RFC 2759 GenerateAuthenticatorResponse, as ASCII bytes.
		/// </summary>
		public byte[] GenerateAuthenticatorResponse(byte[] passwordHashHash, byte[] ntResponse, byte[] peerChallenge,
			byte[] authenticatorChallenge, byte[] userName)
		{
			byte[] challengeHash = new byte[8];
			Buffer.BlockCopy(Sha1(peerChallenge, authenticatorChallenge, userName), 0, challengeHash, 0, challengeHash.Length);

			byte[] digest = Sha1(passwordHashHash, ntResponse, AUTH_MAGIC1);
			digest = Sha1(digest, challengeHash, AUTH_MAGIC2);

			return Encoding.ASCII.GetBytes("S=" + BitConverter.ToString(digest).Replace("-", ""));
		}

		/// <summary>
		/// The server's MPPE send and receive keys: MasterKey = SHA1(PasswordHashHash, NT-Response,
		/// Magic1)[0..15], then each start key = SHA1(MasterKey, SHSpad1, Magic, SHSpad2)[0..15].
		/// </summary>
		public MppeKeys DeriveKeys(byte[] passwordHashHash, byte[] ntResponse)
		{
			byte[] masterKey = new byte[16];
			Buffer.BlockCopy(Sha1(passwordHashHash, ntResponse, MPPE_MAGIC1), 0, masterKey, 0, masterKey.Length);

			return new MppeKeys()
			{
				SendingKey = GetAsymmetricStartKey(masterKey, MPPE_MAGIC3),
				ReceivingKey = GetAsymmetricStartKey(masterKey, MPPE_MAGIC2)
			};
		}

		static byte[] GetAsymmetricStartKey(byte[] masterKey, byte[] magic)
		{
			byte[] shsPad1 = new byte[40];
			byte[] shsPad2 = new byte[40];
			for (int i = 0; i < shsPad2.Length; i++)
			{
				shsPad2[i] = 0xf2;
			}

			byte[] key = new byte[MPPE_KEY_LENGTH];
			Buffer.BlockCopy(Sha1(masterKey, shsPad1, magic, shsPad2), 0, key, 0, key.Length);
			return key;
		}

		static byte[] Sha1(params byte[][] parts)
		{
			using (SHA1 sha = SHA1.Create())
			{
				foreach (byte[] part in parts)
				{
					sha.TransformBlock(part, 0, part.Length, null, 0);
				}
				sha.TransformFinalBlock(new byte[0], 0, 0);
				return sha.Hash;
			}
		}
	}
}
