using System;
using System.Text;

namespace Melvator.Util
{
    /// <summary>
    /// Byte array helpers.
    /// </summary>
    public static class ByteUtil
    {
        /// <summary>
        /// Lower-case hex of the bytes; "(null)" for null.
        /// </summary>
        public static string ToSafeHexString(byte[] data)
        {
            return data == null ? "(null)" : ToSafeHexString(data, 0, data.Length);
        }

        /// <summary>
        /// Lower-case hex of <paramref name="count"/> bytes from <paramref name="offset"/>,
        /// cut off at the end of the array; "(null)" for null.
        /// </summary>
        public static string ToSafeHexString(byte[] data, int offset, int count)
        {
            if (data == null)
            {
                return "(null)";
            }

            StringBuilder sb = new StringBuilder();
            for (int i = offset; i < offset + count && i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
            }

            return sb.ToString();
        }

        public static string ToSafeHexString(ArraySegment<byte> segment)
        {
            return ToSafeHexString(segment.Array, segment.Offset, segment.Count);
        }

        /// <summary>
        /// True when both are null, or hold the same bytes.
        /// </summary>
        public static bool AreEqual(byte[] a, byte[] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }

            if (a.Length != b.Length)
            {
                return false;
            }

            int diff = 0;
            for (int i = 0; i < a.Length; i++)
            {
                diff |= a[i] ^ b[i];
            }

            return diff == 0;
        }

        /// <summary>
        /// True when <paramref name="data"/> begins with <paramref name="prefix"/>.
        /// </summary>
        public static bool StartsWith(byte[] data, byte[] prefix)
        {
            if (data == null || prefix == null || prefix.Length > data.Length)
            {
                return false;
            }

            for (int i = 0; i < prefix.Length; i++)
            {
                if (data[i] != prefix[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The 8 bytes of the value, most significant first.
        /// </summary>
        public static byte[] GetBytes(ulong value)
        {
            byte[] bytes = new byte[8];
            for (int i = 7; i >= 0; i--)
            {
                bytes[i] = (byte)value;
                value >>= 8;
            }

            return bytes;
        }

        /// <summary>
        /// A copy zero-filled to the next multiple of <paramref name="multiple"/> bytes
        /// (at least one block).
        /// </summary>
        public static byte[] PadToMultiple(byte[] data, int multiple)
        {
            int length = Math.Max(1, (data.Length + multiple - 1) / multiple) * multiple;
            return Pad(data, length);
        }

        /// <summary>
        /// A copy zero-filled to <paramref name="length"/> bytes; a longer array is copied whole.
        /// </summary>
        public static byte[] Pad(byte[] data, int length)
        {
            byte[] padded = new byte[Math.Max(length, data.Length)];
            Buffer.BlockCopy(data, 0, padded, 0, data.Length);
            return padded;
        }

        /// <summary>
        /// The public ID as ASCII text; bytes outside printable ASCII show as '?'.
        /// </summary>
        public static string PublicIDToASCII(byte[] publicId)
        {
            StringBuilder sb = new StringBuilder(publicId.Length);
            foreach (byte b in publicId)
            {
                sb.Append(b >= 0x20 && b < 0x7f ? (char)b : '?');
            }

            return sb.ToString();
        }
    }
}
