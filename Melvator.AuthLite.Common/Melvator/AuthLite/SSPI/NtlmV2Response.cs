using System;
using System.Collections.Generic;

namespace Melvator.AuthLite.SSPI
{
	/// <summary>
	/// An NTLMv2 NtChallengeResponse (MS-NLMP 2.2.2.8): the 16-byte NTProofStr followed by the
	/// client challenge structure (2.2.2.7): ResponseType, HiResponseType, 6 reserved bytes, the
	/// FILETIME timestamp, the 8-byte client challenge, 4 reserved bytes, then the AV pairs.
	/// </summary>
	public class NtlmV2Response
	{
		const int PROOF_LENGTH = 16;
		const int PAIRS_OFFSET = PROOF_LENGTH + 28;

		public byte[] Response { get; private set; }
		public byte ResponseType { get; private set; }
		public byte HiResponseType { get; private set; }
		public long Timestamp { get; private set; }
		public byte[] ClientChallenge { get; private set; }
		/// <summary>
		/// Everything after the reserved bytes as sent (the AV pairs and what follows them), since
		/// NTProofStr covers it byte for byte.
		/// </summary>
		public byte[] RawPairs { get; private set; }
		public IEnumerable<Pair<NtlmPairType>> Pairs { get; private set; }

		/// <summary>
		/// An NTLMv1 response is 24 bytes; an NTLMv2 response is longer.
		/// </summary>
		public static bool IsNtlmV2Response(byte[] response)
		{
			return response != null && response.Length >= PAIRS_OFFSET;
		}

		public static NtlmV2Response Parse(byte[] response)
		{
			if (!IsNtlmV2Response(response))
			{
				throw new ArgumentException("Not an NTLMv2 response.", "response");
			}

			NtlmV2Response result = new NtlmV2Response();
			result.Response = new byte[PROOF_LENGTH];
			Buffer.BlockCopy(response, 0, result.Response, 0, PROOF_LENGTH);
			result.ResponseType = response[PROOF_LENGTH];
			result.HiResponseType = response[PROOF_LENGTH + 1];
			result.Timestamp = BitConverter.ToInt64(response, PROOF_LENGTH + 8);
			result.ClientChallenge = new byte[8];
			Buffer.BlockCopy(response, PROOF_LENGTH + 16, result.ClientChallenge, 0, 8);
			result.RawPairs = new byte[response.Length - PAIRS_OFFSET];
			Buffer.BlockCopy(response, PAIRS_OFFSET, result.RawPairs, 0, result.RawPairs.Length);

			List<Pair<NtlmPairType>> pairs = new List<Pair<NtlmPairType>>();
			for (int i = 0; i + 4 <= result.RawPairs.Length; )
			{
				NtlmPairType type = (NtlmPairType)BitConverter.ToUInt16(result.RawPairs, i);
				int length = BitConverter.ToUInt16(result.RawPairs, i + 2);
				if (type == NtlmPairType.MsvAvEOL || i + 4 + length > result.RawPairs.Length)
				{
					break;
				}
				byte[] value = new byte[length];
				Buffer.BlockCopy(result.RawPairs, i + 4, value, 0, length);
				pairs.Add(new Pair<NtlmPairType>(type, value));
				i += 4 + length;
			}
			result.Pairs = pairs;
			return result;
		}

		public override string ToString()
		{
			return string.Format("NTProofStr={0} Type={1}/{2} Timestamp={3} ClientChallenge={4} Pairs=[{5}]",
				BitConverter.ToString(Response), ResponseType, HiResponseType, Timestamp,
				BitConverter.ToString(ClientChallenge), string.Join(", ", Pairs));
		}
	}
}
