/*
 * Holds an inclusive range of IP addresses and converts it to and from text. Parse turns one entry
 * into a range, either by reading its two ends or by working them out from a prefix length.
 * Deserialize and Serialize turn the stored '|' list into ranges and back. IsInRange and the
 * constructor rely on Compare, which orders addresses byte by byte, so both ends of a range must
 * be in the same address family.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Melvator.Util
{
    /// <summary>
    /// A contiguous range of IP addresses, first to last inclusive. A setting holds a list of
    /// them as "first-last" entries separated by '|'; "address/bits" and a single address are
    /// read as well.
    /// </summary>
    public class IPAddressRange
    {
        public IPAddress First { get; private set; }
        public IPAddress Last { get; private set; }

        public IPAddressRange(IPAddress first, IPAddress last)
        {
            // The family check is what lets Compare treat both arrays as the same length.
            if (first.AddressFamily != last.AddressFamily || Compare(first.GetAddressBytes(), last.GetAddressBytes()) > 0)
                throw new ArgumentException("The first address must come before the last one, in one address family");
            First = first;
            Last = last;
        }

        /// <summary>
        /// Reads one range: "first-last", "address/bits" or "address".
        /// </summary>
        public static IPAddressRange Parse(string text)
        {
            text = text.Trim();
            // The dash is tested first and must come after the first character. Each half is
            // trimmed, so the "a - b" form written by ToString parses too.
            int dash = text.IndexOf('-');
            if (dash > 0)
                return new IPAddressRange(IPAddress.Parse(text.Substring(0, dash).Trim()), IPAddress.Parse(text.Substring(dash + 1).Trim()));
            int slash = text.IndexOf('/');
            if (slash > 0)
            {
                var bytes = IPAddress.Parse(text.Substring(0, slash).Trim()).GetAddressBytes();
                int bits = int.Parse(text.Substring(slash + 1).Trim());
                if (bits < 0 || bits > bytes.Length * 8)
                    throw new FormatException("Prefix length out of range: " + text);
                var first = (byte[])bytes.Clone();
                var last = (byte[])bytes.Clone();
                for (int i = 0; i < bytes.Length; i++)
                {
                    int keep = Math.Max(0, Math.Min(8, bits - i * 8));
                    byte mask = (byte)(0xff << (8 - keep));
                    first[i] &= mask;
                    last[i] |= (byte)~mask;
                }
                return new IPAddressRange(new IPAddress(first), new IPAddress(last));
            }
            var single = IPAddress.Parse(text);
            return new IPAddressRange(single, single);
        }

        /// <summary>
        /// Reads a stored list of ranges; an empty or missing value gives an empty list.
        /// </summary>
        public static List<IPAddressRange> Deserialize(string value)
        {
            var ranges = new List<IPAddressRange>();
            if (string.IsNullOrEmpty(value))
                return ranges;
            foreach (var part in value.Split('|'))
            {
                if (part.Trim().Length > 0)
                    ranges.Add(Parse(part));
            }
            return ranges;
        }

        /// <summary>
        /// Writes a list of ranges in the stored form.
        /// </summary>
        public static string Serialize(IEnumerable<IPAddressRange> ranges)
        {
            if (ranges == null)
                return "";
            // Single addresses are written as "a-a" too; Parse reads that back as the same range.
            return string.Join("|", ranges.Select(r => r.First + "-" + r.Last));
        }

        public bool IsInRange(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6 && First.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                address = address.MapToIPv4();
            if (address.AddressFamily != First.AddressFamily)
                return false;
            var bytes = address.GetAddressBytes();
            return Compare(First.GetAddressBytes(), bytes) <= 0 && Compare(bytes, Last.GetAddressBytes()) <= 0;
        }

        private static int Compare(byte[] a, byte[] b)
        {
            // Comparing big-endian bytes from the front gives numeric address order.
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            return 0;
        }

        public override string ToString()
        {
            return First.Equals(Last) ? First.ToString() : First + " - " + Last;
        }
    }
}
