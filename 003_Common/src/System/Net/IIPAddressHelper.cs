namespace System.Net
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for a helper class for IPAddresses and related functionality.
    /// </summary>
    public interface IIPAddressHelper
    {
        /// <summary>
        /// Gets all IPv4 interface addresses of type physical or ethernet and that has gateway IP, MAC set.
        /// </summary>
        /// <returns>A list of IPAddresses or an empty one.</returns>
        IEnumerable<IPAddress> LocalIpv4Addresses();
    }
}
