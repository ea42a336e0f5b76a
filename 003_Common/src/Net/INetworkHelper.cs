namespace Common.Net
{
    using System.Collections.Generic;
    using System.Net;
    using System.Net.NetworkInformation;

    /// <summary>
    /// Interface to gain access to network-related information.
    /// </summary>
    public interface INetworkHelper
    {
        /// <summary>
        /// Gets the DNS servers that are configured on the computer as a list.
        /// </summary>
        /// <returns>List of DNS servers; empty if none exist.</returns>
        IList<string> GetComputerDnsServers();

        /// <summary>
        /// Gets an enumeration of all "up" interface addresses.
        /// </summary>
        /// <returns>An enumeration of interface addresses.</returns>
        IEnumerable<IPAddress> GetInterfaceAddresses();
    }
}
