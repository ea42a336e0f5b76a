using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace System.Net
{
    /// <summary>
    /// IP address helper class.
    /// </summary>
    public class IPAddressHelper : IIPAddressHelper
    {
        /// <summary>
        /// Gets the local ip v4 addresses.
        /// </summary>
        /// <returns>List of IPV4 addresses</returns>
        public IEnumerable<IPAddress> LocalIpv4Addresses()
        {
            // An empty host name resolves the local machine. Only IPv4 entries are kept, so the
            // result can be empty on a host that has only IPv6 addresses.
            return Dns.GetHostAddresses(string.Empty).Where(c => c.AddressFamily == AddressFamily.InterNetwork);
        }
    }
}
