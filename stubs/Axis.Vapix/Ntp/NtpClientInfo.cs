// Stand-in for the maker's Axis.Vapix device API: the NTP client configuration of a device.
namespace Axis.Vapix.Ntp
{
    using System.Collections.Generic;

    public class NtpClientInfo
    {
        public NtpClientInfo(bool enabled, NtpServersSource serversSource, IReadOnlyList<string> staticServers, IReadOnlyList<string> advertisedServers)
        {
            Enabled = enabled;
            ServersSource = serversSource;
            StaticServers = staticServers;
            AdvertisedServers = advertisedServers;
        }

        public bool Enabled { get; }

        public NtpServersSource ServersSource { get; }

        public IReadOnlyList<string> StaticServers { get; }

        /// <summary>Servers a DHCP server hands out; none on this machine.</summary>
        public IReadOnlyList<string> AdvertisedServers { get; }
    }
}
