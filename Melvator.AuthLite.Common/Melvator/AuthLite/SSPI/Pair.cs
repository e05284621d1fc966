using System;
using System.Text;

namespace Melvator.AuthLite.SSPI
{
	/// <summary>
	/// One type/value pair of an NTLM AV pair list.
	/// </summary>
	public class Pair<T>
	{
		public T Type { get; private set; }
		public byte[] Value { get; private set; }

		public Pair(T type, byte[] value)
		{
			Type = type;
			Value = value;
		}

		/// <summary>
		/// The value as the UTF-16LE string the name pairs carry; other pairs as hex.
		/// </summary>
		public string GetAsString()
		{
			ushort id = Convert.ToUInt16(Type);
			if ((id >= (ushort)NtlmPairType.MsvAvNbComputerName && id <= (ushort)NtlmPairType.MsvAvDnsTreeName) || id == (ushort)NtlmPairType.MsvAvTargetName)
			{
				return Encoding.Unicode.GetString(Value);
			}
			return BitConverter.ToString(Value).Replace("-", "");
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", Type, GetAsString());
		}
	}
}
