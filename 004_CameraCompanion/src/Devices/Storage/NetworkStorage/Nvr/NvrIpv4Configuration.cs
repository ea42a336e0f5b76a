using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    /// <summary>
    /// Represents the NVR's IPv4 configuration.
    /// </summary>
    public class NvrIpv4Configuration
    {
        /// <summary>
        /// Gets the NVR's IPv4 address.
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// Gets a value indicating whether the DHCP setting is enabled.
        /// </summary>
        public bool DhcpEnabled { get; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="NvrIpv4Configuration"/> class.
        /// </summary>
        /// <param name="address">The NVR's IPv4 address.</param>
        /// <param name="dhcpEnabled">Boolean indicating whether DHCP is enabled.</param>
        public NvrIpv4Configuration(string address, bool dhcpEnabled)
        {
            Address = address;
            DhcpEnabled = dhcpEnabled;
        }
    }
}
