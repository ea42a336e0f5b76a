// Stand-in for the maker's Axis.Vapix library: resolves a host name through the system DNS and
// returns its first IPv4 address (else its first address).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Axis.Vapix.Common.Net
{
    public class DnsAddressResolver : IDnsAddressResolver
    {
        public async Task<string> ResolveIPAddressAsync(string hostName)
        {
            IPAddress[] addresses;
            try
            {
                addresses = await Dns.GetHostAddressesAsync(hostName);
            }
            catch (SocketException e)
            {
                throw new DnsAddressResolveException($"Could not resolve {hostName}", e);
            }

            var address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
            if (address == null)
            {
                throw new DnsAddressResolveException($"No address for {hostName}");
            }

            return address.ToString();
        }
    }
}
