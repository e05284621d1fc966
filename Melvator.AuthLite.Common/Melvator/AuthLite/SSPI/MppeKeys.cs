namespace Melvator.AuthLite.SSPI
{
	/// <summary>
	/// The MPPE session keys of the server side (RFC 3079), as sent in MS-MPPE-Send-Key and
	/// MS-MPPE-Recv-Key (RFC 2548).
	/// </summary>
	public class MppeKeys
	{
		public byte[] SendingKey { get; set; }
		public byte[] ReceivingKey { get; set; }
	}
}
