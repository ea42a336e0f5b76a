namespace CameraCompanion.Devices.NetworkSettings.NetworkAddress
{
    /// <summary>
    /// IPV4 information.
    /// </summary>
    public sealed class Ipv4Info
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ipv4Info"/> class.
        /// </summary>
        /// <param name="address">The IPV4 address.</param>
        /// <param name="subnetMask">The IPV4 subnet mask.</param>
        /// <param name="dhcpEnabled">if set to <c>true</c> DHCP is enabled.</param>
        public Ipv4Info(string address, string subnetMask, bool dhcpEnabled)
        {
            // Values are stored as given; no format check is made on the address or mask.
            Address = address;
            SubnetMask = subnetMask;
            DhcpEnabled = dhcpEnabled;
        }

        /// <summary>
        /// Gets the IPV4 address.
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// Gets the IPV4 subnet mask.
        /// </summary>
        public string SubnetMask { get; }

        /// <summary>
        /// Gets a value indicating whether DHCP is enabled
        /// </summary>
        public bool DhcpEnabled { get; }
    }
}
