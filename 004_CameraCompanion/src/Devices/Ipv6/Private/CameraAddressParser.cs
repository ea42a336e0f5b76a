/*
 * Finds the ethernet interface whose parameters hold a given IPv4 address and reads that
 * interface's IPv6 address or subnet mask. If no interface matches, interface 0 is used.
 */
using System.Collections.Specialized;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Vapix.Parameters;

namespace CameraCompanion.Devices.Ipv6.Private
{
	internal class CameraAddressParser : ICameraAddressParser
	{
		public string ParseIpv6Address(string ipv4Address, NameValueCollection response)
		{
			Parameter.RequiresNotNullOrWhiteSpace(ipv4Address);
			Parameter.RequiresNotNull(response);
			
			var index = GetEthernetInterfaceIndex(response, ipv4Address);
			
			// Keeps the text before the first '/', so "fe80::1/64" gives "fe80::1". A missing
			// parameter gives an empty string.
			return response[Network.eth(index).IPv6.IPAddresses]?.Split('/').FirstOrDefault() ?? string.Empty;
		}

		public string ParseSubnetMask(string ipv4Address, NameValueCollection response)
		{
			Parameter.RequiresNotNullOrWhiteSpace(ipv4Address);
			Parameter.RequiresNotNull(response);
			
			var index = GetEthernetInterfaceIndex(response, ipv4Address);
			
			return response[Network.eth(index).SubnetMask];
		}
		
		private static int GetEthernetInterfaceIndex(NameValueCollection networkParams, string address)
		{
			var responseNameValuePairs = networkParams.AllKeys.Select(k => new { Key = k, Value = networkParams[k] });

			// Matches on value alone, so the first key of any kind whose value equals the address
			// is taken.
			var matchingNetworkParam = responseNameValuePairs.FirstOrDefault(p => p.Value.Equals(address));
			if (matchingNetworkParam is null)
				return 0;

			// The prefix is the interface-0 IP address parameter name cut at its first '0', so it
			// fits the IP address key of any interface.
			var ipAddressParam = Network.eth(0).IPAddress.Split('0').First();
			if (!matchingNetworkParam.Key.StartsWith(ipAddressParam, System.StringComparison.CurrentCultureIgnoreCase))
				return 0;

			// Reads the fourth character of the key's second dot-separated segment as a digit, so
			// a segment "eth1" gives 1. Only single-digit indexes are read correctly.
			return (matchingNetworkParam.Key.Split('.')[1])[3] - '0';
		}
	}
}
