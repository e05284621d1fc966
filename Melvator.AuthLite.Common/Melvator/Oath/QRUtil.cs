using System;
using System.Text;

namespace Melvator.Oath
{
	/// <summary>
	/// QR code sizing.
	/// </summary>
	public static class QRUtil
	{
		/// <summary>
		/// Bytes a QR code of version 1..40 holds in byte mode at error correction level M.
		/// </summary>
		private static readonly int[] BYTE_CAPACITY_M = {
			14, 26, 42, 62, 84, 106, 122, 152, 180, 213, 251, 287, 331, 362, 412, 450, 504, 560, 624, 666,
			711, 779, 857, 911, 997, 1059, 1125, 1190, 1264, 1370, 1452, 1538, 1628, 1722, 1809, 1911, 1989, 2099, 2213, 2331 };

		/// <summary>
		/// The smallest QR version whose byte mode at level M holds the text.
		/// </summary>
		public static int VersionForString(string text)
		{
			int length = Encoding.UTF8.GetByteCount(text);
			for (int version = 1; version <= BYTE_CAPACITY_M.Length; version++)
				if (length <= BYTE_CAPACITY_M[version - 1])
					return version;
			throw new ArgumentException("Text too long for a QR code.");
		}
	}
}
