using System.Net;
using System.Net.Sockets;

namespace Melvator.Util
{
	/// <summary>
	/// Extension methods on IP addresses.
	/// </summary>
	public static class IPAddressExtensions
	{
		/// <summary>
		/// The address in IPv6 form (IPv4 addresses mapped), so both families compare alike.
		/// </summary>
		public static IPAddress To6(this IPAddress address)
		{
			return address.AddressFamily == AddressFamily.InterNetworkV6 ? address : address.MapToIPv6();
		}
	}
}
